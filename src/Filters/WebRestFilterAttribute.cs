using System;

namespace Web.Enhancements.Rest.Filters
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class WebRestFilterAttribute : Attribute, IWebRestFilterAttribute
    {
        /// <summary>
        /// 255 is the largest Byte value, used as the priority when none is given.
        /// </summary>
        public WebRestFilterAttribute()
        {
            Priority = 255;
        }

        public virtual Type FilterType
        {
            get;
            set;
        }

        /// <summary>
        /// FilterType must be set, have a public parameterless constructor and implement
        /// IWebRestFilter.
        /// </summary>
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
