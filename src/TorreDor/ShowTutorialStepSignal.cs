using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>
	/// 显示某步新手教程
	/// </summary>
	public class ShowTutorialStepSignal : Signal< TutorialViewData > {}
}
