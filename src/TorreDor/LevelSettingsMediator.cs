/*
 * Loads the current level from the level list into the settings form and writes the form back into
 * that same level object on save, either in place or into a clone under a new id. Static tables
 * fix the rows for spawn limits, item goals and skill goals. Each Init method adds rows by index,
 * and the matching Save method reads the same indices back, so a table's order ties a row to its
 * key. Save methods clear a level collection before refilling it from the form. The two calculate
 * handlers save, dispatch the objective update, may recompute the one-star minimum, then reload
 * the form.
 */
using System.Collections.Generic;
using System;
namespace TorreDor
{
	public class LevelSettingsMediator : ManagedMediator<ILevelSettingsView>
	{
		[Inject] public ILevelList levelList { get;set; }
		[Inject] public IColors colors {get;set;}
		[Inject] public CalculateObjectiveHitpointsSignal calculateObjectiveHitpoints {get;set;}
		[Inject] public UpdateItemObjectiveSettingsSignal updateItemObjectiveSettings {get;set;}
		[Inject] public ISettings settings {get;set;}
		[Inject] public IGameConfig gameConfig {get;set;}
		[Inject] public SaveLevelSettingsSignal saveLevelSettingsSignal {get;set;}
		[Inject] public ElementBottleSettingsSignal elementBottleSettingsSignal {get;set;}
		[Inject] public UpdateItemObjectiveSettingsSignal updateItemObjectives {get;set;}

		/// <summary>
		/// Display-only entry for the boss dropdown; it is never stored, because saving turns it
		/// into an empty bossName.
		/// </summary>
		const string NO_BOSS_STRING = "No boss";

		/// <summary>
		/// Pairs an item type with the sprite shown on its goal row; keeping these in a list gives
		/// each row a fixed index that Init and Save share.
		/// </summary>
		struct ItemSpritePair
		{
			public ItemTypeId typeId;
			public string spriteId;
		}

		/// <summary>
		/// Position in this list is the skill goal row index used by both AddSkillObjective and
		/// GetSkillObjective; a companion not listed here gets no row, and its goal is dropped on
		/// save because SaveSkillObjectives clears the dictionary first.
		/// </summary>
		static List<CompanionTypeId> _skillObjectives = new List<CompanionTypeId>()
		{
			CompanionTypeId.ColorChanger,
			CompanionTypeId.ColorCollect,
			CompanionTypeId.InstaBomb,
			CompanionTypeId.Magneto,
			CompanionTypeId.ColumnBurster,
			CompanionTypeId.ColorLimiter,
			CompanionTypeId.StarDroid,
			CompanionTypeId.BombClassic,
			CompanionTypeId.RowBurster,
			CompanionTypeId.Snake,
			CompanionTypeId.S_ActivateBomb,
			CompanionTypeId.S_ReplaceBomb,
			CompanionTypeId.S_ReplaceBomb_R3_S3,
			CompanionTypeId.S_ActovateDoubleBomb,
			CompanionTypeId.S_ReplaceDoubleBomb,
			CompanionTypeId.S_ActivateLine,
			CompanionTypeId.S_ReplaceLine,
			CompanionTypeId.S_ReplaceLine_S3,
			CompanionTypeId.S_ActivateCrossLine,
			CompanionTypeId.S_ReplaceCrossLine,
			CompanionTypeId.S_ReplaceTriLine,
			CompanionTypeId.S_ReplaceRainBomb,
			CompanionTypeId.S_ReplaceRainBomb_R,
			CompanionTypeId.S_ReplaceCliber,
			CompanionTypeId.S_ActivateForceBomb,
			CompanionTypeId.S_ActivateForceRowBullet,
			CompanionTypeId.S_ActivateRocket,
			CompanionTypeId.S_ActivateCannon_R,
			CompanionTypeId.S_ReplaceLine_RS,
		};

