/*
 * All nine members are settable, including the bool executed, so any holder can change them, not
 * only Update.
 */
namespace TorreDor
{
	public interface IUnlockConfig : IUpdateable
	{
		int id { get; set; }
		int levelNO { get; set; }
		string tutorialName { get; set; }
		string pic { get; set; }
		string desc { get; set; }
		string title { get; set; }
		string eventName { get; set; }
		bool executed { get; set; }
        string url { get; set; }
    }
}
