/*
 * Activates a color-limiting companion. The skill's first parameter becomes the number of moves it
 * stays active, and its second becomes the color the round excludes. That color is also stored on
 * the companion. The companion is then marked activated, the item-handling phase is entered and
 * the companion is set to running.
 */
using Alsanor.Foundation;
using Entitas;

namespace TorreDor
{
	public class ActivateColorLimiterCompanionByAvatar : ActivateCompanion
	{
		[Inject]
		public SolveColorsSignal solveColors { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public ShowLightningBoltEffectSignal showLightningBoltEffectSignal { get; set; }
		
		[Inject]
		public ISkillDic skillDic { get; set; }
		

		override public void Execute()
		{
			this.skillType = CompanionTypeId.S_ColorLimiter;
			var skill = skillDic.getSkillByID(companion.skillID);
			companion.remainingMoves = skill.param_1;
			var value = (ColorId)skill.param_2;
			round.AddExcludesColor(value);
			companion.currentColor = value;

			ActivatedCompanion();
			EnterHandleItemsPhase();
			companion.state = CompanionState.Running;
		}
	}
}
