/*
 * Builds an HTML list of each configured class and its WebRestMethod methods, then fills it into
 * the help template with the application path. The configuration check runs before any other work.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using Web.Enhancements.Rest;

namespace Web.Enhancements.Rest.Help
{
    /// <summary>
    /// Built-in service that answers an HTML index of the REST methods of the mapped classes.
    /// </summary>
    public class MetadataExplorer : IWebRestService
    {
        public MetadataExplorer()
        {
        }

        /// <summary>
        /// Refused unless allowExploreMetadata is true. Lists each class in TypeMappings with its
        /// WebRestMethod methods, their parameters and their URL.
        /// </summary>
        [WebRestMethod(false)]
        [DefaultHttpGet]
        public string GetMetadata()
        {
            if (!WebRestSettings.Current.AllowExploreMetadata)
                throw new WebRestException(ErrorMessages.ConfigurationDoesNotAllowExploringServices);

            StringBuilder sb = new StringBuilder("<ul>\n");
            foreach (WebRestClassConfiguration classConfig in WebRestSettings.Current.TypeMappings.Values)
            {
                // Names resolve case-insensitively without throwing; a mapping whose type cannot
                // be loaded is left out.
                Type type = Type.GetType(classConfig.FullQualifiedName, false, true);
                if (type == null)
                    continue;

                sb.AppendFormat("<li>{0} ({1})\n<ul>\n", HttpUtility.HtmlEncode(classConfig.AliasName), HttpUtility.HtmlEncode(type.FullName));
                foreach (MethodInfo method in type.GetMethods())
                {
                    // GetMethods yields public methods only, so a non-public method is never
                    // listed even with the attribute.
                    if (method.GetCustomAttributes(typeof(WebRestMethodAttribute), false).Length == 0)
                        continue;

                    string parameters = string.Join(", ", method.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name).ToArray());
                    // An empty query leaves just the method in the URL, for example
                    // /Demo/Calc.rest?Add.
                    string url = WebRestClient.GetUrlFunctionCallWithQuery(type, method.Name, "");
                    sb.AppendFormat("<li>{0}({1}): <a href=\"{2}\">{2}</a></li>\n",
                        method.Name, HttpUtility.HtmlEncode(parameters), HttpUtility.HtmlEncode(url));
                }
                sb.Append("</ul>\n</li>\n");
            }
            sb.Append("</ul>");

            // Trimming turns a root path "/" into an empty prefix, so the prefix never ends in a
            // slash.
            return string.Format(HelpResources.MetadataHtmlTemplate, HttpContext.Current.Request.ApplicationPath.TrimEnd('/'), sb.ToString());
        }
    }
}
