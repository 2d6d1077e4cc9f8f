/*
 * Counts what a level has collected, by color, by item type, by fractional item amount and by
 * companion skill. Each read and each add first calls EnsureValue with zero for the key. Colors
 * and types are also counted into per-move tallies, and CountOneMoveClear folds each tally into a
 * running maximum and then empties it, so the GetOMC values only reflect moves closed by a call to
 * it. AddType also reports bomb and EventDrop1 counts to the user while the official rank is open
 * and an event map is active.
 */
using System.Collections.Generic;
using strange.extensions.injector.api;
using Alsanor.Utils;
using UnityEngine;

namespace TorreDor
{
	public class Objectives : IObjectives
	{
		//不同颜色总数
		private IDictionary<ColorId, int> _colors = new Dictionary<ColorId, int>();

        // 每个关卡，里面道具的数量
		private IDictionary<ItemTypeId, int> _types = new Dictionary<ItemTypeId, int>();

		/// <summary>
		/// Fractional amounts per type; GetTypeCount adds their truncated value to the whole count.
		/// </summary>
		private IDictionary<ItemTypeId, float> _types_float = new Dictionary<ItemTypeId, float>();

		private IDictionary<CompanionTypeId, int> skills = new Dictionary<CompanionTypeId,int>();

		private IDictionary<ColorId, int> _omc_colors = new Dictionary<ColorId, int>();
		private IDictionary<ItemTypeId, int> _omc_types = new Dictionary<ItemTypeId, int>();

		private IDictionary<ColorId, int> _omc_colors_max = new Dictionary<ColorId, int>();
		private IDictionary<ItemTypeId, int> _omc_types_max = new Dictionary<ItemTypeId, int>();

        //连续次数
        private static int count = 0;

		[Inject]
		public IUser user { get; set; }

		[Inject]
		public IActivityConfig activityConfig { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[PostConstruct]
		public void Reset()
		{
			_colors.Clear();
			_types.Clear();
			_types_float.Clear();
			skills.Clear();

			_omc_colors.Clear();
			_omc_types.Clear();

			_omc_colors_max.Clear();
			_omc_types_max.Clear();

			// count is static, so this reset affects every instance.
			count = 0;
		}

		public IDictionary<ColorId, int> colors
		{
			get { return _colors; }
		}

        public IDictionary<ItemTypeId, int> types
        {
            get { return _types; }
        }

		public void AddSkill(CompanionTypeId skillType, int num = 1)
        {
			skills.EnsureValue(skillType, 0);
			skills [skillType] += num;
        }

        public void AddType(ItemTypeId type, int num=1)
        {
			if (activityConfig.openOfficialRank && levelList.isInEventMap)
			{
				// Each call counts once toward the event, whatever num is.
				if (IsBomb(type))
				{
					user.AddEventBombTimes(activityConfig.currentEventMapId, 1);
				}
				if (type == ItemTypeId.EventDrop1)
				{
					user.AddEventDropTimes(activityConfig.currentEventMapId, 1);
				}
			}

			AddCount<ItemTypeId>(_types, type, num);
			AddCount<ItemTypeId>(_omc_types, type, num);
        }

		bool IsBomb(ItemTypeId type)
		{
			return type == ItemTypeId.Bullet || type == ItemTypeId.BulletBomb || type == ItemTypeId.BulletStar || type == ItemTypeId.DoubleBomb || type == ItemTypeId.DoubleRainbow || type == ItemTypeId.RainBomb || type == ItemTypeId.Rainbow || type == ItemTypeId.RainBullet || type == ItemTypeId.Bomb;
		}

        public void AddTypeFloat(ItemTypeId type, float num=0f)
        {
			this._types_float.EnsureValue(type, 0f);
			this._types_float[type] += num;
        }

        public float GetTypeFloat(ItemTypeId type)
        {
			this._types_float.EnsureValue(type, 0f);
            return this._types_float[type];
        }

        public int GetTypeCount(ItemTypeId type)
        {
			// For example, 3 in _types and 2.7 in _types_float give 3 + 2 = 5, because the cast
			// truncates the float toward zero.
			return GetCount(_types, type) + (int)GetTypeFloat(type);
        }

        public void AddColor(ColorId color, int num=1)
        {
			AddCount(_colors, color, num);
			AddCount(_omc_colors, color, num);
        }
            
        public int GetColorCount(ColorId color)
        {
			return GetCount(_colors, color);
        }

		/// <summary>
		/// A color that is listed twice is counted twice.
		/// </summary>
		public int GetColorCount(IList<ColorId> colors)
		{
			var sum = 0;
			foreach(var color in colors)
				sum += GetColorCount(color);
			return sum;
		}

		public int GetSkillCount(CompanionTypeId skillType)
		{
			this.skills.EnsureValue(skillType, 0);
			return this.skills[skillType];
		}

		public int GetTotalSkillCount()
		{
			var sum = 0;
			foreach(var kV in skills)
				sum += kV.Value;
			return sum;
		}

		public int GetOMCTypeCount(ItemTypeId type)
		{
			return GetCount(_omc_types_max, type);
		}

		public int GetOMCColorCount(ColorId color)
		{
			return GetCount(_omc_colors_max, color);
		}


		public void CountOneMoveClear() {
			foreach (var color in _omc_colors)
			{
				// Keeps the largest single-move amount for each key; for example, tallies of 4,
				// then 6, then 5 leave a maximum of 6.
				if (!_omc_colors_max.ContainsKey (color.Key) || _omc_colors_max [color.Key] < color.Value) {
					_omc_colors_max [color.Key] = color.Value;
				}
			}
			_omc_colors.Clear ();

			foreach (var type in _omc_types)
			{
				if (!_omc_types_max.ContainsKey (type.Key) || _omc_types_max [type.Key] < type.Value) {
					_omc_types_max [type.Key] = type.Value;
				}
			}
			_omc_types.Clear ();
		}

		private void AddCount<T>(IDictionary<T, int> dict, T key, int value) {
			dict.EnsureValue(key, 0);
			dict[key] += value;
		}
		private int GetCount<T>(IDictionary<T, int> dict, T key) {
			dict.EnsureValue(key, 0);
			return dict[key];
		}
            
        /// <summary>
        /// Returns the whole count only, without the fractional part that GetTypeCount adds.
        /// </summary>
        public int GetTypeBaseCount(ItemTypeId typeID)
        {
			return GetCount(_types, typeID);
        }
	}
}
