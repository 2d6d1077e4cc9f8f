/*
 * Builds the file-backed storage used by core services, rooted at the Unity data paths.
 */
namespace Alsanor.CoreServices.Utilities
{
  public static class Util
  {
    public static Alsanor.Services.Core.Storage.ISbsStorage Storage()
    {
      // Init is called before any Paths value is read below.
      Alsanor.ThreadSafe.Unity3D.Init();

      Alsanor.Services.Core.Storage.ISbsStorage storage;

      // When the application data path differs from the persistent one, a migrating storage wraps
      // base-path storages for both paths over one shared file storage, with the application data
      // path first. Otherwise a single base-path storage on the persistent path is used.
      if(Alsanor.ThreadSafe.Unity3D.Paths.ApplicationDataPath != Alsanor.ThreadSafe.Unity3D.Paths.PersistentDataPath)
      {
        var fileStorage = new Alsanor.Services.Core.Storage.SbsFileStorage();
        storage = new Alsanor.Services.Core.Storage.SbsMigratingStorage(
          new Alsanor.Services.Core.Storage.SbsBasePathStorage(Alsanor.ThreadSafe.Unity3D.Paths.ApplicationDataPath, fileStorage),
          new Alsanor.Services.Core.Storage.SbsBasePathStorage(Alsanor.ThreadSafe.Unity3D.Paths.PersistentDataPath, fileStorage));
        }
      else
      {
        storage = new Alsanor.Services.Core.Storage.SbsBasePathStorage(Alsanor.ThreadSafe.Unity3D.Paths.PersistentDataPath, new Alsanor.Services.Core.Storage.SbsFileStorage());
      }

      return storage;
    }
  }
}
