using System;
using System.Collections.Generic;
using System.Web.Caching;
using System.Web;

namespace Web.Enhancements.Rest.InfoCaching
{
    /// <summary>
    /// Maps class and method keys to the method information resolved for them and is shared
    /// across requests.
    /// </summary>
    [Serializable]
    class MethodInfoCache : Dictionary<string, MethodInfoCacheItem>
    {
        /// <summary>
        /// Returns a slot to Cache or Application variable, according to the web.config settings.
        /// </summary>
        public const string MemorySlotName = "WebRestMethodInfoCache";

        /// <summary>
        /// Returns the method cache held in Cache or in an Application variable depending on the named settings in web.config file.
        /// </summary>
        public static MethodInfoCache Current
        {
            get
            {
                object result = null;

                if (WebRestSettings.Current.InfoCacheLocation == ClassMethodInfoCacheLocation.ApplicationCache)
                {
                    result = HttpRuntime.Cache.Get(MemorySlotName);
                    if (result == null)
                    {
                        result = new MethodInfoCache();
                        HttpRuntime.Cache.Insert(
                            MemorySlotName
                            , result
                            , null
                            , System.Web.Caching.Cache.NoAbsoluteExpiration
                            , System.Web.Caching.Cache.NoSlidingExpiration
                            , CacheItemPriority.NotRemovable
                            , null
                        );
                    }
                    return (MethodInfoCache)result;
                }
                else
                {
                    result = System.Web.HttpContext.Current.Application[MemorySlotName];
                    if (result == null)
                    {
                        result = new MethodInfoCache();
                        System.Web.HttpContext.Current.Application[MemorySlotName] = result;
                    }
                    return (MethodInfoCache)result;
                }
            }
        }

        public MethodInfoCache()
            : base()
        {
        }

        /// <summary>
        /// Lower-casing makes keys case-insensitive: "A.B" with "Get" and "a.b" with "get" share
        /// one entry.
        /// </summary>
        public static string CreateKey(string className, string methodName)
        {
            return String.Format("{0}.{1}", className, methodName).ToLower();
        }
    }
}