		/// <summary>
		/// Position here is the item goal row index. Only these types can be item goals, since
		/// SaveItemObjectives clears typeWinningConditions and refills it from these rows alone.
		/// </summary>
		static IList<ItemSpritePair> _typeSpriteMap = new List<ItemSpritePair>
		{
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Layered,
				spriteId = "layer_2",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Caged,
				spriteId = "caged_"+1,
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Creator,
				spriteId = "creator_"+1,
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Drop1,
				spriteId = "diamond1",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Drop2,
				spriteId = "diamond2",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Drop3,
				spriteId = "diamond3",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Dirt,
				spriteId = "dirt_"+1,
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Wheel,
				spriteId = "Wheel_6Gem",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Viral,
				spriteId = "chocolate",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Climber,
				spriteId = "Climber_Blue",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.CannonGem,
				spriteId = "cannon_gem_lightblue_"+1,
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Bomb,
				spriteId = "bomb",
			},
			new ItemSpritePair()
			{
				typeId = ItemTypeId.Bullet,
				spriteId = "bullet",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.BulletBomb,
				spriteId = "bulletbomb",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.BulletStar,
				spriteId = "bulletstar",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.DoubleBomb,
				spriteId = "doublebomb",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.DoubleRainbow,
				spriteId = "doublerainbow",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.RainBomb,
				spriteId = "rainbomb",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.Rainbow,
				spriteId = "rainbow",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.RainBullet,
				spriteId = "rainbullet",
			},

			new ItemSpritePair()
			{
				typeId = ItemTypeId.Tape,
				spriteId = "tape_"+1,
			}
		};

		/// <summary>
		/// Keys are the strings stored in the level's spawn dictionaries: an enum name, optionally
		/// with a suffix. Values are row sprites. This one map drives three row sets: spawn
		/// percentages, per-item minimum and per-item maximum. Each Init and Save loop enumerates
		/// this same dictionary and counts i in step, so row i stands for the same key in both.
		/// </summary>
		static IDictionary<string, string> _itemSpriteMap = new Dictionary<string, string>
		{
			{ItemTypeId.Dirt+"_1", "dirt_"+1},
			{ItemTypeId.Dirt+"_2", "dirt_"+2},
			{ItemTypeId.Dirt+"_3", "dirt_"+3},
			{ItemTypeId.Dirt+"_4", "dirt_"+4},
			{ItemTypeId.Dirt+"_5", "dirt_"+5},

			{ItemTypeId.CannonGem.ToString(), "cannon_gem_lightblue_"+1},

			{ItemTypeId.Question.ToString(), "question_blue"},

			{ItemTypeId.Key+"_0", "key_lightblue"},
			{ItemTypeId.Key+"_1", "key_pink"},
			{ItemTypeId.Key+"_2", "key_yellow"},
			{ItemTypeId.Key+"_3", "key_red"},
			{ItemTypeId.Key+"_4", "key_blue"},
			{ItemTypeId.Key+"_5", "key_green"},
		};

		/// <summary>
		/// Keys for the total minimum and total maximum rows, stored in itemTotalSpawnMin and
		/// itemTotalSpawnMax.
		/// </summary>
		static IDictionary<string, string> _itemTotalSpriteMap = new Dictionary<string, string>
		{
			{ItemTypeId.Key.ToString(), "key_lightblue"},
		};

		/// <summary>
		/// Subscribes to the save and bottle signals and to the view's events; TearDown must remove
		/// exactly the same handlers, or they keep firing after this mediator is gone.
		/// </summary>
		protected override void WireUp()
		{
			saveLevelSettingsSignal.AddListener(SaveSettings);
			elementBottleSettingsSignal.AddListener(ElementBottleSettings);
			view.onClose += OnClose;
			view.onCalculateMasteryValues += OnCalculateMasteryValues;
			view.onCalculateObjectiveValues += OnCalculateObjectiveValues;
		}

		protected override void TearDown()
		{
			saveLevelSettingsSignal.RemoveListener(SaveSettings);
			elementBottleSettingsSignal.RemoveListener(ElementBottleSettings);
			view.onClose -= OnClose;
			view.onCalculateMasteryValues -= OnCalculateMasteryValues;
			view.onCalculateObjectiveValues -= OnCalculateObjectiveValues;
		}

