/*
 * Holds the per-request state of a REST call: the resolved method and its parameters, filters,
 * content headers, session mode and serializer choice. One instance lives in HttpContext.Items
 * under a fixed key. CreateCurrentInstance puts it there and Current reads it back, so creation
 * has to come first in each request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services.Protocols;
using System.Reflection;
using Web.Enhancements.Rest.Filters;
using Web.Enhancements.Rest.Templates;
using System.Web.SessionState;
using Web.Enhancements.Rest.InfoCaching;

namespace Web.Enhancements.Rest {
    public class WebRestServiceContext : IWebRestServiceContext {

        private const string memorySpotName = "CurrentWebRestServiceContext";

        /// <summary>
        /// Returns null both outside a request and before CreateCurrentInstance has run.
        /// </summary>
        public static WebRestServiceContext Current {
            get {
                if (HttpContext.Current == null) {
                    return null;
                } else {
                    if (HttpContext.Current.Items[memorySpotName] == null) {
                        return null;
                    } else {
                        return (WebRestServiceContext)HttpContext.Current.Items[memorySpotName];
                    }
                }
            }
        }

        public LogicalMethodInfo MethodInfo { get; internal set; }
        public List<IWebRestFilter> Filters { get; internal set; }

        public Object[] MethodResolvedParameters { get; internal set; }

        public String ContentType { get; set; }
        public String ContentDisposition { get; set; }

        internal MethodInfoCacheItem MethodInfoCache { get; set; }

        public SessionStateBehavior SessionMode { get; internal set; }

        public JsonSerializerType JsonSerializer { get; set; }

        /// <summary>
        /// Needs MethodInfoCache to be set. Enabled with Duration 60 gives true, while Duration 0
        /// gives false even when Enabled.
        /// </summary>
        public bool IsOutputCacheInUse {
            get { 
                return MethodInfoCache.CacheParameters.Enabled && MethodInfoCache.CacheParameters.Duration > 0;
            }
        }

        internal WebRestServiceContext() {
            ContentType = "text/html";
            ContentDisposition = "";
            this.Filters = new List<IWebRestFilter>();
            SessionMode = SessionStateBehavior.Default;
            JsonSerializer = JsonSerializerType.JavaScriptSerializer;
        }

        /// <summary>
        /// Throws when there is no HTTP context, and otherwise replaces any instance already stored
        /// for this request.
        /// </summary>
        internal static void CreateCurrentInstance() {
            if (HttpContext.Current == null) {
                throw new WebRestException(ErrorMessages.ServiceContextCannotInitNoHttpContext);
            } else {
                HttpContext.Current.Items[memorySpotName] = new WebRestServiceContext();
            }
        }

    }
}
