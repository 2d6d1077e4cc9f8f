/*
 * Enumerations for board item events and for the kinds of player action in a level.
 */
namespace TorreDor
{
    public enum ItemEventId
    {
        Idle,
        Hint,
        Triggered,
        Dissolve,
        Activated,
        HitpointsChanged,
        Score,
        Bounce,
        LastHurrah,
        Initial,
        Swapping,
        Spawning,
        Deactivated,
        Merge,
        /// <summary>
        /// The explicit 15 breaks the count. Idle is 0 and Merge is 13, so 14 is unused, Appear
        /// becomes 16 and Flying 17. Adding two members above Remove would make Merge 15, the same
        /// as Remove.
        /// </summary>
        Remove = 15,
        Appear,
        Flying,
        Selected,
        Hit,
        Burst,
        Throw,
        Climb,
        UpdateColor,
        SetColorCount,
        ActivateColor,
        SpiralIn,
        Update,
        RowBurst,
        SwapActive,
        SwapPassive,
        Rotate,
			ElectricBolt,
			Copy,
			Score_More_1,
			Clamp,
            Score_More_2,
            Score_More_3,
            Bullet_Dissolve,
            Bullet_Hit,
        Spider_Move,
            Pipe_Move,
            Pipe_Out,
            Pipe_In,
			Bomb_Idle,
			Switch_in,
		UpdateWheelRemainColors,
		CountDown,
		AddMoves,
        ResetRotation,
        ElementBottleInit,
        ElementBottleHit,
        ElementBottlePop,
        IceCream,
        ReverseSkill,
        SwapToItems,
        SwapFromItems,
        SwappingAdd,
        SwappingRemove,
        Created,
        Deselected
    }

    /// <summary>
    /// Swap and UseCompanion are 0 and 1 here and in LastActionType, but value 2 is StepBomb here
    /// and UseBoost there, so casting between them by number mixes those two.
    /// </summary>
    public enum LevelActionType
    {
	MoveRuleTriggered,
	Swap,
	UseCompanion,
	StepBomb
    }

    public enum LastActionType
    {
	Swap,
	UseCompanion,
	UseBoost
    }
}
