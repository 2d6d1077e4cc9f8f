/*
 * Fades out every tutorial-layer entity that has Opacity, setting alpha to zero with a tween time
 * of 0.4. It also requests an opacity update and removes InputBlocking, undoing the overlays left
 * by the mark-targets commands.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ResetCompanionTargets : Command
	{
		[Inject] public IBoard board { get; set; }

		public override void Execute()
		{
			for (int i = 0; i < board.count; i++)
			{
				Entity tutorialItem = board.GetItemAt(LayerId.Tutorial, i);
				if (tutorialItem.HasComponent(CId.Opacity))
				{
					Opacity opacity = tutorialItem.GetComponent<Opacity>(CId.Opacity);
					opacity.tweenTime = 0.4f;
					opacity.alpha = 0.0f;
					tutorialItem.EnsureComponent(CId.UpdateOpacity);
					tutorialItem.RemoveComponent(CId.InputBlocking);
				}
			}
		}
	}
}
