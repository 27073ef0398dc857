/*
 * Lists the JavaScript template kinds: a basic alert, or filling a div with HTML.
 */
using System;
using System.Web;
using System.Web.UI;


namespace Web.Enhancements.Rest.Templates
{
    [Serializable]
    public enum JavaScriptTemplateType
    {
        BasicAlert,
        PopulateDivWithHtml
    }
}
