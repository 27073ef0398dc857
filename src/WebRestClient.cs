/*
 * Generates URLs and JavaScript calls that reach REST service methods, and registers the matching
 * client scripts, callbacks and routes. GetUrlFunctionCall formats arguments as query variables
 * and hands them to GetUrlFunctionCallWithQuery, which maps the type to its configured alias,
 * builds a "~/" address and resolves it against the application path. JavaScript calls use the
 * TypeMapper name of the class. Registration methods act only while a Page is the current handler
 * and key each script on the page so repeated calls add it once. RegisterTypeRoutes adds routes
 * from RegisterRouteAttribute on a service class and its public methods.
 */
using System;
using System.Text;
using System.Reflection;
using System.Web.Services.Description;
using System.Web;
using Web.Enhancements.Rest.Templates;
using System.Web.UI;

[assembly: WebResource("Web.Enhancements.Rest.RestClientJSRelease.js", "application/x-javascript")]

namespace Web.Enhancements.Rest
{
    public class WebRestClient
    {
        /// <summary>
        /// Name of the single parameter of every generated callback function, so callback script
        /// bodies refer to the result as data.
        /// </summary>
        public const string DefaultCallbackFunctionParameterName = "data";

        /// <summary>
        /// Leaves null, URLs containing "://" and relative URLs without a leading "~" unchanged;
        /// only a leading "~" is rewritten.
        /// </summary>
        private static string ResolveUrl(string originalUrl)
        {
            if (originalUrl == null)
                return null;

            // *** Absolute path - just return
            if (originalUrl.IndexOf("://") != -1)
                return originalUrl;

            // *** Fix up image path for ~ root app dir directory
            if (originalUrl.StartsWith("~")) 
            {
                // Example: ApplicationPath "/" with "~/A/B.rest?M" gives "//A/B.rest?M", which the
                // check below collapses to "/A/B.rest?M". Under "/app" it gives "/app/A/B.rest?M".
                // Double slashes are collapsed in the path only; the query from '?' on stays as it is.
                // A "~" URL needs the current request, so it throws outside one.
                string newUrl = "";
                string query = "";
                int queryStart = originalUrl.IndexOf('?');
                if (queryStart != -1)
                {
                    query = originalUrl.Substring(queryStart);
                    originalUrl = originalUrl.Substring(0, queryStart);
                }
                if (System.Web.HttpContext.Current != null)
                    newUrl = System.Web.HttpContext.Current.Request.ApplicationPath + originalUrl.Substring(1).Replace("//", "/");
                else
                    throw new ArgumentException("Invalid URL: Relative URL not allowed.");

                // *** Just to be sure fix up any double slashes
                if (newUrl.StartsWith("//"))
                    return newUrl.Replace("//", "/") + query;
                else
                    return newUrl + query;
            }

            return originalUrl;
        }


        public static string GetUrlFunctionCall(Type type, string methodName, params object[] parameters)
        {
            // The method is looked up by name among public methods only, and the formatter built
            // from it turns the arguments into a query string.
            MethodInfo restMethod = type.GetMethod(methodName);
            
            ParameterUrlFormatter pf = ParameterUrlFormatter.CreateInstance(restMethod);
            string qryVarParams = pf.FormatParameters(parameters);
            return GetUrlFunctionCallWithQuery(type, methodName, qryVarParams);
        }

        public static string GetUrlFunctionCall<T>(string methodName, params object[] parameters)
        {
            return GetUrlFunctionCall(typeof(T), methodName, parameters);
        }

        /// <summary>
        /// Without a TypeMappings entry for the type's full and assembly name, the full type name
        /// is used and its dots become slashes; with one, the alias and that entry's
        /// ReplaceDotWithPathSeparator apply.
        /// </summary>
        internal static string GetUrlFunctionCallWithQuery(Type type, string methodName, string parameters)
        {
            string refTypeName = type.FullName;
            bool replaceDotWithPathSeparator = true;
            WebRestClassConfiguration restClass =
                WebRestSettings.Current.TypeMappings.Find(type.FullName, type.Assembly.FullName);
            if (restClass != null)
            {
                refTypeName = restClass.AliasName;
                replaceDotWithPathSeparator = restClass.ReplaceDotWithPathSeparator;
            }

            return GetUrlFunctionCallWithQuery(refTypeName, methodName, parameters, replaceDotWithPathSeparator);
        }

