/*
 * A tutorial made from the map instead of the tutorial config: one move step, made by the step
 * delegate, for each map item of the tutorial's item type, played in the map's item order.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Utils;
using Entitas;

namespace TorreDor.mapEditor
{
    public class TiledTutorial : ITutorial, IUpdateable
    {
        private readonly List<TutorialStep> _steps = new List<TutorialStep>();
        private int _stepIndex = -1;

        public TiledTutorial(ItemTypeId type, IList<Entity> items, MoveTutorialStepDelegate moveStepDelegate)
        {
            foreach (Entity item in items)
            {
                if (item.HasComponent(CId.ItemType) && item.GetComponent<ItemType>(CId.ItemType).id == type)
                {
                    TutorialStep step = moveStepDelegate(item);
                    if (step != null)
                    {
                        _steps.Add(step);
                    }
                }
            }
        }

        /// <summary>
        /// A tutorial name is the name of the item type it teaches, e.g. "Bomb" (case ignored).
        /// </summary>
        public static ItemTypeId ToTiledType(string name)
        {
            return EnumUtils.ParseEnum<ItemTypeId>(name.Trim());
        }

        #region ITutorial implementation
        public bool isActive
        {
            get
            {
                return hasSteps && (GetCurrentStep() != null || _stepIndex == -1);
            }
        }

        public bool hasSteps
        {
            get
            {
                return _steps.Count > 0;
            }
        }

        public bool touchToContinue
        {
            get
            {
                TutorialStep step = GetCurrentStep();
                return step != null ? step.touchToContinue : false;
            }
        }

        public int stepIndex
        {
            get
            {
                return _stepIndex;
            }
        }

        public int currentMoveNum { get; set; }

        public TutorialStep GetCurrentStep()
        {
            if (_stepIndex > -1 && _stepIndex < _steps.Count)
            {
                return _steps[_stepIndex];
            }
            return null;
        }

        public bool IncrementStep()
        {
            _stepIndex += 1;
            return _stepIndex < _steps.Count;
        }

        public void Reset()
        {
            _stepIndex = -1;
        }

        public bool IsTutorialEnd()
        {
            return _stepIndex >= _steps.Count;
        }
        #endregion

        #region IUpdateable implementation
        /// <summary>
        /// The steps come from the map, so new config data only starts the tutorial over.
        /// </summary>
        public void Update(JSONNode data)
        {
            Reset();
        }
        #endregion
    }
}
