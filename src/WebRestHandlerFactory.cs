/*
 * An ASP.NET handler factory for REST requests. GetHandler resolves the call target from the
 * app-relative path, query string and HTTP method, and stores it in HttpContext.Items for the
 * handler to pick up. It then runs each configured filter's BeforeHandlerCreated hook and hands
 * out a handler from one of three pools, chosen by the service context's session mode.
 * ReleaseHandler returns reusable handlers to the pool that matches the session interfaces they
 * implement.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Script.Serialization;
using Web.Enhancements.Rest.Filters;

namespace Web.Enhancements.Rest
{
    [Serializable]
    class WebRestHandlerFactory : CallingTargetFactory,
        IHttpHandlerFactory //IHttpHandlerFactory is used instead of IHttpHandlerFactory2 to work around XmlSerilized THREAD problem
    {
        /// <summary>
        /// One pool per session behaviour, because the session interfaces a handler implements
        /// decide how ASP.NET treats session state for that request.
        /// </summary>
        WebRestHandlerCollection handlersToRunNoSession;
        WebRestHandlerCollection handlersToRunWithSession;
        WebRestHandlerCollection handlersToRunWithReadOnlySession;
        public WebRestHandlerFactory()
            : base()
        {
            handlersToRunNoSession = new WebRestHandlerCollection(SessionStateBehavior.Disabled);
            handlersToRunWithSession = new WebRestHandlerCollection(SessionStateBehavior.Required);
            handlersToRunWithReadOnlySession = new WebRestHandlerCollection(SessionStateBehavior.ReadOnly);
        }




        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format("WebRest handler factory started at {0} for {1}."
                    , DateTime.Now.ToString()
                    , context.Request.RawUrl
                )
                );


                Object invocationTarget = CreateInvocationContext(context.Request.AppRelativeCurrentExecutionFilePath, context.Request.QueryString.ToString(), context.Request.HttpMethod);
                // Items.Add throws if the key already exists, so GetHandler can run only once per
                // request.
                context.Items.Add("WebRestHanlerInvocationTarget", invocationTarget); //pass invocation target object around via HttpContext!

                //Apply filters
                foreach (IWebRestFilter item in WebRestServiceContext.Current.Filters)
                {
                    System.Diagnostics.Trace.WriteLine(
                        String.Format("Calling {0} REST filter before the service handler created."
                        , item.GetType().FullName
                    )
                    );
                    item.BeforeHandlerCreated(context, WebRestServiceContext.Current);
                
                }

                // Any mode other than Required or ReadOnly gets the session-less pool.
                switch (WebRestServiceContext.Current.SessionMode)
                {
                    case SessionStateBehavior.Required:
                        return handlersToRunWithSession.GetHandler();
                    case SessionStateBehavior.ReadOnly:
                        return handlersToRunWithReadOnlySession.GetHandler();
                    default:
                        return handlersToRunNoSession.GetHandler();
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("WebRest handler factory thrown an exception. Error: {0}", e.ToString()));
                throw;
            }

        }


        public void ReleaseHandler(IHttpHandler handler)
        {
            // Non-reusable handlers are dropped rather than pooled.
            if (handler.IsReusable)
            {
                if (handler.GetType().GetInterface("System.Web.SessionState.IRequiresSessionState") != null)
                {
                    // IReadOnlySessionState extends IRequiresSessionState, so a read-only handler
                    // passes the outer test and only this inner test separates it from a
                    // read-write one.
                    if (handler.GetType().GetInterface("System.Web.SessionState.IReadOnlySessionState") != null) handlersToRunWithReadOnlySession.Add(handler);
                    else handlersToRunWithSession.Add(handler);
                }
                else handlersToRunNoSession.Add(handler);
            }

        }
    }
}
