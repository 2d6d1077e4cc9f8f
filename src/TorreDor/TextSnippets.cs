/*
 * Holds a composite format string: string.Format(X_OF_Y, 3, 5) gives "3/5".
 */
namespace TorreDor
{
	public class TextSnippets
	{
		public const string X_OF_Y = "{0}/{1}";
	}
}