		/// <summary>
		/// Activates and refreshes the view object before Init, because Init writes into the view
		/// and starts with view.Reset.
		/// </summary>
		public override void RefreshView()
		{
			var wireableView = (WireableView)_managedView.currentView;
			wireableView.gameObject.SetActive(true);
			wireableView.Refresh();

			Init();
		}

		protected override void OnHide()
		{
			((WireableView)_managedView.currentView).gameObject.SetActive(false);
			worldMapDragSignal.Dispatch();
		}

		/// <summary>
		/// Reads levelList.level at call time, so the form always shows whichever level is current;
		/// copyLevel is reset each load, so a copy choice never carries over to the next save.
		/// </summary>
		void Init()
		{
			view.Reset();

			var level = levelList.level;
			view.title = level.name;
			view.levelNum = level.levelNum.ToString();
			view.copyLevel = false;

			view.selectedCompanion = (int)level.companionType;
			view.companionCharge = level.companionRequiredCharge;
			view.moves = level.maxMoves;
			view.acsMin = level.acsMin;
			view.acsMax = level.acsMax;

			// TryGetValue leaves 0 when the level has no Climber entry, and saving removes the
			// entry when the field is 0, so 0 and absent mean the same thing.
			int amountClimbers;
			level.ensureItems.TryGetValue(ItemTypeId.Climber, out amountClimbers);
			view.amountClimbers = amountClimbers;

			InitStarThresholds();
			InitSpawningRatios();
			InitSpawningItemMin();
			InitSpawingItemMax();
			InitSpawningItemTotalMin();
			InitSpawningItemTotalMax();
			InitColorObjectives();
			InitItemObjectives();
			InitMoveOverObjective();
			InitSkillObjectives();
			InitScoreObjectives();
			InitMovesOver();
			InitSuperGemHandling();
			InitColorOrder();
			InitBoss();
		}

		/// <summary>
		/// The boss list always starts with the no-boss entry, followed by the configured boss
		/// names; an empty bossName selects that entry. An empty spawningSetName falls back to the
		/// first available set, or to an empty string when there are none.
		/// </summary>
		void InitBoss()
		{
			var bosses = new List<string>{ NO_BOSS_STRING };
			foreach (var bossData in gameConfig.bosses) {
					bosses.Add(bossData.name);
			}

			var level = levelList.level;
			view.availableBossNames = bosses;
			view.selectedBossName = !string.IsNullOrEmpty(level.bossName) ? level.bossName : NO_BOSS_STRING;

			var spawningSets = gameConfig.availableSpawningSets;
			view.availableSpawningSetNames = spawningSets;
			view.selectedSpawningSetName = !string.IsNullOrEmpty (level.spawningSetName) ? level.spawningSetName : (spawningSets.Count > 0 ? spawningSets[0] : "");
		}

		void InitStarThresholds()
		{
			var level = levelList.level;
			view.starThresholds = level.starThresholds;
		}

		void OnClose()
		{
			view.Reset();
		}

		void ElementBottleSettings(int index)
		{
			view.SetElementBottleShow(index);
		}

