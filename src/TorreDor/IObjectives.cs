/*
 * Tracks objective counts per ColorId, ItemTypeId and CompanionTypeId. Each Add method has a
 * matching Get method. Colors and types are also exposed as dictionaries, but skills are reached
 * only through GetSkillCount and GetTotalSkillCount. The int Add methods default to one and
 * AddTypeFloat defaults to 0f.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IObjectives
    {
        IDictionary<ColorId, int> colors { get; }
        IDictionary<ItemTypeId, int> types { get; }

        void AddType(ItemTypeId type, int num = 1);
        void AddTypeFloat(ItemTypeId type, float num = 0f);
        void AddSkill(CompanionTypeId skillType, int num = 1);
        float GetTypeFloat(ItemTypeId type);
        int GetTypeCount(ItemTypeId type);
        int GetTypeBaseCount(ItemTypeId typeID);
        void AddColor(ColorId color, int num = 1);
        int GetColorCount(ColorId color);
        /// <summary>
        /// An overload that takes a list of colors instead of a single ColorId.
        /// </summary>
        int GetColorCount(IList<ColorId> colors);
        int GetSkillCount(CompanionTypeId skillType);
        int GetTotalSkillCount();
        int GetOMCTypeCount(ItemTypeId type);
        int GetOMCColorCount(ColorId color);
        void CountOneMoveClear();
    }
}
