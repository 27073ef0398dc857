/*
 * A built-in REST service that generates JavaScript client proxies for other REST service classes.
 * RenderClass decodes a Base64 type name and returns a cached script if one exists. Otherwise it
 * loads the type, checks that it implements IWebRestService, builds the script through
 * BuildClassJSClient and stores it in JSClassCache. BuildClassJSClient sets the TypeConfig field,
 * which BuildMethodJSClient then reads for each method marked with WebRestMethodAttribute, so the
 * method builder depends on the class builder running first.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Permissions;
using System.Web;
using Web.Enhancements.Rest.Help;
using Web.Enhancements.Rest.InfoCaching;


namespace Web.Enhancements.Rest
{
    [Serializable]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    class WebRestExplorer : IWebRestService
    {
        public WebRestExplorer()
            : base()
        {
        }

        /// <summary>
        /// Shared by all instances to serialize additions to the process-wide script cache.
        /// </summary>
        private static Object lockObject = "";
        private WebRestClassConfiguration TypeConfig;

        #region Invocation and construction related members

        /// <summary>
        /// The generated script is cached for one day (86400 seconds), and Location Any makes the
        /// response publicly cacheable.
        /// </summary>
        [WebRestMethod(/*handleMousePosition*/ false, ContentType = "application/x-javascript")]
        [WebRestCache(Duration = 86400, Location = System.Web.UI.OutputCacheLocation.Any, VaryByParam = "All", Enabled = true)]
        public String RenderClass(String typeName)
        {
            // The name is decoded with the system's default ANSI code page, so non-ASCII names
            // only round-trip if the client encoded them with the same code page.
            typeName = Encoding.Default.GetString(Convert.FromBase64String(typeName));
            string assemblyName = "";

            // An empty assembly name from this split selects the Type.GetType path below; a
            // non-empty one loads that assembly by name.
            string fullTypeName = TypeMapper.ExtractFullTypeName(typeName, out assemblyName);


            // The cache is checked before the type is loaded or validated. The key holds the type
            // name as requested, with its assembly, so the same name from two assemblies is kept apart.
            string key = JSClassCache.CreateKey(typeName);

            if (JSClassCache.Current.ContainsKey(key))
            {
                return JSClassCache.Current[key];
            }


            Type type = null;
            //try to see if the requested type is REST entity we know about
            try
            {
                if (assemblyName.Length == 0)
                {
                    // Throws if the type is missing and ignores case in the name; without an
                    // assembly name, only the calling assembly and mscorlib are searched.
                    type = Type.GetType(fullTypeName, true, true);
                }
                else
                {
                    type = Assembly.Load(assemblyName).GetType(fullTypeName, true);
                }
            }
            catch (Exception ex)
            {
                throw new WebRestException(ErrorMessages.ResourceManager.GetString("WebRestExplorerCannotCreateTypeInstance"), typeName, ex);
            }
            // Only classes implementing IWebRestService get a client, so other loadable types are
            // rejected here.
            if (type == null || type.GetInterface("IWebRestService") == null)
            {
                throw new WebRestException(ErrorMessages.ResourceManager.GetString("InvalidClassTypeNoWebRestServiceAttribute"), typeName);
            }

            string result = BuildClassJSClient(type);

            // Two requests may build the same script at once, so the check is repeated inside the
            // lock; otherwise the second would hit Dictionary.Add's exception for an existing key.
            if (!JSClassCache.Current.ContainsKey(key))
            {
                lock (lockObject)
                {
                    if (!JSClassCache.Current.ContainsKey(key)) JSClassCache.Current.Add(key, result);
                }
            }

            return result;
        }


        /// <summary>
        /// Build client for the server-side for the required class type - type is not instantiated, It is used through reflection!
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string BuildClassJSClient(Type type)
        {
            #region Prepare the class (namespace in JS + constructor)
            MethodInfo[] methods = type.GetMethods();


            StringBuilder sb = new StringBuilder();

            // Types with no typeMapping entry get a default configuration built from their own
            // full name and assembly.
            TypeConfig = WebRestSettings.Current.TypeMappings.Find(type.FullName, type.Assembly.FullName);
            if (TypeConfig == null)
                TypeConfig = new WebRestClassConfiguration(type.FullName, type.Assembly.FullName);


            // With a namespace, registerNS creates the path and the alias is assigned as a
            // property on it; without one, a global function named by the alias is declared.
            if (TypeConfig.IncludeNamespaceOnClientSide)
            {
                sb.AppendFormat("webRestExplorer.registerNS('{0}');\n", TypeConfig.AliasNamespace);
                sb.AppendFormat("{0} = function {1}() {{}};\n", TypeConfig.AliasName, type.Name);
            }
            else
            {
                sb.AppendFormat("function {0}(){{}}\n", TypeConfig.AliasName);
            }
            sb.AppendFormat(" {0}.version = '{1}';\n", TypeConfig.AliasName, type.Assembly.GetName().Version.ToString());
            #endregion
            object[] att = null;
            foreach (MethodInfo method in methods)
            {
                // Only public methods are scanned, and only those carrying WebRestMethodAttribute
                // directly get a client function; the first attribute supplies the mouse-tracking
                // flag.
                att = method.GetCustomAttributes(typeof(WebRestMethodAttribute), false);
                if (att.Length > 0)
                {
                    sb.AppendFormat("{0}\n", BuildMethodJSClient(type, method, (att[0] as WebRestMethodAttribute).HandleClientMousePosition));
                }
            }
            return sb.ToString();
        }


        private string BuildMethodJSClient(Type type, MethodInfo mInfo, bool handleClientMousePosition)
        {

            string webRestCallbackMethodName = WebRestClient.GetJSClientDefaultCallbackName(type, mInfo.Name);

            //prepare the necessary data
            ParameterInfo[] pList = mInfo.GetParameters();
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat(" {0}.{1} = function {1}(", TypeConfig.AliasName, mInfo.Name);

            //Add function params
            foreach (ParameterInfo pInfo in pList)
            {
                sb.AppendFormat("{0},", pInfo.Name);
            }
            sb.Append("dynamicCallback) {\n");

            // pNum counts the declared parameters plus dynamicCallback; for example, with two
            // parameters it is 3, so arguments from the fourth onward are passed as extraParams.
            int pNum = pList.Length + 1;

            sb.AppendFormat("  var extraParams = (arguments.length <= {0}) ? null : Array.prototype.slice.call(arguments, {0});\n", pNum.ToString());
            // Callback precedence: an explicit dynamicCallback first, then a global function with
            // the default callback name, then webRestExplorer.defaultCallback.
            sb.AppendFormat("  var callbackMethod = (dynamicCallback!=null && typeof(dynamicCallback)!='undefined') ? dynamicCallback : ((typeof({0})!='function') ? webRestExplorer.defaultCallback : {0});\n"
                                    , webRestCallbackMethodName);
            //Track the mouse position in the browser - only if an attribute to that effect is attached
            if (handleClientMousePosition)
            {
                sb.Append("  var oEvent=window.event;if(oEvent==null){if(arguments.callee.caller!=null)oEvent=arguments.callee.caller.arguments[0];}if (oEvent!=null){lastEvent=oEvent;webRestExplorer.calculateCurrentPosition(oEvent);}\n");
            }
            // Each parameter is appended to the call URL as &name=, with its value URI-encoded in
            // the browser at call time.
            sb.AppendFormat("  webRestExplorer.getDataFromServer(\"{0}", WebRestClient.GetUrlFunctionCallWithQuery(TypeConfig.AliasName, mInfo.Name, "", TypeConfig.ReplaceDotWithPathSeparator));
            foreach (ParameterInfo pInfo in pList)
            {
                sb.AppendFormat("&{0}=\" + encodeURIComponent({0}) + \"", pInfo.Name);
            }
            sb.Append("\", callbackMethod, extraParams);");

            sb.Append("\n };\n");

            return sb.ToString();
        }


        #endregion
    }
}