		/// <summary>
		/// Writes every form field into levelList.level in place before deciding whether to copy,
		/// so in copy mode the original level also receives the edited values and the clone starts
		/// from them.
		/// </summary>
		void SaveSettings()
		{
			var level = levelList.level;

			level.name = view.title;
			level.companionType = (CompanionTypeId)view.selectedCompanion;
			level.companionRequiredCharge = view.companionCharge;
			level.maxMoves = view.moves;
			level.acsMin = view.acsMin;
			level.acsMax = view.acsMax;
			level.starThresholds = view.starThresholds;

			// Turns the no-boss display entry back into an empty string, the form InitBoss reads
			// as no boss.
			level.bossName = view.selectedBossName != NO_BOSS_STRING ? view.selectedBossName : "";
			level.spawningSetName = view.selectedSpawningSetName;

			if (view.amountClimbers > 0)
			{
				level.ensureItems[ItemTypeId.Climber] = view.amountClimbers;
			}
			else
			{
				level.ensureItems.Remove(ItemTypeId.Climber);
			}

			SaveSpawningRatios();
			SaveSpawingItemMin();
			SaveSpawingItemMax();
			SaveSpawingItemTotalMax();
			SaveSpawingItemTotalMin();
			SaveColorObjectives();
			SaveItemObjectives();
			SaveSkillObjectives();
			SaveScoreObjectives();
			SaveMovesOverObjectives();
			SaveSuperGemHandling();
			SaveColorOrder();

			// Level numbers are 1-based and list indices 0-based: levelNum 12 selects index 11.
			// Int32.Parse throws on non-numeric text, and by then the fields above are already
			// written.
			if (!view.copyLevel)
			{
				level.levelNum = Int32.Parse(view.levelNum);
				levelList.SetLevel(level);
				levelList.currentLevelIndex = level.levelNum - 1;
				updateItemObjectives.Dispatch(false);
			}
			else
			{
				// copy levelsettings to new level with new id
				ILevel newLevel = level.Clone ();
				// The clone gets a fresh id and the form's level number, while the original keeps
				// its old levelNum.
				newLevel.id = CreateNewLevelId();
				newLevel.levelNum = Int32.Parse(view.levelNum);
				levelList.SetLevel (newLevel);
				// select new copied level 
				levelList.currentLevelIndex = newLevel.levelNum - 1;
				// Selects the copy and dispatches so it is updated, then reselects the original
				// and dispatches again, which leaves the original as the current level.
				updateItemObjectives.Dispatch(false);
				// select the original level again
				levelList.currentLevelIndex = level.levelNum - 1;
				updateItemObjectives.Dispatch(false);
			}
		}


		/// <summary>
		/// Collects every existing level id and draws GUIDs in "N" format (32 hex digits, no
		/// hyphens) until one is not already used; the loop normally runs once.
		/// </summary>
		protected string CreateNewLevelId()
		{
			var ids = new List<string> ();
			for (int i = 0, max = levelList.levels.Count; i < max; i++)
			{
				var newLevel = levelList.levels [i];
				ids.Add (newLevel.id);
			}
			var newId = "";
			do {
				newId = System.Guid.NewGuid().ToString("N");
			} while(ids.Contains (newId));

			return newId;
		}

		/// <summary>
		/// A key missing from itemSpawnMin shows as 0, because TryGetValue leaves minAmount at its
		/// default.
		/// </summary>
		void InitSpawningItemMin()
		{
			var level = levelList.level;
			int i = 0;

			foreach (var spawn in _itemSpriteMap)
			{
				var key = spawn.Key;
				var spriteId = spawn.Value;

				int minAmount = 0;
				level.itemSpawnMin.TryGetValue(key, out minAmount);

				view.AddMinSpawnRatio(i, spriteId, minAmount, key);

				i++;
			}
		}

		/// <summary>
		/// Same pattern as the per-item minimum, but over the total map and the level's
		/// itemTotalSpawnMin.
		/// </summary>
		void InitSpawningItemTotalMin()
		{
			var level = levelList.level;
			int i = 0;

			foreach (var spawn in _itemTotalSpriteMap)
			{
				var key = spawn.Key;
				var spriteId = spawn.Value;

				int minAmount = 0;
				level.itemTotalSpawnMin.TryGetValue (key, out minAmount);

				view.AddTotalMinSpawnRation(i, spriteId, minAmount, key);

				i++;
			}
		}

		void InitSpawningItemTotalMax()
		{
			var level = levelList.level;
			int i = 0;

			foreach (var spawn in _itemTotalSpriteMap)
			{
				var key = spawn.Key;
				var spriteId = spawn.Value;

				int maxAmount = 0;
				level.itemTotalSpawnMax.TryGetValue (key, out maxAmount);

				view.AddTotalMaxSpawnRatio(i, spriteId, maxAmount, key);

				i++;
			}
		}

