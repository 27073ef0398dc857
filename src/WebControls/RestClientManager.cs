/*
 * A page control, declared in markup, that prepares the client-side REST setup during PreRender
 * and renders no HTML of its own. For each listed class it creates an instance to get its Type and
 * registers a JavaScript client for it. It adds each listed script as a page include once per
 * name. If an error prefix is configured, it emits a startup script that sets webRestExplorer's
 * prefix and, optionally, its error handler.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Web.Enhancements.Rest.WebControls
{
    [ToolboxData("<{0}:RestClientManager runat=server></{0}:RestClientManager>")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    [DefaultProperty("Classes")]
    public class RestClientManager : CompositeControl
    {

        ClassReferenceCollection classes;
        ScriptReferenceCollection scripts;
        ErrorHandling errorHandling;


        [PersistenceMode(PersistenceMode.InnerProperty)]
        [MergableProperty(false)]
        public ClassReferenceCollection Classes
        {
            get { return classes; }
            set { classes = value; }
        }

        [MergableProperty(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ScriptReferenceCollection Scripts
        {
            get { return scripts; }
            set { scripts = value; }
        }

        [MergableProperty(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ErrorHandling ErrorHandling
        {
            get { return errorHandling; }
            set { errorHandling = value; }
        }

        public RestClientManager()
            : base()
        {

            classes = new ClassReferenceCollection();
            scripts = new ScriptReferenceCollection();
            errorHandling = new ErrorHandling();
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Type locType;
            foreach (ClassReference item in classes)
            {
                // CreateInstance needs a loadable assembly and a parameterless constructor; the
                // created object is discarded and only its type is kept.
                locType = System.Activator.CreateInstance(item.Assembly, item.FullClassName).Unwrap().GetType();
                WebRestClient.RegisterJSClient(locType);
            }

            int ctr = 0;
            foreach (ScriptReference item in scripts)
            {
                ctr += 1;
                // An unnamed script gets a name built from its ToString text and the counter; for
                // example, the first item, when unnamed, gets its ToString text followed by 1.
                if (item.Name.Length == 0) item.Name = item.ToString() + ctr++; //make sure there are no empty script names

                // Checking by name keeps a script listed by several controls or repeated entries
                // from being included on the page twice.
                if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(item.Name))
                {
                    this.Page.ClientScript.RegisterClientScriptInclude(this.Page.GetType(), item.Name, item.Path);
                }
            }

            #region Register the error handler
            string script;
            // The setup script is emitted only when a prefix is set, and the handler assignment
            // inside it only when ClientDelegateName is non-empty. The browser tests that both the
            // explorer object and the delegate exist before using them.
            if (!String.IsNullOrWhiteSpace(errorHandling.ErrorMessageStartsWith))
            {
                //Register the ERROR handling script here
                script = string.Format("if (typeof(webRestExplorer)!=\"undefined\"){{\r\n    webRestExplorer.errorMessageStartsWith = \"{0}\";{1}\r\n}}",
    errorHandling.ErrorMessageStartsWith
    ,
    errorHandling.ClientDelegateName.Length == 0
        ? ""
        : string.Format(
            @" if (typeof({0})!=""undefined""){{ webRestExplorer.errorHandler = {0}; }}"
            , errorHandling.ClientDelegateName
        )
);
                if(!this.Page.ClientScript.IsStartupScriptRegistered("RestErrorHandlerSettings"))
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "RestErrorHandlerSettings", script, true);
            }
#endregion

        }

        protected override void RenderContents(HtmlTextWriter output)
        {
        }



    }

   
}
