using System;


namespace Web.Enhancements.Rest
{
    /// <summary>
    /// AllowMultiple lets one class or method carry several routes. All string properties default
    /// to empty rather than null.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Method,AllowMultiple=true)]
    public class RegisterRouteAttribute:Attribute
    {
        /// <summary>
        /// Set this explicitely, only when the attribute is attached to the class
        /// </summary>
        public string BindToMethod { get; set; }
        
        public string Route { get; set; }
        public string LimitByHttpMethods { get; set; }


        public RegisterRouteAttribute()
            : base()
        {
            //defaults
            Route = "";
            LimitByHttpMethods = "";

            BindToMethod = "";
        }
    }
}
