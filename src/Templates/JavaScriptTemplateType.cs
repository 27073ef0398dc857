using System;
using System.Web;
using System.Web.UI;


namespace Web.Enhancements.Rest.Templates
{
    [Serializable]
    public enum JavaScriptTemplateType
    {
        /// <summary>
        /// Selects which JavaScript output shape a script template produces.
        /// </summary>
        BasicAlert,
        PopulateDivWithHtml
    }
}
