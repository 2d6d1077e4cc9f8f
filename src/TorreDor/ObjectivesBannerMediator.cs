/*
 * Fills the objectives banner with the current level's goals and any bonus item when it is shown.
 * Once the view reports continue, a delayed call is scheduled to dispatch a hide request after the
 * configured visible duration. When the view reports that it is hidden, the game starts.
 * _isHidable lets only the first Hide after Continue act, whether that Hide comes from a click or
 * from the delayed call.
 */
using System.Collections.Generic;
namespace TorreDor 
{
    public class ObjectivesBannerMediator: ManagedMediator<IObjectivesBannerView> 
    {
        /// <summary>
        /// Set only by Continue and cleared by the first Hide that acts, so clicks before Continue
        /// do nothing, and neither does the later of a click and the delayed call.
        /// </summary>
        private bool _isHidable = false;

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public LevelToObjectivesSignal levelToObjectives { get; set; }

        [Inject]
        public StartGameSignal startGame { get; set; }

        [Inject]
        public DelayedExecutionSignal delayedExecution { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound passiveSkillData { get; set; }

        protected override void WireUp() 
        {
            view.onContinue += Continue;
            view.onHidden += OnHidden;
            view.onClick += Hide;
        }

        protected override void TearDown() 
        {
            view.onContinue -= Continue;
            view.onHidden -= OnHidden;
            view.onClick -= Hide;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.ShowGoalBar, true);

            InitObjectiveList();

            if (passiveSkillData.bonusItem != null)
            {
                view.SetBonusItem(passiveSkillData.bonusItem.item_icon, passiveSkillData.bonusItem.item_name, passiveSkillData.bonusItem.rare);
            }
            else
            {
                view.SetBonusItem("", "", 0);
            }

            view.Refresh();

            base.OnShow();
        }

        private void InitObjectiveList()
        {
            List<ObjectiveProgress> objectiveProgress = new List<ObjectiveProgress> ();
            ReturnValue<string> descriptionText = new ReturnValue<string>();
            // The signal's listeners fill the list and the text holder, which are read right after
            // the dispatch.
            levelToObjectives.Dispatch (levelList.level, objectiveProgress, descriptionText);

            view.progress = objectiveProgress;
            view.objectivesDescriptionText = descriptionText.value;
            
        }

        private void Continue()
        {
            _isHidable = true;
            // Hide can also come earlier from a view click, and the _isHidable flag makes this
            // delayed call do nothing in that case.
            delayedExecution.Dispatch(settings.objectivesBannerVisibleDuration, Hide);
        }

        private void Hide()
        {
            if(_isHidable)
            {
                _isHidable = false;
                // This method does not start the game; the game starts from OnHidden once the view
                // reports that it has been hidden.
                managedViewEvent.Dispatch ("!Continue");
            }
        }

        private void OnHidden() 
        {
            startGame.Dispatch ();
        }
    }
}
