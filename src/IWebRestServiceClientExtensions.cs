namespace Web.Enhancements.Rest
{
    using System.Web;
    using Web.Enhancements.Rest.Templates;

    /// <summary>
    /// Extension wrappers that pass the runtime type of the service to WebRestClient, so calls
    /// resolve against the concrete class and not the declared interface.
    /// </summary>
    public static class IWebRestServiceClientExtensions
    {
        /// <summary>
        /// Provides registered URL functionality based on service type and the
        /// passed in method (operation) name, and arguments.
        /// </summary>
        /// <param name="service">The REST service</param>
        /// <param name="methodName">The method (operation) name</param>
        /// <param name="parameters">Parameters to be passed in the URL</param>
        /// <returns>A URL</returns>
        public static string GetUrlFunctionCall(this IWebRestService service, string methodName, params object[] parameters)
        {
            // Uses GetType on the instance, so a null service throws NullReferenceException before
            // WebRestClient is called.
            return WebRestClient.GetUrlFunctionCall(service.GetType(), methodName, parameters);
        }

        /// <summary>
        /// Returns the script necessary to call the specified operation (method) with the results
        /// passed back to the function named by the client callback name convention. <see>WebRestClient.GetJSClientDefaultCallbackName(Type type, string methodName)</see>
        /// </summary>
        /// <param name="service"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string GetJSClientFunctionCall(this IWebRestService service, string methodName, params object[] parameters)
        {
            return WebRestClient.GetJSClientFunctionCall(service.GetType(), methodName, parameters);
        }

        /// <summary>
        /// Returns the script necessary to call the specified operation  (method) with
        /// the results unwrapped (i.e. the default callback script is not supplied).
        /// </summary>
        /// <param name="service"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string GetJSClientFunctionCallUnwrapped(this IWebRestService service, string methodName, params object[] parameters)
        {
            return WebRestClient.GetJSClientFunctionCallUnwrapped(service.GetType(), methodName, parameters);
        }

        /// <summary>
        /// Returns the script necessary to call the specified operation with the results
        /// passed back to the function named by the client callback name convention. <see>WebRestClient.GetJSClientDefaultCallbackName(Type type, string methodName)</see>
        /// and supplies a <b>user</b> callback function script to capture and process the returned JSON data.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="methodName"></param>
        /// <param name="javascript"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string GetJSClientFunctionCallWithCallback(this IWebRestService service, string methodName,
            string javascript, params object[] parameters)
        {
            return WebRestClient.GetJSClientFunctionCallWithCallback(service.GetType(), methodName, javascript, parameters);
        }

        /// <summary>
        /// Same as GetJSClientFunctionCallUnwrapped but with a caller-supplied script callback.
        /// </summary>
        public static string GetJSClientFunctionCallUnwrappedWithCallback(this IWebRestService service, string methodName,
            string javascript, params object[] parameters)
        {
            return WebRestClient.GetJSClientFunctionCallUnwrappedWithCallback(service.GetType(), methodName, javascript, parameters);
        }

        /// <summary>
        /// Results depend only on the service type and method name; no argument values are
        /// involved.
        /// </summary>
        public static string GetJSClientFunctionName(this IWebRestService service, string methodName)
        {
            return WebRestClient.GetJSClientFunctionName(service.GetType(), methodName);
        }

        public static string GetJSClientDefaultCallbackName(this IWebRestService service, string methodName)
        {
            return WebRestClient.GetJSClientDefaultCallbackName(service.GetType(), methodName);
        }

        /// <summary>
        /// Registers the client script for the whole service type, not a single method.
        /// </summary>
        public static bool RegisterJSClient(this IWebRestService service)
        {
            return WebRestClient.RegisterJSClient(service.GetType());
        }

        /// <summary>
        /// The three overloads differ only in whether the callback is raw script, a template, or a
        /// template with one parameter.
        /// </summary>
        public static bool RegisterJSCallback(this IWebRestService service, string method, string javascript)
        {
            return WebRestClient.RegisterJSCallback(service.GetType(), method, javascript);
        }

        public static bool RegisterJSCallback(this IWebRestService service, string method, JavaScriptTemplateType javascriptTemplate)
        {
            return WebRestClient.RegisterJSCallback(service.GetType(), method, javascriptTemplate);
        }

        public static bool RegisterJSCallback(this IWebRestService service, string method, JavaScriptTemplateType javascriptTemplate, string templateParameter)
        {
            return WebRestClient.RegisterJSCallback(service.GetType(), method, javascriptTemplate, templateParameter);
        }
    }
}