		void InitSpawingItemMax()
		{
			var level = levelList.level;
			int i = 0;

			foreach (var spawn in _itemSpriteMap)
			{
				var key = spawn.Key;
				var spriteId = spawn.Value;

				int maxAmount = 0;
				level.itemSpawnMax.TryGetValue(key, out maxAmount);

				view.AddMaxSpawnRatio(i, spriteId, maxAmount, key);

				i++;
			}
		}

		/// <summary>
		/// Every key in the map is written, zeros included, so after a save this dictionary holds
		/// exactly one entry per map key. Item and skill goals differ: they store only positive
		/// amounts.
		/// </summary>
		void SaveSpawingItemMin()
		{
			var level = levelList.level;

			level.itemSpawnMin.Clear();

			int i = 0;
			foreach (var spawn in _itemSpriteMap)
			{
				var key = spawn.Key;

				var minAmount = view.GetSpawnItemMin(i);

				level.itemSpawnMin[key] = minAmount;

				i++;
			}
		}

		void SaveSpawingItemMax()
		{
			var level = levelList.level;

			level.itemSpawnMax.Clear();

			int i = 0;
			foreach (var spawn in _itemSpriteMap)
			{
				var key = spawn.Key;

				var maxAmount = view.GetSpawnItemMax(i);

				level.itemSpawnMax[key] = maxAmount;

				i++;
			}
		}

		void SaveSpawingItemTotalMin()
		{
			var level = levelList.level;

			level.itemTotalSpawnMin.Clear ();

			int i = 0;
			foreach (var spawn in _itemTotalSpriteMap)
			{
				var key = spawn.Key;

				var minAmount = view.GetSpawnTotalItemMin(i);

				level.itemTotalSpawnMin [key] = minAmount;

				i++;
			}
		}

		void SaveSpawingItemTotalMax()
		{
			var level = levelList.level;

			level.itemTotalSpawnMax.Clear ();

			int i = 0;
			foreach (var spawn in _itemTotalSpriteMap)
			{
				var key = spawn.Key;

				var maxAmount = view.GetSpawnTotalItemMax(i);

				level.itemTotalSpawnMax [key] = maxAmount;

				i++;
			}
		}

		/// <summary>
		/// Percentage rows use the same _itemSpriteMap keys through AddDirtSpawnRatio, so they
		/// cover the key and cannon entries too, not only the dirt ones.
		/// </summary>
		void InitSpawningRatios()
		{
			var level = levelList.level;
			int i = 0;

			foreach (var spawn in _itemSpriteMap)
			{
				var key = spawn.Key;
				var spriteId = spawn.Value;

				int ratio = 0;
				level.itemSpawnPercentages.TryGetValue(key, out ratio);

				view.AddDirtSpawnRatio(i, spriteId, ratio, key);

				i++;
			}
		}

		void SaveSpawningRatios()
		{
			var level = levelList.level;

			level.itemSpawnPercentages.Clear();

			int i = 0;
			foreach (var spawn in _itemSpriteMap)
			{
				var key = spawn.Key;

				var ratio = view.GetDirtSpawnRatio(i);

				level.itemSpawnPercentages[key] = ratio;

				i++;
			}
		}

