/*
 * Syncs user data by dispatching saveUser with false and marking the sync as triggered; ReadData
 * and the authenticated hook do nothing.
 */

namespace TorreDor
{
    public class SyncUser : SyncBase
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public SaveUserSignal     saveUser           { get; set; }

        [Inject]
        public IUserDataService   userDataService    { get; set; }

        protected override void TriggerSync()
        {
            saveUser.Dispatch(false);
            _syncTriggered = true;
        }

        protected override void ReadData() {}

        protected override void UpdateOnAuthenticated()
        {
        }
    }
}
