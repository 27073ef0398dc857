/*
 * Attribute for classes or methods that carries a RequiresValidation flag, true by default, and
 * turns it into a ValidateRequestFilter when the filter is created.
 */
using System;

namespace Web.Enhancements.Rest.Filters {
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ValidateRequestAttribute : WebRestFilterAttribute {
        public bool RequiresValidation { get; set; }

        public ValidateRequestAttribute() {
            this.RequiresValidation = true;
        }

        public ValidateRequestAttribute(bool requiresValidation) {
            this.RequiresValidation = requiresValidation;
        }

        /// <summary>
        /// The setter discards any value, so the filter type stays fixed.
        /// </summary>
        public override Type FilterType {
            get {
                return typeof(ValidateRequestFilter);
            }
            set {}
        }

        public override IWebRestFilter CreateFilter() {
            return new ValidateRequestFilter { RequiresValidation = this.RequiresValidation };
        }
    }
}
