/*
 * Names each phase of a board turn, from receiving input and snapping through dissolving,
 * refilling, scoring and the end-of-level last hurrah sequence. None is zero, so a
 * default-initialized field reads as no phase. Values are fixed explicitly, so a new phase must
 * take an unused number, the next free one being 33, rather than renumbering others.
 */
namespace TorreDor {
	public enum PhaseType {
		None = 0,
		ActivatingCompanion = 1,
		ActivatingBoost = 2,
		AdjustRefilledColors = 3,
		RenderResultingBoard = 4,
		RenderInitialBoard = 5,
		RenderDissolving = 6,
		RenderRefilling = 7,
		HandleItems = 8,
		Pausing = 9,
		Quitting = 10,
		Ready = 11,
		ReceivingInput = 12,
		RenderSnappingIn = 13,
		RenderSnappingBack = 14,
		Merging = 15,
		CleaningUp = 16,
		Winning = 17,
		Losing = 18,
		ResolvingDamage = 19,
		Scoring = 20,
		LastHurrahRenderItemPlacing = 21,
		LastHurrahHandleItems = 22,
		LastHurrahRenderFireworks = 23,
		LastHurrahScoring = 24,
		LastHurrahCleanUp = 25,
		RenderBoostAnimation = 26,
		BossAction = 27,
		RenderMagneto = 28,
		TurnEndActions = 29,
		RenderSpiderViews = 30,
		AutoMerge = 31,
		ElementBottlePop = 32,
		Running = 33,
		LevelEditor = 34,
	}
}
