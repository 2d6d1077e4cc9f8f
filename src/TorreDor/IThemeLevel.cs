/*
 * start_level, themeID and the names are settable, while miniID, star, isVisible and order are
 * get-only and change here only through Update.
 */
using System.Collections.Generic;

namespace TorreDor
{
	public interface IThemeLevel : IUpdateable
	{
		int start_level { get; set; }
		int themeID { get; set; }
		string themeName { get; set; }
		string themeName_key { get; set; }
		List<int> miniID { get; }
		int star { get; }
		bool isVisible { get; }
		int order { get; }
	}
}
