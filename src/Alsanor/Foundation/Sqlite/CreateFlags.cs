/*
 * Table-creation flags; AllImplicit is 3, the same as ImplicitPK | ImplicitIndex.
 */
using System;

namespace Alsanor.Foundation.Sqlite
{
	[Flags]
	public enum CreateFlags
	{
		None = 0,
		ImplicitPK = 1,
		ImplicitIndex = 2,
		AllImplicit = 3,
		AutoIncPK = 4
	}
}
