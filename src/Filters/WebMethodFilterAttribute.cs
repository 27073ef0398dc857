/*
 * Attribute that states which HTTP methods a class or method accepts, defaulting to GetOrPost, and
 * copies that setting into a new WebMethodFilter on CreateFilter.
 */
using System;

namespace Web.Enhancements.Rest.Filters
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class WebMethodFilterAttribute : WebRestFilterAttribute
    {
        public HttpMethodRequirement HttpMethod { get; set; }

        public WebMethodFilterAttribute() : this(HttpMethodRequirement.GetOrPost) {
        }

        public WebMethodFilterAttribute(HttpMethodRequirement httpMethod) {
            this.HttpMethod = httpMethod;
        }

        /// <summary>
        /// Writes are ignored; the type always reads as WebMethodFilter.
        /// </summary>
        public override Type FilterType {
            get {
                return typeof(WebMethodFilter);
            }
            set {}
        }

        public override IWebRestFilter CreateFilter() {
            return new WebMethodFilter { HttpMethod = this.HttpMethod };
        }

        /// <summary>
        /// Gives the attribute's type name followed by the requirement, for example ending in ":
        /// GetOrPost".
        /// </summary>
        public override string ToString() {
            return string.Format("{0}: {1}", base.ToString(), HttpMethod);
        }
    }
}