        /// <summary>
        /// Example: "Shop.Orders" with method "Get", parameters "id=5" and a RestFileExtension of
        /// "rest" gives "~/Shop/Orders.rest?Get&amp;id=5", which under application path "/app"
        /// resolves to "/app/Shop/Orders.rest?Get&amp;id=5". The method name is the first query
        /// item and has no value.
        /// </summary>
        internal static string GetUrlFunctionCallWithQuery(string translatedAliasTypeName, string methodName, string parameters, bool replaceDotWithPathSeparator)
        {
            if (replaceDotWithPathSeparator)
                translatedAliasTypeName = translatedAliasTypeName.Replace('.', '/');

            string functionCall = "";

            // An empty parameters string omits the "&", so the URL ends at the method name.
            if (parameters.Length > 0)
                functionCall = string.Format("~/{0}.{1}?{2}&{3}",
                    translatedAliasTypeName,
                    WebRestSettings.Current.RestFileExtension,
                    methodName,
                    parameters);
            else
                functionCall = string.Format("~/{0}.{1}?{2}",
                    translatedAliasTypeName,
                    WebRestSettings.Current.RestFileExtension,
                    methodName);

            return ResolveUrl(functionCall);
        }


        /// <summary>
        /// The "javascript:" prefix makes the call usable as an href value.
        /// </summary>
        public static string GetJSClientFunctionCall(Type type, string methodName, params object[] parameters)
        {
            return string.Format("javascript:{0}", GetJSClientFunctionCallUnwrapped(type, methodName, parameters));
        }

        public static string GetJSClientFunctionCall<T>(string methodName, params object[] parameters)
        {
            return GetJSClientFunctionCall(typeof(T), methodName, parameters);
        }


        /// <summary>
        /// Produces "ClassName.Method(args);" with the class name from TypeMapper and arguments
        /// rendered by ParameterJSFormatter; with no arguments the parentheses stay empty.
        /// </summary>
        public static string GetJSClientFunctionCallUnwrapped(Type type, string methodName, params object[] parameters)
        {
            string translatedClassName = TypeMapper.TranslateFromType(type.FullName, type.Assembly.FullName);
            string jsonParameters = string.Empty;

            if (parameters.Length > 0)
            {
                ParameterJSFormatter pf = ParameterJSFormatter.CreateInstance();
                jsonParameters = pf.FormatParameters(parameters);
            }

            return string.Format("{0}.{1}({2});", translatedClassName, methodName, jsonParameters);
        }

        public static string GetJSClientFunctionCallUnwrapped<T>(string methodName, params object[] parameters)
        {
            return GetJSClientFunctionCallUnwrapped(typeof(T), methodName, parameters);
        }

        /// <summary>
        /// Registers the callback as a side effect and discards its boolean result, so the call
        /// string is returned even when nothing was registered, e.g. outside a Page.
        /// </summary>
        public static string GetJSClientFunctionCallWithCallback(Type type, string methodName, string javascript, params object[] parameters)
        {
            string jsRequest = GetJSClientFunctionCall(type, methodName, parameters);
            RegisterJSCallback(type, methodName, javascript);

            return jsRequest;
        }

        public static string GetJSClientFunctionCallWithCallback<T>(string methodName, string javascript, params object[] parameters)
        {
            return GetJSClientFunctionCallWithCallback(typeof(T), methodName, javascript, parameters);
        }

        public static string GetJSClientFunctionCallUnwrappedWithCallback(Type type, string methodName, string javascript, params object[] parameters)
        {
            string jsRequest = GetJSClientFunctionCallUnwrapped(type, methodName, parameters);
            RegisterJSCallback(type, methodName, javascript);

            return jsRequest;
        }

