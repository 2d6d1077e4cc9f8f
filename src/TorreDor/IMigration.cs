/*
 * One step of upgrading saved user data: Migrate rewrites data saved in the format before version
 * so that it fits version.
 */
using Alsanor.Services.Core.Data;

namespace TorreDor
{
    public interface IMigration
    {
        int version { get; }

        void Migrate(ISbsData sbsData);
    }
}
