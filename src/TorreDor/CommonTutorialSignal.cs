using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>
	/// general common tutorial function entry signals
	/// </summary>
	public class CommonTutorialSignal : Signal< string > {}
	public class AdvanceTutorialSignal : Signal{}
	public class TutorialGemSwapSignal : Signal{}
	public class ShowCommonTutorialStepSignal : Signal<TutorialViewData> {}
	public class HideCommonTutorialSignal : Signal{}
}
