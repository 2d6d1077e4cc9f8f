/*
 * Holds the state of one round: move counts, objective hitpoints, flags for the current move, and
 * the spawn settings used to pick random colors. Color spawn weights are stored whole, and setting
 * colorSpawnPercentages or changing the excluded colors rebuilds a filtered copy without the
 * excluded colors, which is what the getter returns. GetRandomItem makes a weighted choice through
 * SeededRandom.
 */
using System.Collections.Generic;
using strange.extensions.injector.api;
using System;
using Alsanor.Utils;

namespace TorreDor
{
	public class Round : IRound
	{
		private IDictionary<ColorId, int> _colorSpawnPercentages = new Dictionary<ColorId, int>();

		/// <summary>
		/// Rebuilt by ApplyColorFilter, and the map that colorSpawnPercentages returns.
		/// </summary>
		private IDictionary<ColorId, int> _filteredColorSpawnPercentages = new Dictionary<ColorId, int>();

		private IDictionary<ItemTypeId, int> _specialMinLengths = new Dictionary<ItemTypeId, int>();

		private List<ColorId> _excludedColors = new List<ColorId>();

		private Dictionary<ItemTypeId, int> _extraObjectiveMap = new Dictionary<ItemTypeId, int>();

		[Inject]
		public ILevel level { get; set; }

		public bool isUserDrag { get; set; }
		public bool isPipeMove { get; set; }
		public bool createSuperGems { get; set; }
		public bool createPossibleMove { get; set; }

		public int maxMoves { get; set; }
		public int moves { get; set; }
		public bool lockByAddMoves { get; set; }
		public int cascades { get; set; }

		public int initialObjectiveHitpoints { get; set; }
		public int objectiveHitpoints { get; set; }
		public float progress { get; set; }

		public int comboMinLength { get; set; }

		public GameMode gameMode { get; set; }
		public PhaseType pausedPhase { get; set; }

		public bool showHint { get; set; }

		public int illegalMoves { get; set; }

		public LastActionType lastActionType { get; set; }

		[PostConstruct]
		public void Reset () 
		{
			isUserDrag = false;
			isPipeMove = false;
			createSuperGems = false;
			createPossibleMove = false;
			maxMoves = 0;
			moves = 0;
			cascades = 0;

			initialObjectiveHitpoints = 0;
			objectiveHitpoints = 0;
			progress = 0;

			comboMinLength = 0;

			gameMode = GameMode.Init;
			pausedPhase = PhaseType.None;

			showHint = false;
			illegalMoves = 0;
			lastActionType = LastActionType.Swap;

			_colorSpawnPercentages.Clear ();
			_filteredColorSpawnPercentages.Clear ();
			_specialMinLengths.Clear ();

			_excludedColors.Clear();
			_extraObjectiveMap.Clear ();
		}

		public void Init ()
		{
			
		}

		public IDictionary<ColorId, int> colorSpawnPercentages 
		{
			// Returns the filtered map, which can differ from the one that was assigned.
			get { return _filteredColorSpawnPercentages; }
			set 
			{ 
				_colorSpawnPercentages = value;
				ApplyColorFilter ();
			}
		}

		public int specialMinLength
		{
			get { 
				// Smallest registered special length; with none registered it stays int.MaxValue.
				// For example, lengths 4 and 5 give 4.
				var result = int.MaxValue;

				foreach (var kv in _specialMinLengths) {
					result = Math.Min (result, kv.Value);
				}
				return result; 
			}
		}

		public IList<ColorId> colorOrder {
			get;
			set;
		}

		public void AddSpecialLength(ItemTypeId typeId, int length)
		{
			_specialMinLengths [typeId] = length;
		}

		public int GetSpecialLength(ItemTypeId typeId)
		{
			// Throws KeyNotFoundException for a type that was never added.
			return _specialMinLengths [typeId];
		}

		public void AddToWinningCondition(ItemTypeId itemId, int amount)
		{
			var oldValue = 0;
			// TryGetValue leaves oldValue at 0 when the key is missing, so amounts add up from
			// zero.
			_extraObjectiveMap.TryGetValue (itemId, out oldValue);
			_extraObjectiveMap [itemId] = amount + oldValue;
		}

		public int GetExtraWinningCondition(ItemTypeId itemId)
		{
			var result = 0;
			_extraObjectiveMap.TryGetValue (itemId, out result);
			return result;
		}

		public string GetRandomItem(IDictionary<string, int> spawnPercentages)
		{
			// Uses the raw weights and falls back to "color1".
			return GetRandomItem<string> (spawnPercentages, "color1", false);
		}

		public ColorId GetRandomColor(bool ignorePercentages)
		{
			return GetRandomItem<ColorId> (colorSpawnPercentages, ColorId.None, ignorePercentages);
		}

		public T GetRandomItem<T>(IDictionary<T, int> spawnPercentages, T defaultValue, bool ignorePercentages)
		{
			T itemType = defaultValue;

			// Sums the weights, draws rand, then walks the entries until the running sum exceeds
			// rand. For example, with weights 2 and 3 for two colors, rand below 2 picks the first
			// color and rand from 2 to below 5 picks the second. defaultValue is returned only
			// when no running sum exceeds rand.
			int maxPercentage = 0;

			foreach(var kv in spawnPercentages)
			{
				maxPercentage += GetPercentage (kv.Value, ignorePercentages);
			}

			var rand = SeededRandom.NextInt (maxPercentage);

			var myPercentage = 0;

			foreach(var kv in spawnPercentages)
			{
				myPercentage += GetPercentage (kv.Value, ignorePercentages);

				if (rand < myPercentage)
				{
					itemType = kv.Key;
					break;
				}
			}

			return itemType;
		}

		private int GetPercentage (int value, bool ignorePercentages)
		{
			// With ignorePercentages set, each non-zero weight becomes 1, which gives a uniform
			// pick, while zero-weight entries stay out.
			if (ignorePercentages && value != 0) {
				return 1;
			}
			return value;
		}

		public void AddExcludesColor(ColorId id)
		{
			// Excluding a color twice adds a duplicate, and Remove takes out only one occurrence,
			// so the color stays excluded until every copy is removed.
			_excludedColors.Add (id);
			ApplyColorFilter ();
		}

		public void RemoveExcludeColor(ColorId id)
		{
			_excludedColors.Remove (id);
			ApplyColorFilter ();
		}

		public void ClearExcludedColors()
		{
			_excludedColors.Clear();
			ApplyColorFilter ();
		}

		private void ApplyColorFilter()
		{
			if (_excludedColors != null)
			{
				// A new dictionary is built each time, so a reference taken earlier from the
				// getter is not updated.
				_filteredColorSpawnPercentages = new Dictionary<ColorId, int>();
				foreach(var kv in _colorSpawnPercentages)
				{
					if ( !_excludedColors.Contains(kv.Key) )
					{
						_filteredColorSpawnPercentages.Add (kv);
					}
				}

			} else 
			{
				_filteredColorSpawnPercentages = _colorSpawnPercentages;
			}
		}
	}
}
