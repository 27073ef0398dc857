/*
 * Marks a method as callable through the REST layer and carries its session mode, content type,
 * content disposition, JSON serializer choice and mouse-position flag. MethodInfoCacheItem refuses
 * methods that lack it.
 */
using System;
using System.Web.SessionState;
using Web.Enhancements.Rest.Filters;

namespace Web.Enhancements.Rest {
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class WebRestMethodAttribute : Attribute {
        public bool HandleClientMousePosition { get; set; }
        public SessionStateBehavior SessionMode { get; set; }
        public string ContentType { get; set; }
        public string ContentDisposition { get; set; }
        public JsonSerializerType JsonSerializer { get; set; }



        /// <summary>
        /// The defaults are no session, text/html content, no disposition and JavaScriptSerializer.
        /// </summary>
        public WebRestMethodAttribute() : base() {
            SessionMode = SessionStateBehavior.Disabled;
            ContentType = "text/html";
            ContentDisposition = "";
            JsonSerializer = JsonSerializerType.JavaScriptSerializer;
        }

        /// <summary>
        /// Each overload chains to the parameterless constructor first, so its defaults hold for
        /// anything the overload doesn't set.
        /// </summary>
        public WebRestMethodAttribute(bool handleClientMousePosition) : this() {
            HandleClientMousePosition = handleClientMousePosition;
        }

        public WebRestMethodAttribute(bool handleClientMousePosition, SessionStateBehavior sessionMode) : this() {
            HandleClientMousePosition = handleClientMousePosition;
            SessionMode = sessionMode;
        }

        public WebRestMethodAttribute(SessionStateBehavior sessionMode) : this() {
            SessionMode = sessionMode;
        }
    }
}
