using System;

namespace Web.Enhancements.Rest
{
    /// <summary>
    /// The goal of this attribute is to indicate that given WebMethod can be called in a default manner, i.e. JS client proxy, REST etc.
    /// Example: If you mark a method with DefaultHttpGet, then it will be called via URL if some other HTTP method is not attached to it.
    /// Therefore, if you don't specify a method attribute (such as HttpGet, HttpPost, HttpPut, HttpDelete), and if you'll include "DefaultHttpGetAttribute", then that 
    /// method will be defaulted to for all the calls where HTTP Method attribute does not exist on the required method.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpMethodAttribute : Attribute
    {
        /// <summary>
        /// The parameterless constructor leaves this empty; the subclasses below fix it to an
        /// upper-case verb.
        /// </summary>
        public string HttpMethod { get; set; }
        public DefaultHttpMethodAttribute()
            : this("") { }

        public DefaultHttpMethodAttribute(string httpMethod)
        {
            HttpMethod = httpMethod;
        }
    }

    /// <summary>
    /// Each subclass only fixes the verb. AllowMultiple defaults to false, so each kind can appear
    /// once per method, but different kinds are distinct attribute types and can be combined on one
    /// method.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpGetAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpGetAttribute()
            : base("GET") { }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpPostAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpPostAttribute()
            : base("POST") { }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpDeleteAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpDeleteAttribute()
            : base("DELETE") { }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpPutAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpPutAttribute()
            : base("PUT") { }
    }

    /// <summary>
    /// SEARCH, COPY, MOVE, LOCK and UNLOCK are WebDAV verbs rather than core HTTP ones.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpSearchAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpSearchAttribute()
            : base("SEARCH") { }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpCopyAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpCopyAttribute()
            : base("COPY") { }
    }


    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpMoveAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpMoveAttribute()
            : base("MOVE") { }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpUnLockAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpUnLockAttribute()
            : base("UNLOCK") { }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpLockAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpLockAttribute()
            : base("LOCK") { }
    }

    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class DefaultHttpOptionsAttribute : DefaultHttpMethodAttribute
    {
        public DefaultHttpOptionsAttribute()
            : base("OPTIONS") { }
    }

}
