/*
 * Connects the boost-unlocked view to the game by hooking the view's continue event for as long as
 * the mediator is wired up.
 */
using UnityEngine;
using TorreDor;

namespace TorreDor
{
    public class BoostUnlockedMediator : ManagedMediator<IBoostUnlockedView>
    {
        [Inject]
        public ILevelList levels { get; set; }

        protected override void WireUp()
        {
            view.onContinue += OnContinue;
        }

        protected override void TearDown()
        {
            // Detaching here mirrors WireUp, so the view keeps no handler pointing at a torn-down
            // mediator.
            view.onContinue -= OnContinue;
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        private void OnContinue()
        {
        }
    }
}
