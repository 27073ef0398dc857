/*
 * Service methods show the ways a result is written. The content type sends an Order through a
 * JSON or XML template, a templated result renders a user control, and a static file result sends
 * a file. The attribute's session and cache settings govern CountVisit, Visits and Cached.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Web.Enhancements.Rest;
using Web.Enhancements.Rest.Templates;

namespace Example.Services
{
    /// <summary>
    /// Shows how results are written, and the session and output cache settings of a method.
    /// </summary>
    public class Results : IWebRestService
    {
        /// <summary>
        /// The default JSON writer; per Order's note it does not use the DataMember names, unlike
        /// ContractJson.
        /// </summary>
        [WebRestMethod(ContentType = "application/json")]
        public Order Json()
        {
            return new Order { Item = "tea", Quantity = 2 };
        }

        [WebRestMethod(ContentType = "application/json", JsonSerializer = JsonSerializerType.DataContractJsonSerializer)]
        public Order ContractJson()
        {
            return new Order { Item = "tea", Quantity = 2 };
        }

        /// <summary>
        /// text/xml contains "xml", so XmlTemplate writes the Order.
        /// </summary>
        [WebRestMethod(ContentType = "text/xml")]
        public Order Xml()
        {
            return new Order { Item = "tea", Quantity = 2 };
        }

        [WebRestMethod]
        public TemplatedResult Greeting(string name)
        {
            TemplatedResult result = new TemplatedResult { VirtualPath = "~/Templates/Greeting.ascx", DataSource = name };
            result.TempData["greeting"] = "Welcome";
            return result;
        }

        [WebRestMethod]
        public StaticFileResult Download()
        {
            // This result sends its own Content-Disposition, so the method's disposition is not
            // added.
            return new StaticFileResult
            {
                FilePath = HttpContext.Current.Server.MapPath("~/Files/notes.txt"),
                ContentType = "text/plain",
                ContentDisposition = "attachment; filename=notes.txt"
            };
        }

        [WebRestMethod(SessionMode = SessionStateBehavior.Required)]
        public int CountVisit()
        {
            // A missing count reads as 0, so the first visit stores 1. Required gives this call a
            // writable session.
            int count = (int)(HttpContext.Current.Session["visits"] ?? 0) + 1;
            HttpContext.Current.Session["visits"] = count;
            return count;
        }

        [WebRestMethod(SessionMode = SessionStateBehavior.ReadOnly)]
        public int Visits()
        {
            // ReadOnly suffices since nothing is stored; before any CountVisit it returns 0.
            return (int)(HttpContext.Current.Session["visits"] ?? 0);
        }

        [WebRestMethod]
        [WebRestCache(Duration = 60, Location = OutputCacheLocation.Any)]
        public string Cached()
        {
            return "cached for a minute";
        }
    }
}
