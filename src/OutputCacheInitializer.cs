/*
 * Sets the current response's cache policy from a cache settings object. When caching is enabled
 * with a positive duration, it maps the output cache location onto an HttpCacheability and sets
 * expiry, max-age and last-modified from the request timestamp. For server-side locations it also
 * sets which parameters vary the cached copy. Otherwise it marks the response as already expired
 * and not cacheable.
 */
using System;
using System.Web;
using System.Web.UI;


namespace Web.Enhancements.Rest
{
    class OutputCacheInitializer
    {
        internal OutputCacheInitializer() { }

        internal virtual void InitOutputCache(WebRestCacheParameters cacheSettings)
        {
            HttpContext context = HttpContext.Current;
            HttpCachePolicy cache = context.Response.Cache;
            // Both checks are needed: a disabled setting or a zero or negative duration falls
            // through to the no-cache branch below.
            if (cacheSettings.Enabled && cacheSettings.Duration > 0)
            {
                //other consts for caching
                HttpCacheability localHttpCacheability = HttpCacheability.Server;

                System.Diagnostics.Trace.WriteLine(
                    String.Format("Setting up the REST-service cache for duration of {0} sec."
                    , cacheSettings.Duration
                    )
                );
                switch (cacheSettings.Location)
                {
                    case OutputCacheLocation.Any:
                        localHttpCacheability = HttpCacheability.Public;
                        break;
                    case OutputCacheLocation.Client:
                        localHttpCacheability = HttpCacheability.Private;
                        break;
                    // Downstream lets proxies and browsers cache the response, while
                    // SetNoServerCaching keeps the copy out of the server's own output cache.
                    case OutputCacheLocation.Downstream:
                        localHttpCacheability = HttpCacheability.Public;
                        cache.SetNoServerCaching();
                        break;
                    case OutputCacheLocation.Server:
                        localHttpCacheability = HttpCacheability.Server;
                        break;
                    case OutputCacheLocation.None:
                        localHttpCacheability = HttpCacheability.NoCache;
                        break;
                    case OutputCacheLocation.ServerAndClient:
                        localHttpCacheability = HttpCacheability.ServerAndPrivate;
                        break;
                    // A location value outside the six handled ones throws instead of silently
                    // picking a cacheability.
                    default:
                        throw new ArgumentOutOfRangeException("Invalid cache settings location.");
                }
                cache.SetCacheability(localHttpCacheability);
                if (cacheSettings.Location != OutputCacheLocation.None)
                {
                    // Expiry counts from the request's timestamp, not the current time; for
                    // example, Duration 86400 gives Expires one day after the request started and
                    // a max-age of 86400 seconds.
                    cache.SetExpires(context.Timestamp.AddSeconds(cacheSettings.Duration));
                    cache.SetMaxAge(new TimeSpan(0, 0, cacheSettings.Duration));
                    cache.SetValidUntilExpires(true);
                    cache.SetLastModified(context.Timestamp);

                    // VaryByParams only affects the server-side output cache, so it is skipped for
                    // Client and Downstream, where nothing is stored on the server.
                    if ((cacheSettings.Location != OutputCacheLocation.Client) && (cacheSettings.Location != OutputCacheLocation.Downstream))
                    {
                        // With no listed parameters, query and form values are ignored and a
                        // single cached copy serves the requests.
                        if (cacheSettings.VaryByParamItems.Count == 0)
                        {
                            cache.VaryByParams.IgnoreParams = true;
                        }
                        else
                        {
                            foreach (string param in cacheSettings.VaryByParamItems)
                            {
                                cache.VaryByParams[param.Trim()] = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // An expiry far in the past, plus NoCache and revalidation for all caches, keeps
                // browsers and proxies from reusing this response.
                cache.SetExpires(DateTime.Now.AddDays(-1000.0));
                cache.SetCacheability(HttpCacheability.NoCache);
                cache.SetValidUntilExpires(false);
                cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            }
        }
    }
}
