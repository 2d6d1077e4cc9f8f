/*
 * Offers theme lookups by level number or by id, and themeLevels has a setter, so the whole list
 * can be replaced.
 */
using System.Collections.Generic;

namespace TorreDor
{
	public interface IThemeLevelList : IUpdateable
	{
		List<IThemeLevel> themeLevels { get; set; }
		IThemeLevel getThemeByLevel (int level);
		IThemeLevel getThemeByID (int id);
		int GetTotalNormalBooks ();
		int GetTotalEventBooks ();
	}
}
