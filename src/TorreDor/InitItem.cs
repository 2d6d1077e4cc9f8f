/*
 * Turns a one-character item code into a configured entity by calling the matching item factory
 * method. Many branches pass through the options' initFromLevelData and hitpoints. Others read
 * extra per-cell data (color, direction, option) from the level's "items" layer, at the cell's
 * grid position shifted by the board's scroll offset. A code that matches no case leaves the
 * entity as it was.
 */
using strange.extensions.command.impl;

using Entitas;

namespace TorreDor
{
	public class InitItem : Command
	{
		[Inject]
		public Entity item { get; set; }

		[Inject]
		public string type { get; set; }

		[Inject]
		public int index { get; set; }

		[Inject]
		public InitItemOptionsVO options { get; set; }
		
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public ILevel level { get; set; }

		[Inject]
		public IColors colors { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		public override void Execute()
		{
			// These defaults reach the factory only through the branches that assign them first.
			ColorId colorId = ColorId.None;
			int direction = 0;

			switch (type)
			{
				// G 胶水
				case "G": itemFactory.InitGlue(item, index); break;
				// = 每个匹配减少HP的物体
				case "=": itemFactory.InitLayeredItem(item, index, options.initFromLevelData, options.hitpoints); break;
				// d 一个匹配减少2个HP的层
				case "d": itemFactory.InitDirtGem(item, index, options.initFromLevelData, options.hitpoints); break;
				// ! 容易下滑
				case "!": itemFactory.InitDroppingItem(item, index, ItemTypeId.Drop1); break;
				// | 很容易下滑
				case "|": itemFactory.InitDroppingItem(item, index, ItemTypeId.Drop2); break;
				// : 每个动作向下移动
				case ":": itemFactory.InitDroppingItem(item, index, ItemTypeId.Drop3); break;
				// M 空的但会吸 item
				case "M": itemFactory.InitEventDroppingItem(item, index, ItemTypeId.EventDrop1); break;
				// t 藏宝箱1
				case "t":
					{
						// Treasure box data is keyed by the level number minus one, so level 1
						// looks up key 0. If no entry exists, the error is logged and the break
						// leaves the switch, so no item is created for this cell.
						int levelId1 = level.levelNum - 1;
						if (!TreasureBoxConstants.treasureBoxMap.ContainsKey(levelId1))
						{
							UnityEngine.Debug.LogError("1 " + "not find treasure data see 'TreasureBoxConstants.treasureBoxMap', level id=" + levelId1);
							break;
						}

						// The "t", "p" and "q" boxes take their drop counts from slots 2, 1 and 0
						// of the level's entry, in that order. Each also passes its own
						// ItemTypeId.
						int dropcont = TreasureBoxConstants.treasureBoxMap[levelId1][2];
						itemFactory.InitTreasureBoxDroppingItem(item, index, dropcont, ItemTypeId.TreasureBoxDrop1);
					}
					break;
				// p 藏宝箱2
				case "p":
					{
						int levelId2 = level.levelNum - 1;
						if (!TreasureBoxConstants.treasureBoxMap.ContainsKey(levelId2))
						{
							UnityEngine.Debug.LogError("2 " + "not find treasure data see 'TreasureBoxConstants.treasureBoxMap', level id=" + levelId2);
							break;
						}

						int dropcont = TreasureBoxConstants.treasureBoxMap[levelId2][1];
						itemFactory.InitTreasureBoxDroppingItem(item, index, dropcont, ItemTypeId.TreasureBoxDrop2);
					}
					break;
				// q 藏宝箱3
				case "q":
					{
						int levelId3 = level.levelNum - 1;
						if (!TreasureBoxConstants.treasureBoxMap.ContainsKey(levelId3))
						{
							UnityEngine.Debug.LogError("3 " + "not find treasure data see 'TreasureBoxConstants.treasureBoxMap', level id=" + levelId3);
							break;
						}

						int dropcont = TreasureBoxConstants.treasureBoxMap[levelId3][0];
						itemFactory.InitTreasureBoxDroppingItem(item, index, dropcont, ItemTypeId.TreasureBoxDrop3);
					}
					break;
				// V virus
				case "V": itemFactory.InitViralItem(item, index); break;
				// W virus factory
				case "W": itemFactory.InitViralFactoryItem(item, index); break;
				// o 插入性能工厂物
				case "o": itemFactory.InitEmptyItem(item, index, LayerId.Items); break;
				// b 炸弹
				case "b": itemFactory.InitBomb(item, index); break;
				// s 无限弹药
				case "s": itemFactory.InitBullet(item, index); break;
				// r 彩虹
				case "r": itemFactory.InitRainbow(item, index); break;
				// Y 
				case "Y": itemFactory.InitRainBomb(item, index); break;
				// X 
				case "X": itemFactory.InitRainBullet(item, index); break;
				// S 
				case "S": itemFactory.InitBulletStar(item, index); break;
				// Z 
				case "Z": itemFactory.InitBulletBomb(item, index); break;
				// B 双爆炸物
				case "B": itemFactory.InitDoubleBomb(item, index); break;
				// R 双彩虹弹
				case "R": itemFactory.InitDoubleRainbow(item, index); break;
				// < 
				case "<": itemFactory.InitSkillBomb(item, index); break;
				// #
				case "#": itemFactory.InitSkillBomb(item, index); break;
				// >
				case ">": itemFactory.InitSkillCrossLine(item, index); break;
				// /
				case "/": itemFactory.InitSkillDoubleBomb(item, index); break;
				// c
				case "c": colorId = (ColorId)(options.initFromLevelData ? (int)GetColorId() : (int)ColorId.Random); itemFactory.InitClimber(item, index, colorId); break;
				// $
				case "$": itemFactory.InitBoss(item, index); break;
				// %
				case "%": itemFactory.InitBossPart(item, index); break;
				// ￥
				case "￥": itemFactory.InitTreasureBox(item, index); break;
				// E
				case "E": itemFactory.InitTreasureBoxPart(item, index); break;
				// w
				case "w": itemFactory.InitWheel(item, index, options.initFromLevelData, 6); break;
				// n
				case "n": itemFactory.InitSnake(item, index); break;
				// C
				case "C": itemFactory.InitCannon(item, index, true); break;
				// K
				case "K": itemFactory.InitCannon(item, index, false); break;
				// g
				case "g": colorId = GetColorId(); direction = GetDirection(); itemFactory.InitCannonGem(item, index, colorId, direction); break;
				// Q
				case "Q": colorId = GetColorId(); itemFactory.InitQuestionGem(item, index, colorId); break;
				// i Icannon
				case "i": itemFactory.InitIcanItem(item, index, options.initFromLevelData, options.hitpoints); break;
				// T 石头
				case "T": itemFactory.InitStone(item, index); break;
				// U 石头bomb
				case "U": itemFactory.InitStoneBomb(item, index); break;
				// f cleaner 垂直
				case "f": direction = GetOptionDirection(); itemFactory.InitCleaner(item, index, false, direction); break;
				// e cleaner 水平
				case "e": direction = GetOptionDirection(); itemFactory.InitCleaner(item, index, true, direction); break;
				// y key 钥匙
				case "y": colorId = GetColorId(); itemFactory.InitKey(item, index, colorId); break;
				// H走了可以加步
				case "H": itemFactory.InitAddMoves(item, index, options.hitpoints, options.initFromLevelData); break;
				// D 计时的炸弹，3s
				case "D": itemFactory.InitCountDownStoneBomb(item, index, "a", options.hitpoints); break;
				// F 计时的炸弹，6s
				case "F": itemFactory.InitCountDownStoneBomb(item, index, "b", options.hitpoints); break;
				// I 计时的炸弹，9s
				case "I": itemFactory.InitCountDownStoneBomb(item, index, "c", options.hitpoints); break;
				// h 计时的炸弹，12s
				case "h": itemFactory.InitCountDownStoneBomb(item, index, "e", options.hitpoints); break;
				// j 计时的炸弹，15s
				case "j": itemFactory.InitCountDownStoneBomb(item, index, "d", options.hitpoints); break;
				// J 
				case "J": itemFactory.InitElementBottle(item, index, options.initFromLevelData); break;
				// Built from level data, a normal gem takes the color from the cell's "colors"
				// entry, which can still be ColorId.Random when that entry is "?". Any other build
				// passes ColorId.Random directly.
				case "*":
					colorId = (ColorId)(options.initFromLevelData ? (int)GetColorId() : (int)ColorId.Random); // ColorId.Random, -> numColors

					itemFactory.InitNormalGem(item, index, colorId);
					break;
				case "-": itemFactory.InitWindowGem(item, index); break;
				// "+" is the item code InitBoardItemStack uses for invisible cells, so hidden
				// cells get a blocking gem.
				case "+": itemFactory.InitBlockingGem(item, index); break;
			}
		}

		/// <summary>
		/// An entry of "?" means unspecified and yields ColorId.Random. Any other entry is prefixed
		/// with "Color" before lookup, so an entry "2" looks up "Color2".
		/// </summary>
		ColorId GetColorId()
		{
			int x = board.GetGridX(index);
			int y = board.GetGridY(index) + board.scrollOffset;
			string colorName = level.GetFromLayer("items", "colors", x, y);

			if (colorName != "?")
				return colors.GetColorId( "Color" + colorName );

			return ColorId.Random;
		}

		/// <summary>
		/// Reads the cell's "options" entry as an integer, and "?" yields 7. int.Parse throws on
		/// non-numeric text. A null entry is not "?", so it also reaches int.Parse, which throws.
		/// </summary>
		int GetOptionDirection()
		{
			int x = board.GetGridX( index );
			int y = board.GetGridY( index ) + board.scrollOffset;
			string strOption = level.GetFromLayer( "items", "options", x, y );

			if ( strOption != "?" )
				return int.Parse( strOption );

			return 7;
		}

		/// <summary>
		/// Follows the same scheme as GetOptionDirection but parses the "colors" entry. For "g"
		/// cannon gems, that one entry feeds both GetColorId and this direction.
		/// </summary>
		int GetDirection()
		{
			int x = board.GetGridX( index );
			int y = board.GetGridY( index ) + board.scrollOffset;
			string direction = level.GetFromLayer( "items", "colors", x, y );

			if ( direction != "?" )
				return int.Parse( direction );

			return 7;
		}
	}
}
