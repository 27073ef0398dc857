/*
 * Abstract formatter whose Read turns a request's name-value collection and body context into the
 * argument array for a method.
 */
using System;
using System.Collections.Specialized;

namespace Web.Enhancements.Rest
{
    [Serializable]
    abstract class MimeParameterReader : MimeFormatter
    {
        protected MimeParameterReader() { }

        public abstract object[] Read(NameValueCollection requestedParams, HttpBodyParameterContext ppContext);
    }
}
