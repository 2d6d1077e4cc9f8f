/*
 * Carries a single long total-size value and nothing else.
 */
namespace Alsanor.CoreServices.Utilities.RequestCache
{
  internal class Stats
  {
    public long TotalSize { get; set; }
  }
}
