/*
 * Reads parameters taken from the URL; reading is fully delegated to the shared value-collection
 * reader.
 */
using System;
using System.Collections.Specialized;


namespace Web.Enhancements.Rest
{
    [Serializable]
    class UrlParameterReader : ValueCollectionParameterReader
    {
        public UrlParameterReader()
            : base()
        { 
        }

        public override object[] Read(NameValueCollection requestedParams, HttpBodyParameterContext ppContext)
        {
            return base.Read(requestedParams, ppContext);
        }
    }
}
