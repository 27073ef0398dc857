/*
 * Base attribute for REST filters that names a filter type and a priority and, by default, builds
 * the filter by creating FilterType with Activator, so that type needs a public parameterless
 * constructor; subclasses override CreateFilter to copy their own settings.
 */
using System;

namespace Web.Enhancements.Rest.Filters
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class WebRestFilterAttribute : Attribute, IWebRestFilterAttribute
    {
        /// <summary>
        /// The largest Byte value is the priority when none is given.
        /// </summary>
        public WebRestFilterAttribute()
        {
            Priority = Byte.MaxValue;
        }

        public virtual Type FilterType
        {
            get;
            set;
        }

        public virtual IWebRestFilter CreateFilter()
        {
            return (IWebRestFilter)Activator.CreateInstance(FilterType);
        }

        public Byte Priority
        {
            get;
            set;
        }
    }
}
