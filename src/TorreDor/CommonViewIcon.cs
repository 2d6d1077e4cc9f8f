/*
 * Icons of the common popup (ICommonConfirm.icon), by sprite name.
 */
namespace TorreDor
{
    public static class CommonViewIcon
    {
        public const string WaitNewLevel = "waitnewlevel";
    }
}
