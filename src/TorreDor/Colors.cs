/*
 * Maps each ColorId to a display Color, a sprite name and a numeric code, and picks random or
 * rotated orders from the six playable colors. The constructor builds both code maps from the
 * enum's values, and all lookups use dictionary indexers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;
namespace TorreDor
{
    public class Colors : IColors
    {
        /// <summary>
        /// Holds only Color0 through Color5, so every rotation and random pick leaves out None and
        /// Random.
        /// </summary>
        public IList<ColorId> allColors { get; private set; }

        public const string COLOR = "Color";

        private IList<ColorId> _colorIds;
        private IDictionary<ColorId, string> _idCodeMap = new Dictionary<ColorId, string>();
        private IDictionary<string, ColorId> _codeIdMap = new Dictionary<string, ColorId>();
        private IDictionary<ColorId, Color> _colorMap = new Dictionary<ColorId, Color>() {
            {ColorId.Color0, Hex4Color.LIGHT_BLUE},
            {ColorId.Color1, Hex4Color.PINK},
            {ColorId.Color2, Hex4Color.YELLOW},
            {ColorId.Color3, Hex4Color.RED},
            {ColorId.Color4, Hex4Color.BLUE},
            {ColorId.Color5, Hex4Color.GREEN},
            {ColorId.None, Hex4Color.WHITE},
            {ColorId.Random, Hex4Color.WHITE},
        };

        private IDictionary<ColorId, string> _spriteMap = new Dictionary<ColorId, string>() {
            {ColorId.Color0, "lightblue"},
            {ColorId.Color1, "pink"},
            {ColorId.Color2, "yellow"},
            {ColorId.Color3, "red"},
            {ColorId.Color4, "blue"},
            {ColorId.Color5, "green"},
            {ColorId.None, ""},
            {ColorId.Random, ""}
        };

        /// <summary>
        /// Codes are position numbers in the order EnumUtils.GetValues returns. The first value
        /// gets "0" in _idCodeMap and "Color0" in _codeIdMap. GetColorCode therefore returns the
        /// bare digits, while GetColorId expects the COLOR prefix, so a round trip is
        /// GetColorId(COLOR + GetColorCode(id)).
        /// </summary>
        public Colors()
        {
            _colorIds = new List<ColorId>(EnumUtils.GetValues<ColorId>());
            int i = 0;
            foreach (ColorId colorId in _colorIds)
            {
                string code = i.ToString();
                _idCodeMap[colorId] = code;
                _codeIdMap[COLOR + code] = colorId;
                i++;
            }

            //Rand just decide color0..5, never none or random
            allColors = new List<ColorId>()
            {
                ColorId.Color0, ColorId.Color1, ColorId.Color2, ColorId.Color3, ColorId.Color4, ColorId.Color5
            };
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for any id missing from the map. The same holds
        /// for the three lookups below.
        /// </summary>
        public Color GetColor(ColorId id)
        {
            return _colorMap[id];
        }

        public string GetColorCode(ColorId id)
        {
            return _idCodeMap[id];
        }

        public ColorId GetColorId(string code)
        {
            return _codeIdMap[code];
        }

        public string GetSpriteId(ColorId id)
        {
            return _spriteMap[id];
        }

        /// <summary>
        /// Returns all six playable colors, rotated to begin at startId and wrapping around. For
        /// Color2 the result is Color2, Color3, Color4, Color5, Color0, Color1. For None or Random,
        /// IndexOf returns -1, so the first index is -1 % 6 = -1 and the indexer throws.
        /// </summary>
        public IList<ColorId> GetColorIds(ColorId startId)
        {
            int startIndex = allColors.IndexOf(startId);
            List<ColorId> colors = new List<ColorId>();
            int size = allColors.Count;
            for (int i = 0; i < size; i++)
            {
                int index = (i + startIndex) % size;
                ColorId id = allColors[index];
                colors.Add(id);
            }
            return colors;
        }

        public ColorId GetRandColor()
        {
            int count = allColors.Count;
            // The integer overload of Random.Range excludes its upper bound, so the index is 0
            // through count - 1.
            int randomIndex = UnityEngine.Random.Range(0, count);
            return allColors[randomIndex];
        }

        /// <summary>
        /// Same body as GetRandColor.
        /// </summary>
        public ColorId GetRandomColor()
        {
            int count = allColors.Count;
            int randomIndex = UnityEngine.Random.Range(0, count);
            return allColors[randomIndex];
        }
    }
}
