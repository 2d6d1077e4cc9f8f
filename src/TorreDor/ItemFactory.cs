/*
 * Builds board entities: each Init method takes an Entitas entity and its board index and turns it
 * into one kind of item, field or cover. It does this by attaching an item type, a board layer, a
 * screen position, marker components, serialization entries and a prefab path for the view. Every
 * method first stores the entity and index in the shared _item and _index fields, then calls
 * Reset, and only then calls the Add helpers, which take no entity argument. Because of this, one
 * Init call must finish before the next one starts. Some methods read per-cell level data
 * (options, hitpoints, colors) by _index, and others take those values as parameters.
 */
using System;
using TorreDor;
using Alsanor.Utils;
using Alsanor.Utils.Math;
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public partial class ItemFactory : IItemFactory
	{
		/// <summary>
		/// Makes an invisible, blocking, slippery entity on the Items layer that carries
		/// ClimberLoseCondition and cannot be targeted by the companion. It differs from InitGlue
		/// only in carrying Slippery where InitGlue carries Glue.
		/// </summary>
		public void InitBlockingGem(Entitas.Entity item, int index)
		{
			// This is the prologue every Init method repeats: both fields are assigned before
			// Reset and before any Add helper runs, since those calls receive no entity of their
			// own.
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Blocking);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			// Records the type code under the "types" key. InitGlue writes the same code, so this
			// entry alone does not tell the two apart.
			AddSerialization ("types", "+");
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.Slippery);
			item.AddComponent(CId.Invisible);
			item.AddComponent(CId.ClimberLoseCondition);
			item.AddComponent(CId.UntargetableByCompanion);
		}

		/// <summary>
		/// Same setup as InitBlockingGem, except that it adds Glue instead of Slippery. That one
		/// component is the only difference between the two.
		/// </summary>
		public void InitGlue(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Blocking);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddSerialization ("types", "+");
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.Glue);
			item.AddComponent(CId.Invisible);
			item.AddComponent(CId.ClimberLoseCondition);
			item.AddComponent(CId.UntargetableByCompanion);
		}

		/// <summary>
		/// Builds a spawning field on the Fields layer rather than the Items layer. It is also
		/// blocking, slippery, invisible and a climber lose condition.
		/// </summary>
		public void InitSpawningField(Entitas.Entity item,int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Spawning);
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
			AddSerialization ("types", "A");
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.Slippery);
			item.AddComponent(CId.Spawning);
			item.AddComponent(CId.ClimberLoseCondition);
			item.AddComponent(CId.Invisible);
			item.AddComponent(CId.UntargetableByCompanion);
		}

		/// <summary>
		/// Window item on the Items layer. Unlike the blocking gems it adds no Blocking component,
		/// only Window, Invisible and the companion exclusion.
		/// </summary>
		public void InitWindowGem(Entitas.Entity item,int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Window);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddSerialization ("types", "-");
			item.AddComponent(CId.Window);
			item.AddComponent(CId.Invisible);
			item.AddComponent(CId.UntargetableByCompanion);
		}

        /// <summary>
        /// Set through the Inject attribute; the setter must stay public for that.
        /// </summary>
        [Inject]
        public IRound round { get; set; }

        /// <summary>
        /// Builds the boss pivot entity. Its score value is marked for reset to scoreBossHit, and
        /// its prefab path depends on the current level's custom boss name.
        /// </summary>
        public void InitBoss(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Boss);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();

			item.AddComponent(CId.Boss);
			item.AddComponent(CId.BossPivot);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HittableBoss);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.HittableByNeighbor);
			item.AddComponent(CId.UntargetableByCompanion);
			// The ScoringValue component is read back right after AddScoreValue creates it. So the
			// two fields below can only be set once this call has run.
			AddScoreValue (settings.scoreBossHit, 1);
			item.GetComponent<ScoringValue> (CId.ScoringValue).needResetAmount = true;
			item.GetComponent<ScoringValue> (CId.ScoringValue).resetAmount = settings.scoreBossHit;
			AddSerialization("types", "$");
			// The lookup key is levelNum - 1, so level 1 queries entry 0 and level 5 queries entry
			// 4.
			ICustomLevel customLevel = customlevelDic.GetItemByLevel(level.levelNum - 1);
			string prefabName = "Prefabs/Game/Items/BossPrefab";
			// With no custom level the path stays "Prefabs/Game/Items/BossPrefab". With a bossName
			// of N it becomes "Prefabs/Game/Items/BossPrefab_N".
			prefabName += customLevel == null ? "" : "_" + customLevel.bossName;
			AddItemView(prefabName);
		}

        /// <summary>
        /// Set through the Inject attribute, like round above.
        /// </summary>
        [Inject]
        public IActivityConfig activityConfig { get; set; }

        /// <summary>
        /// Non-pivot boss cell: it has the same hit and blocking components as InitBoss but no
        /// Boss, BossPivot or score value. It always uses the fixed BossPartPrefab.
        /// </summary>
        public void InitBossPart(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Boss);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddSerialization("types", "%");
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HittableBoss);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.HittableByNeighbor);
			item.AddComponent(CId.UntargetableByCompanion);
			AddItemView("Prefabs/Game/Items/BossPartPrefab");
		}

		/// <summary>
		/// Builds a fixed cannon whose direction comes from the level's "options" entry at this
		/// index. It re-arms its once-on-hit trigger before each item is handled and its rotation
		/// after each swap. The isRotating flag decides whether it turns, and also sets the color
		/// value of the view event.
		/// </summary>
		public void InitCannon(Entitas.Entity item, int index, bool isRotating)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Cannon);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();

			item.AddComponent(CId.Blocking);
			item.AddComponent (CId.CannonShooting);
			item.AddComponent(CId.Activatable);

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.BlockShootingAndExplosions);
			item.AddComponent(CId.UntargetableByCompanion);

			// This first Reloadable, on ReloadingBeforeHandleItem, lists ToActivateOnceOnHit. No
			// ToActivateOnceOnHit is added at creation, so it comes only from reloading.
			Reloadable reloadable = item.AddComponent<Reloadable>(CId.ReloadingBeforeHandleItem);
			reloadable.componentIdsToReload = new [] { CId.ToActivateOnceOnHit };

			Rotating rotating = item.AddComponent<Rotating>(CId.Rotating);

			item.AddComponent (CId.ToRotate);

			// The local variable is reused, but AddComponent returns a second Reloadable. This one
			// sits on ReloadingAfterSwap and lists ToRotate, so the two reload lists stay
			// separate.
			reloadable = item.AddComponent<Reloadable>(CId.ReloadingAfterSwap);
			reloadable.componentIdsToReload = new [] { CId.ToRotate };

			// TryParse writes straight into rotating.direction. On failure it leaves 0 there,
			// which is why the fallback below sets the value again. For example, "3" gives
			// direction 3, while an empty or non-numeric option gives direction 1.
			if(!int.TryParse(GetStringFromLevel(LayerId.Items, "options", _index), out rotating.direction))
			{
				rotating.direction = 1;
			}
			rotating.isRotating = isRotating;

			AddSerialization("types", "C");

			AddItemView ("Prefabs/Game/Items/CannonPrefab");

			 // EnsureComponent is used here, so the events list exists before the first event is
			 // appended.
			 var ie = item.EnsureComponent<ItemEvents> (CId.ItemEvents);
			ItemEvents.Event rotateEvent = new ItemEvents.Event();
			rotateEvent.id = ItemEventId.Rotate;
			rotateEvent.options["direction"] = rotating.direction;
			ie.events.Add (rotateEvent);

			ItemEvents.Event colorEvent = new ItemEvents.Event();
			colorEvent.id = ItemEventId.UpdateColor;
			// The view receives color 1 for a rotating cannon and 0 for a static one.
			colorEvent.options["color"] = isRotating ? 1 : 0;
			ie.events.Add (colorEvent);
		}

		/// <summary>
		/// Builds a swappable, movable cannon gem of the given color. It fires once
		/// (ToActivateOnceOnHit is added directly, and no reload lists it) and dissolves after
		/// activating. Its rotation is re-armed after each swap.
		/// </summary>
		public void InitCannonGem(Entitas.Entity item, int index, ColorId colorId, int direction)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.CannonGem);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);

			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);

			item.AddComponent (CId.CannonShooting);
			item.AddComponent(CId.Activatable);
			item.AddComponent(CId.Climbable);

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);

			Rotating rotating = item.AddComponent<Rotating>(CId.Rotating);
			// Any direction below 6 is kept as given, so 2 stays 2 and a negative value also
			// passes unchanged. A value of 6 or more, for example 6 or 99, is replaced by
			// SeededRandom.NextInt(6).
			rotating.direction = direction < 6 ? direction : SeededRandom.NextInt(6);
			rotating.isRotating = true;

			item.AddComponent (CId.ToRotate);
			Reloadable reloadable = item.AddComponent<Reloadable>(CId.ReloadingAfterSwap);
			reloadable.componentIdsToReload = new [] { CId.ToRotate };

			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			AddSerialization("types", "g");
			// The color is serialized as the code returned by colors.GetColorCode, next to the "g"
			// type code.
			AddSerialization ("colors", (colors.GetColorCode(colorId)));

			item.AddComponent(CId.UpdateViewColor);

			AddItemView("Prefabs/Game/Items/CannonGemPrefab");

			// Only a Rotate event is queued; unlike InitCannon there is no UpdateColor event.
			var ie = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event rotateEvent = new ItemEvents.Event();
			rotateEvent.id = ItemEventId.Rotate;
			rotateEvent.options["direction"] = rotating.direction;
			ie.events.Add(rotateEvent);
		}

		/// <summary>
		/// Builds the same cannon gem as InitCannonGem, but with a round countdown. roundCount is
		/// stored in a RoundCount component under CountDownCannon and is also sent to the view as a
		/// CountDown event. It also blocks color changes and rain spawning, and uses the bomb
		/// prefab.
		/// </summary>
		public void InitCannonCountDownBomb(Entitas.Entity item, int index, ColorId colorId, int direction
			, int roundCount)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.CannonGem);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints(1);
			AddScoreValue(settings.scoreItem);

			item.AddComponent<RoundCount>(CId.CountDownCannon).roundCount = roundCount;

			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Movable);

			item.AddComponent(CId.CannonShooting);
			item.AddComponent(CId.Activatable);
			item.AddComponent(CId.Climbable);

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.DissolveAfterActivation);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);

			item.AddComponent(CId.NoChangeColor);
			item.AddComponent(CId.PreventRainSpawning);

			item.AddComponent(CId.CountDownBomb);

			Rotating rotating = item.AddComponent<Rotating>(CId.Rotating);
			// Same direction rule as InitCannonGem: values below 6 are kept, and 6 or more is
			// replaced by SeededRandom.NextInt(6).
			rotating.direction = direction < 6 ? direction : SeededRandom.NextInt(6);
			rotating.isRotating = true;

			item.AddComponent(CId.ToRotate);
			Reloadable reloadable = item.AddComponent<Reloadable>(CId.ReloadingAfterSwap);
			reloadable.componentIdsToReload = new[] { CId.ToRotate };

			item.AddComponent<ItemColor>(CId.ItemColor).id = colorId;

			AddSerialization("types", "g");
			AddSerialization("colors", (colors.GetColorCode(colorId)));

			item.AddComponent(CId.UpdateViewColor);

			AddItemView("Prefabs/Game/Items/CannonGemBombPrefab");

			var ie = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event rotateEvent = new ItemEvents.Event();
			rotateEvent.id = ItemEventId.Rotate;
			rotateEvent.options["direction"] = rotating.direction;
			ie.events.Add(rotateEvent);

			// The CountDown event carries the starting roundCount under "count_down". For example,
			// roundCount 5 shows 5.
			ItemEvents.Event eventDirt = new ItemEvents.Event();
			eventDirt.id = ItemEventId.CountDown;
			ie.events.Add(eventDirt);
			eventDirt.options["count_down"] = roundCount;
		}

		/// <summary>
		/// Builds a cleaner. It is set up much like InitCannon, with three differences: it adds no
		/// Activatable, it adds ToActivateOnceOnHit at creation, and a missing direction becomes
		/// random instead of 1. The isRotating flag picks both its type code and its prefab.
		/// </summary>
		public void InitCleaner(Entitas.Entity item, int index, bool isRotating, int direction)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType(ItemTypeId.Cleaner);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();

			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.CannonShooting);

			item.AddComponent(CId.ActivateOnceOnHit);
			item.AddComponent(CId.ToActivateOnceOnHit);
			item.AddComponent(CId.BlockShootingAndExplosions);
			item.AddComponent(CId.UntargetableByCompanion);

			// Re-arms ToActivateOnceOnHit before each item is handled. A second Reloadable below
			// re-arms ToRotate after swaps.
			Reloadable reloadable = item.AddComponent<Reloadable>(CId.ReloadingBeforeHandleItem);
			reloadable.componentIdsToReload = new[] { CId.ToActivateOnceOnHit };

			Rotating rotating = item.AddComponent<Rotating>(CId.Rotating);

			item.AddComponent(CId.ToRotate);

			reloadable = item.AddComponent<Reloadable>(CId.ReloadingAfterSwap);
			reloadable.componentIdsToReload = new[] { CId.ToRotate };

			// If the level "options" entry is not a number, the direction is drawn from
			// SeededRandom.NextInt(6) instead of falling back to a fixed value.
			if (!int.TryParse(GetStringFromLevel(LayerId.Items, "options", _index), out rotating.direction))
			{
				rotating.direction = SeededRandom.NextInt(6);
			}
			rotating.isRotating = isRotating;

			// A rotating cleaner is serialized as "e" and a static one as "f". The same flag picks
			// the prefab just below.
			if (isRotating)
			{
				AddSerialization("types", "e");
			}
			else
			{
				AddSerialization("types", "f");
			}

			if (isRotating)
			{
				AddItemView("Prefabs/Game/Items/CleanerRotatePrefab");
			}
			else
			{
				AddItemView("Prefabs/Game/Items/CleanerPrefab");
			}

			var ie = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			ItemEvents.Event rotateEvent = new ItemEvents.Event();
			rotateEvent.id = ItemEventId.Rotate;
			rotateEvent.options["direction"] = rotating.direction;
			ie.events.Add(rotateEvent);
		}

		/// <summary>
		/// Builds a colored climber with 1 hitpoint and item score. It is climbing, charging,
		/// swappable, blocking and eatable, but not Movable. The view color is refreshed through
		/// UpdateViewColor.
		/// </summary>
		public void InitClimber(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset ();
			AddItemType(ItemTypeId.Climber);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);
			item.AddComponent(CId.Climbing);
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Charging);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.Eatable);
			item.AddComponent(CId.UntargetableByCompanion);

			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			AddSerialization("types", "c");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));

			item.AddComponent(CId.UpdateViewColor);

			AddItemView ("Prefabs/Game/Items/ClimberPrefab");
		}

		/// <summary>
		/// Builds a friendly countdown climber bomb. The type string selects the item type, the
		/// payload component and the prefab, while the shared blocking components, the "U"
		/// serialization, the countdown event and Climbing are added for every type.
		/// </summary>
		public void InitCountdownClimberBomb(Entitas.Entity item, int index, string type, int roundCount)
		{
			_item = item;
			_index = index;
			Reset();

			AddBoardPosition(LayerId.Items);
			AddScreenPosition();

			// roundCount is kept in a RoundCount component under CountDownRoundEndBomb, and the
			// same value is handed to AddCountDownEvent below.
			item.AddComponent<RoundCount>(CId.CountDownRoundEndBomb).roundCount = roundCount;

			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.BlockShootingAndExplosions);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.DestroyStopping);

			AddSerialization("types", "U");
			item.AddComponent(CId.CanExploding);

			// Strings are compared by value. A null type, or a type matching none of the five
			// constants, adds no item type and no view, but still gets the countdown and climbing
			// components.
			if (CountDownStoneBombTypeID.Bullet == type)
			{
				item.AddComponent(CId.BulletShooting);
				AddItemType(ItemTypeId.CountDownStoneBomb_Bullet);
				AddItemView("Prefabs/Game/Items/CountDownClimberBulletPrefab");
			}
			else if (CountDownStoneBombTypeID.Bomb == type)
			{
				AddItemType(ItemTypeId.CountDownStoneBomb_Bomb);
				// The bomb variant explodes with radius 1 and amount 1. Whether it clears every
				// layer follows settings.bombDestroysAllLayers.
				Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
				exploding.radius = 1;
				exploding.amount = 1;
				exploding.destroyAllLayers = settings.bombDestroysAllLayers;
				AddItemView("Prefabs/Game/Items/CountDownClimberBombPrefab");
			}
			else if (CountDownStoneBombTypeID.Rainbow == type)
			{
				AddItemType(ItemTypeId.CountDownStoneBomb_Rainbow);
				item.AddComponent(CId.ColorSolving);
				AddItemView("Prefabs/Game/Items/CountDownClimberRainbowPrefab");
			}
			else if (CountDownStoneBombTypeID.StarBullet == type)
			{
				AddItemType(ItemTypeId.CountDownStoneBomb_StarBullet);
				item.AddComponent(CId.StarShooting);
				AddItemView("Prefabs/Game/Items/CountDownClimberStarBombPrefab");
			}
			else if (CountDownStoneBombTypeID.TriBullet == type)
			{
				AddItemType(ItemTypeId.CountDownStoneBomb_TriBullet);
				item.AddComponent(CId.BombShooting);
				AddItemView("Prefabs/Game/Items/CountDownClimberTriBulletPrefab");
			}
			AddCountDownEvent(item, roundCount);
			item.AddComponent(CId.Climbing);
			item.AddComponent(CId.FriendlyClimberBomb);
		}

		/// <summary>
		/// Bare visual entity: it has a position, Dissolvable and a view, but no item type,
		/// hitpoints or serialization.
		/// </summary>
		public void InitCompanionColorCollect(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			item.AddComponent(CId.Dissolvable);
			AddItemView("Prefabs/Game/Items/CompanionColorCollectPrefab");
		}

		/// <summary>
		/// Builds a black hole that can always be swapped, has 1 hitpoint, and explodes with radius
		/// 1 through all layers after a collateral delay. The only differences from
		/// InitSmallBlackHole are the radius and the prefab.
		/// </summary>
		public void InitBlackHole(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset ();
			AddItemType(ItemTypeId.BlackHole);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints(1);
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.CanExploding);
			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 1;
			exploding.amount = 1;
			// This is hard-set to true here, unlike the countdown bomb, which follows
			// settings.bombDestroysAllLayers.
			exploding.destroyAllLayers = true;
			item.AddComponent(CId.CollateralDelay);
			item.AddComponent(CId.Activatable);
			AddItemView("Prefabs/Game/Items/BlackHolePrefab");
		}

		/// <summary>
		/// Same as InitBlackHole, except that the explosion radius is 0.
		/// </summary>
		public void InitSmallBlackHole(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset ();
			AddItemType(ItemTypeId.BlackHole);
			AddBoardPosition(LayerId.Items);
			AddScreenPosition();
			AddHitpoints(1);
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.Swappable);
			item.AddComponent(CId.AlwaysSwappable);
			item.AddComponent(CId.Movable);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.CanExploding);
			Exploding exploding = item.AddComponent<Exploding>(CId.Exploding);
			exploding.radius = 0;
			exploding.amount = 1;
			exploding.destroyAllLayers = true;
			item.AddComponent(CId.CollateralDelay);
			item.AddComponent(CId.Activatable);
			AddItemView("Prefabs/Game/Items/SmallBlackHolePrefab");
		}

		/// <summary>
		/// Sets only a type, a position and a view. Snake behavior is not driven by any component
		/// added here.
		/// </summary>
		public void InitSnake(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Snake);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddItemView ("Prefabs/Game/Items/SnakePrefab");
		}

		/// <summary>
		/// Builds a cage cover on the Covers layer. When initFromLevelData is true, the hitpoints
		/// argument is ignored and replaced by the value read from the level. This way the
		/// serialized "hitpoints" entry and the hitpoint view always show the count that was
		/// actually applied.
		/// </summary>
		public void InitCagedCover(Entitas.Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "")
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Caged);
			AddBoardPosition (LayerId.Covers);
			AddScreenPosition ();
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HitStopping);
			item.AddComponent(CId.LayerScoring);
			item.AddComponent(CId.AlternativeHailstormTarget);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			if (initFromLevelData) {
				// AddHitpointsFromLevel both adds the component and returns the amount. Writing it
				// back into hitpoints keeps it consistent with the two uses below.
				hitpoints = AddHitpointsFromLevel (LayerId.Covers);
			} 
			else 
			{
				AddHitpoints (hitpoints);
			}
			AddSerialization("types", "#");
			AddSerialization ("hitpoints",hitpoints.ToString());
			InitializeHitpointsView (hitpoints);
			AddItemView ("Prefabs/Game/Items/CagedItemPrefab");
			AddSound (CId.PlaySoundAtLayerHit, AudioId.RemoveCage);
		}

		/// <summary>
		/// Builds a colored lock cover. Its hit count goes into a separate Lock_Hitpoints
		/// component, read with GetIntFromLevel, and its color goes into Lock_Color. It also adds
		/// DestroyStopping and CoverConstrain on top of the usual cover components.
		/// </summary>
		public void InitLock(Entitas.Entity item, int index, bool initFromLevelData)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Lock);
			AddBoardPosition (LayerId.Covers);
			AddScreenPosition ();
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HitStopping);
			item.AddComponent(CId.DestroyStopping);
			item.AddComponent(CId.LayerScoring);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent(CId.Lock);
			item.AddComponent(CId.CoverConstrain);
			item.AddComponent<Score_Scale>(CId.Score_Scale);

			// Read straight from the level's Covers "hitpoints" entry at this index, whatever
			// initFromLevelData is.
			int hitpoints =  GetIntFromLevel(LayerId.Covers, "hitpoints", _index);
			Hitpoints _hitpoints = _item.AddComponent<Hitpoints>(CId.Lock_Hitpoints);
			_hitpoints.amount = hitpoints;

			ItemColor color = item.AddComponent<ItemColor>(CId.Lock_Color);
			color.id = AddColorFromOption(LayerId.Covers);
			string sprite = colors.GetSpriteId(color.id);
			AddSerialization("colors", (colors.GetColorCode(color.id)));
			AddSerialization("types", "y");
			AddSerialization("hitpoints", hitpoints.ToString());
			InitializeHitpointsView(hitpoints);
			// The prefab suffix is the color's sprite id. A color whose sprite id is S loads
			// "Prefabs/Game/Items/LockPrefab_S".
			AddItemView("Prefabs/Game/Items/LockPrefab_"+sprite);
			AddSound(CId.PlaySoundAtLayerHit, AudioId.RemoveCage);
		}

        /// <summary>
        /// Builds a magnet cover with a fixed 1 hitpoint. It hits its neighbors, cannot be replaced
        /// by a spawned item, and has no Dissolvable, LayerScoring or hitpoint view.
        /// </summary>
        public void InitMagnetCover(Entitas.Entity item, int index)
        {
            _item = item;
            _index = index;
            Reset();
            AddItemType(ItemTypeId.Magnet);
            AddBoardPosition(LayerId.Covers);
            AddScreenPosition();
            item.AddComponent(CId.SwapBlocking);
            item.AddComponent(CId.Blocking);
            item.AddComponent(CId.Magnet);
            item.AddComponent(CId.NeighborHitting);
            item.AddComponent(CId.UntargetableByCompanion);
            item.AddComponent(CId.NotBeReplacedBySpawnItem);
            AddHitpoints(1);
            AddSerialization("types", "M");
            AddItemView("Prefabs/Game/Items/MagnetCoverItemPrefab");
        }

        /// <summary>
        /// Net cover: the same component set and hitpoint rule as InitCagedCover, with its own type
        /// code and prefab.
        /// </summary>
        public void InitNetCover (Entitas.Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "")
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Net);
			AddBoardPosition (LayerId.Covers);
			AddScreenPosition ();
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HitStopping);
			item.AddComponent(CId.LayerScoring);
			item.AddComponent(CId.AlternativeHailstormTarget);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			// With level data the returned amount overrides the parameter. Otherwise the
			// parameter, 1 by default, is applied as given.
			if (initFromLevelData) {
				hitpoints = AddHitpointsFromLevel (LayerId.Covers);
			} 
			else 
			{
				AddHitpoints (hitpoints);
			}
			AddSerialization("types", "Z");
			AddSerialization ("hitpoints", hitpoints.ToString());
			InitializeHitpointsView (hitpoints);
			AddItemView ("Prefabs/Game/Items/NetItemPrefab");
			AddSound (CId.PlaySoundAtLayerHit, AudioId.RemoveCage);
		}

		/// <summary>
		/// Builds the same net-style cover, plus a Factory component whose type is
		/// FactoryType.SPIDER.
		/// </summary>
		public void InitNetFactoryCover(Entitas.Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "")
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.NetFactory);
			AddBoardPosition (LayerId.Covers);
			AddScreenPosition ();
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HitStopping);
			item.AddComponent(CId.LayerScoring);
			item.AddComponent(CId.AlternativeHailstormTarget);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			item.AddComponent<FactoryType>(CId.Factory).type = FactoryType.SPIDER;
			if (initFromLevelData) {
				hitpoints = AddHitpointsFromLevel (LayerId.Covers);
			} 
			else 
			{
				AddHitpoints (hitpoints);
			}
			AddSerialization("types", "z");
			AddSerialization ("hitpoints", hitpoints.ToString());
			InitializeHitpointsView (hitpoints);
			AddItemView ("Prefabs/Game/Items/NetFactoryItemPrefab");
			AddSound (CId.PlaySoundAtLayerHit, AudioId.RemoveCage);
		}

		/// <summary>
		/// Climber-spawning marker on the Fields layer. It adds no view and no hitpoints, only
		/// ClimberSpawning and PreventBossTargeting.
		/// </summary>
		public void InitSpawnClimberCover (Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.SpawnClimberField);
			AddSerialization("types", "S");
			item.AddComponent (CId.ClimberSpawning);
			item.AddComponent (CId.PreventBossTargeting);
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
		}

		/// <summary>
		/// Tape cover: the same hitpoint rule as the other covers. It also adds HittableByNeighbor
		/// and CoverConstrain.
		/// </summary>
		public void InitTapeCover(Entitas.Entity item, int index, bool initFromLevelData, int hitpoints = 1, string options = "")
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Tape);
			AddBoardPosition (LayerId.Covers);
			AddScreenPosition ();
			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent(CId.Dissolvable);
			item.AddComponent(CId.SwapBlocking);
			item.AddComponent(CId.Blocking);
			item.AddComponent(CId.HitStopping);
			item.AddComponent(CId.LayerScoring);
			item.AddComponent(CId.AlternativeHailstormTarget);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			item.AddComponent(CId.CoverConstrain);
			if (initFromLevelData) {
				hitpoints = AddHitpointsFromLevel (LayerId.Covers);
			} 
			else 
			{
				AddHitpoints (hitpoints);
			}
			AddSerialization("types", "J");
			AddSerialization ("hitpoints", hitpoints.ToString());
			InitializeHitpointsView (hitpoints);
			AddItemView ("Prefabs/Game/Items/TapeItemPrefab");
			AddSound (CId.PlaySoundAtLayerHit, AudioId.RemoveCage);
		}

        /// <summary>
        /// Visual-only effect entity: it has a position and a view, with no type, components or
        /// serialization.
        /// </summary>
        public void InitColumnBursterEffect(Entitas.Entity item, int index)
        {
            _item = item;
            _index = index;
            Reset();
            AddBoardPosition(LayerId.Items);
            AddScreenPosition();
            AddItemView("Prefabs/Game/Items/ColumnBursterEffectPrefab");
        }

		/// <summary>
		/// Builds a droppable event item whose type comes from the caller. Its sprite layer and
		/// serialization code are derived from that type, and it plays CollectFish when it leaves
		/// through a droppable exit.
		/// </summary>
		public void InitEventDroppingItem(Entitas.Entity item, int index, ItemTypeId typeId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (typeId);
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

			string sprite = GetEventSprite(typeId);
			// For example, eventShopEventID 7 turns "event_currency" into
			// "event_currency_in_level_7". An id of 0 or below keeps the plain sprite name.
			if (ModelInstance.Instance.acitivtyConfigService.eventShopEventID>0)
			{
				sprite += "_in_level_"+ModelInstance.Instance.acitivtyConfigService.eventShopEventID;
			}
			AddLayer (sprite, LayerId.Items);

			AddSerialization ("types", GetEventSerialization(typeId));
			AddItemView ("Prefabs/Game/Items/DroppingItemPrefab");
			AddSound (CId.PlaySoundAtDroppableExit, AudioId.CollectFish);

		}

		/// <summary>
		/// EventDrop1 is serialized as "M"; every other type id gets "!".
		/// </summary>
		private string GetEventSerialization(ItemTypeId id)
		{
			if (id == ItemTypeId.EventDrop1)
			{
				return "M";
			}
			return "!";
		}

		/// <summary>
		/// Returns the same sprite name for any type id; the id argument does not change the
		/// result.
		/// </summary>
		private string GetEventSprite(ItemTypeId id)
		{
			return "event_currency";
		}

		/// <summary>
		/// Builds a background field with hitpoints, taken from level data or from the parameter.
		/// It writes no serialization entry and plays RemoveBackground when a layer is hit.
		/// </summary>
		public void InitBackgroundField(Entitas.Entity item, int index, bool initFromLevelData = false, int hitpoints = 1)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.BackgroundField);
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
			item.AddComponent (CId.Dissolvable);
			if (initFromLevelData) {
				hitpoints = AddHitpointsFromLevel (LayerId.Fields);
			} 
			else 
			{
				AddHitpoints (hitpoints);
			}
			InitializeHitpointsView (hitpoints);
			item.AddComponent (CId.LayerScoring);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			AddItemView ("Prefabs/Game/Items/BackgroundFieldPrefab");
			AddSound (CId.PlaySoundAtLayerHit, AudioId.RemoveBackground);
		}

		/// <summary>
		/// Builds a converter cover, always from level data. The raw "options" string is stored as
		/// the ConverterType id and is also mapped through ConverterTypeId.ConvterMap to choose the
		/// prefab suffix. No item type is added.
		/// </summary>
		public void InitConverterCover(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			item.AddComponent(CId.Converter);
			AddBoardPosition (LayerId.Covers);
			AddScreenPosition ();
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent (CId.DestroyStopping);

			string option = GetStringFromLevel (LayerId.Covers, "options", _index);
			item.AddComponent<ConverterType>(CId.ConverterType).id = option;

			// Hitpoints always come from the level here; there is no parameter path as in the
			// other covers.
			int hitpoints = AddHitpointsFromLevel (LayerId.Covers);
			AddSerialization ("types", "V");
			AddSerialization ("hitpoints", hitpoints.ToString());
			InitializeHitpointsView (hitpoints);

			AddItemView ("Prefabs/Game/Items/ConverterCover_" + ConverterTypeId.ConvterMap[option]);
			AddSound (CId.PlaySoundAtLayerHit, AudioId.RemoveBackground);
		}

		/// <summary>
		/// Creator field on the Fields layer. It can be hit by neighbors and climbed, and follows
		/// the same hitpoint rule as the covers.
		/// </summary>
		public void InitCreatorFields(Entitas.Entity item, int index, bool initFromLevelData = false, int hitpoints = 1)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Creator);
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();

			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.LayerScoring);
			item.AddComponent (CId.Creator);
			item.AddComponent(CId.Climbable);
			item.AddComponent(CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);
			if (initFromLevelData) {
				hitpoints = AddHitpointsFromLevel (LayerId.Fields);
			} 
			else 
			{
				AddHitpoints (hitpoints);
			}
			AddSerialization ("types", "C");
			AddSerialization ("hitpoints", hitpoints.ToString());
			InitializeHitpointsView (hitpoints);
			AddItemView ("Prefabs/Game/Items/CreatorFieldPrefab");
			AddSound (CId.PlaySoundAtLayerHit, AudioId.RemoveCloud);
		}



		/// <summary>
		/// Minimal empty field: it has a type and a board position, but no screen position, view or
		/// serialization.
		/// </summary>
		public void InitEmptyField(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Empty);
			AddBoardPosition (LayerId.Fields);
		}

		/// <summary>
		/// Entry field: it adds Enter and uses the default background view.
		/// </summary>
		public void InitEnterField(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.EnterField);
			AddSerialization ("types", "N");
			item.AddComponent (CId.Enter);
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
			AddItemView ("Prefabs/Game/Items/DefaultBackgroundField");
		}

		/// <summary>
		/// Exit field: it adds Exit and its own view; no item type is set.
		/// </summary>
		public void InitExitField(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddSerialization ("types", "E");
			item.AddComponent (CId.Exit);
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
			AddItemView ("Prefabs/Game/Items/ExitField");
		}

        public void InitMagnetField(Entitas.Entity item, int index)
        {
            _item = item;
            _index = index;
            Reset();
            AddBoardPosition(LayerId.Fields);
            AddScreenPosition();
            // Draws the "magnet_bg" sprite on the Fields layer through the static board item
            // prefab.
            AddLayer("magnet_bg", LayerId.Fields, 9);
            AddItemView ("Prefabs/Game/Items/StaticBoardItem");
        }

        /// <summary>
        /// Plain field: it has a position and the default background view only.
        /// </summary>
        public void InitNormalField(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
			AddItemView ("Prefabs/Game/Items/DefaultBackgroundField");
		}

		/// <summary>
		/// Builds a pipe field. It reuses the level's "hitpoints" entry as the pipe type number,
		/// and the "options" and "colors" entries as directions. int.Parse throws a FormatException
		/// on any non-numeric value.
		/// </summary>
		public void InitPipeField(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddSerialization ("types", "P");
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
			string pipeTypeStr = GetStringFromLevel (LayerId.Fields, "hitpoints", _index);
			PipeType pipeCOmp = item.AddComponent<PipeType>(CId.Pipe);
			pipeCOmp.pipeType = int.Parse(pipeTypeStr);
			pipeCOmp.index = index;
			string options = GetStringFromLevel (LayerId.Fields, "options", _index);
			// A LINE_START pipe takes fromDirection from "options" and toDirection from "colors".
			// Any other pipe takes only toDirection, from "options", and leaves fromDirection
			// unset.
			if (pipeCOmp.pipeType == (int)PIPE_TYPE_ENUM.LINE_START)
			{
				pipeCOmp.fromDirection = int.Parse(options);
				// Inside this block, the local string colors hides the colors field.
				string colors = GetStringFromLevel (LayerId.Fields, "colors", _index); 
				// An empty or "-" colors entry only logs an error, and toDirection keeps the value
				// it had.
				if (string.IsNullOrEmpty(colors) || colors == "-")
				{
					Debug.LogError ("Pipe Start has no to Direction " + colors);
				}
				else
				{
					pipeCOmp.toDirection = int.Parse(colors);
				}
			} 
			else
			{
				pipeCOmp.toDirection = int.Parse(options);
			}
			item.AddComponent(CId.UpdatePipe);
			if (pipeCOmp.pipeType == (int)PIPE_TYPE_ENUM.LINE_START)
			{
				item.AddComponent(CId.PipeStart);
			}

			// The raw type string is the suffix: type "2" loads "Prefabs/Game/Items/PipeField_2".
			AddItemView ("Prefabs/Game/Items/PipeField_"+pipeTypeStr);
		}

		/// <summary>
		/// Switcher field: its color comes from the level option and is stored in Lock_Color, the
		/// same component InitLock uses. The sprite id of that color picks the prefab.
		/// </summary>
		public void InitSwitcherField(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddSerialization ("types", "H");
			item.AddComponent(CId.Switcher);
			AddBoardPosition(LayerId.Fields);
			AddScreenPosition();

			ItemColor color = item.AddComponent<ItemColor> (CId.Lock_Color);
			color.id = AddColorFromOption (LayerId.Fields);
			AddSerialization ("colors", (colors.GetColorCode(color.id)));
			string sprite = colors.GetSpriteId (color.id);

			AddItemView("Prefabs/Game/Items/SwitcherField_"+sprite);
		}

		public void InitTreasureEnterField(Entitas.Entity item, int index)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.TreasureEnterField);
			AddSerialization ("types", "Q");
			item.AddComponent (CId.Enter);
			AddBoardPosition (LayerId.Fields);
			AddScreenPosition ();
			AddItemView ("Prefabs/Game/Items/DefaultBackgroundField");
			
			// The "hitpoints" entry holds one letter, which becomes a box id counted from 'a'. So
			// "a" gives 0 and "c" gives 2. char.Parse throws if the string is not exactly one
			// character.
			string serial = GetStringFromLevel (LayerId.Fields, "hitpoints", _index);
			char startId = char.Parse ("a");
			char idChar = char.Parse (serial);
			int id = idChar - startId;
			item.AddComponent<TreasureBox> (CId.TreasrureBoxID).boxID = id;
		}

		/// <summary>
		/// Builds an add-moves item with 1 hitpoint. With level data, its move count is read by
		/// GetMovesFromLevel and the moves argument is replaced. Otherwise the argument is applied
		/// through AddMoves. In both cases the view shows the resulting count.
		/// </summary>
		public void InitAddMoves(Entitas.Entity item, int index, int moves, bool initFromLevelData = false)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.AddMoves);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.LayerScoring);
			item.AddComponent (CId.HitStopping);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.AlternativeHailstormTarget);
			item.AddComponent(CId.Eatable);
         	item.AddComponent(CId.UntargetableByCompanion);
         	item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.AddMovesByHit);
			if (initFromLevelData) {
				moves = GetMovesFromLevel (LayerId.Items);
			} else {
				AddMoves (moves);
			}
			InitializeAddMovesView(moves);
			AddSerialization ("types", "H");
			AddItemView ("Prefabs/Game/Items/AddMovesPrefab");
		}

		/// <summary>
		/// Builds a color gift box of type Question. The color picks one of five skill prefabs, and
		/// any color not listed falls back to the Color4 prefab. It is the only question-type
		/// builder here that adds TobeActive.
		/// </summary>
		public void InitColorGiftBox(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Question);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);
			AddMarkLevel (MarkLevelConstants.Question);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);

			item.AddComponent (CId.Dissolvable);

			item.AddComponent (CId.Charging);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.TargetableByBoss);
			item.AddComponent (CId.Infectable);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.SpawnItem);
			item.AddComponent (CId.PreventRainSpawning);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent (CId.NoChangeColor);
			item.AddComponent (CId.TobeActive);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			string view;
			// For example, Color2 selects ColorGift_skill195, while Color1, or any other unlisted
			// color, selects ColorGift_skill193.
			switch (colorId) {
			case ColorId.Color4:
				view = "Prefabs/Game/Items/ColorGift_skill193";
				break;
			case ColorId.Color5:
				view = "Prefabs/Game/Items/ColorGift_skill194";
				break;
			case ColorId.Color2:
				view = "Prefabs/Game/Items/ColorGift_skill195";
				break;
			case ColorId.Color3:
				view = "Prefabs/Game/Items/ColorGift_skill196";
				break;
			case ColorId.Color0:
				view = "Prefabs/Game/Items/ColorGift_skill197";
				break;
			default:
				view = "Prefabs/Game/Items/ColorGift_skill193";
				break;
			}
			AddItemView (view);
			AddSerialization ("types", "Q");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));
		}

		/// <summary>
		/// Builds an element bottle that blocks swaps and stops hits. When initFromLevelData is
		/// false, only the components are attached: no element hits, view or serialization are
		/// added.
		/// </summary>
		public void InitElementBottle(Entitas.Entity item, int index, bool initFromLevelData = false)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.ElementBottle);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();

			item.AddComponent (CId.HittableByNeighbor);
			item.AddComponent (CId.Blocking);
            item.AddComponent (CId.SwapBlocking);
			item.AddComponent (CId.HitStopping);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent(CId.LayerScoring);
			item.AddComponent(CId.UntargetableByCompanion);

			// InitElementHitsFromLevel returns the element data that the bottle view is
			// initialized with.
			if (initFromLevelData) {
				var element = InitElementHitsFromLevel (LayerId.Items);
				InitializeElementBottleView (element);
				AddSerialization ("types", "J");
				AddItemView ("Prefabs/Game/Items/ElementBottlePrefab");
			} 

		}

		/// <summary>
		/// Same components as InitColorGiftBox, without TobeActive. The color picks one of five
		/// Halloween prefabs, and unlisted colors fall back to the Color4 one.
		/// </summary>
		public void InitHalloweenQuestionBox(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Question);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);
			AddMarkLevel (MarkLevelConstants.Question);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);

			item.AddComponent (CId.Dissolvable);

			item.AddComponent (CId.Charging);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.TargetableByBoss);
			item.AddComponent (CId.Infectable);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.SpawnItem);
			item.AddComponent (CId.PreventRainSpawning);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent (CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;

			string view;
			switch (colorId) {
			case ColorId.Color4:
				view = "Prefabs/Game/Items/HalloweenQuestionBox_skill147";
				break;
			case ColorId.Color5:
				view = "Prefabs/Game/Items/HalloweenQuestionBox_skill148";
				break;
			case ColorId.Color2:
				view = "Prefabs/Game/Items/HalloweenQuestionBox_skill149";
				break;
			case ColorId.Color3:
				view = "Prefabs/Game/Items/HalloweenQuestionBox_skill150";
				break;
			case ColorId.Color0:
				view = "Prefabs/Game/Items/HalloweenQuestionBox_skill151";
				break;
			default:
				view = "Prefabs/Game/Items/HalloweenQuestionBox_skill147";
				break;
			}
			AddItemView (view);
			AddSerialization ("types", "Q");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));
		}

		/// <summary>
		/// Builds a regular colored gem with 1 hitpoint and item score. Every color uses the same
		/// NormalGemPrefab; the color shows only through the sprite layer taken from
		/// colors.GetSpriteId.
		/// </summary>
		public void InitNormalGem(Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Normal);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.Charging);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.TargetableByBoss);
		
			item.AddComponent (CId.Infectable);
			item.AddComponent (CId.Climbable);
			item.AddComponent(CId.Eatable);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;
			string spriteId = colors.GetSpriteId (colorId);
			AddLayer (spriteId, LayerId.Items);
			AddSerialization ("types", "*");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));
			AddItemView ("Prefabs/Game/Items/NormalGemPrefab");
		}

		/// <summary>
		/// Builds a pumpkin box whose prefab is chosen by the icon string. For example, icon "2"
		/// loads "Prefabs/Game/Items/PumpkinBoxPrefab_2". No color is stored.
		/// </summary>
		public void InitPumpkinBox(Entitas.Entity item, int index, string icon)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Pumpkin);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.HittableByNeighbor);

			item.AddComponent (CId.Dissolvable);

			item.AddComponent (CId.LayerScoring);
			item.AddComponent (CId.SpawnItem);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.SpawnItem);
			item.AddComponent (CId.PreventRainSpawning);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<Score_Scale>(CId.Score_Scale);

			AddItemView (string.Format("Prefabs/Game/Items/PumpkinBoxPrefab_{0}",icon));
			AddSerialization ("types", "O");
		}

		/// <summary>
		/// Question box: the same components as InitQuestionGem, using the QuestionBoxPrefab view.
		/// Its color is refreshed through UpdateViewColor.
		/// </summary>
		public void InitQuestionBox (Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Question);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);
			AddMarkLevel (MarkLevelConstants.Question);
			
			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);
			
			item.AddComponent (CId.Dissolvable);

			item.AddComponent (CId.Charging);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.TargetableByBoss);
			item.AddComponent (CId.Infectable);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.SpawnItem);
			item.AddComponent (CId.PreventRainSpawning);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;
			item.AddComponent (CId.UpdateViewColor);	

			AddItemView ("Prefabs/Game/Items/QuestionBoxPrefab");
			AddSerialization ("types", "Q");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));
		}

		/// <summary>
		/// Question gem: identical in components and serialization to InitQuestionBox, and differs
		/// only in loading QuestionPrefab.
		/// </summary>
		public void InitQuestionGem (Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset ();
			AddItemType (ItemTypeId.Question);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);
			AddMarkLevel (MarkLevelConstants.Question);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);

			item.AddComponent (CId.Dissolvable);

			item.AddComponent (CId.Charging);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.TargetableByBoss);
			item.AddComponent (CId.Infectable);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.SpawnItem);
			item.AddComponent (CId.PreventRainSpawning);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;
			item.AddComponent (CId.UpdateViewColor);

			AddItemView("Prefabs/Game/Items/QuestionPrefab");
			AddSerialization ("types", "Q");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));
		}

		/// <summary>
		/// Builds a colored change-type item. ToChangeType is added now and re-armed after every
		/// swap through ReloadingAfterSwap, and the color picks one of five skill prefabs,
		/// defaulting to the Color4 one.
		/// </summary>
		public void InitSpawnItemChangeType( Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.SkillChangeType);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);
			item.AddComponent (CId.Dissolvable);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.AlternativeHailstormTarget);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.NoChangeColor);
			item.AddComponent (CId.PreventRainSpawning);

			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;
			item.AddComponent (CId.ToChangeType);
			Reloadable reloadable = item.AddComponent<Reloadable>(CId.ReloadingAfterSwap);
			reloadable.componentIdsToReload = new [] { CId.ToChangeType };

			string view;
			switch (colorId) {
			case ColorId.Color4:
				view = "Prefabs/Game/Items/SkillChangeType_skill178";
				break;
			case ColorId.Color5:
				view = "Prefabs/Game/Items/SkillChangeType_skill179";
				break;
			case ColorId.Color2:
				view = "Prefabs/Game/Items/SkillChangeType_skill180";
				break;
			case ColorId.Color3:
				view = "Prefabs/Game/Items/SkillChangeType_skill181";
				break;
			case ColorId.Color0:
				view = "Prefabs/Game/Items/SkillChangeType_skill182";
				break;
			default:
				view = "Prefabs/Game/Items/SkillChangeType_skill178";
				break;
			}
			AddSerialization ("types", "L");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));
			AddItemView (view);
		}

		/// <summary>
		/// A change-type item that, once it has changed, spawns the bombs of the comma-separated
		/// bombIds (the same item ReplaceGiftBoxSpawnBomb builds in two steps).
		/// </summary>
		public void InitSpawnChangeTypeBomb (Entitas.Entity item, int index, string bombIds, ColorId colorId)
		{
			// The base setup runs first; it sets _item and _index and builds the change-type
			// entity that the spawn list is attached to.
			InitSpawnItemChangeType (item, index, colorId);
			// Split keeps every piece as written: "a,b" gives two ids, "a, b" keeps the leading
			// space on the second one, and an empty string gives one empty id.
			item.AddComponent<SpawnItemByChangeType> (CId.SpawnItemByChangeType).spawnItemIDs = new System.Collections.Generic.List<string> (bombIds.Split (','));
		}

		/// <summary>
		/// Travel question box: the same components as InitQuestionBox, plus NoChangeColor. It uses
		/// the travel prefab.
		/// </summary>
		public void InitTravelQuestionBox (Entitas.Entity item, int index, ColorId colorId)
		{
			_item = item;
			_index = index;
			Reset();
			AddItemType (ItemTypeId.Question);
			AddBoardPosition (LayerId.Items);
			AddScreenPosition ();
			AddHitpoints (1);
			AddScoreValue (settings.scoreItem);
			AddMarkLevel (MarkLevelConstants.Question);

			item.AddComponent (CId.Swappable);
			item.AddComponent (CId.Movable);

			item.AddComponent (CId.Dissolvable);

			item.AddComponent (CId.Charging);
			item.AddComponent (CId.Magnetic);
			item.AddComponent (CId.TargetableByBoss);
			item.AddComponent (CId.Infectable);
			item.AddComponent (CId.Climbable);
			item.AddComponent (CId.SpawnItem);
			item.AddComponent (CId.PreventRainSpawning);
			item.AddComponent (CId.UntargetableByCompanion);
			item.AddComponent (CId.NoChangeColor);
			item.AddComponent<ItemColor> (CId.ItemColor).id = colorId;
			item.AddComponent (CId.UpdateViewColor);
			AddItemView ("Prefabs/Game/Items/QuestionBoxTravelPrefab");
			AddSerialization ("types", "Q");
			AddSerialization ("colors", (colors.GetColorCode(colorId)));
		}
	}
}
