/*
 * Fetches level documents. RequestLevels builds a GET to /toast/levels that can be answered from
 * cache, caches the response to disk and queues it on SkidzServer. Errors, fresh results and
 * cached results each come back through their own callback.
 */
using System;
using System.Collections;

using Kanga;

namespace SkidzRequests
{
  public static class Level
  {
    public static void RequestLevels(KangaRequests.BaseOptions options,
                                                       CacheSearchCriteria cacheSearch, 
                                                       CacheSearchCriteria[] helperCacheSearch,
                                                       Action<Hashtable> errorCallback,
                                                       Action<ResponseObjectHandler> successCallback, 
                                                       Action<ResponseObjectHandler> cacheCallback)
    {
      Request request = new Request();
			request.method = "GET";
      request.endpoint = "/toast/levels";
      request.hitCacheSearch = cacheSearch;
      request.helperCacheSearch = helperCacheSearch;
      request.cacheToDisk = true;

      // The options write their arguments into the request before it is queued, and they also
      // supply its group ID and cache timeout.
      options.UpdateArgs(request.requestData.args);

      SkidzServer.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
    }
  }
}
