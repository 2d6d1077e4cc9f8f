/*
 * Shows the official ranking popup of the running rank activity. On show it sets the title, picks
 * the package for the recorded day and fills the view with a player score of 0 and no flower.
 * Closing and Escape both send the screen's Close event.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class OfficialRankMediator : ManagedMediator<IOfficialRankView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public ISettings settings { get; set; }
        [Inject] public IActivityConfig activityConfig { get; set; }
        [Inject] public IOfficialRankConfig officialRankConfig { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            view.titleText = localizationService.GetText("official_rank_title");
            // The packages of the running rank activity, one a day; officialRankDayrecord is the
            // day EventWorldMapMediator last counted.
            IList<OfficialRankData> packages = officialRankConfig.GetPackageByActivityId(activityConfig.officialRankActivityId);
            // With no packages the title is still set, but the view's items are left as they were
            // before the base show runs.
            if (packages != null && packages.Count > 0)
            {
                // The first package is the fallback, and the loop keeps the last one whose Day
                // equals the recorded day: with days 1, 2, 3 a record of 2 picks the second, and a
                // record of 5 keeps the first.
                OfficialRankData package = packages[0];
                foreach (OfficialRankData candidate in packages)
                {
                    if (candidate.Day == user.officialRankDayrecord)
                    {
                        package = candidate;
                    }
                }
                // The package's own Rank_Type is passed as the type, so the view needs no other
                // source for it.
                view.UpdateOfficialItems(package, package.Rank_Type, 0, localizationService, settings, false);
            }
            base.OnShow();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Close");
        }
    }
}
