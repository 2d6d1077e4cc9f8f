/*
 * Row shape for the Requests table, holding one cached resource and ETag per path, plus a
 * last-used value.
 */
using Alsanor.Foundation.Sqlite;

namespace Alsanor.CoreServices.Utilities.RequestCache
{
  [Table("Requests")]
  internal class RequestData
  {
    public string Resource { get; set; }
    public string Etag { get; set; } 

    [PrimaryKey]
    public string Path { get; set; }

    public long LastUsed { get; set; }
  }
}
