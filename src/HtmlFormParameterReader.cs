/*
 * Reads parameters from URL-encoded HTML form bodies, passing reading straight to the shared
 * value-collection reader and naming the MIME type it serves.
 */
using System;
using System.Collections.Specialized;


namespace Web.Enhancements.Rest
{
    [Serializable]
    class HtmlFormParameterReader : ValueCollectionParameterReader
    {

        public HtmlFormParameterReader()
            : base()
        {
        }

        internal const string RequiredMimeType = "application/x-www-form-urlencoded";

        public override object[] Read(NameValueCollection requestedParams, HttpBodyParameterContext ppContext)
        {
            return base.Read(requestedParams, ppContext);
        }
    }
}
