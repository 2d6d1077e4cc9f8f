/*
 * Common confirm popup layouts for code outside the TorreDor namespace. showDesc is the notice
 * under an icon (10 in CommonConfirmState's numbering).
 */
public static class CommonConfirm
{
    public static class State
    {
        public const int showDesc = 10;
    }
}