		/// <summary>
		/// Each condition holds one or more colours and one total. Walking its colours from last to
		/// first, every colour after the first gets 1 and the first gets the rest. For example,
		/// [Red, Blue, Green] with amount 10 gives Green 1, Blue 1, Red 8, and it turns
		/// combinedColors on. Values are keyed by the colour's index in allColors.
		/// </summary>
		void InitColorObjectives()
		{
			var level = levelList.level;
			var colors = this.colors.allColors;
			var colorWinningConditions = level.colorWinningConditions;

			bool combinedColors = false;

			Dictionary<int, int> ratioMap = new Dictionary<int, int> ();
			foreach (ColorWinningCondition colorWinningCondition in colorWinningConditions)
			{
				IList<ColorId> combinedIDs = colorWinningCondition.colors;
				int amount = colorWinningCondition.amount;

				int amountForColor = 0;
				for (int i = combinedIDs.Count - 1; i >= 0; i--)
				{
					if (i == 0)
					{
						amountForColor = amount;
					}
					else
					{
						combinedColors = true;
						amountForColor = 1;
						amount -= amountForColor;
					}

					int index = colors.IndexOf(combinedIDs[i]);
					ratioMap.Add(index, amountForColor);
				}
			}
			view.combinedColors = combinedColors;

			for (int index = 0, max = colors.Count; index < max; index++)
			{
				var color = colors[index];
				var colorSpriteId = this.colors.GetSpriteId(color);

				int ratio = 0;
				ratioMap.TryGetValue(index, out ratio);

				view.AddColorObjective(index, colorSpriteId, ratio, color);
			}
		}

		/// <summary>
		/// With combinedColors on, every colour whose value is positive goes into one condition
		/// whose amount is their sum, so the 8, 1, 1 example saves back as one condition of 10.
		/// With it off, each positive colour gets its own condition.
		/// </summary>
		void SaveColorObjectives()
		{
			var level = levelList.level;
			var colors = this.colors.allColors;

			level.colorWinningConditions.Clear();

			ColorWinningCondition winningCondition = null;

			if (view.combinedColors)
			{
				winningCondition = new ColorWinningCondition ();
				winningCondition.colors = new List<ColorId>();
				level.colorWinningConditions.Add (winningCondition);
			}

			for (int index = 0, max = colors.Count; index < max; index++)
			{
				var color = colors[index];
				var colorObjective = view.GetColorObjective(index);

				if (colorObjective > 0)
				{
					if (view.combinedColors)
					{
						winningCondition.colors.Add(color);
						winningCondition.amount += colorObjective;
					}
					else
					{
						winningCondition = new ColorWinningCondition ();
						winningCondition.colors = new List<ColorId>{ color };
						winningCondition.amount = colorObjective;
						level.colorWinningConditions.Add (winningCondition);
					}
				}
			}
		}

		void InitItemObjectives()
		{
			var level = levelList.level;

			for (int index = 0; index < _typeSpriteMap.Count; index++)
			{
				var typeSprite = _typeSpriteMap[index];

				int amount = 0;
				level.typeWinningConditions.TryGetValue(typeSprite.typeId, out amount);

				view.AddItemObjective(index, typeSprite.spriteId, amount, typeSprite.typeId);
			}
		}

		/// <summary>
		/// Only positive amounts are stored, so setting a row to 0 removes that goal.
		/// </summary>
		void SaveItemObjectives()
		{
			var level = levelList.level;

			level.typeWinningConditions.Clear();

			for (int index = 0; index < _typeSpriteMap.Count; index++)
			{
				var amount = view.GetItemObjective(index);

				if (amount > 0)
				{
					var typeSprite = _typeSpriteMap[index];
					level.typeWinningConditions[typeSprite.typeId] = amount;
				}
			}
		}

		/// <summary>
		/// Each row is labelled with the companion enum's name and filled from
		/// skillWinningConditions by that enum value.
		/// </summary>
		void InitSkillObjectives()
		{
			int amount = 0;
			var level = levelList.level;

			for (int i = 0; i < _skillObjectives.Count; i++)
			{
				var skillName = _skillObjectives[i];
				level.skillWinningConditions.TryGetValue(skillName, out amount);

				view.AddSkillObjective(i, skillName.ToString(), amount);
			}
		}

		/// <summary>
		/// Only positive amounts are stored; a row at 0 removes that skill goal.
		/// </summary>
		void SaveSkillObjectives()
		{
			var level = levelList.level;
			level.skillWinningConditions.Clear();

			for (int i = 0; i < _skillObjectives.Count; i++)
			{
				var amount = view.GetSkillObjective(i);

				if (amount > 0)
				{
					var skillName = _skillObjectives[i];
					level.skillWinningConditions[skillName] = amount;
				}
			}
		}

