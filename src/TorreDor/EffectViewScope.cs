/*
 * Scope of an effect view: default, nested or global.
 */
namespace TorreDor
{
    public enum EffectViewScope
    {
        Default = 0,
        Nested = 1,
        Global = 2,
    }
}