        public static string GetJSClientFunctionCallUnwrappedWithCallback<T>(string methodName, string javascript, params object[] parameters)
        {
            return GetJSClientFunctionCallUnwrappedWithCallback(typeof(T), methodName, javascript, parameters);
        }

        /// <summary>
        /// Returns the "Class.Method" name used by the unwrapped call, without parentheses or
        /// arguments.
        /// </summary>
        public static string GetJSClientFunctionName(Type type, string methodName)
        {
            string translatedClassName = TypeMapper.TranslateFromType(type.FullName, type.Assembly.FullName);

            return string.Format("{0}.{1}", translatedClassName, methodName);
        }

        public static string GetJSClientFunctionName<T>(string methodName)
        {
            return GetJSClientFunctionName(typeof(T), methodName);
        }

        /// <summary>
        /// The default callback is a member named after the method plus "Callback", e.g. method
        /// "Get" gives "&lt;class&gt;.GetCallback"; RegisterJSCallback defines exactly this name.
        /// </summary>
        public static string GetJSClientDefaultCallbackName(Type type, string methodName)
        {
            string translatedClassName = TypeMapper.TranslateFromType(type.FullName, type.Assembly.FullName);

            return string.Format("{0}.{1}Callback", translatedClassName, methodName);
        }

        public static string GetJSClientDefaultCallbackName<T>(string methodName)
        {
            return GetJSClientDefaultCallbackName(typeof(T), methodName);
        }