		void InitScoreObjectives()
		{
			var level = levelList.level;
			view.minScore = level.minScoreWinningCondition;
		}

		void InitMovesOver()
		{
			var level = levelList.level;
			view.movesOver = level.movesOver;
		}

		void InitMoveOverObjective()
		{
			var level = levelList.level;
			view.movesOver = level.movesOver;
		}

		void SaveScoreObjectives()
		{
			levelList.level.minScoreWinningCondition = view.minScore;
		}

		void SaveMovesOverObjectives()
		{
			levelList.level.movesOver = view.movesOver;
		}

		/// <summary>
		/// Each checkbox is the inverse of membership in preventItems: ticked means the type is not
		/// prevented.
		/// </summary>
		void InitSuperGemHandling()
		{
			var level = levelList.level;

			view.merging = level.superMergingEnabled;
			view.bombs = !level.preventItems.Contains(ItemTypeId.Bomb);
			view.bullets = !level.preventItems.Contains(ItemTypeId.Bullet);
			view.rainbows = !level.preventItems.Contains(ItemTypeId.Rainbow);
		}

		void SaveSuperGemHandling()
		{
			var level = levelList.level;

			level.superMergingEnabled = view.merging;

			// preventItems is cleared and refilled from these three checkboxes alone, so any other
			// type in that list is removed on save.
			level.preventItems.Clear();

			if (!view.bombs)
			{
				level.preventItems.Add(ItemTypeId.Bomb);
			}
			if (!view.bullets)
			{
				level.preventItems.Add(ItemTypeId.Bullet);
			}
			if (!view.rainbows)
			{
				level.preventItems.Add(ItemTypeId.Rainbow);
			}
		}

		/// <summary>
		/// A colour's order is its position in colorSpawningOrder, or -1 when it is absent. For
		/// example, [Blue, Red] shows Blue 0, Red 1 and every other colour -1.
		/// </summary>
		void InitColorOrder()
		{
			var level = levelList.level;

			var colors = this.colors.allColors;

			int index = 0;
			foreach (var color in colors)
			{
				var colorSpriteId = this.colors.GetSpriteId(color);

				int order = -1;
				if (level.colorSpawningOrder.Contains(color))
				{
					order = level.colorSpawningOrder.IndexOf (color);
				}

				view.AddColorOrder(index, colorSpriteId, order, color);

				index++;
			}
		}

		/// <summary>
		/// Maps each order number from the form to its colour, ignoring -1. If two colours share a
		/// number, the later one in allColors wins. The list is then rebuilt from 0 upward and
		/// stops at the first missing number. For example, Red 0, Blue 1, Green 3 saves only [Red,
		/// Blue].
		/// </summary>
		void SaveColorOrder()
		{
			var level = levelList.level;

			var colors = this.colors.allColors;

			level.colorSpawningOrder.Clear ();

			int index = 0;
			Dictionary<int, ColorId> sortMap = new Dictionary<int, ColorId> ();

			foreach (var spawnColor in colors)
			{
				var colorOrder = view.GetColorOrder(index);
				if (colorOrder > -1)
				{
					sortMap [colorOrder] = spawnColor;
				}

				index++;
			}

			index = 0;
			while (index < sortMap.Count)
			{
				if (!sortMap.ContainsKey (index))
				{
					break;
				}
				level.colorSpawningOrder.Add(sortMap [index]);
				index++;
			}
		}

		/// <summary>
		/// Saves first so the calculations read the form's current values. UpdateMinimumStars then
		/// changes level.starThresholds directly, and Init reloads the form to show the new values.
		/// </summary>
		void OnCalculateMasteryValues()
		{
			SaveSettings();
			updateItemObjectiveSettings.Dispatch(false);
			UpdateMinimumStars();
			Init ();
		}

