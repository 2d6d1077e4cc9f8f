/*
 * Shared building blocks for ItemFactory's item initialisers. Each helper writes one component, or
 * a small group of them, onto the entity held in _item for the board cell held in _index. The
 * public Init methods store the entity and index first, usually call Reset, and then call these
 * helpers one after another, so the factory builds only one item at a time. Values taken from the
 * level come through GetStringFromLevel, which turns a LayerId into a layer name and reads the
 * cell at the item's column and scroll-shifted row. The int readers parse that text and fall back
 * to 0. The view helpers queue ItemEvents entries that carry their starting values in an options
 * dictionary.
 */
using System;
using System.Collections.Generic;
using TorreDor;
using Alsanor.Utils.Math;
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public partial class ItemFactory : IItemFactory
	{
		[Inject]
		public IBoard board{ get; set;	}

		[Inject]
		public ILevel level{ get; set; }

		public ItemFactory(){}

		/// <summary>
		/// The entity the helpers write to. It is replaced by each public Init call, so a helper
		/// only ever touches the item currently being built.
		/// </summary>
		private Entitas.Entity _item { get; set; }

		/// <summary>
		/// The board cell of the current item. AddBoardPosition, AddScreenPosition and the level
		/// readers all take the cell from here.
		/// </summary>
		private int _index { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public ILayerMap layerMap { get; set; }

		[Inject]
		public ResetItemSignal resetItem {get; set;}

		[Inject]
		public IColors colors{ get; set; }

		[Inject]
		public ICustomLevelDic customlevelDic {get;set;}

		/// <summary>
		/// EnsureComponent means a second call on the same item overwrites the type instead of
		/// adding a second ItemType. Every type change also recomputes the destroy delay for that
		/// type.
		/// </summary>
		protected void AddItemType(ItemTypeId type)
		{
			_item.EnsureComponent<ItemType>(CId.ItemType).id = type;

            AddItemDelayDestroy(type);
        }

		protected void AddMarkLevel(int level)
		{
		}
        /// <summary>
        /// The delay starts at settings.phaseCrossDuration and is adjusted per type.
        /// BackgroundField adds 0.5. Bullet subtracts 0.12 and Bomb or Rainbow subtract 0.02, each
        /// clamped at 0. For example, a duration of 0.1 gives a Bullet max(0, -0.02) = 0, a Bomb
        /// 0.08 and a BackgroundField 0.6. Any other type keeps 0.1, including ColorBomb and
        /// BulletStar.
        /// </summary>
        protected void AddItemDelayDestroy(ItemTypeId type)
        {
            float delay = settings.phaseCrossDuration;
            switch (type)
            {
                case ItemTypeId.BackgroundField: delay += 0.5f; break;
                case ItemTypeId.Bullet: delay = Mathf.Max(0f, (delay) - 0.12f); break;
                case ItemTypeId.Bomb: case ItemTypeId.Rainbow: delay = Mathf.Max(0f,(delay) - 0.02f); break;
            }
            _item.EnsureComponent<Delay>(CId.DelayDestroy).delay = delay;
        }

		protected void AddHitpoints(int amount)
		{
			_item.AddComponent<Hitpoints> (CId.Hitpoints).amount = amount;
		}

		protected void AddMoves(int moves)
		{
			_item.EnsureComponent<AddMovesComponent> (CId.AddMoves).moves = moves;
		}

		/// <summary>
		/// Reads the layer's "options" cell as an int and casts it to ColorId. Text that does not
		/// parse turns into (ColorId)0.
		/// </summary>
		protected  ColorId AddColorFromOption(LayerId layerID)
		{
			return (ColorId)GetIntFromLevel (layerID, "options", _index);
		}

		/// <summary>
		/// Writes the parsed value as the item's hitpoints and returns it, so callers can feed the
		/// same number to the view events and to serialization.
		/// </summary>
		protected int AddHitpointsFromLevel(LayerId layerId)
		{
			int hitpoints = GetIntFromLevel (layerId, "hitpoints", _index);
			AddHitpoints (hitpoints);
			return hitpoints;
		}

		protected int GetMovesFromLevel(LayerId layerId)
		{
			int moves = GetIntFromLevel (layerId, "options", _index);
			AddMoves (moves);
			return moves;
		}

		/// <summary>
		/// Fills an ElementBottleComponent from three cells of the same layer. The "colors" text is
		/// kept as the type string as it stands. The "hitpoints" and "options" cells go through
		/// GetIntFromLevelTen, so an "A" cell counts as 10.
		/// </summary>
		protected ElementBottleComponent InitElementHitsFromLevel(LayerId layerId)
		{
			string type = GetStringFromLevel (layerId, "colors", _index);
			int hitpoints = GetIntFromLevelTen (layerId, "hitpoints", _index);
			int amount = GetIntFromLevelTen (layerId, "options", _index);
			ElementBottleComponent bottleComp = _item.EnsureComponent<ElementBottleComponent> (CId.ElementBottle);
			bottleComp.type = type;
			bottleComp.originHits = hitpoints;
			bottleComp.amount = amount;
			return bottleComp;
		}

		protected void AddBoardPosition(LayerId layerId)
		{
			BoardPosition boardPosition = _item.AddComponent<BoardPosition> (CId.BoardPosition);
			boardPosition.layerId = layerId;
			boardPosition.index = _index;
		}

		/// <summary>
		/// The column is passed to GetScreenY as well as the row because the screen height of a
		/// cell depends on its column. UpdateScreenPosition flags the item so that its position is
		/// applied.
		/// </summary>
		protected void AddScreenPosition()
		{
			ScreenPosition screenPosition = _item.AddComponent<ScreenPosition> (CId.ScreenPosition);
			screenPosition.x = board.GetScreenX (board.GetGridX(_index));
			screenPosition.y = board.GetScreenY (board.GetGridY (_index), board.GetGridX (_index));
			_item.AddComponent(CId.UpdateScreenPosition);
		}

		protected void AddLayer(string spriteId, LayerId layerId, int cullingLayer = 0, Vector4<float> color = null,bool use = false)
		{
			BoardItemLayer layer = _item.EnsureComponent<BoardItemLayer> (CId.BoardItemLayer);
			layer.id = layerId;
			layer.spriteId = spriteId;
			layer.color = color;
			layer.cullingLayer = cullingLayer;
			layer.useSpreteId = use;
			_item.EnsureComponent(CId.UpdateLayer);
		}

		/// <summary>
		/// The product is truncated, not rounded. For example, 50 with a factor of 1.5 gives 75,
		/// but 25 gives (int)37.5 = 37.
		/// </summary>
		protected void AddScoreValue(int amount, float factor = 1)
		{
			_item.AddComponent<ScoringValue>(CId.ScoringValue).amount = (int)(amount * factor);
		}

		/// <summary>
		/// Each key holds one string per item, so writing the same key again replaces the earlier
		/// value.
		/// </summary>
		protected void AddSerialization (string key, string value)
		{
			_item.EnsureComponent<Serialization>(CId.Serialization).data[key] = value;
		}

		/// <summary>
		/// The prefab path defaults to the static board item. The AddItemView flag marks the item
		/// so that a view is created from ViewComponent.prefabId.
		/// </summary>
		protected void AddItemView(string prefabId = "Prefabs/Game/Items/StaticBoardItem")
		{
			_item.AddComponent<ViewComponent>(CId.ViewComponent).prefabId = prefabId;
			_item.AddComponent(CId.AddItemView);
		}

        protected void RunIdleAnimation()
        {
            ItemEvents eventsComponent = _item.EnsureComponent<ItemEvents> (CId.ItemEvents);
            ItemEvents.Event eventEvent = new ItemEvents.Event();
            eventEvent.id = ItemEventId.Idle;
            eventsComponent.events.Add(eventEvent);
        }

        /// <summary>
        /// "hitpoints" and "hitpointsStart" are both set to the starting amount, so at creation the
        /// current value equals the start value.
        /// </summary>
        protected void InitializeHitpointsView(int hitpoints)
		{
			Dictionary <string, object> options = new Dictionary<string, object> ();
			options.Add ("hitpoints", hitpoints);
			options.Add ("hitpointsStart", hitpoints);
			ItemEvents eventsComponent = _item.EnsureComponent<ItemEvents> (CId.ItemEvents);
			ItemEvents.Event eventEvent = new ItemEvents.Event();
			eventEvent.id = ItemEventId.HitpointsChanged;
			eventEvent.options = options;
			eventsComponent.events.Add(eventEvent);
		}

		protected void InitializeAddMovesView(int moves)
		{
			Dictionary <string, object> options = new Dictionary<string, object> ();
			options.Add ("addmoves", moves);
			ItemEvents eventsComponent = _item.EnsureComponent<ItemEvents> (CId.ItemEvents);
			ItemEvents.Event eventEvent = new ItemEvents.Event();
			eventEvent.id = ItemEventId.AddMoves;
			eventEvent.options = options;
			eventsComponent.events.Add(eventEvent);
		}

		protected void InitializeIceCreamView(int moves)
		{
			Dictionary <string, object> options = new Dictionary<string, object> ();
			options.Add ("icecream", moves);
			ItemEvents eventsComponent = _item.EnsureComponent<ItemEvents> (CId.ItemEvents);
			ItemEvents.Event eventEvent = new ItemEvents.Event();
			eventEvent.id = ItemEventId.IceCream;
			eventEvent.options = options;
			eventsComponent.events.Add(eventEvent);
		}

		protected void InitializeElementBottleView(ElementBottleComponent comp)
		{
			Dictionary <string, object> options = new Dictionary<string, object> ();
			options.Add ("element_bottle", comp);
			ItemEvents eventsComponent = _item.EnsureComponent<ItemEvents> (CId.ItemEvents);
			ItemEvents.Event eventEvent = new ItemEvents.Event();
			eventEvent.id = ItemEventId.ElementBottleInit;
			eventEvent.options = options;
			eventsComponent.events.Add(eventEvent);
		}

		/// <summary>
		/// The level row is the board row plus board.scrollOffset. For example, with an offset of
		/// 3, board row 0 reads level row 3, so the level data can hold more rows than the board
		/// shows.
		/// </summary>
		protected string GetStringFromLevel( LayerId layerId, string typeId, int index)
		{
			string layer = layerMap.Get (layerId);
			int x = board.GetGridX (index);
			int y = board.GetGridY (index) + board.scrollOffset;
			return level.GetFromLayer (layer, typeId, x, y);
		}

		/// <summary>
		/// Convert.ToInt32 returns 0 for a null string and throws on text that is not a number.
		/// That case is caught, logged with the level number and read as 0, so a bad cell silently
		/// gives 0 hitpoints, moves or colour.
		/// </summary>
		protected int GetIntFromLevel( LayerId layerId, string typeId, int index)
		{
			string hitpoints = GetStringFromLevel(layerId,typeId,index);
			int hits;
			try {
				hits = System.Convert.ToInt32 (hitpoints);
			} catch (Exception)
			{
                Debug.Log("level Number " + level.levelNum + " info " + hitpoints);
				return 0;
			}
			return hits;
		}

		/// <summary>
		/// Same as GetIntFromLevel, except that the single cell text "A" reads as 10. This lets a
		/// one-character cell hold a two-digit value.
		/// </summary>
		protected int GetIntFromLevelTen( LayerId layerId, string typeId, int index)
		{
			string hitpoints = GetStringFromLevel(layerId,typeId,index);
			if (hitpoints.Equals ("A")) {
				return 10;
			}
			int hits;
			try {
				hits = System.Convert.ToInt32 (hitpoints);
			} catch (Exception)
			{
                Debug.Log("level Number " + level.levelNum + " info " + hitpoints);
				return 0;
			}
			return hits;
		}


		/// <summary>
		/// Dispatches ResetItemSignal with _item, so _item must already point at the new entity
		/// when this runs.
		/// </summary>
		protected void Reset()
		{
			resetItem.Dispatch (_item);
		}

		protected void AddSound(int componentId, AudioId audioId)
		{
			_item.AddComponent<PlaySound>(componentId).audioId = audioId;
		}

		protected void AddScoreColor(Color color)
		{
			_item.AddComponent<ScoreColor> (CId.ScoreColor).color = color;
		}

		/// <summary>
		/// Reads the Covers layer's "options" cell as a Connection id and returns it to the caller.
		/// </summary>
		protected string AddConnection()
		{
			string id = GetStringFromLevel (LayerId.Covers, "options", _index);
			_item.AddComponent<Connection>(CId.Connection).id = id;
			return id;
		}
	}
}
