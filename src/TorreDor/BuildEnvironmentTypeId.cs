/*
 * Build environment of the running app, with Unknown as the zero default.
 */
namespace TorreDor
{
    public enum BuildEnvironmentTypeId
    {
        Unknown = 0,
        CI = 1,
        Staging = 2,
        Production = 3,
    }
}
