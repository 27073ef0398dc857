/*
 * Fetches a JavaScript snippet from resources by template type and substitutes the parameter only
 * for PopulateDivWithHtml.
 */
using System;
using System.Text;

namespace Web.Enhancements.Rest.Templates {
    internal class JavaScriptTemplateGenerator {
        public JavaScriptTemplateGenerator() {
            
        }

        public static string GenerateTemplate(JavaScriptTemplateType templateType) {
            return GenerateTemplate(templateType, "");
        }

        public static string GenerateTemplate(JavaScriptTemplateType templateType, string parameter) {
            // The resource key is the enum name plus "JSTemplate", for example
            // "PopulateDivWithHtmlJSTemplate".
            string template = JSTemplates.ResourceManager.GetString(String.Format("{0}JSTemplate", templateType.ToString()));

            switch (templateType) {
                case JavaScriptTemplateType.PopulateDivWithHtml:
                    // Every "@@param0" occurrence is replaced; other template types come back
                    // unchanged.
                    template = template.Replace("@@param0", parameter);
                    break;
                default:
                    break;
            }

            return template;
        }
    }
}
