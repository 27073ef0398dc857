using System;
using System.Collections.Generic;
using System.Web.Caching;
using System.Web;
using Web.Enhancements.Rest.InfoCaching;

namespace Web.Enhancements.Rest.InfoCaching
{
    /// <summary>
    /// Maps lower-cased class names, as requested with their assembly, to their generated JavaScript
    /// clients and is shared across requests.
    /// </summary>
    [Serializable]
    class JSClassCache : Dictionary<string, string>
    {
        /// <summary>
        /// Returns a slot to Cache or Application variable, according to the web.config settings.
        /// </summary>
        public const string MemorySlotName = "WebRestJSClassCache";


        /// <summary>
        /// Returns the class cache held in Cache or in an Application variable depending on the named settings in web.config file.
        /// </summary>
        public static JSClassCache Current
        {
            get
            {
                object result = null;

                // The storage location is read from settings on every access, so get and set
                // always use the same store.
                if (WebRestSettings.Current.InfoCacheLocation == ClassMethodInfoCacheLocation.ApplicationCache)
                {
                    result = HttpRuntime.Cache.Get(MemorySlotName);
                    if (result == null)
                    {
                        result = new JSClassCache();

                        // NotRemovable with no expiry keeps the generated clients in memory until
                        // the application restarts.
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
                    return (JSClassCache)result;
                }
                else
                {
                    result = System.Web.HttpContext.Current.Application[MemorySlotName];
                    if (result == null)
                    {
                        result = new JSClassCache();
                        System.Web.HttpContext.Current.Application[MemorySlotName] = result;
                    }
                    return (JSClassCache)result;
                }

            }

            set
            {
                if (WebRestSettings.Current.InfoCacheLocation == ClassMethodInfoCacheLocation.ApplicationCache)
                {
                    HttpRuntime.Cache.Insert(
                        MemorySlotName
                        , value
                        , null
                        , System.Web.Caching.Cache.NoAbsoluteExpiration
                        , System.Web.Caching.Cache.NoSlidingExpiration
                        , CacheItemPriority.NotRemovable
                        , null
                   );
                }
                else
                {
                    System.Web.HttpContext.Current.Application[MemorySlotName] = value;
                }
            }
        }


        public JSClassCache()
            : base()
        {

        }


        /// <summary>
        /// Lower-casing makes keys case-insensitive: "My.Type" and "my.type" share one entry. A
        /// null name throws.
        /// </summary>
        public static string CreateKey(string classFullName)
        {
            return classFullName.ToLower();
        }


    }
}