		/// <summary>
		/// Same save, dispatch and reload sequence as the mastery handler, but it dispatches true
		/// and leaves the star thresholds unchanged.
		/// </summary>
		void OnCalculateObjectiveValues()
		{
			SaveSettings();
			updateItemObjectiveSettings.Dispatch(true);
			Init ();
		}

		/// <summary>
		/// Sums the goal counts for Drop1 to Drop3 and Dirt, and adds the hitpoints that
		/// calculateObjectiveHitpoints writes into the passed ReturnValue, with the Dirt goal taken
		/// out for that call. The total is multiplied by scoreObjectiveLayer. For example, Drop1 5
		/// and Dirt 20 with 30 hitpoints and a layer score of 100 gives 100 * (30 + 25) = 5500.
		/// </summary>
		int GetScoreForObjectives()
		{
			int scoreObjectives = 0;
			int amount;

			foreach (var kvp in levelList.level.typeWinningConditions)
			{
				var typeId = kvp.Key;
				var value = kvp.Value;

				if (typeId == ItemTypeId.Drop1 ||
					typeId == ItemTypeId.Drop2 ||
					typeId == ItemTypeId.Drop3 ||
					typeId == ItemTypeId.Dirt)
				{
					scoreObjectives += value;
				}
			}

			// Remove dirt from level while calculating objective hitpoints
			amount = 0;
			if (levelList.level.typeWinningConditions.TryGetValue(ItemTypeId.Dirt, out amount))
			{
				levelList.level.typeWinningConditions.Remove(ItemTypeId.Dirt);
			}
			var value2 = new ReturnValue<int>();
			calculateObjectiveHitpoints.Dispatch(value2);
			// Reset dirt
			if (amount > 0)
			{
				levelList.level.typeWinningConditions[ItemTypeId.Dirt] = amount;
			}

			return settings.scoreObjectiveLayer * (value2.value + scoreObjectives);
		}

		/// <summary>
		/// Takes the larger of two estimates. The combo estimate is comboMinLength² ×
		/// scoreComboItem × maxMoves. The colour estimate is the summed colour goal amounts ×
		/// comboMinLength × scoreComboItem. For example, length 3, item score 10 and 20 moves give
		/// 1800; a colour total of 50 gives 1500; the result is 1800.
		/// </summary>
		int GetScoreForGems()
		{
			var level = levelList.level;

			int comboScore = settings.comboMinLength * settings.comboMinLength * settings.scoreComboItem * level.maxMoves;
			int levelScoreWinningCondition = 0;

			foreach (var colorWinningCondition in level.colorWinningConditions)
			{
				levelScoreWinningCondition += colorWinningCondition.amount;
			}

			int itemValue = settings.comboMinLength * settings.scoreComboItem;
			int regularGemsItemValue = levelScoreWinningCondition * itemValue;

			return Math.Max(comboScore, regularGemsItemValue);
		}

		/// <summary>
		/// Pads the thresholds to three entries with zeros, then sets the first star to the
		/// objective score plus the gem score, rounded down to whole thousands: 5500 + 1800 = 7300
		/// becomes 7000. The second and third stars are raised to at least the star before them and
		/// are never lowered; entries past the third are left as they are.
		/// </summary>
		void UpdateMinimumStars()
		{
			var thresholds = levelList.level.starThresholds;
			for (int i = thresholds.Count; i < 3; i++)
				thresholds.Add(0);

			var scoreForObjectives = GetScoreForObjectives();
			var scoreForGems = GetScoreForGems();
			var value = (scoreForGems + scoreForObjectives);

			// Round 1 star minimum value down to thousands
			value = (value / 1000) * 1000;
			thresholds[0] = value;

			// Ensure thresholds are increasing
			for (int i = 1; i < 3; i++)
			{
				if (thresholds[i] < thresholds[i - 1])
				{
					thresholds[i] = thresholds[i - 1];
				}
			}
		}
	}
}
