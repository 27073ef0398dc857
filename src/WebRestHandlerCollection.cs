using System.Collections.Concurrent;
using System.Web;
using System.Web.SessionState;

namespace Web.Enhancements.Rest
{
    /// <summary>
    /// Thread-safe pool of reusable handlers of one session behaviour.
    /// </summary>
    class WebRestHandlerCollection
    {
        private ConcurrentBag<IHttpHandler> handlers = new ConcurrentBag<IHttpHandler>();

        public SessionStateBehavior SessionMode { get; private set; }

        public WebRestHandlerCollection(SessionStateBehavior sessionMode)
        {
            SessionMode = sessionMode;
        }

        /// <summary>
        /// Hands out a pooled handler, or a new one of the kind that this pool's session behaviour
        /// needs when the pool is empty.
        /// </summary>
        public IHttpHandler GetHandler()
        {
            IHttpHandler handler;
            if (handlers.TryTake(out handler))
                return handler;

            switch (SessionMode)
            {
                case SessionStateBehavior.Required:
                    return new WebRestSessionEnabledHandler();
                case SessionStateBehavior.ReadOnly:
                    return new WebRestSessionReadOnlyHandler();
                default:
                    return new WebRestHandler();
            }
        }

        public void Add(IHttpHandler handler)
        {
            handlers.Add(handler);
        }
    }
}
