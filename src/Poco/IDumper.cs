/*
 * Contract for dumping a node hierarchy as nested dictionaries, optionally visible-only, plus a
 * port size as floats.
 */
using System.Collections.Generic;

namespace Poco
{
	public interface IDumper
	{
		AbstractNode getRoot();

		Dictionary<string, object> dumpHierarchy();

		Dictionary<string, object> dumpHierarchy(bool onlyVisibleNode);

		List<float> getPortSize();
	}
}
