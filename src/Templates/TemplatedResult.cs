namespace Web.Enhancements.Rest.Templates
{
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;

    /// <summary>
    /// Provides an ITemplatedResult implementation that allows rendering of
    /// strongly-typed templates.
    /// </summary>
    /// <returns>
    /// The result from any WebService operation that requires a template to be rendered.
    /// </returns>
    /// <seealso cref="HtmlTemplateFactory"/>
    /// <example>
    /// <list type="bullet">
    /// <listheader>
    /// <term>Example Template Activation</term>
    /// <description>How to provide attribute on an operation contract to activate a custom template</description>
    /// </listheader>
    /// <item>
    /// <term>1) Select all that apply</term>
    /// <description>Customize a node element in your request Xml</description>
    ///</item>
    /// <item>
    /// <term>2) Register templates for Web Rest Control</term>
    /// <description>Add this section to your web.config</description>
    ///</item>
    /// <item>
    /// <term>3) Build a .Net model to extract information from XML deserialized objects</term>
    /// <description>Create class...</description>
    ///</item>
    /// <item>
    /// <term>4) Build HTML GUI Template to render model</term>
    /// <description>A template name is provided in the template registration.</description>
    ///</item>
    /// <item>
    /// <term>5) Execute request</term>
    /// <description>This is the final step where we pull it all together.</description>
    ///</item>
    /// </list>
    /// </example>
    public class TemplatedResult<TDataSource> : ITemplatedResult
    {
        /// <summary>
        /// TDataSource is passed unchanged as the generic argument to
        /// HtmlTemplateFactory.RenderTemplate.
        /// </summary>
        public TDataSource DataSource { get; set; }

        /// <summary>
        /// The virtual (application relative) file-path of the templated result.
        /// For example, "~/Portal/Controls/Client/UserTogglesSimple.Template.ascx"
        /// </summary>
        public string VirtualPath { get; set; }

        /// <summary>
        /// Provides some temporary data to be rendered by the template controller/objects.
        /// This data store is simple "key"/value pair dictionary suppled publically for
        /// any template controller designers to bind to.
        /// </summary>
        public Dictionary<string, object> TempData { get; private set; }

        /// <summary>
        /// Returns an empty TemplatedResult instance with the default settings.
        /// </summary>
        public TemplatedResult()
        {
            // TempData is created here and its setter is private, so every instance has a
            // dictionary and the others chain to this constructor.
            TempData = new Dictionary<string, object>();
            VirtualPath = "";
        }

        /// <summary>
        /// Returns a TemplatedResult instance with the specified virtual path provided.
        /// </summary>
        /// <param name="virtualPath">The template's virtual (application relative) file-path</param>
        /// <param name="dataSource">The template's datasource</param>
        public TemplatedResult(string virtualPath, TDataSource dataSource) : this()
        {
            VirtualPath = virtualPath;
            DataSource = dataSource;
        }

        /// <summary>
        /// Returns a TemplatedResult instance that binds the specified virtualPath to the template.
        /// </summary>
        /// <param name="virtualPath">The template's virtual (application relative) file-path</param>
        public TemplatedResult(string virtualPath) : this()
        {
            VirtualPath = virtualPath;
        }

        /// <summary>
        /// Implements the IWritable result to accommodate any of the
        /// standard implementation or extensibility points for renderable REST operations.
        /// </summary>
        /// <param name="response">The HTTP response to receive the written result</param>
        public void RenderResult(HttpResponse response)
        {
            // Writes through the response's current output writer, so rendering goes wherever the
            // response stream is set to.
            Html32TextWriter writer = new Html32TextWriter(response.Output);
            HtmlTemplateFactory.RenderTemplate<TDataSource>(VirtualPath, writer, DataSource, TempData);
        }

        public void RenderResult(HtmlTextWriter writer)
        {
            HtmlTemplateFactory.RenderTemplate<TDataSource>(VirtualPath, writer, DataSource, TempData);
        }
    }

    /// <summary>
    /// A templated result class that uses a generic "dynamic" or "var" type.
    /// This type is use when the datasource passed in can be any valid object structure.
    /// </summary>
    public class TemplatedResult : TemplatedResult<object>
    {
        public TemplatedResult()
            : base()
        {
        }
    }
}
