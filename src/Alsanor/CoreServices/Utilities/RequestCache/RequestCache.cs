/*
 * Keeps the results of successful requests in a pluggable storage strategy, keyed by request path
 * together with the response ETag, and reads, re-tags or removes them by path.
 */
using Alsanor.Foundation.Sqlite;
using Alsanor.Services.Core.Network;

namespace Alsanor.CoreServices.Utilities.RequestCache
{
  public class RequestCache
  {
    public IStorageStrategy Storage;

    public RequestCache(IStorageStrategy storage)
    {
      Storage = storage;
    }

    public void Clear()
    { 
      Storage.Clear();
    }

    public void Cache(SbsRequest request, SbsResponse response)
    {
      // Only 2xx responses are cached, so a 304 or 404 returns here and leaves storage untouched.
      bool isSuccess = (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;

      if(!isSuccess)
      {
        return;
      }

      switch(request.Method)
      {
        case HttpMethod.GET:
          Storage.Store(request.Path, response.BodyString, response.ETag);
          break;
        // POST and PUT store the request body that was sent, not the response body, and other
        // methods are not cached.
        case HttpMethod.POST:
        case HttpMethod.PUT:
          Storage.Store(request.Path, request.Body, response.ETag);
          break;
      }
    }

    public string GetResource(string path)
    {
      return Storage.GetValue(path);
    }

    public string GetEtagForPath(string path)
    {
      return Storage.GetEtagForPath(path);
    }

    public void SetEtag(SbsRequest sbsRequest, SbsResponse sbsResponse)
    {
      Storage.SetEtagForPath(sbsRequest.Path, sbsResponse.ETag);
    }

    public void Remove(string path)
    {
      Storage.RemoveValue(path);
    }
  }
}
