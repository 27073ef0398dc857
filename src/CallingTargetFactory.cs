namespace Web.Enhancements.Rest
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Web;
    using System.Web.Services.Protocols;
    using System.Web.SessionState;
    using Web.Enhancements.Rest.InfoCaching;

    /// <summary>
    /// Used to create a calling target object for routed request and
    /// bind REST context properties with the resolved MethodInfoCacheItem
    /// and other information (like Views) needed for the registered REST service or handler.
    /// </summary>
    public class CallingTargetFactory
    {
        /// <summary>
        /// Shared across all instances and threads; only guards the final add into MethodInfoCache
        /// so two requests resolving the same method never insert the same key twice.
        /// </summary>
        private static object lockObject = "";

        /// <summary>
        /// Provides the execution context for the routed request.
        /// The context created by this method creates a REST-specific context instance
        /// that can be used to invoke REST end-points.
        /// </summary>
        /// <param name="appVirtualPath">Application-relative path of routed request</param>
        /// <param name="queryString">Query string of routed request which identifies class and method on service or handler </param>
        /// <returns>An instance of .NET entitity to invoke for the routed Uri request</returns>
        /// <remarks>
        /// Scopes include: Application, Session, Request
        /// </remarks>
        protected object CreateInvocationContext(string appVirtualPath, string queryString, string httpMethod)
        {
            // Makes sure that a correct instance is created based on the SessionMode property
            WebRestServiceContext.CreateCurrentInstance();

            string cacheKey = "";
            // FindCallingTarget guarantees the cache holds cacheKey on return, either from an
            // earlier request or by adding it, so the indexer below finds an entry.
            object invocationTarget = FindCallingTarget(appVirtualPath, queryString, httpMethod, out cacheKey);
            MethodInfoCacheItem cacheItem = MethodInfoCache.Current[cacheKey];
            LogicalMethodInfo mi = cacheItem.Method;
            // The context must be created first and filled before CreateContextFiltersCollection,
            // which reads MethodInfoCache from the current context.
            WebRestServiceContext.Current.MethodInfo = mi;
            WebRestServiceContext.Current.MethodInfoCache = cacheItem;
            WebRestServiceContext.Current.ContentType = cacheItem.ContentType;
            WebRestServiceContext.Current.SessionMode = cacheItem.SessionMode;
            WebRestServiceContext.Current.ContentDisposition = cacheItem.ContentDisposition;
            WebRestServiceContext.Current.JsonSerializer = cacheItem.JsonSerializer;
            CreateContextFiltersCollection();
            return invocationTarget;
        }

        /// <summary>
        /// Creates one new filter per filter attribute on every request, so filter state is never
        /// shared between requests even though the attributes themselves are cached.
        /// </summary>
        protected void CreateContextFiltersCollection()
        {
            foreach (Filters.IWebRestFilterAttribute attribute in WebRestServiceContext.Current.MethodInfoCache.FilterAttributes)
            {
                WebRestServiceContext.Current.Filters.Add(attribute.CreateFilter());
            }
        }

        protected object FindCallingTarget(string appRelativeCurrentExecutionFilePath, string queryString, string httpMethod, out string cacheKey)
        {
            TypeMapper typeMapper = new TypeMapper();
            // Performs resolution to context, that is, bind to a registered Class and Method
            MappingResult mappingResult = typeMapper.MapRequest(appRelativeCurrentExecutionFilePath, queryString, httpMethod);

            // Create the type
            object invocationTarget = BuildInvocationTarget(mappingResult.ClassTypeName, mappingResult.AssemblyName);
            // Check if the target is a service with the method in question
            // Note that we are not checking if the target implements an interface or derives from the built-in service types.
            LogicalMethodInfo mi = null;
            cacheKey = MethodInfoCache.CreateKey(mappingResult.ClassTypeName, mappingResult.MethodName);
            MethodInfoCacheItem mici = null;

            // Reflection lookup runs only on a cache miss; a hit reuses the first resolved method
            // for this class and method name, even if a later request maps to a different
            // overload.
            if (MethodInfoCache.Current.ContainsKey(cacheKey) == false)
            {
                // Overloads is found based on the number of parameters
                MethodInfo methodInfo = null;
                // IgnoreCase has no effect on GetMethods without a name; the case-insensitive
                // match is done by the string.Compare below.
                MethodInfo[] methods = invocationTarget.GetType().GetMethods(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                Object[] methodAttrs = null;
                foreach (MethodInfo method in methods)
                {
                    // For a named call, the first public method whose name matches ignoring case
                    // and that carries WebRestMethodAttribute wins; untagged methods with the same
                    // name are skipped.
                    if (!mappingResult.IsDefault)
                    {
                        // Search for method open template invocation
                        if (string.Compare(method.Name, mappingResult.MethodName, true) == 0)
                        {
                            methodAttrs = method.GetCustomAttributes(typeof(WebRestMethodAttribute), false);
                            if (methodAttrs.Length > 0)
                            {
                                // Method name, case insensitive matches
                                methodInfo = method;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Search for default template invocation
                        // Overloads can be called by default when requesting only a given target on the URL-path
                        methodAttrs = method.GetCustomAttributes(typeof(WebRestMethodAttribute), false);
                        if (methodAttrs.Length > 0)
                        {
                            // For a default call MethodName holds the upper-cased HTTP verb, so a
                            // tagged method is chosen when its DefaultHttpMethodAttribute verb
                            // matches, for example "get" matching "GET".
                            methodAttrs = method.GetCustomAttributes(typeof(DefaultHttpMethodAttribute), false);
                            if (methodAttrs.Length > 0 && string.Compare((methodAttrs[0] as DefaultHttpMethodAttribute).HttpMethod, mappingResult.MethodName, true) == 0)
                            {
                                methodInfo = method;
                                break;  // Receives the very first default name overload that it finds
                            }
                        }
                    }
                }

                // Raise an HTTP exception when the method is not found.
                if (methodInfo == null)
                {
                    // Reaching here means no tagged method matched, so the request is answered as
                    // 404 and nothing is cached, leaving the lookup to repeat on the next request.
                    throw new HttpException((int)HttpStatusCode.NotFound, String.Format(ErrorMessages.ResourceManager.GetString("InvalidMethodNameRequested"), mappingResult.MethodName));
                }

                // Create an instance of the new method information cache item
                mi = new LogicalMethodInfo(methodInfo);
                mici = new MethodInfoCacheItem(mi);
                // Double-checked insert: the unlocked check skips the lock in the common case and
                // the locked check stops a racing thread from adding the same key.
                if (MethodInfoCache.Current.ContainsKey(cacheKey) == false)
                {
                    lock (lockObject)
                    {
                        if (MethodInfoCache.Current.ContainsKey(cacheKey) == false)
                        {
                            MethodInfoCache.Current.Add(cacheKey, mici);
                        }
                    }
                }

            }
            System.Diagnostics.Trace.WriteLine(String.Format("Invocation Target: {0}; Method: {1}.", invocationTarget.GetType().AssemblyQualifiedName, mappingResult.MethodName));

            return invocationTarget;
        }

        protected object BuildInvocationTarget(string className, string assemblyName)
        {
            // If the target type is a service or handler that matches the resource name it is created
            try
            {
                object result = null;

                // An empty assembly name means the mapper found no configured mapping, so the
                // class name must be resolved by searching loaded assemblies.
                if (assemblyName.Length == 0)
                {
                    // Try create instance locally loaded assembly
                    // Note that this only creates a type that has been previously loaded into the AppDomain,
                    // types that are in assemblies (or any file) not yet loaded, will fail with null (Nothing).
                    Type t = Type.GetType(className, false, true);

                    // If not found, go through the AppDomain to satisfy types in assemblies that have
                    // not yet been loaded.  Note also that alias may be mapped to the full type name via configuration.
                    if (t == null)
                    {
                        t = TryAllDomainAssemblies(className);
                        if (t == null)
                        {
                            // Load remaining assemblies that we have not tried because they have not been loaded
                            foreach (string assemblyFullQualifiedName in WebRestSettings.Current.AssureAssemblies)
                            {
                                // Loads each configured assembly so types in assemblies not yet
                                // loaded become visible to the second search.
                                AppDomain.CurrentDomain.Load(assemblyFullQualifiedName);
                            }
                            // Try again after loading each of the assemblies in the current AppDomain
                            t = TryAllDomainAssemblies(className);
                        }
                        // Raise an exception in case we did not get it resolved this time
                        if (t == null)
                        {
                            throw new HttpException((int)HttpStatusCode.NotFound, ErrorMessages.ResourceManager.GetString("FailedToResolveTypeAssemblyNotFound"));
                        }
                    }

                    // Only types exposing REST methods can be created as invocation targets
                    if (!HasWebRestMethods(t))
                    {
                        throw new HttpException((int)HttpStatusCode.NotFound, ErrorMessages.ResourceManager.GetString("FailedToResolveTypeAssemblyNotFound"));
                    }

                    // Create the instance now that we have the type
                    result = Activator.CreateInstance(t);

                    // Store the determined mapping, because the next call may be different!
                    TypeMapper.InsertDeterminedAliasMapping(t.FullName, t.Assembly.FullName);
                }
                else
                {
                    // Create instance of type using a full assembly name
                    Type t = Assembly.Load(assemblyName).GetType(className, true);
                    if (!HasWebRestMethods(t))
                    {
                        throw new HttpException((int)HttpStatusCode.NotFound, ErrorMessages.ResourceManager.GetString("FailedToResolveTypeAssemblyNotFound"));
                    }
                    // Creates the instance by assembly and class name, which unlike GetType above
                    // is case-sensitive and needs a public parameterless constructor.
                    ObjectHandle handle = Activator.CreateInstance(assemblyName, className);
                    result = handle.Unwrap();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Every failure, including the 404 HttpExceptions above, is wrapped in
                // WebRestException, so callers see that type and not the original status code.
                throw new WebRestException(ErrorMessages.ResourceManager.GetString("HandlerCannotCreateTypeInstance"), className, ex);
            }
        }

        /// <summary>
        /// A type counts as a REST target only if some public instance method, inherited ones
        /// included, carries WebRestMethodAttribute.
        /// </summary>
        private static bool HasWebRestMethods(Type t)
        {
            return t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Any(m => m.GetCustomAttributes(typeof(WebRestMethodAttribute), false).Length > 0);
        }

        /// <summary>
        /// Tries all application domain assemblies to determine Type given the alias at hand.
        /// Given that this is a runtime method, it returns null when not found.
        /// </summary>
        /// <param name="className">The class whose type in question</param>
        /// <returns>The class type resolved</returns>
        protected Type TryAllDomainAssemblies(string className)
        {
            Type t = null;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                // Case-insensitive match; the first loaded assembly that contains the name wins,
                // so duplicate names resolve in AppDomain load order.
                t = assembly.GetType(className, false, true);
                if (t != null)
                    break;
            }
            return t;
        }
    }
}
