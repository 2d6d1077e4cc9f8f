/*
 * Scans cells that are not stop-destroying for viral items and decides whether virals spread this
 * turn. It keeps a moves-without-spread counter in the shared viralSpread state.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class CheckForViralSpreading : Command
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IViralSpread viralSpread { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		public override void Execute()
		{
			var viralIsOnBoard = false;
			var viralFactoryIsOnBoard = false;
			for (int i=0; i<board.count; i++)
			{
				if (!itemHelper.IsStopDestroying(i))
				{
					var item = board.GetItemAt(LayerId.Items, i);
					if (item.HasComponent(CId.Viral))
					{
						if (item.HasComponent(CId.Factory))
						{
							viralFactoryIsOnBoard = true;
						}
						else
						{
							viralIsOnBoard = true;
						}
					}
					// Only a plain viral ends the scan early; a factory alone lets the scan keep
					// looking for one.
					if (viralIsOnBoard)
					{
						break;
					}
				}

			}
			// With only a factory on the board the counter alternates: 0 becomes 1 without
			// spreading, then 1 triggers a spread and resets to 0.
			if (viralIsOnBoard || (viralFactoryIsOnBoard && viralSpread.movesWithoutSpread > 0))
			{
				viralSpread.isSpreading = true;
				viralSpread.movesWithoutSpread = 0;
			}
			else if (viralFactoryIsOnBoard)
			{
				viralSpread.movesWithoutSpread++;
			}
		}
	}
}
