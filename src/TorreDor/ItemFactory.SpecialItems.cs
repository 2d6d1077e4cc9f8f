/*
 * Builds concrete board items, covers and fields on an existing entity by composing components.
 * The InitCover, InitField and InitTutorial methods map a one-character level code to the matching
 * initialiser; a code they do not list leaves the entity untouched. Each initialiser stores the
 * entity and cell in the shared _item and _index fields and, in most cases, resets the entity. It
 * then adds a type, a board position on one layer, usually a screen position, the behaviour flag
 * components, scoring and a view prefab. Most also write a "types" serialization code, together
 * with hitpoints or colour where the item has them, which records the item in the level's own
 * codes.
 */
using System.Collections.Generic;
using Alsanor.Utils.Math;
using UnityEngine;
using Entitas;
namespace TorreDor
{
	public partial class ItemFactory : IItemFactory
	{
		/// <summary>
		/// Boost items only get a reset and a view. No board position or type is added, and _index
		/// keeps whatever value the previous item left.
		/// </summary>
		public void InitBoostItem (Entitas.Entity item)
		{
			_item = item;
			Reset();
			AddItemView("Prefabs/Game/Boosts/BoostView");
		}
		public void InitBoostItem_5 (Entitas.Entity item)
		{
			_item = item;
			Reset();
			AddItemView("Prefabs/Game/Boosts/BoostView_5");
		}
		/// <summary>
		/// Dispatches on the cover's level code. Only the portal, caged, net, net factory, tape and
		/// lock initialisers receive initFromLevelData. A "-" code makes a None item on the Covers
		/// layer, and a code that is not listed adds nothing.
		/// </summary>
		public void InitCover (Entitas.Entity item, string type, int index, bool initFromLevelData)
		{
			switch(type)
			{
				case "#": InitCagedCover(item, index, initFromLevelData); break;
				case "V": InitConverterCover(item, index); break;
				case "-": InitNoneItem(item, index, LayerId.Covers); break;
				case "P": InitPortalExit(item, index, initFromLevelData); break;
				case "S": InitSpawnClimberCover(item, index); break;
				case "Z": InitNetCover(item, index, initFromLevelData); break;
				case "M": InitMagnetCover(item, index); break;
				case "z": InitNetFactoryCover(item, index, initFromLevelData); break;
				case "J": InitTapeCover(item, index, initFromLevelData); break;
				case "p": InitPortalEntrance(item, index, initFromLevelData); break;
				case "y": InitLock(item, index, initFromLevelData); break;
			}
		}

