/*
 * Tracks a companion skill's charge and state. Charge adds to the current charge only while the
 * state is Charging and below requiredCharge, including bonuses returned by the two injected
 * passive skill sources, and switches to Ready on reaching requiredCharge. PostReset restores all
 * defaults after injection. Reset only zeroes the charge and sets the state to None, keeping
 * totalCharge and the other settings.
 */
using System;
using TorreDor;
using Entitas;

namespace TorreDor
{
    public class Companion : ICompanion
    {
        CompanionState _state;

        /// <summary>
        /// Fraction of requiredCharge reached, 0 to 1 because Charge clamps; a requiredCharge of 0
        /// would give infinity or NaN.
        /// </summary>
        public float chargeLevel { get { return (float)_currentCharge / (float)requiredCharge; } }

        public ColorId skillAvatarColor { get; set; }

        public ColorId currentColor { get; set; }

        public int requiredCharge { get; set; }

        public float totalCharge { get; private set; }

        public CompanionState state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public string descriptionLocalizationKey { get; set; }

        public LocalizationService.LocalizationKey runningLocalizationKey { get; set; }

        public bool isCancelable { get; set; }

        public int movesAmount { get; set; }

        public int remainingMoves { get; set; }

        public CompanionInputType inputType { get; set; }

        public float currentCharge
        {
            get
            {
                return _currentCharge;
            }
            set
            {
                _currentCharge = value;
            }
        }

        float _currentCharge { get; set; }

        public string currentState { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound passiveSkillData { get; set; }
        
        [Inject]
        public IPassiveSkillDataPerRound_Game passiveSkillData_Game { get; set; }

        [PostConstruct]
        public void PostReset()
        {
            descriptionLocalizationKey = "";
            runningLocalizationKey = new LocalizationService.LocalizationKey("");
            requiredCharge = 1;
            totalCharge = 0f;
            isCancelable = false;
            movesAmount = 0;
            remainingMoves = 1;
            inputType = CompanionInputType.Swap;
            _currentCharge = 0f;
            currentState = null;
            state = CompanionState.None;
        }

        /// <summary>
        /// Gives the localization keys non-null values before PostConstruct runs.
        /// </summary>
        public Companion()
        {
            descriptionLocalizationKey = "";
            runningLocalizationKey = new LocalizationService.LocalizationKey("");
        }

        /// <summary>
        /// Worked case: requiredCharge 10, current 6, amount 2, passive sources returning 1 and 0
        /// gives 6 + 1 + 0 = 7, then min(7 + 2, 10) = 9, so the state stays Charging. The passive
        /// bonuses are added before the clamp, so the charge never exceeds requiredCharge.
        /// </summary>
        public void Charge(float amount)
        {
            if (ShouldCharge())
            {
                var passiveSkillDataAmount = passiveSkillData.AddCharge(amount);
                var passiveSkillDataAmount_Game = passiveSkillData_Game.AddCharge(amount);
                _currentCharge += passiveSkillDataAmount;
                _currentCharge += passiveSkillDataAmount_Game;
                _currentCharge = Math.Min(_currentCharge + amount,requiredCharge);
                if (_currentCharge >= requiredCharge)
                {
                    state = CompanionState.Ready;
                }
            }
            
            // is the total charging value (for telemetry)
            if (state == CompanionState.Charging || state == CompanionState.Ready)
            {
                // Checked after charging, so the amount that made the companion Ready is counted.
                // Amounts keep counting while Ready even though the charge no longer grows, and
                // only the raw amount is added, not the passive bonuses.
                totalCharge += amount;
            }
        }

        public bool ShouldCharge()
        {
            return state == CompanionState.Charging && _currentCharge < requiredCharge;
        }

        public void Reset()
        {
            _currentCharge = 0f;
            state = CompanionState.None;
        }

        public Entity item
        {
            get;
            set;
        }

        public int skillID { get; set; }

    }
}
