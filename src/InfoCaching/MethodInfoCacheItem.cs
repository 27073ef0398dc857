/*
 * Reads the attributes on one web method once and keeps the results. These are its lookup key, its
 * session, content and serializer settings from WebRestMethodAttribute, its cache settings from
 * WebRestCacheAttribute, its body-parameter instructions and its ordered filter attributes. All of
 * it is gathered in the constructor, which throws when the method lacks WebRestMethodAttribute.
 * WebRestServiceContext reads the cache settings from here to decide whether output caching
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services.Protocols;
using System.Reflection;
using System.Web.SessionState;
using Web.Enhancements.Rest.Filters;
using Web.Enhancements.Rest;

namespace Web.Enhancements.Rest.InfoCaching {
    [Serializable]
    internal class MethodInfoCacheItem {
        public LogicalMethodInfo Method { get; set; }

        public string MethodName {
          get { return Method.Name; }
        }

        public String MethodKey { get; private set; }
        public SessionStateBehavior SessionMode { get; set; }
        public string ContentType { get; set; }
        public string ContentDisposition { get; set; }
        public JsonSerializerType JsonSerializer { get; set; }

        public WebRestCacheParameters CacheParameters { get; set; }

        public HttpBodyParameterInstructions HttpBodyParameterInfo { get; set; }
        
        internal List<IWebRestFilterAttribute> FilterAttributes { get; set; }

        public MethodInfoCacheItem(LogicalMethodInfo method) {
            Method = method;
            // The key uses the declaring type's short name and the method name, both lowercased,
            // so the namespace is not part of it.
            MethodKey = MethodInfoCache.CreateKey(method.MethodInfo.DeclaringType.Name.ToLower(), 
                                                  method.Name.ToLower());

            // Load web-rest method attribute
            object[] methodAttributes = method.MethodInfo.GetCustomAttributes(typeof(WebRestMethodAttribute), false);

            SessionMode = SessionStateBehavior.Default;
            JsonSerializer = JsonSerializerType.JavaScriptSerializer;

            if(methodAttributes.Length > 0) {
                WebRestMethodAttribute webRestMethodAttribute = methodAttributes[0] as WebRestMethodAttribute;
                SessionMode = webRestMethodAttribute.SessionMode;
                ContentType = webRestMethodAttribute.ContentType;
                ContentDisposition = webRestMethodAttribute.ContentDisposition;
                JsonSerializer = webRestMethodAttribute.JsonSerializer;
            } else {
                // A method without WebRestMethodAttribute is refused, so no item exists for it.
                throw new WebRestException(ErrorMessages.InvalidMethodNoWebRestMethodAttribute, method.Name);
            }
            
            // Load web-rest cache method attribute
            CacheParameters = new WebRestCacheParameters();
            methodAttributes = method.MethodInfo.GetCustomAttributes(typeof(WebRestCacheAttribute), false);
 
            if (methodAttributes.Length > 0) {
                WebRestCacheAttribute webRestCacheAttribute = methodAttributes[0] as WebRestCacheAttribute;
                CacheParameters.Duration = webRestCacheAttribute.Duration;
                CacheParameters.Enabled = webRestCacheAttribute.Enabled;
                CacheParameters.Location = webRestCacheAttribute.Location;

                // Spaces are stripped before splitting, so "id, page" becomes "id,page".
                CacheParameters.VaryByParam = webRestCacheAttribute.VaryByParam.Replace(" ", "");
                // The "method" entry is always listed first, before any configured names.
                CacheParameters.VaryByParamItems.Add("method");

                // "All" adds every parameter name of the method, and "None" or empty adds nothing
                // more. Anything else is split on ';' or ',', so "id, page" yields method, id,
                // page.
                if (String.Compare(webRestCacheAttribute.VaryByParam, "All", true) == 0) {
                    CacheParameters.VaryByParamItems.AddRange(
                        method.Parameters.Select(p => p.Name));
                } else if (!String.IsNullOrEmpty(webRestCacheAttribute.VaryByParam) && String.Compare(webRestCacheAttribute.VaryByParam, "None", true) != 0) {
                    CacheParameters.VaryByParamItems.AddRange(
                        CacheParameters.VaryByParam.Split(';', ','));
                }
            }

            // Set default for empty attributes
            if (ContentType == null) {
                ContentType = "";
            }
            if (ContentDisposition == null) {
                ContentDisposition = "";
            }

            // Load Http body parameter info
            methodAttributes = method.MethodInfo.GetCustomAttributes(typeof(HttpBodyParameterAttribute), false);
            // Left empty when the method has no HttpBodyParameterAttribute.
            HttpBodyParameterInfo = new HttpBodyParameterInstructions();

            if (methodAttributes.Length > 0) {
                HttpBodyParameterAttribute httpBodyParameterAttribute = methodAttributes[0] as HttpBodyParameterAttribute;

                HttpBodyParameterInfo.ParameterName = httpBodyParameterAttribute.ParameterName;
                HttpBodyParameterInfo.ConversionHint = httpBodyParameterAttribute.ConversionHint;
            }

            FilterAttributes = new List<IWebRestFilterAttribute>();

            // Collect class and method filter attributes
            object[] securityFilterAttributes =
                method.DeclaringType.GetCustomAttributes(typeof(IWebRestFilterAttribute), false).OrderBy(a => ((IWebRestFilterAttribute)a).Priority).ToArray();
            // Class-level filters are sorted by Priority and added first, then method-level
            // filters sorted the same way. Every class filter therefore precedes every method
            // filter, whatever their priorities. Equal priorities keep the order reflection
            // returned, because OrderBy is stable.
            if (securityFilterAttributes != null) {
                foreach (IWebRestFilterAttribute attribute in securityFilterAttributes) {
                    FilterAttributes.Add(attribute);
                }
            }

            securityFilterAttributes = 
                method.GetCustomAttributes(typeof(IWebRestFilterAttribute)).OrderBy(a => ((IWebRestFilterAttribute)a).Priority).ToArray();
            if (securityFilterAttributes != null) {
                foreach (IWebRestFilterAttribute attribute in securityFilterAttributes) {
                    FilterAttributes.Add(attribute);
                }
            }
        }
    }
}