		/// <summary>
		/// An empty cell is a placeholder entity. It gets no screen position and no view, and the
		/// Invisible flag goes with that. Its "o" types code lets the cell be written back as
		/// empty.
		/// </summary>
		public void InitEmptyItem(Entitas.Entity item, int index, LayerId layerId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Empty);
			item.AddComponent (CId.Empty);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.HitStopping);
			item.AddComponent (CId.DestroyStopping);
			item.AddComponent (CId.Invisible);
			AddBoardPosition (layerId);
			AddSerialization("types", "o");
		}

		/// <summary>
		/// Dispatches on the field's level code in the same way. Only creator and background fields
		/// receive initFromLevelData. A code that is not listed leaves the entity unchanged.
		/// </summary>
		public void InitField (Entitas.Entity item, string type, int index, bool initFromLevelData)
		{
			switch(type)
			{
				case "E": InitExitField(item, index); break;
				case "C": InitCreatorFields(item, index, initFromLevelData); break;
				case "-": InitEmptyField(item, index); break;
				case "X": InitBackgroundField(item, index, initFromLevelData); break;
				case "P": InitPipeField(item, index); break;
				case "N": InitEnterField(item, index); break;
				case "A": InitSpawningField(item, index); break;
				case "H": InitSwitcherField(item, index); break;
				case "O": InitNormalField(item, index); break;
				case "m": InitMagnetField(item, index); break;
				case "Q": InitTreasureEnterField(item, index); break;
			}
		}
		/// <summary>
		/// A None item holds only its type, the None flag and a board position on the given layer.
		/// It has no screen position, view or serialization.
		/// </summary>
		public void InitNoneItem(Entitas.Entity item, int index, LayerId layerId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.None);
			item.AddComponent (CId.None);
			AddBoardPosition (layerId);
		}

		/// <summary>
		/// Built with the same flag components as InitDirtGem. It differs in the extra IceCream
		/// view event and in its prefab.
		/// </summary>
		public void InitSkillIceCream(Entitas.Entity item, int index, bool initFromLevelData = false, int hitpoints = 1)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.IceCream);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.LayerScoring);
			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.HitStopping);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.AlternativeHailstormTarget);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent (CId.Dirt);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			// When the level is read, the hitpoints come from the level cell and replace the
			// parameter. Either way, the one value feeds the hitpoints event, the ice cream event
			// and the serialized "hitpoints" text.
			if (initFromLevelData) {
				hitpoints = AddHitpointsFromLevel (LayerId.Items);
			} else {
				AddHitpoints (hitpoints);
			}
			InitializeHitpointsView(hitpoints);
			AddScoreColor (Hex4Color.ORANGE );
			// The ice cream event receives the hitpoint count under the "icecream" key.
			InitializeIceCreamView (hitpoints);
			AddSerialization ("types", "d");
			AddSerialization ("hitpoints", hitpoints.ToString());
			AddItemView ("Prefabs/Game/Items/IceCreamPrefab");
		}


		/// <summary>
		/// Tutorial codes map "O" to a cover, "X" to a blocker and "-" to a None item on the
		/// Tutorial layer. Any other code returns without touching the entity.
		/// </summary>
		public void InitTutorial(Entitas.Entity item, string type, int index)
		{
			if (type == "O") {
				InitTutorialCover (item, index);
				return;
			} else if (type == "X") {
				InitTutorialBlocker (item, index);
				return;
			} else if (type == "-") {
				InitNoneItem (item, index,LayerId.Tutorial);
				return;
			}
		}
		/// <summary>
		/// A key keeps the colour it is given. NoChangeColor is added next to ItemColor, and both
		/// the colour code and the prefab are derived from colorId.
		/// </summary>
		public void InitKey(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Key);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints(1);
			AddScoreValue(settings.scoreItem);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);

			item.AddComponent(CId.Dissolvable);

			item.AddComponent(CId.Charging);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.TargetableByBoss);
			item.AddComponent(CId.Magnetic);
			item.AddComponent(CId.Key);
			item.AddComponent(CId.NoChangeColor);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventRainSpawning);
			item.AddComponent<ItemColor>(CId.ItemColor).id = colorId;

			// The sprite id from IColors is appended to the key prefab path, so each colour loads
			// its own prefab.
			string sprite = colors.GetSpriteId(colorId);
			AddSerialization("types", "y");
			AddSerialization("colors", (colors.GetColorCode(colorId)));

			AddItemView("Prefabs/Game/Items/KeyPrefab_" + sprite);
		}

        /// <summary>
        /// A countdown item that grants moves. The probability list and round count are stored on
        /// CountDownAddMoves, which starts inactive. The round count is also used as hitpoints and
        /// as the first "count_down" value shown.
        /// </summary>
        public void InitCountDownAddMove(Entitas.Entity item, int index, List<int> probability, int roundCount)
        {
            _item = item;
            _index = index;
            Reset();
            AddBoardPosition(LayerId.Items);
            AddScreenPosition();
            AddHitpoints(1);
            item.AddComponent(CId.UntargetableByCompanion);
            item.AddComponent(CId.HittableByNeighbor);
            item.AddComponent(CId.Movable);
            item.AddComponent(CId.Swappable);
            CountDownAddMoves eventDirt = item.AddComponent<CountDownAddMoves>(CId.CountDownAddMoves);
            eventDirt.probability = probability;
            eventDirt.count = roundCount;
            eventDirt.active = false;
            
            AddHitpoints(roundCount);
            // The type is set only after the components are in place. AddItemType also sets the
            // destroy delay for SkillSpawnAddMoves.
            AddItemType(ItemTypeId.SkillSpawnAddMoves);
            AddItemView("Prefabs/Game/Items/SkillAddMovesPrefab");
            ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event eventEvent = new ItemEvents.Event ();
            eventEvent.id = ItemEventId.CountDown;
            events.events.Add(eventEvent);
            eventEvent.options ["count_down"] = roundCount;

        }

        /// <summary>
        /// The hitpoints passed in double as the round counter. The same number becomes the
        /// hitpoints, the RoundCount stored under CId.CountDownBomb, and the "count_down" value of
        /// the event.
        /// </summary>
        public void InitCountDownBomb(Entitas.Entity item, int index, string type, int hitpoints)
        {
            _item = item;
            _index = index;
            Reset();

            AddBoardPosition(LayerId.Items);
            AddScreenPosition();

            item.AddComponent(CId.UntargetableByCompanion);
            item.AddComponent(CId.HittableByNeighbor);
            item.AddComponent(CId.Movable);
            item.AddComponent(CId.Dissolvable);
            item.AddComponent(CId.LayerScoring);
            item.AddComponent(CId.Swappable);
            item.AddComponent(CId.HitStopping);
            item.AddComponent(CId.Climbable);
            item.AddComponent(CId.Eatable);
            item.AddComponent<Score_Scale>(CId.Score_Scale);
            item.AddComponent(CId.ActivateOnceOnHit);
            item.AddComponent(CId.ToActivateOnceOnHit);

            AddSerialization("types", "k");
            AddHitpoints(hitpoints);
            item.AddComponent(CId.CanExploding);

            // The type string picks what the bomb does when it goes off and which prefab it uses.
            // If the string matches none of the five, the item gets no ItemType and no view,
            // although the countdown parts below are still added.
            if (CountDownBombTypeID.Bullet == type)
            {
                item.AddComponent(CId.BulletShooting);
                AddItemType(ItemTypeId.CountDownBomb_Bullet);
                AddItemView("Prefabs/Game/Items/CountDownDirtBulletPrefab");
            }
            else if (CountDownBombTypeID.Bomb == type)
            {
                AddItemType(ItemTypeId.CountDownBomb_Bomb);
                // A radius of 1 and an amount of 1 give a single blast over the nearest ring.
                // Whether the blast clears every layer follows the global setting.
                Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
                exploding.radius = 1;
                exploding.amount = 1;
                exploding.destroyAllLayers = settings.bombDestroysAllLayers;
                AddItemView("Prefabs/Game/Items/CountDownDirtBombPrefab");
            }
            else if (CountDownBombTypeID.Rainbow == type)
            {
                AddItemType(ItemTypeId.CountDownBomb_Rainbow);
                item.AddComponent(CId.ColorSolving);
                AddItemView("Prefabs/Game/Items/CountDownDirtRainbowPrefab");
            }
            else if (CountDownBombTypeID.StarBullet == type)
            {
                AddItemType(ItemTypeId.CountDownBomb_StarBullet);
                item.AddComponent(CId.StarShooting);
                AddItemView("Prefabs/Game/Items/CountDownDirtStarbombPrefab");
            }
            else if (CountDownBombTypeID.TriBullet == type)
            {
                AddItemType(ItemTypeId.CountDownBomb_TriBullet);
                item.AddComponent(CId.BombShooting);
                AddItemView("Prefabs/Game/Items/CountDownDirtTriBulletPrefab");
            }

            AddScoreColor(Hex4Color.ORANGE);
            // The counter is stored under CId.CountDownBomb, while InitCountDownStoneBomb stores
            // its counter under CId.CountDownRoundEndBomb.
            RoundCount roundCount = item.AddComponent<RoundCount>(CId.CountDownBomb);
            roundCount.roundCount = hitpoints;
            AddCountDownEvent (item, roundCount.roundCount);
        }

		/// <summary>
		/// A blocking countdown stone. The type string sets only the colour stored on
		/// CountDownRainbow. All five types share the CountDownBomb_Rainbow type, ColorSolving and
		/// the stone rainbow prefab, and the round count is also used as hitpoints.
		/// </summary>
		public void InitCountDownRainbow(Entitas.Entity item, int index,string type, int roundCount)
		{
			_item = item;
			_index = index;
			Reset();

			AddBoardPosition(LayerId.Items);
			AddScreenPosition();

			item.AddComponent(CId.Blocking);
			item.AddComponent (CId.BlockShootingAndExplosions);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.DestroyStopping);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			CountDownRainbow eventDirt = item.AddComponent<CountDownRainbow>(CId.CountDownRainbow);
			AddSerialization("types", "U");
			AddHitpoints (roundCount);
			item.AddComponent (CId.CanExploding);

			// The strings are compared with ==, so a type that matches none of them leaves the
			// CountDownRainbow colour at its default and adds no ItemType or view.
			if (CountDownRainbowTypeID.baixiong == type)
			{
				eventDirt.color = ColorId.Color4;
				item.AddComponent(CId.ColorSolving);
				AddItemType(ItemTypeId.CountDownBomb_Rainbow);
				AddItemView("Prefabs/Game/Items/CountDownStoneRainbowPrefab");
			}
			else if (CountDownRainbowTypeID.qie == type)
			{
				eventDirt.color = ColorId.Color5;
				AddItemType(ItemTypeId.CountDownBomb_Rainbow);
				item.AddComponent(CId.ColorSolving);
				AddItemView("Prefabs/Game/Items/CountDownStoneRainbowPrefab");
			}
			else if (CountDownRainbowTypeID.zhupai == type)
			{
				eventDirt.color = ColorId.Color3;
				AddItemType(ItemTypeId.CountDownBomb_Rainbow);
				item.AddComponent(CId.ColorSolving);
				AddItemView("Prefabs/Game/Items/CountDownStoneRainbowPrefab");
			}
			else if (CountDownRainbowTypeID.mao == type)
			{
				eventDirt.color = ColorId.Color2;
				AddItemType(ItemTypeId.CountDownBomb_Rainbow);
				item.AddComponent(CId.ColorSolving);
				AddItemView("Prefabs/Game/Items/CountDownStoneRainbowPrefab");
			}
			else if (CountDownRainbowTypeID.xiyi == type)
			{
				eventDirt.color = ColorId.Color0;
				AddItemType(ItemTypeId.CountDownBomb_Rainbow);
				item.AddComponent(CId.ColorSolving);
				AddItemView("Prefabs/Game/Items/CountDownStoneRainbowPrefab");
			}

			// The counter and the first "count_down" event are set to the same round count as the
			// hitpoints.
			RoundCount roundcnt = item.AddComponent<RoundCount>(CId.CountDownBomb);
			roundcnt.roundCount =roundCount;
			AddCountDownEvent (item, roundcnt.roundCount);
		}

		/// <summary>
		/// Unlike InitCountDownBomb, this stone gets no hitpoints and no ActivateOnceOnHit flags.
		/// Its counter is stored under CId.CountDownRoundEndBomb, and it is serialized with the
		/// same "U" code as InitStoneBomb.
		/// </summary>
		public void InitCountDownStoneBomb(Entitas.Entity item, int index, string type, int roundCount)
		{
			_item = item;
			_index = index;
			Reset();
		
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();

			item.AddComponent<RoundCount>(CId.CountDownRoundEndBomb).roundCount = roundCount;
	
			item.AddComponent(CId.Blocking);
			item.AddComponent (CId.BlockShootingAndExplosions);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.DestroyStopping);

			AddSerialization("types", "U");
			item.AddComponent (CId.CanExploding);

			// Same type table as the countdown bomb, but with the stone ItemTypes and stone
			// prefabs. A string that matches nothing leaves the stone without a type or view.
			if (CountDownStoneBombTypeID.Bullet == type)
			{
				item.AddComponent(CId.BulletShooting);
				AddItemType(ItemTypeId.CountDownStoneBomb_Bullet);
				AddItemView("Prefabs/Game/Items/CountDownStoneBulletPrefab");
			}
			else if (CountDownStoneBombTypeID.Bomb == type)
			{
				AddItemType(ItemTypeId.CountDownStoneBomb_Bomb);
				Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
				exploding.radius = 1;
				exploding.amount = 1;
				exploding.destroyAllLayers = settings.bombDestroysAllLayers;
				AddItemView("Prefabs/Game/Items/CountDownStoneBombPrefab");
			}
			else if (CountDownStoneBombTypeID.Rainbow == type)
			{ 				
				AddItemType(ItemTypeId.CountDownStoneBomb_Rainbow);
				item.AddComponent(CId.ColorSolving);
				AddItemView("Prefabs/Game/Items/CountDownStoneRainbowPrefab");
			}
			else if (CountDownStoneBombTypeID.StarBullet == type)
			{ 				
				AddItemType(ItemTypeId.CountDownStoneBomb_StarBullet);
				item.AddComponent(CId.StarShooting);
				AddItemView("Prefabs/Game/Items/CountDownStoneStarbombPrefab");
			}
			else if (CountDownStoneBombTypeID.TriBullet == type)
			{ 				
				AddItemType(ItemTypeId.CountDownStoneBomb_TriBullet);
				item.AddComponent(CId.BombShooting);
				AddItemView("Prefabs/Game/Items/CountDownStoneTriBulletPrefab");
			}
			AddCountDownEvent (item, roundCount);
		}

		/// <summary>
		/// The event is added to the list before its options are filled in. This still works
		/// because the list holds a reference to the same Event object.
		/// </summary>
		private void AddCountDownEvent(Entitas.Entity item, int roundCount)
		{
			ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event eventEvent = new ItemEvents.Event ();
			eventEvent.id = ItemEventId.CountDown;
			events.events.Add(eventEvent);
			eventEvent.options ["count_down"] = roundCount;
		}

        /// <summary>
        /// Dirt takes hits from neighbours and its hitpoints either come from the level or are
        /// passed in. The resolved number is used for the hitpoints event and the serialized
        /// "hitpoints" text, so a reloaded level starts from the same count.
        /// </summary>
        public void InitDirtGem(Entitas.Entity item, int index, bool initFromLevelData = false, int hitpoints = 1)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Dirt);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.LayerScoring);
			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.HitStopping);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.AlternativeHailstormTarget);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent (CId.Dirt);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			if (initFromLevelData) {
				hitpoints = AddHitpointsFromLevel (LayerId.Items);
			} else {
				AddHitpoints (hitpoints);
			}
			InitializeHitpointsView(hitpoints);
			AddScoreColor (Hex4Color.ORANGE );
			AddSerialization ("types", "d");
			AddSerialization ("hitpoints", hitpoints.ToString());
			AddItemView ("Prefabs/Game/Items/DirtPrefab");
		}

		/// <summary>
		/// A collectable that drops off the board. Its sprite and types code are derived from the
		/// typeId. NoConverted and Droppable sit alongside Slipping, and the sound plays when the
		/// item leaves through a droppable exit.
		/// </summary>
		public void InitDroppingItem(Entitas.Entity item, int index, ItemTypeId typeId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (typeId);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			// Scores with settings.scoreObjectiveLayer, not the ordinary item score.
			AddScoreValue (settings.scoreObjectiveLayer);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.Droppable);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.Slipping);
			item.AddComponent (CId.Climbable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent (CId.NoConverted);

			AddLayer (GetSprite (typeId), LayerId.Items);

			AddSerialization ("types", GetSerialization(typeId));
			AddItemView ("Prefabs/Game/Items/DroppingItemPrefab");
			AddSound (CId.PlaySoundAtDroppableExit, AudioId.CollectFish);

		}

		/// <summary>
		/// Drop2 maps to "|" and Drop3 to ":". Every other type, Drop1 included, falls back to "!".
		/// </summary>
		private string GetSerialization(ItemTypeId id)
		{
			if (id == ItemTypeId.Drop2)
			{
				return "|";
			} else if (id == ItemTypeId.Drop3)
			{
				return ":";
			}
			return "!";
		}
		/// <summary>
		/// Any type other than Drop2 or Drop3 falls back to the "diamond1" sprite.
		/// </summary>
		private string GetSprite(ItemTypeId id)
		{
			if (id == ItemTypeId.Drop2)
			{
				return "diamond2";
			} else if (id == ItemTypeId.Drop3)
			{
				return "diamond3";
			}
			return "diamond1";
		}

        /// <summary>
        /// A blocking layered obstacle. Compared with InitLayeredItem it also carries
        /// BlockShootingAndExplosions, and it uses its own "i" code and prefab. It plays the same
        /// sound when one of its layers is hit.
        /// </summary>
        public void InitIcanItem(Entitas.Entity item, int index, bool initFromLevelData = false, int hitpoints = 1)
		{
			_item = item;
			_index = index;
            AddItemType(ItemTypeId.Ican);
            AddBoardPosition(LayerId.Items);
            AddScreenPosition();
            item.AddComponent(CId.Blocking);
            item.AddComponent(CId.HittableByNeighbor);
            item.AddComponent(CId.Dissolvable);
            item.AddComponent(CId.LayerScoring);
            item.AddComponent(CId.HitStopping);
            item.AddComponent(CId.Climbable);
            item.AddComponent(CId.AlternativeHailstormTarget);
            item.AddComponent(CId.Eatable);
            item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent (CId.BlockShootingAndExplosions);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			AddScoreColor (Hex4Color.ORANGE );
			// Hitpoints from the level replace the parameter, and the value used is the one
			// written to serialization and to the view event.
			if (initFromLevelData) {
                hitpoints = AddHitpointsFromLevel(LayerId.Items);
            }
            else {
                AddHitpoints(hitpoints);
            }
            AddSerialization("types", "i");
            AddSerialization("hitpoints", hitpoints.ToString());
            InitializeHitpointsView(hitpoints);
            AddItemView("Prefabs/Game/Items/IcanPrefab");
            AddSound(CId.PlaySoundAtLayerHit, AudioId.RemoveFishCan);
        }

        /// <summary>
        /// Blocking, hit by neighbours and scored per layer. The hitpoint count, taken from the
        /// level cell or from the parameter, is both serialized and sent to the view as the start
        /// value.
        /// </summary>
        public void InitLayeredItem(Entitas.Entity item, int index, bool initFromLevelData = false, int hitpoints = 1)
		{
			_item = item;
			_index = index;
			AddItemType (ItemTypeId.Layered);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			item.AddComponent (CId.Blocking);
			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.LayerScoring);
			item.AddComponent (CId.HitStopping);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.AlternativeHailstormTarget);
			item.AddComponent (CId.Eatable);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			AddScoreColor (Hex4Color.ORANGE );

			if (initFromLevelData) {
			    hitpoints = AddHitpointsFromLevel(LayerId.Items);
			    }
			else {
				AddHitpoints(hitpoints);
			}
			AddSerialization ("types", "=");
			AddSerialization ("hitpoints",hitpoints.ToString());
			InitializeHitpointsView (hitpoints);
			AddItemView ("Prefabs/Game/Items/FishcanPrefab");
			AddSound(CId.PlaySoundAtLayerHit,AudioId.RemoveFishCan);
		}

		/// <summary>
		/// A plain blocking stone with no hitpoints. BlockShootingAndExplosions and DestroyStopping
		/// are added alongside Blocking.
		/// </summary>
		public void InitStone(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Stone);
			AddMarkLevel (MarkLevelConstants.Stone);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();

			item.AddComponent(CId.Blocking);
			item.AddComponent (CId.BlockShootingAndExplosions);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.DestroyStopping);

			AddSerialization("types", "T");
			AddItemView("Prefabs/Game/Items/StonePrefab");
		}

		/// <summary>
		/// Stone bombs read their kind from the level's Items "options" cell, so this initialiser
		/// needs level data for the current cell. It is serialized as "U" whatever its kind.
		/// </summary>
		public void InitStoneBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			item.AddComponent(CId.StoneBomb);
			item.AddComponent(CId.Blocking);
			item.AddComponent (CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent (CId.BlockShootingAndExplosions);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.DestroyStopping);

			AddSerialization("types", "U");
			item.AddComponent (CId.CanExploding);

			// The string is compared with each StoneBombTypeID constant in turn. Text that matches
			// none of them leaves the stone without an ItemType or view.
			string type = GetStringFromLevel(LayerId.Items,"options",_index);
			if (StoneBombTypeID.Bullet == type)
			{
				item.AddComponent(CId.BulletShooting);
				AddItemType(ItemTypeId.StoneBomb_Bullet);
				AddItemView("Prefabs/Game/Items/StoneBulletPrefab");
			} else if (StoneBombTypeID.Bomb == type)
			{
				AddItemType(ItemTypeId.StoneBomb_Bomb);
				Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
				exploding.radius = 1;
				exploding.amount = 1;
                exploding.destroyAllLayers = settings.bombDestroysAllLayers;
				AddItemView("Prefabs/Game/Items/StoneBombPrefab");
			} else if (StoneBombTypeID.DoubleBomb == type)
			{
				AddItemType(ItemTypeId.StoneBomb_DoubleBomb);
				Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
				// Radius 2 is the only difference from the Bomb kind above, apart from the type
				// and prefab.
				exploding.radius = 2;
				exploding.amount = 1;
                exploding.destroyAllLayers = settings.bombDestroysAllLayers;
				AddItemView("Prefabs/Game/Items/StoneDoubleBombPrefab");
			} else if (StoneBombTypeID.DoubleRainbow == type)
			{
				AddItemType(ItemTypeId.StoneBomb_DoubleRainbow);
				item.AddComponent(CId.ColorSweeping);
				AddItemView("Prefabs/Game/Items/StoneDoubleRainbowPrefab");
			} else if (StoneBombTypeID.Rainbow == type)
			{
				AddItemType(ItemTypeId.StoneBomb_Rainbow);
				item.AddComponent(CId.ColorSolving);
				AddItemView("Prefabs/Game/Items/StoneRainbowPrefab");
			} else if (StoneBombTypeID.StarBullet == type)
			{
				AddItemType(ItemTypeId.StoneBomb_StarBullet);
				item.AddComponent(CId.StarShooting);
				AddItemView("Prefabs/Game/Items/StoneStarbombPrefab");
			} else if (StoneBombTypeID.TriBullet == type)
			{
				AddItemType(ItemTypeId.StoneBomb_TriBullet);
                item.AddComponent(CId.BombShooting);
				AddItemView("Prefabs/Game/Items/StoneTriBulletPrefab");
			}
		}

        /// <summary>
        /// A blocking box whose counter starts inactive. The round count and the type letter are
        /// stored on TwiceHitBox, and the round count is also given as hitpoints and as the first
        /// "count_down" event value.
        /// </summary>
        public void InitTwiceHitBox(Entitas.Entity item, int index, int roundCount, string type)
        {
            _item = item;
            _index = index;
            Reset();

            AddBoardPosition(LayerId.Items);
            AddScreenPosition();
            AddHitpoints (1);

            item.AddComponent(CId.Blocking);
            item.AddComponent(CId.BlockShootingAndExplosions);
            item.AddComponent(CId.UntargetableByCompanion);
            item.AddComponent(CId.DestroyStopping);
            item.AddComponent(CId.HittableByNeighbor);
            TwiceHitBox eventDirt = item.AddComponent<TwiceHitBox>(CId.TwiceHitBox);
			eventDirt.count = roundCount;
			eventDirt.active = false;
			eventDirt.type = type;
			
			AddHitpoints(roundCount);
            AddItemType(ItemTypeId.TwiceHitBox);

            // The letter picks one of five prefabs. Any other letter leaves the box without a
            // view, although the type letter is still stored on TwiceHitBox.
            switch (type)
            {
               
               case "a":
					AddItemView("Prefabs/Game/Items/TwiceHitBoxLinePrefab");
                    break;
                case "b":
                    AddItemView("Prefabs/Game/Items/TwiceHitBoxRoundPrefab");
                    break;
                case "c":
                    AddItemView("Prefabs/Game/Items/TwiceHitBoxRainbowPrefab");
                    break;
                case "d":
                    AddItemView("Prefabs/Game/Items/TwiceHitBoxRandPrefab");
                    break;
				  case "e":
                    AddItemView("Prefabs/Game/Items/TwiceHitBoxSnakePrefab");
                    break;
            }

            ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event eventEvent = new ItemEvents.Event();
            eventEvent.id = ItemEventId.CountDown;
            events.events.Add(eventEvent);
            eventEvent.options["count_down"] = roundCount;

        }

		/// <summary>
		/// The factory is marked with FactoryType.VIRAL and the Viral flag. It is Blocking and
		/// Slippery but has no hitpoints, so it is not built to be destroyed by hits.
		/// </summary>
		public void InitViralFactoryItem(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.ViralFactory);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddSerialization("types", "W");
			item.AddComponent (CId.Viral);
			item.AddComponent<FactoryType>(CId.Factory).type = FactoryType.VIRAL;
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.Slippery);
			item.AddComponent (CId.UntargetableByCompanion);
			AddItemView("Prefabs/Game/Items/ViralFactoryPrefab");
		}

		/// <summary>
		/// One hitpoint of a blocking, spreading obstacle. LayerScoring and Score_Scale score it
		/// per layer, and its layer-hit sound differs from that of the fish can items.
		/// </summary>
		public void InitViralItem(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Viral);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddSerialization("types", "V");
			AddHitpoints(1);
			AddScoreColor (Hex4Color.ORANGE );
			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.LayerScoring);
			item.AddComponent (CId.Viral);
			item.AddComponent(CId.HitStopping);
			item.AddComponent(CId.Climbable);
			item.AddComponent (CId.AlternativeHailstormTarget);
			item.AddComponent(CId.Eatable);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			AddItemView ("Prefabs/Game/Items/ViralItemPrefab");
			AddSound(CId.PlaySoundAtLayerHit,AudioId.RemoveCheese);
		}

		/// <summary>
		/// The Connection id is the option parameter unless the level is read, in which case the
		/// Covers "options" cell replaces it. With neither, the id is the empty default.
		/// </summary>
		public void InitPortalEntrance(Entitas.Entity item, int index, bool initFromLevelData, string option = "")
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.PortalEntrance);
			AddBoardPosition(LayerId.Covers);
			AddScreenPosition();
			AddSerialization("types", "p");
			item.AddComponent(CId.PortalEntrance);
			item.AddComponent (CId.UntargetableByCompanion);


			// An entrance and an exit that carry the same option string end up with equal
			// Connection ids.
			if(initFromLevelData)
				option = GetStringFromLevel(LayerId.Covers, "options", _index);
			_item.AddComponent<Connection>(CId.Connection).id = option;
			string prefab = "Prefabs/Game/Items/PortalEntrancePrefab";
			AddItemView(prefab);
		}

		/// <summary>
		/// Built in the same way as InitPortalEntrance, except for its type, its "P" code, the
		/// PortalExit flag and its prefab.
		/// </summary>
		public void InitPortalExit(Entitas.Entity item, int index, bool initFromLevelData, string option = "")
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.PortalExit);
			AddBoardPosition(LayerId.Covers);
			AddScreenPosition();
			AddSerialization("types", "P");
			item.AddComponent(CId.PortalExit);
			item.AddComponent (CId.UntargetableByCompanion);

			if(initFromLevelData)
				option = GetStringFromLevel(LayerId.Covers, "options", _index);
			_item.AddComponent<Connection>(CId.Connection).id = option;
			string prefab = "Prefabs/Game/Items/PortalExitPrefab";
			AddItemView(prefab);
		}
		/// <summary>
		/// The basic bomb. It can be swapped always and merges automatically, fires once on hit and
		/// then dissolves. Its explosion count comes from settings.bombExplosions, unlike the skill
		/// bombs, which fix it at 1 or 2.
		/// </summary>
		public void InitBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Bomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.AutoMerging);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
         	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			// Radius 1 with the configured count. The "purple_droid" layer below is added with the
			// use flag false.
			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 1;
			exploding.amount = settings.bombExplosions;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;

			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items);
			AddSerialization("types", "b");
			AddItemView("Prefabs/Game/Items/BombPrefab");
		}

		/// <summary>
		/// Same activation pattern as the bomb, but with BulletShooting instead of Exploding. Its
		/// Bullet type shortens the destroy delay by 0.12 in AddItemDelayDestroy.
		/// </summary>
		public void InitBullet(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Bullet);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBullet);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.AutoMerging);
			item.AddComponent(CId.Movable);
			item.AddComponent (CId.BulletShooting);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items);
			AddSerialization("types", "s");
			AddItemView("Prefabs/Game/Items/BulletPrefab");
		}

		/// <summary>
		/// A colour-locked bomb. Unlike InitBomb it has no AlwaysSwappable or AutoMerging and adds
		/// PreventSuperGemCreation. Its ColorBomb type keeps the full destroy delay, because only
		/// Bomb and Rainbow are shortened.
		/// </summary>
		public void InitColorBomb(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.ColorBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			// NoChangeColor together with a fixed ItemColor keeps the bomb on the given colour.
			item.AddComponent(CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 1;
			exploding.amount = settings.bombExplosions;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;

			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			// The use flag is true here and in every colour variant, while the plain special items
			// pass false.
			AddLayer("bomb_color_green", LayerId.Items,0,null,true);
			AddSerialization("types", "b");

			AddItemView("Prefabs/Game/Items/ColorBombPrefab");
		}

		/// <summary>
		/// Identical to InitColorBomb apart from the caller's sprite id and the
		/// ColorBombNormalPrefab view.
		/// </summary>
		public void InitColorBombWithSprite(Entitas.Entity item, int index, ColorId colorId,string spriteId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.ColorBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 1;
			exploding.amount = settings.bombExplosions;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;

			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer(spriteId, LayerId.Items,0,null,true);
			AddSerialization("types", "b");

			AddItemView("Prefabs/Game/Items/ColorBombNormalPrefab");
		}

		/// <summary>
		/// A colour-locked bullet of type Bullet, so the 0.12 delay cut applies. It has no
		/// AlwaysSwappable or AutoMerging.
		/// </summary>
		public void InitColorBullet(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Bullet);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBullet);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent (CId.BulletShooting);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			// The shooting direction starts at 0 on creation.
			item.AddComponent<ShootingDirection>(CId.ShootingDirection).direction = 0;

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("bullet_color_blue", LayerId.Items,0,null,true);
			AddSerialization("types", "s");

			AddItemView("Prefabs/Game/Items/ColorBulletPrefab");
		}

		/// <summary>
		/// Identical to InitColorBullet apart from the caller's sprite id. Both use the
		/// ColorBulletPrefab view.
		/// </summary>
		public void InitColorBulletWithSprite(Entitas.Entity item, int index, ColorId colorId, string spriteId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Bullet);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBullet);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent (CId.BulletShooting);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			item.AddComponent<ShootingDirection>(CId.ShootingDirection).direction = 0;

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer(spriteId, LayerId.Items,0,null,true);
			AddSerialization("types", "s");

			AddItemView("Prefabs/Game/Items/ColorBulletPrefab");
		}

		/// <summary>
		/// A colour-locked rainbow with ColorSolving. Its Rainbow type shortens the delay by 0.02.
		/// It has no CanExploding and no AlwaysSwappable.
		/// </summary>
		public void InitColorRainbow(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Rainbow);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreRainbow);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.ColorSolving);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("rainbow_color_lightblue", LayerId.Items,0,null,true);
			AddSerialization("types", "r");

			AddItemView("Prefabs/Game/Items/ColorRainbowPrefab");
		}

		/// <summary>
		/// Identical to InitColorRainbow apart from the caller's sprite id.
		/// </summary>
		public void InitColorRainbowWithSprite(Entitas.Entity item, int index, ColorId colorId, string spriteId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Rainbow);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreRainbow);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.ColorSolving);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer(spriteId, LayerId.Items,0,null,true);
			AddSerialization("types", "r");

			AddItemView("Prefabs/Game/Items/ColorRainbowPrefab");
		}

		/// <summary>
		/// The score is settings.scoreBomb × 2 multiplied by scoreUltraModifier and then truncated.
		/// For example, a scoreBomb of 50 with a modifier of 1.5 gives 150.
		/// </summary>
		public void InitColorStar(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.BulletStar);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent(CId.StarShooting);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("star_color_red", LayerId.Items,0,null,true);
			AddSerialization("types", "S");

			AddItemView("Prefabs/Game/Items/ColorBulletStarPrefab");
		}

		/// <summary>
		/// Identical to InitColorStar apart from the caller's sprite id.
		/// </summary>
		public void InitColorStarWithSprite(Entitas.Entity item, int index, ColorId colorId,string spriteId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.BulletStar);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent(CId.StarShooting);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer(spriteId, LayerId.Items,0,null,true);
			AddSerialization("types", "S");

			AddItemView("Prefabs/Game/Items/ColorBulletStarPrefab");
		}

		/// <summary>
		/// The score is the sum of the bomb and bullet scores, multiplied by the ultra modifier.
		/// For example, (50 + 30) × 1.5 gives 120. BombShooting is the behaviour flag, with the
		/// direction starting at 0.
		/// </summary>
		public void InitColorTribullet(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.BulletBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb+settings.scoreBullet,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent(CId.BombShooting);
			item.AddComponent<ItemColor>(CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			item.AddComponent<ShootingDirection>(CId.ShootingDirection).direction = 0;
			RunIdleAnimation ();
			AddLayer("tribullet_color_yellow", LayerId.Items,0,null,true);
			AddSerialization("types", "Z");

			AddItemView("Prefabs/Game/Items/ColorBulletBombPrefab");
		}

		/// <summary>
		/// Identical to InitColorTribullet apart from the caller's sprite id.
		/// </summary>
		public void InitColorTribulletWithSprite(Entitas.Entity item, int index, ColorId colorId,string spriteId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.BulletBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb+settings.scoreBullet,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.PreventSuperGemCreation);
			item.AddComponent(CId.CanExploding);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent(CId.BombShooting);
			item.AddComponent<ItemColor>(CId.ItemColor).id = colorId;

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			item.AddComponent<ShootingDirection>(CId.ShootingDirection).direction = 0;
			RunIdleAnimation ();
			AddLayer(spriteId, LayerId.Items,0,null,true);
			AddSerialization("types", "Z");

			AddItemView("Prefabs/Game/Items/ColorBulletBombPrefab");
		}

		/// <summary>
		/// The basic rainbow, with ColorSolving, AlwaysSwappable and AutoMerging. It has no
		/// CanExploding, unlike the other basic specials.
		/// </summary>
		public void InitRainbow(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Rainbow);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreRainbow);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.AutoMerging);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Activatable);

			item.AddComponent(CId.ColorSolving);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("rainbow_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "r");

			AddItemView("Prefabs/Game/Items/RainbowPrefab");
		}

		/// <summary>
		/// Same components as InitBomb, but the explosion count is fixed at 2 instead of read from
		/// settings.
		/// </summary>
		public void InitSkillBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Bomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.AutoMerging);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 1;
			exploding.amount = 2;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "b");

			AddItemView("Prefabs/Game/Items/BombPrefab");
		}

		/// <summary>
		/// Same as InitSkillBomb except for a single explosion.
		/// </summary>
		public void InitSkillBombOne(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Bomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.AutoMerging);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 1;
			exploding.amount = 1;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;
			item.AddComponent(CId.Activatable);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "b");

			AddItemView("Prefabs/Game/Items/BombPrefab");
		}

		/// <summary>
		/// Typed and serialized like a bullet star and shown with the same prefab. It carries
		/// CrossShooting instead of StarShooting, so it behaves differently from InitBulletStar.
		/// </summary>
		public void InitSkillCrossLine(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.BulletStar);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Activatable);

			item.AddComponent(CId.CrossShooting);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "S");

			AddItemView("Prefabs/Game/Items/BulletStarPrefab");
		}
		/// <summary>
		/// A radius-2 bomb with 2 explosions. It shares its type, code and prefab with
		/// InitDoubleBomb and InitSkillDoubleBomb, which differ only in the explosion count.
		/// </summary>
		public void InitSkillDDBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.DoubleBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);

			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 2;
			exploding.amount = 2;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;
			item.AddComponent(CId.Activatable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "B");

			AddItemView("Prefabs/Game/Items/DoubleBombPrefab");
		}

		/// <summary>
		/// A radius-2 bomb fixed at 1 explosion.
		/// </summary>
		public void InitSkillDoubleBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.DoubleBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);

			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 2;
			exploding.amount = 1;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;
			item.AddComponent(CId.Activatable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "B");

			AddItemView("Prefabs/Game/Items/DoubleBombPrefab");
		}

		/// <summary>
		/// The anchor cell of a treasure box. It has the TreasureBoxPivot flag, and its hit count
		/// comes from settings.treasureBlood. It is serialized with its own types code.
		/// </summary>
		public void InitTreasureBox(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.TreasureBox);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();

			item.AddComponent<TreasureBlood>(CId.TreasureBox).count = settings.treasureBlood;
			// Only the anchor gets the pivot flag and the TreasureBlood count. InitTreasureBoxPart
			// builds the other cells with the same type but without these.
			item.AddComponent(CId.TreasureBoxPivot);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HittableTreasureBox);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.HittableByNeighbor);
			item.AddComponent(CId.UntargetableByCompanion);

			AddSerialization("types", "￥");

			AddItemView("Prefabs/Game/Items/TreasureBoxPrefab");
		}

		/// <summary>
		/// A droppable treasure, set up like InitDroppingItem, that also carries the id of the box
		/// it belongs to.
		/// </summary>
		public void InitTreasureBoxDroppingItem(Entitas.Entity item, int index, int boxID = 0, ItemTypeId itemTypeId = ItemTypeId.TreasureBoxDrop1 )
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (itemTypeId);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddScoreValue (settings.scoreObjectiveLayer);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.Droppable);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.Slipping);
			item.AddComponent (CId.Climbable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent (CId.NoConverted);

			var treasureBox = item.AddComponent<TreasureBox>(CId.TreasrureBoxID);
			// A boxID of 0 means the id is read from the level. The Items "hitpoints" cell must
			// hold exactly one character, or char.Parse throws, and its distance from 'a' becomes
			// the id: "a" gives 0 and "c" gives 2. Any non-zero argument is used as given.
			if (boxID == 0)
			{
				string serial = GetStringFromLevel (LayerId.Items, "hitpoints", _index);
				char startId = char.Parse ("a");
				char idChar = char.Parse (serial);
				int id = idChar - startId;
				treasureBox.boxID = id;
			}
			else
				treasureBox.boxID = boxID;
			

			AddLayer (GetTreasureBoxSprite (itemTypeId), LayerId.Items);

			AddSerialization ("types", GetTreasureBoxSerialization(itemTypeId));
			AddItemView ("Prefabs/Game/Items/DroppingItemPrefab");
			AddSound (CId.PlaySoundAtDroppableExit, AudioId.CollectFish);
		}

		/// <summary>
		/// TreasureBoxDrop1 and any type outside the three map to "treasure_box_1".
		/// </summary>
		private string GetTreasureBoxSprite(ItemTypeId id)
		{
			if (id == ItemTypeId.TreasureBoxDrop1)
			{
				return "treasure_box_1";
			} else if (id == ItemTypeId.TreasureBoxDrop2)
			{
				return "treasure_box_2";
			} else if (id == ItemTypeId.TreasureBoxDrop3)
			{
				return "treasure_box_3";
			}
			return "treasure_box_1";
		}

		/// <summary>
		/// The serialization codes follow the same fallback as the sprite: any type outside the
		/// three is written as "t".
		/// </summary>
		private string GetTreasureBoxSerialization(ItemTypeId id)
		{
			if (id == ItemTypeId.TreasureBoxDrop1)
			{
				return "t";
			} else if (id == ItemTypeId.TreasureBoxDrop2)
			{
				return "p";
			} else if (id == ItemTypeId.TreasureBoxDrop3)
			{
				return "q";
			}
			return "t";
		}

		/// <summary>
		/// A non-anchor cell of a treasure box. It blocks and takes treasure box hits, but holds no
		/// count of its own and has no pivot flag.
		/// </summary>
		public void InitTreasureBoxPart(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.TreasureBox);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddSerialization("types", "E");

			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HittableTreasureBox);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.HittableByNeighbor);
			item.AddComponent(CId.UntargetableByCompanion);

			AddItemView("Prefabs/Game/Items/TreasureBoxPartPrefab");
		}

		/// <summary>
		/// A tutorial blocker only adds InputBlocking on the Tutorial layer. It has no view, so it
		/// blocks input on its cell without being drawn.
		/// </summary>
		public void InitTutorialBlocker(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.TutorialBlocker);
			AddBoardPosition(LayerId.Tutorial);
			AddScreenPosition();

			item.AddComponent(CId.InputBlocking);
		}

		/// <summary>
		/// A visible tutorial cover that blocks input on its cell.
		/// </summary>
		public void InitTutorialCover(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.TutorialCover);
			AddBoardPosition(LayerId.Tutorial);
			AddScreenPosition();

			item.AddComponent(CId.InputBlocking);
			AddItemView("Prefabs/Game/Items/TutorialCoverPrefab");

			// The cover fades to 70% opacity over 0.4 seconds. UpdateOpacity flags the item so the
			// new opacity is applied.
			Opacity opacity = item.AddComponent<Opacity> (CId.Opacity);
			opacity.alpha = 0.7f;
			opacity.tweenTime = 0.4f;
			item.EnsureComponent (CId.UpdateOpacity); 
		}

		/// <summary>
		/// Combines the bomb and bullet scores with the ultra modifier, and uses BombShooting as
		/// its behaviour. It is AlwaysSwappable but has no AutoMerging.
		/// </summary>
		public void InitBulletBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.BulletBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb+settings.scoreBullet,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Activatable);
			item.AddComponent (CId.BombShooting);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "Z");

			AddItemView("Prefabs/Game/Items/BulletBombPrefab");
		}

		/// <summary>
		/// StarShooting on a BulletStar type. Its score is twice the bomb score times the ultra
		/// modifier.
		/// </summary>
		public void InitBulletStar(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.BulletStar);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Activatable);

			item.AddComponent(CId.StarShooting);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "S");

			AddItemView("Prefabs/Game/Items/BulletStarPrefab");
		}

		/// <summary>
		/// Radius 2, with the explosion count taken from settings.bombExplosions, like InitBomb.
		/// </summary>
		public void InitDoubleBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.DoubleBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);

			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 2;
			exploding.amount = settings.bombExplosions;
            exploding.destroyAllLayers = settings.bombDestroysAllLayers;
			item.AddComponent(CId.Activatable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
        	item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("purple_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "B");

			AddItemView("Prefabs/Game/Items/DoubleBombPrefab");
		}

		/// <summary>
		/// ColorSweeping. The score is twice the rainbow score times the ultra modifier.
		/// </summary>
		public void InitDoubleRainbow(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.DoubleRainbow);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreRainbow*2,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Activatable);

			item.AddComponent(CId.ColorSweeping);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("rainbow_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "R");

			AddItemView("Prefabs/Game/Items/DoubleRainbowPrefab");
		}

		/// <summary>
		/// ColorExploding. The score is the bomb score plus the rainbow score, multiplied by the
		/// ultra modifier.
		/// </summary>
		public void InitRainBomb(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.RainBomb);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreBomb+settings.scoreRainbow,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Activatable);

			item.AddComponent(CId.ColorExploding);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("rainbow_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "Y");

			AddItemView("Prefabs/Game/Items/RainbowBombPrefab");
		}

		/// <summary>
		/// ColorShooting. The score is the rainbow score plus the bullet score, multiplied by the
		/// ultra modifier.
		/// </summary>
		public void InitRainBullet(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.RainBullet);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints (1);
			AddScoreValue(settings.scoreRainbow+settings.scoreBullet,settings.scoreUltraModifier);

			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Activatable);

			item.AddComponent(CId.ColorShooting);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.CanExploding);
			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);

			AddScoreColor (Hex4Color.PURPLE);
			RunIdleAnimation ();
			AddLayer("rainbow_droid", LayerId.Items,0,null,false);
			AddSerialization("types", "X");

			AddItemView("Prefabs/Game/Items/RainbowBulletPrefab");
		}

        /// <summary>
        /// A blocking wheel whose number of colours defaults to 6. It carries
        /// DestroyStoppingLowerLayer alongside HitStopping.
        /// </summary>
        public void InitWheel(Entitas.Entity item, int index, bool initFromLevelData = false, int colorCount = 6)
        {
            _item = item;
            _index = index;
            AddItemType(ItemTypeId.Wheel);
            AddBoardPosition(LayerId.Items);
            AddScreenPosition();
            item.AddComponent(CId.Blocking);
            item.AddComponent(CId.HittableByNeighbor);
            item.AddComponent(CId.Dissolvable);
            item.AddComponent(CId.LayerScoring);
            item.AddComponent(CId.HitStopping);
            item.AddComponent(CId.UntargetableByCompanion);
            item.AddComponent<Score_Scale>(CId.Score_Scale);
            item.AddComponent(CId.DestroyStoppingLowerLayer);
            if (initFromLevelData)
            {
                // When the level is read, the count comes from the Items "hitpoints" cell. A cell
                // that does not parse gives 0 colours.
                colorCount = GetIntFromLevel(LayerId.Items, "hitpoints", index);
            }
            item.AddComponent<Wheel>(CId.Wheel).Init(colorCount);

            // The view gets the same count under "color_count" that Wheel.Init received.
            ItemEvents eventsComponent = _item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event eventEvent = new ItemEvents.Event();
            eventEvent.id = ItemEventId.SetColorCount;
            eventEvent.options["color_count"] = colorCount;
            eventsComponent.events.Add(eventEvent);

            AddSerialization("types", "w");
            AddItemView("Prefabs/Game/Items/WheelPrefab");
        }
    }
}
