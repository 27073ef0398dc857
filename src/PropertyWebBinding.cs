/*
 * Attribute for a single property carrying a mapping name and a required flag, defaulting to an
 * empty name and not required; AllowMultiple false limits each property to one.
 */
using System;

namespace Web.Enhancements.Rest
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyWebBinding : Attribute
    {
        public string MappingName
        {
            get;
            set;
        }

        public bool IsRequired
        {
            get;
            set;
        }

        public PropertyWebBinding()
        {
            IsRequired = false;
            MappingName = "";
        }
    }
}
