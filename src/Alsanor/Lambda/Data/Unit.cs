/*
 * The type with a single value, Unit.Default: what a function returns when it has nothing to return.
 */
namespace Alsanor.Lambda.Data
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();

        public override string ToString()
        {
            return "()";
        }
    }
}
