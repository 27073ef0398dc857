using System;
using System.Linq;


namespace Web.Enhancements.Rest
{
    /// <summary>
    /// This is only used and considered when HTTP body parameter collection is needed separate from query string param collection. For POST HTML form
    /// submissions it is rare, but it is useful for JSON and XML requests, when the caller wants to put the JSON or XML request in its own place.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class HttpBodyParameterAttribute : Attribute
    {
        public string ParameterName { get; set; }
        public ParameterConversionHint ConversionHint { get; set; }

        public HttpBodyParameterAttribute()
            : base()
        {
            ConversionHint = ParameterConversionHint.Default;
            ParameterName = "";
        }
    }

    class HttpBodyParameterInstructions
    {
        public string ParameterName { get; set; }
        public ParameterConversionHint ConversionHint { get; set; }
        /// <summary>
        /// Instructions count as present only with a non-empty name. A null ParameterName would
        /// throw here.
        /// </summary>
        public bool HasHttpBodyParameterInstructions { get { return ParameterName.Length > 0; } }

        public HttpBodyParameterInstructions()
        {
            ConversionHint = ParameterConversionHint.Default;
            ParameterName = "";
        }
    }

    /// <summary>
    /// Adds the raw body stream and its content type to the body-parameter instructions.
    /// </summary>
    class HttpBodyParameterContext:HttpBodyParameterInstructions
    {
        public System.IO.Stream InputStream { get; set; }
        public string ContentType { get; set; }

        public HttpBodyParameterContext()
            :base()
        {
            // Assumes form-encoded content until the caller sets the actual type.
            ContentType=HtmlFormParameterReader.RequiredMimeType;
        }
    }
}
