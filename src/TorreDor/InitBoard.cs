/*
 * Sizes the board from the level's width and height, then stores references to the injected board,
 * signals and models in the passive skill data so that its code can reach them through those
 * fields.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class InitBoard : Command
	{
		[Inject] public IBoard board { get; set; }
		[Inject] public ILevel level { get; set; }
		[Inject] public ISettings settings { get; set; }
		[Inject] public IPassiveSkillDataPerRound passiveSkillData { get; set; }
		[Inject] public InitItemSignal initItemSignal { get; set; }
		[Inject] public IRound round { get; set; }
		[Inject] public UpdateGameUISignal updateGameUi { get; set; }
		[Inject] public ICompanion companion { get; set; }
		[Inject] public IObjectives objectives { get; set; }
		[Inject] public IBoss boss { get; set; }
		[Inject] public PrepareMoveSignal prepareMove { get; set; }
		[Inject] public IEntityCache entityCache { get; set; }
		[Inject] public IItemFactory itemFactory { get; set; }

		public override void Execute()
		{
			// The board is sized before its reference is handed on, so the passive skill data
			// never receives an unsized board from this command.
			board.Init(level.width, level.height);

			passiveSkillData._board = board;
			passiveSkillData._initItemSignal = initItemSignal;
			passiveSkillData._round = round;
			passiveSkillData._updateGameUi = updateGameUi;
			passiveSkillData._companion = companion;
			passiveSkillData._objective = objectives;
			passiveSkillData._boss = boss;
			passiveSkillData._prepareMove = prepareMove;
			passiveSkillData.entityCache = entityCache;
			passiveSkillData.itemFactory = itemFactory;
		}
	}
}
