/*
 * A user control used as a typed HTML template: the caller hands it a data source and an
 * HtmlTextWriter, and it renders itself into that writer. The hiding properties read Session,
 * Request, Response and the rest straight from the control's HttpContext, and TempData gives
 * callers a dictionary for passing extra values.
 */
using System.Web;
using System.Web.UI;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.Security;
using System.Collections.Generic;


namespace Web.Enhancements.Rest.Templates
{
    public class HtmlTemplate<TDataSource> : UserControl, IHtmlTemplate<TDataSource>
    {
        #region IHtmlTemplate<TDataSource> Members

        public TDataSource DataSource { get; set; }

        public Dictionary<string, object> TempData { get; set; }

        #endregion

        public HtmlTemplate()
            : base()
        {
            TempData = new Dictionary<string, object>();
        }

        public void RenderTemplate(TDataSource dataSource, HtmlTextWriter writer)
        {
            // The data source is stored before rendering so that markup and code reading
            // DataSource during RenderControl see the new value.
            this.DataSource = dataSource;
            RenderTemplate(writer);
        }

        public void RenderTemplate(HtmlTextWriter writer)
        {
            RenderControl(writer);
        }

        public new HttpSessionState Session
        {
            get
            {
                return this.Context.Session;
            }
        }
        public new HttpRequest Request
        {
            get
            {
                return this.Context.Request;
            }
        }
        public new HttpResponse Response
        {
            get
            {
                return this.Context.Response;
            }
        }
        public new HttpApplicationState Application
        {
            get
            {
                return this.Context.Application;
            }
        }
        /// <summary>
        /// Always reports false, so template code that branches on IsPostBack takes its
        /// first-request path.
        /// </summary>
        public new bool IsPostBack
        {
            get
            {
                return false;
            }
        }
        public new Cache Cache
        {
            get
            {
                return this.Context.Cache;
            }
        }
        public new TraceContext Trace
        {
            get
            {
                return this.Context.Trace;
            }
        }
        public new HttpServerUtility Server
        {
            get { return this.Context.Server; }
        }
    }

    public class HtmlTemplate : HtmlTemplate<object>
    {
        public HtmlTemplate()
            : base()
        {
        }

    }
}
