/*
 * The one shared hot-update client, so the start-up command that starts the check and the
 * callback that reads its outcome see the same state.
 */
namespace calmefen
{
    public static class HotUpdateImportInstance
    {
        static HotUpdateImportWWW _www;

        public static HotUpdateImportWWW GetWWW()
        {
            if (_www == null)
            {
                _www = new HotUpdateImportWWW();
            }
            return _www;
        }
    }
}
