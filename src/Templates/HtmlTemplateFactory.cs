/*
 * Loads user-control templates from a virtual path, gives them a data source and optional temp
 * data, and data-binds them. CreateTemplate returns the bound template. The writer-taking
 * RenderTemplate overloads render it to an HtmlTextWriter and dispose the control, and the
 * string-returning ones render into a StringBuilder. The shorter overloads fill in null data or
 * temp data and end in the full generic CreateTemplate.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Web.UI;

namespace Web.Enhancements.Rest.Templates {
    public class HtmlTemplateFactory {
        #region Screen rendering - string

        public static IHtmlTemplate<TDataSource> CreateTemplate<TDataSource>(string virtualPath, TDataSource dataSource, Dictionary<string, object> tempData) {
            // A throwaway UserControl only supplies LoadControl, which instantiates the control
            // found at virtualPath.
            UserControl userControl = new UserControl();

            Control ascxControl = userControl.LoadControl(virtualPath);
            // The loaded control must implement IHtmlTemplate<TDataSource>, because the next
            // assignment relies on it.
            IHtmlTemplate<TDataSource> template = ascxControl as IHtmlTemplate<TDataSource>;

            // Assign data source for binding and optional temp data
            template.DataSource = dataSource;

            // Null temp data leaves whatever TempData the template already holds.
            if (tempData != null) {
                template.TempData = tempData;
            }

            // Binding runs after DataSource and TempData are set, so binding expressions see them.
            ascxControl.DataBind();

            return template;
        }

        public static IHtmlTemplate<TDataSource> CreateTemplate<TDataSource>(string virtualPath, TDataSource dataSource) {
            return CreateTemplate<TDataSource>(virtualPath, dataSource, null);
        }

        public static HtmlTemplate CreateTemplate(string virtualPath, object dataSource) {
            // The cast requires the loaded control to be an HtmlTemplate.
            return (HtmlTemplate)CreateTemplate<object>(virtualPath, dataSource);
        }

        public static HtmlTemplate CreateTemplate(string virtualPath, object dataSource, Dictionary<string, object> tempData) {
            return (HtmlTemplate)CreateTemplate<object>(virtualPath, dataSource, tempData);
        }

        public static HtmlTemplate CreateTemplate(string virtualPath) {
            // The null arguments resolve to the object-typed overload, because the generic one
            // cannot infer its type from null.
            return CreateTemplate(virtualPath, null, null);
        }

        public static HtmlTemplate CreateTemplate(string virtualPath, Dictionary<string, object> tempData) {
            return CreateTemplate(virtualPath, null, tempData);
        }

        #endregion

        #region Render on output - void

        public static void RenderTemplate<TDataSource>(string virtualPath, HtmlTextWriter writer, TDataSource dataSource) {
            IHtmlTemplate<TDataSource> userControl = CreateTemplate<TDataSource>(virtualPath, dataSource);
            // The control is disposed right after rendering, so the caller never gets it back.
            userControl.RenderTemplate(writer);
            ((Control)userControl).Dispose();
        }

        public static void RenderTemplate<TDataSource>(string virtualPath, HtmlTextWriter writer, TDataSource dataSource, Dictionary<string, object> tempData) {
            IHtmlTemplate<TDataSource> userControl = CreateTemplate<TDataSource>(virtualPath, dataSource, tempData);
            userControl.RenderTemplate(writer);
            ((Control)userControl).Dispose();
        }

        public static void RenderTemplate(string virtualPath, HtmlTextWriter writer, Dictionary<string, object> tempData) {
            RenderTemplate<object>(virtualPath, writer, null, tempData);
        }

        public static void RenderTemplate(string virtualPath, HtmlTextWriter writer) {
            RenderTemplate<object>(virtualPath, writer, null, null);
        }

        #endregion

        #region Render on string - string

        public static string RenderTemplate<TDataSource>(string virtualPath, TDataSource dataSource, Dictionary<string, object> tempData) {
            StringBuilder builder = new StringBuilder();
            StringWriter writer = new StringWriter(builder);
            Html32TextWriter w = new Html32TextWriter(writer);
            RenderTemplate<TDataSource>(virtualPath, w, dataSource, tempData);
            // Flushing pushes any buffered output into the builder before it is read.
            w.Flush();
            return builder.ToString();
        }

        public static string RenderTemplate<TDataSource>(string virtualPath, TDataSource dataSource) {
            return RenderTemplate<TDataSource>(virtualPath, dataSource, null);
        }

        public static string RenderTemplate(string virtualPath) {
            return RenderTemplate<object>(virtualPath, null);
        }

        public static string RenderTemplate(string virtualPath, Dictionary<string, object> tempData) {
            // Typing the null as object keeps the call on the string-returning overload; a bare
            // null would also fit the overload taking an HtmlTextWriter.
            object dataSource = null;
            return RenderTemplate<object>(virtualPath, dataSource, tempData);
        }

        #endregion
    }
}