        /// <summary>
        /// Returns true after queuing the shared client script and this type's class script, and
        /// false when there is no current request or its handler is not a Page.
        /// </summary>
        public static bool RegisterJSClient(Type type)
        {
            if (HttpContext.Current != null)
            {
                if (HttpContext.Current.CurrentHandler != null && (HttpContext.Current.CurrentHandler as Page) != null)
                {
                    Page page = (Page)HttpContext.Current.CurrentHandler;

                    AssureWebRestExplorerReferenceIsRegistered(ref page);
                    RegisterClassReference(ref page, type);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the assembly's embedded client script and a script block that sets webRestSID to a
        /// freshly generated GUID for the page.
        /// </summary>
        private static void AssureWebRestExplorerReferenceIsRegistered(ref Page page)
        {
            if (!page.ClientScript.IsClientScriptIncludeRegistered("Rest.RestClientJSDebug.js"))
            {
                string sid = string.Format("var webRestSID='{0}';", Guid.NewGuid().ToString());
                string scriptName = "Web.Enhancements.Rest.RestClientJSRelease.js";
                Type type = typeof(WebRestExplorer);

                page.ClientScript.GetWebResourceUrl(type, scriptName);
                page.ClientScript.RegisterClientScriptResource(type, scriptName);
                page.ClientScript.RegisterClientScriptBlock(page.GetType(), "Rest.RestClientJSDebug_SID", sid, true);
            }
        }

        private static void RegisterClassReference(ref Page page, Type type)
        {
            // Keyed by the type's full name so each service class is included once per page. The
            // script URL calls WebRestExplorer.RenderClass with typeName set to the
            // assembly-qualified name as Base64 of its Encoding.Default bytes, then URL-encoded
            // because Base64 can contain '+', '/' and '='.
            if (!page.ClientScript.IsClientScriptIncludeRegistered(type.FullName))
            {
                string typeAsString = Convert.ToBase64String(Encoding.Default.GetBytes(type.AssemblyQualifiedName));
                page.ClientScript.RegisterClientScriptInclude(type.FullName, 
                                                              WebRestClient.GetUrlFunctionCallWithQuery(typeof(WebRestExplorer), 
                                                              "RenderClass", 
                                                              string.Format("typeName={0}", HttpUtility.UrlEncode(typeAsString))));
            }
        }

        /// <summary>
        /// Returns true only when it adds a new block; it returns false when there is no Page
        /// handler or a block for this type and method is already registered, leaving the first
        /// script in place.
        /// </summary>
        public static bool RegisterJSCallback(Type type, string method, string javascript)
        {
            if (HttpContext.Current != null)
            {
                if (HttpContext.Current.CurrentHandler != null && (HttpContext.Current.CurrentHandler as Page) != null)
                {
                    Page page = (Page)HttpContext.Current.CurrentHandler;
                    // The key drops dots from the type name, e.g. "Shop.Orders" and "Get" give
                    // "ShopOrdersGetCallbackScript", and is scoped to the page's type.
                    string callbackBlock = string.Format("{0}{1}CallbackScript", type.FullName.Replace(".", ""), method);
                    if (!page.ClientScript.IsClientScriptBlockRegistered(page.GetType(), callbackBlock))
                    {
                        string callbackName = WebRestClient.GetJSClientDefaultCallbackName(type, method);
                        // The function's own name is the part after the last dot, e.g.
                        // "GetCallback".
                        string functionName = callbackName.Substring(callbackName.LastIndexOf('.') + 1);
                        // Doubled braces are literal braces in the format string, so if the class
                        // translates to "Shop.Orders" the block reads "Shop.Orders.GetCallback =
                        // function GetCallback(data){ ... };".
                        string script = string.Format("{0} = function {1}({2}){{ {3} }}; \n",
                            callbackName,
                            functionName,
                            WebRestClient.DefaultCallbackFunctionParameterName,
                            javascript);

                        // Registered with addScriptTags true, so the framework wraps the text in a
                        // script element.
                        page.ClientScript.RegisterClientScriptBlock(page.GetType(), callbackBlock, script, true);

                        return true;
                    }
                }
            }

            return false;
        }

        public static bool RegisterJSCallback<T>(string method, string javascript)
        {
            return RegisterJSCallback(typeof(T), method, javascript);
        }

        /// <summary>
        /// Expands the template through JavaScriptTemplateGenerator and registers the result as the
        /// callback body under the same true and false rules.
        /// </summary>
        public static bool RegisterJSCallback(Type type, string method, JavaScriptTemplateType javascriptTemplate)
        {
            string jsTemplate = JavaScriptTemplateGenerator.GenerateTemplate(javascriptTemplate);
            return RegisterJSCallback(type, method, jsTemplate);
        }

        public static bool RegisterJSCallback<T>(string method, JavaScriptTemplateType javascriptTemplate)
        {
            return RegisterJSCallback(typeof(T), method, javascriptTemplate);
        }

        public static bool RegisterJSCallback(Type type, string method, JavaScriptTemplateType javascriptTemplate, string templateParameter)
        {
            string jsTemplate = JavaScriptTemplateGenerator.GenerateTemplate(javascriptTemplate, templateParameter);
            return RegisterJSCallback(type, method, jsTemplate);
        }

        public static bool RegisterJSCallback<T>(string method, JavaScriptTemplateType javascriptTemplate, string templateParameter)
        {
            return RegisterJSCallback(typeof(T), method, javascriptTemplate, templateParameter);
        }

        /// <summary>
        /// Rejects with WebRestException any type that does not implement IWebRestService, matched
        /// by interface full name.
        /// </summary>
        public static void RegisterTypeRoutes(Type type)
        {
            if (type.GetInterface(typeof(IWebRestService).FullName) == null)
                throw new WebRestException("Submitted type of " + type.FullName + " is not REST Service, therefore routes cannot be registered.");

            // Process RegisterRouteAttributes on for the class first
            object[] registerRouteAttributes = type.GetCustomAttributes(typeof(RegisterRouteAttribute), false);
            RegisterRouteAttribute ra = null;
            char[] delim = new char[] {','};
            for(int i = 0; i < registerRouteAttributes.Length; i++)
            {
                ra = (RegisterRouteAttribute)registerRouteAttributes[i];
                // The index keeps names distinct when a class has several attributes, and an
                // existing name is skipped, so calling this again for the same type adds no
                // duplicate routes.
                string routeName = string.Format("WebRestRoute-{0}-{1}", type.FullName, i.ToString());
                if (System.Web.Routing.RouteTable.Routes[routeName] == null)
                {
                    // Route defaults carry the class's namespace and simple name; a class-level
                    // route gets a "method" default only when BindToMethod is non-blank.
                    System.Web.Routing.RouteValueDictionary defaults = new System.Web.Routing.RouteValueDictionary();
                    defaults.Add("namespace", type.Namespace);
                    defaults.Add("class", type.Name);

                    if (!string.IsNullOrWhiteSpace(ra.BindToMethod))
                        defaults.Add("method", ra.BindToMethod);

                    // A non-empty LimitByHttpMethods such as "GET,POST" is split on commas into an
                    // HttpMethodConstraint under the "httpMethod" key; an empty string adds no
                    // constraint.
                    if (ra.LimitByHttpMethods.Length > 0)
                    {
                        System.Web.Routing.HttpMethodConstraint httpConstraint = 
                            new System.Web.Routing.HttpMethodConstraint(ra.LimitByHttpMethods.Split(delim));

                        System.Web.Routing.RouteTable.Routes.Add(routeName, 
                            new System.Web.Routing.Route(
                                ra.Route, 
                                defaults, 
                                new System.Web.Routing.RouteValueDictionary() { {"httpMethod", httpConstraint } },
                                new WebRestRouteHandler()));
                    }
                    else
                    {
                        // Without a constraint the route matches any HTTP method.
                        System.Web.Routing.RouteTable.Routes.Add(routeName, 
                            new System.Web.Routing.Route(
                                ra.Route, 
                                defaults, 
                                new WebRestRouteHandler()));
                    }
                }
            }

            // ok, now process all the RegisterRouteAttributes on the class' public methods.
            MethodInfo[] methods = type.GetMethods(BindingFlags.IgnoreCase |
                                                   BindingFlags.Instance |
                                                   BindingFlags.Public |
                                                   BindingFlags.FlattenHierarchy);
            
            object[] routeAttributes = null;
            // Public instance methods, inherited ones included, are scanned, and each method-level
            // route always binds its method name as the "method" default.
            foreach(MethodInfo method in methods)
            {
                routeAttributes = method.GetCustomAttributes(typeof(RegisterRouteAttribute), false);
                for(int i = 0; i < routeAttributes.Length; i++)
                {
                    ra = (RegisterRouteAttribute)routeAttributes[i];
                    // Including the method name keeps routes of different methods apart, and the
                    // per-method index separates several attributes on one method.
                    string routeName = string.Format("WebRestRoute-{0}.{1}-{2}", type.FullName, method.Name, i.ToString());
                    if (System.Web.Routing.RouteTable.Routes[routeName] == null)
                    {
                        System.Web.Routing.RouteValueDictionary defaults = new System.Web.Routing.RouteValueDictionary();
                        defaults.Add("namespace", type.Namespace);
                        defaults.Add("class", type.Name);
                        defaults.Add("method", method.Name);

                        if (ra.LimitByHttpMethods.Length > 0)
                        {
                            System.Web.Routing.HttpMethodConstraint httpConstraint = 
                                new System.Web.Routing.HttpMethodConstraint(ra.LimitByHttpMethods.Split(delim));

                            System.Web.Routing.RouteTable.Routes.Add(routeName, 
                                new System.Web.Routing.Route(
                                    ra.Route, 
                                    defaults, 
                                    new System.Web.Routing.RouteValueDictionary() { {"httpMethod", httpConstraint } },
                                    new WebRestRouteHandler()));
                        }
                        else
                        {
                            System.Web.Routing.RouteTable.Routes.Add(routeName, 
                                new System.Web.Routing.Route(
                                    ra.Route, 
                                    defaults, 
                                    new WebRestRouteHandler()));
                        }
                    }
                }
            }
        }

        
    }
}
