/*
 * State of the companion: a CompanionState plus a string state, and charge values (current,
 * required, and read-only level and total) used by Charge and ShouldCharge. It also holds two
 * colors, the linked Entity, localization keys, a cancel flag, move counters, a skill id and a
 * CompanionInputType, with Reset.
 */
using Entitas;
using UnityEngine;

namespace TorreDor
{
    public interface ICompanion
    {
        CompanionState state { get; set; }

        float currentCharge { get; set; }
        float chargeLevel { get; }
        ColorId skillAvatarColor { get; set; }
        ColorId currentColor { get; set; }
        int requiredCharge { get; set; }
        float totalCharge { get; }
        Entity item { get; set; }

        string descriptionLocalizationKey { get; set; }
        LocalizationService.LocalizationKey runningLocalizationKey { get; set; }
        string currentState { get; set; }
        bool isCancelable { get; set; }
        int movesAmount { get; set; }
        int remainingMoves { get; set; }
        int skillID { get; set; }
        CompanionInputType inputType { get; set; }
        void Charge(float amount);
        bool ShouldCharge();
        void Reset();
    }
}
