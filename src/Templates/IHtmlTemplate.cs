/*
 * Declares rendering contracts: a typed HTML template that writes to an HtmlTextWriter with a data
 * source and extra named data, and results that write straight to the HTTP response.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Web.Enhancements.Rest.Templates
{
    public interface IHtmlTemplate<TDataSource>
    {
        TDataSource DataSource { get; set; }
        Dictionary<string, object> TempData { get; set; }

        void RenderTemplate(TDataSource dataSource, HtmlTextWriter writer);
        void RenderTemplate(HtmlTextWriter writer);
    }

    /// <summary>
    /// A static file result is also a templated result, so it is rendered through the same
    /// RenderResult call as any other result.
    /// </summary>
    public interface IStaticFileResult : ITemplatedResult
    {
        string FilePath { get; set; }
        string ContentType { get; set; }
        string ContentDisposition { get; set; }
    }

    public interface ITemplatedResult
    {
        void RenderResult(HttpResponse response);
    }
}
