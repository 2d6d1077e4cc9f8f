/*
 * Button layouts of the common confirm popup (shown by CommonViewMediator), as set on
 * ICommonConfirm.state. BOTH is the confirm and cancel layout (0 in CommonConfirmState).
 */
namespace TorreDor
{
    public static class CommonConfirmMediator
    {
        public enum TYPE
        {
            BOTH = 0,
        }
    }
}
