using System;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.SessionState;
using Web.Enhancements.Rest.Filters;
using Web.Enhancements.Rest.Templates;

namespace Web.Enhancements.Rest
{
    /// <summary>
    /// Reusable handler that calls the method resolved by WebRestHandlerFactory or
    /// WebRestRouteHandler on the invocation target they stored in HttpContext.Items, and writes
    /// its result.
    /// </summary>
    public class WebRestHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            WebRestServiceContext serviceContext = WebRestServiceContext.Current;
            try
            {
                object invocationTarget = context.Items["WebRestHanlerInvocationTarget"];

                // Filters run before any argument is read, so a request validation they switch on
                // covers the values read below.
                foreach (IWebRestFilter filter in serviceContext.Filters)
                {
                    filter.BeforeMethodCall(context, serviceContext);
                }

                serviceContext.MethodResolvedParameters = ReadParameters(context, serviceContext);

                LogicalMethodInfo methodInfo = serviceContext.MethodInfo;
                object[] results = methodInfo.Invoke(invocationTarget, serviceContext.MethodResolvedParameters);
                object returnValue = methodInfo.IsVoid ? null : results[0];

                foreach (IWebRestFilter filter in serviceContext.Filters)
                {
                    filter.AfterMethodCall(context, ref returnValue);
                }

                new OutputCacheInitializer().InitOutputCache(serviceContext.MethodInfoCache.CacheParameters);
                WriteResult(context.Response, serviceContext, returnValue);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;

                HttpException httpException = ex as HttpException;
                context.Response.Clear();
                context.Response.StatusCode = httpException != null ? httpException.GetHttpCode() : (int)HttpStatusCode.InternalServerError;
                context.Response.Write(ex.Message);
                if (WebRestSettings.Current.IncludeExceptionDetailInErrors)
                    context.Response.Write("\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Reads the method's arguments from the query string, the form fields of a form-encoded
        /// request and the values of a routed URL; the body parameter, if the method names one,
        /// may also come from the request body.
        /// </summary>
        private static object[] ReadParameters(HttpContext context, WebRestServiceContext serviceContext)
        {
            HttpRequest request = context.Request;
            HttpBodyParameterInstructions instructions = serviceContext.MethodInfoCache.HttpBodyParameterInfo;
            NameValueCollection values = new NameValueCollection(request.QueryString);
            Type readerType = typeof(UrlParameterReader);
            if (request.ContentType.StartsWith(HtmlFormParameterReader.RequiredMimeType, StringComparison.OrdinalIgnoreCase))
            {
                readerType = typeof(HtmlFormParameterReader);
                values.Add(request.Form);
            }

            NameValueCollection routedValues = context.Items["WebRestRoutedQueryStringParams"] as NameValueCollection;
            if (routedValues != null)
                values.Add(routedValues);

            object initializer = MimeFormatter.GetInitializer(readerType, serviceContext.MethodInfo, instructions.ParameterName);
            if (initializer == null)
                throw new WebRestException("The parameters of method {0} cannot be read from this request.", serviceContext.MethodInfo.Name);
            MimeParameterReader reader = (MimeParameterReader)MimeFormatter.CreateInstance(readerType, initializer);

            HttpBodyParameterContext ppContext = new HttpBodyParameterContext()
            {
                ParameterName = instructions.ParameterName,
                ConversionHint = instructions.ConversionHint,
                InputStream = request.InputStream,
                ContentType = request.ContentType
            };
            return reader.Read(values, ppContext);
        }

        /// <summary>
        /// A templated result renders itself; otherwise the content type picks JSON, XML or text.
        /// A static file result sends its own Content-Disposition, which wins over the method's.
        /// </summary>
        private static void WriteResult(HttpResponse response, WebRestServiceContext serviceContext, object returnValue)
        {
            response.ContentType = serviceContext.ContentType;
            if (serviceContext.ContentDisposition.Length > 0 && !(returnValue is IStaticFileResult))
                response.AppendHeader("Content-Disposition", serviceContext.ContentDisposition);

            if (returnValue == null)
                return;

            ITemplatedResult templatedResult = returnValue as ITemplatedResult;
            string contentType = serviceContext.ContentType.ToLower();
            if (templatedResult == null && contentType.Contains("json"))
            {
                if (serviceContext.JsonSerializer == JsonSerializerType.DataContractJsonSerializer)
                    templatedResult = new DataContractJsonTemplate(returnValue);
                else
                    templatedResult = new JsonTemplate(returnValue);
            }
            else if (templatedResult == null && contentType.Contains("xml"))
            {
                templatedResult = new XmlTemplate(returnValue);
            }

            if (templatedResult != null)
                templatedResult.RenderResult(response);
            else
                response.Write(returnValue.ToString());
        }
    }

    /// <summary>
    /// Handler for methods whose SessionMode is Required.
    /// </summary>
    public class WebRestSessionEnabledHandler : WebRestHandler, IRequiresSessionState
    {
    }

    /// <summary>
    /// Handler for methods whose SessionMode is ReadOnly.
    /// </summary>
    public class WebRestSessionReadOnlyHandler : WebRestHandler, IReadOnlySessionState
    {
    }
}
