/*
 * Attribute that switches on an SSL requirement for a REST class or method; CreateFilter copies
 * RequiresSsl onto a new RequiresSslFilter, and the FilterType getter always names that type while
 * assignments are ignored.
 */
using System;
using System.Web;

namespace Web.Enhancements.Rest.Filters
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class RequiresSslFilterAttribute : WebRestFilterAttribute
    {
        public bool RequiresSsl
        {
            get;
            set;
        }

        /// <summary>
        /// Without an argument the requirement is on.
        /// </summary>
        public RequiresSslFilterAttribute()
        {
            RequiresSsl = true;
        }

        public RequiresSslFilterAttribute(bool requiresSsl)
        {
            RequiresSsl = requiresSsl;
        }

        public override Type FilterType
        {
            get
            {
                return typeof(RequiresSslFilter);
            }
            set
            {
                // Ignore...
            }
        }

        public override IWebRestFilter CreateFilter()
        {
            return new RequiresSslFilter()
            {
                RequiresSsl = this.RequiresSsl
            };
        }
    }
}
