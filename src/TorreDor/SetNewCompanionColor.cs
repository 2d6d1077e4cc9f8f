/*
 * Chooses the companion's current color. It starts from a random round color as the fallback. If
 * the level has color winning conditions, it draws from the colors of those conditions. Otherwise
 * it draws from the distinct colors on the board.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor
{
	public class SetNewCompanionColor : Command
	{
		[Inject] public ICompanion companion { get; set; }
		[Inject] public IBoard board { get; set; }
		[Inject] public ILevel level { get; set; }
		[Inject] public IColors colors { get; set; }
		[Inject] public IRound round { get; set; }

		public override void Execute()
		{
			ColorId bannedColor = round.GetRandomColor(false);
			// Colors from all conditions are concatenated without removing duplicates, so a color
			// listed by several conditions appears several times among the options.
			if (level.colorWinningConditions.Count > 0)
			{
				IList<ColorId> options = new List<ColorId>();

				for (int i = 0; i < level.colorWinningConditions.Count; i++)
				{
					IList<ColorId> colors = level.colorWinningConditions[i].colors;
					for (int j = 0; j < colors.Count; j++)
					{
						options.Add(colors[j]);
					}
				}

				bannedColor = options.Random();
			}
			else
			{
				IList<ColorId> options = new List<ColorId>();
				foreach(Entity entity in board.FindItemsWithComponent(LayerId.Items, CId.ItemColor))
				{
					ColorId colorId = entity.GetComponent<ItemColor>(CId.ItemColor).id;
					if(!options.Contains(colorId))
					{
						options.Add(colorId);
					}
				}

				// With no colored items on the board, the random round color picked first is kept.
				if (options.Count > 0)
				{
					bannedColor = options.Random();
				}
			}

			companion.currentColor = bannedColor;
		}
	}
}
