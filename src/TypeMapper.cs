namespace Web.Enhancements.Rest
{
    using System;

    /// <summary>
    /// Type aliasing and translation for use with REST services.
    /// </summary>
    /// <remarks>
    /// 
    /// Basic Uri Mapping Algorithm:
    /// 
    ///     The Rule:
    ///     Domain/[appAlias#1/appAliasN]/[namespaceAlias#1/namespaceAliasN]/serviceAlias[/methodAlias]/[templatePathArgument#1/templatePathArgumentN]?[propertyName1=]propertyOrArgumentValue1[&amp;propertyName2=]propertyOrArgumentValueN
    /// 
    /// Features:
    ///     Virtual directories of applications can be switched by providing an application alias.
    ///     Namespace aliasing for easier maintenance (probably allow for routed namespace "virtual aliasing")
    ///     Service and (service) method aliasing
    ///     Argument names in query string validation against operation invocation arguments
    /// </remarks>
    class TypeMapper
    {
        public TypeMapper()
        {
        }

        // A reimplementation (actually removing the flaw) of ASP.NET System.Web.UI.UrlMappingProvider and UrlMappingsHelper classes, 
        // that didn't work as I expected.  Without source code it is hart to understand why the Default provider worked the way it did.
        // This implementation, simply uses the Web.config with type overiding, and is not as elegant as the original intent of the 
        // the UrlMappingProvider class.  The Url mapping for this simulation, extracts the controller as the routed handler or service
        // defined reference from the file extension, a Uri consecutive namespace level aliases existing in the query string under "NamespaceAliases"
        // in the WebRest handler configuration section, the class (or method for multiple target service configuration is the same), and the resource name
        // to be extracted from the query Uri.  The namespace aliases should be built by the side of the server that is hosting the physical service implementation.
        // Neither dynamic directory or explicit mapping provides that kind of flexibility.
        public MappingResult MapRequest(string appRelativeFilePath, string queryString, string httpMethod)
        {
            // controller portion (e.g., Controller.rest?...)
            string fileName = appRelativeFilePath;
            // Accepts paths with or without the "~/" prefix; only the leading marker is removed.
            if (fileName.StartsWith("~/"))
            {
                fileName = fileName.Remove(0, 2);
            }

            // Method part
            string splitter = "&";
            string queryStringParams = "";
            // Only the first '&'-separated part can name the method, for example "Get&id=1" gives
            // "Get", and "method=Get&id=1" also gives "Get".
            int start = queryString.IndexOf(splitter);
            if (start < 0)
            {
                queryStringParams = queryString;
            }
            else
            {
                queryStringParams = queryString.Substring(0, queryString.IndexOf("&"));
            }

            if (queryStringParams.StartsWith("method=", StringComparison.OrdinalIgnoreCase))
            {
                queryStringParams = queryStringParams.Remove(0, 7);
            }
            string resourceName = queryStringParams;
            // Not interpretable, must be a method or property, assume this is the default
            // situation where the /Namespaces/[..../...]/Controller.rest is requested
            bool isDefaultCall = false;
            // An empty first part or one holding '=' is a named argument and not a method, so the
            // upper-cased HTTP verb becomes the method name and the call is marked default.
            if (resourceName.Length == 0 || resourceName.IndexOf("=") > -1)
            {
                resourceName = httpMethod.ToUpper();
                isDefaultCall = true;
            }

            // Remove the extension on the file portion of the Uri (the ~/relative/path/Namespace/Controller.Extension)
            fileName = fileName.Substring(0, fileName.LastIndexOf('.')).Replace('/', '.');

            // Determine the target type, then the fully-qualified assembly (return) name
            string className = "";
            string assemblyName = "";
            className = TranslateToType(fileName, out assemblyName);

            // Return type mapping result
            return new MappingResult() { AssemblyName = assemblyName, ClassTypeName = className, MethodName = resourceName, IsDefault = isDefaultCall };
        }

        /// <summary>
        /// Due to the efficiency of loading mappings dynamically at runtime, detected mappings are stored to the
        /// runtime mast mapping list for future retrieval.
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="assemblyName"></param>
        public static void InsertDeterminedAliasMapping(string fullName, string assemblyName)
        {
            // Throws on empty strings but not null, and a null would fail on Length first.
            if (fullName.Length == 0 || assemblyName.Length == 0)
            {
                throw new ArgumentException("Full type name and assembly name must be provided for InsertDeterminedAliasMapping method.");
            }

            WebRestClassConfiguration classInfo = new WebRestClassConfiguration()
            {
                AliasName = fullName,
                AssemblyName = assemblyName,
                FullName = fullName,
                FullQualifiedName = string.Format("{0}, {1}", fullName, assemblyName)
            };
            // TypeMappings is a static object for web garden (single process with multiple threads sharing the service scope).  
            // So care should be taken in the edge case where several calls are made at the same approximate time for a service or 
            // handler with the same type that was not responding.  In this case, we should pre-mitigate this edge case by protecting
            // the code against locking.
            lock (WebRestSettings.Current.TypeMappings)
            {
                if (!WebRestSettings.Current.TypeMappings.ContainsKey(fullName))
                {
                    WebRestSettings.Current.TypeMappings.Add(fullName, classInfo);
                }
            }
        }

        public static string ExtractFullTypeName(string fullQualifiedTypeName, out string assemblyName)
        {
            assemblyName = "";
            string fullName = "";

            int assemblyPos = fullQualifiedTypeName.IndexOf(",");
            // Splits at the first comma, for example "A.B, Asm, Version=1" gives "A.B" and
            // assembly "Asm, Version=1"; a comma at index 0 is not split.
            if (assemblyPos > 0)
            {
                assemblyName = fullQualifiedTypeName.Substring(assemblyPos + 1).Trim();
                fullName = fullQualifiedTypeName.Substring(0, assemblyPos).Trim();
            }
            else
            {
                fullName = fullQualifiedTypeName;
            }
            return fullName;
        }

        /// <summary>
        /// Translates the type, and returns an instance of the discovered type or the same argument if successful or the lookup fails.
        /// </summary>
        /// <param name="alias"></param>
        /// <param name="assemblyName"></param>
        /// <returns></returns>
        public static string TranslateToType(string alias, out string assemblyName)
        {
            string fullTypeName = MapTypeFromAlias(alias, out assemblyName);

            // With no mapping the alias itself is returned and the assembly name stays empty,
            // which sends the caller to assembly searching.
            if (fullTypeName.Length > 0)
            {
                // Return successful type conversion as full class name
                return fullTypeName;
            }

            // The full class name cannot be resolved return the call class name.
            return alias;
        }

        private static string MapTypeFromAlias(string alias, out string assemblyName)
        {
            string result = "";
            assemblyName = "";
            WebRestClassConfiguration typeInfo = WebRestSettings.Current.TypeMappings.Find(alias);
            if (typeInfo != null)
            {
                result = typeInfo.FullName;
                assemblyName = typeInfo.AssemblyName;
            }
            return result;
        }

        /// <summary>
        /// Inverse of TranslateToType; falls back to the full class name when no mapping matches
        /// both name and assembly.
        /// </summary>
        public static string TranslateFromType(string classFullName, string assemblyName)
        {
            if (WebRestSettings.Current.TypeMappings.Contains(classFullName, assemblyName))
            {
                return WebRestSettings.Current.TypeMappings.Find(classFullName, assemblyName).AliasName;
            }

            // Not found return the full type name
            return classFullName;
        }
    }

    /// <summary>
    /// Control flow work and final result structure used in mapping
    /// </summary>
    class MappingResult
    {
        public string ClassTypeName { get; set; }
        public string AssemblyName { get; set; }
        public string MethodName { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Strings start empty so callers can test Length without null checks; IsDefault starts
        /// false.
        /// </summary>
        public MappingResult()
        {
            AssemblyName = "";
            ClassTypeName = "";
            MethodName = "";
        }
    }

}
