/*
 * Command that builds the objective progress list and sends it, together with the round's
 * completion percentage and the score, to the UI. While the initial board is rendered it
 * dispatches the init signal. Later it dispatches the update signal and also stores the progress
 * and percentage in the shared args object.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor {

	public class UpdateScoreAndObjectivesUI : Command {
		[Inject]
		public IObjectives objectives { get; set; }
		
		[Inject]
		public IScore score { get; set; }

		[Inject]
		public ILevel levelConfig { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public ScoreAndObjectivesUpdatedSignal scoreAndObjectivesUpdated { get; set; }

		[Inject]
		public InitScoreAndObjectivesSignal initScoreAndObjectives { get; set; }

		[Inject]
		public IColors colors { get; set; }

		[Inject]
		public IGamePhases phases { get; set; }

		[Inject]
		public IScoreAndObjectivesUpdatedArgs scoreAndObjectivesArgs { get; set; }

		public override void Execute() {
			var progress = CalcProgressInfo();
			var objectiveCompletionPercentage = round.progress;
			if (phases.currentType == PhaseType.RenderInitialBoard) {
				initScoreAndObjectives.Dispatch(progress, objectiveCompletionPercentage, score);
			}
			else {
				scoreAndObjectivesUpdated.Dispatch(progress, objectiveCompletionPercentage, score);
				scoreAndObjectivesArgs.progress = progress;
				scoreAndObjectivesArgs.completionPercentage = objectiveCompletionPercentage;
			}
		}

        private IList<ObjectiveProgress> CalcProgressInfo() {
			var list = new List<ObjectiveProgress>();
			
			// Win conditions are exclusive and checked in this order: a minimum score, then
			// movesOver, then type and color goals; with none of them the list is empty.
			if(levelConfig.minScoreWinningCondition > 0) {
				ObjectiveProgress progressInfo = new ObjectiveProgress(score.amount, levelConfig.minScoreWinningCondition);
				progressInfo.objectives.Add("score");
				list.Add(progressInfo);
            }
			else if(levelConfig.movesOver) {
				// Progress here is moves used against the level's maxMoves, and its label is
				// hidden.
				ObjectiveProgress progressInfo = new ObjectiveProgress(round.moves, levelConfig.maxMoves);
				progressInfo.objectives.Add("movesOver");
				progressInfo.isHideLabel = true;
				list.Add(progressInfo);
			}
            else if (levelConfig.typeWinningConditions.Count > 0 || levelConfig.colorWinningConditions.Count > 0) {
				foreach(var kv in levelConfig.typeWinningConditions) {
					var actualTypeCount = objectives.GetTypeCount(kv.Key);
					// The target is the level's count plus any extra the round adds, e.g. 10
					// configured and 2 extra gives 12.
					var conditionTypeCount = kv.Value + round.GetExtraWinningCondition(kv.Key);
					ObjectiveProgress progressInfo = new ObjectiveProgress(actualTypeCount, conditionTypeCount, kv.Key);
                    list.Add(progressInfo);
				}
                    
				foreach (var winningCondition in levelConfig.colorWinningConditions) {
					// Each color condition is one entry, counting its set of colors against its
					// single amount.
					var actualColorCount = objectives.GetColorCount(winningCondition.colors);
					var conditionColorCount = winningCondition.amount;
					ObjectiveProgress progressInfo = new ObjectiveProgress(actualColorCount, conditionColorCount, winningCondition.colors, colors);
                    list.Add(progressInfo);
                }
			}
                
			return list;
		}
	}
}
