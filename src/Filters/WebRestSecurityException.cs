/*
 * Exception type for security failures in the REST pipeline, with constructors that format a
 * message from up to three arguments and can wrap an inner exception.
 */
using System;

using System.Runtime.Serialization;
using System.Web.Services.Protocols;
using Web.Enhancements.Rest.Filters;
using System.Linq.Expressions;

namespace Web.Enhancements.Rest.Filters {
    [Serializable]
    public class WebRestSecurityException : Exception {
        /// <summary>
        /// Without a message, a generic security message is used.
        /// </summary>
        public WebRestSecurityException()
            : base("WebRest process thrown a security exception.") {
        }

        public WebRestSecurityException(string message)
            : base(message) {
        }

        public WebRestSecurityException(string message, Exception innerException)
            : base(message, innerException) {
        }

        /// <summary>
        /// The format overloads run string.Format before delegating, so a format string with more
        /// placeholders than arguments throws FormatException instead of building this exception.
        /// </summary>
        public WebRestSecurityException(string format, object arg0, Exception innerException)
            : this(string.Format(format, arg0), innerException) {
        }

        public WebRestSecurityException(string format, object arg0)
            : this(string.Format(format, arg0)) {
        }
        public WebRestSecurityException(string format, object arg0, object arg1, Exception innerException)
            : this(string.Format(format, arg0, arg1), innerException) {
        }
        public WebRestSecurityException(string format, object arg0, object arg1)
            : this(string.Format(format, arg0, arg1)) {
        }
        public WebRestSecurityException(string format, object arg0, object arg1, object arg2, Exception innerException)
            : this(string.Format(format, arg0, arg1, arg2), innerException) {
        }
        public WebRestSecurityException(string format, object arg0, object arg1, object arg2)
            : this(string.Format(format, arg0, arg1, arg2)) {
        }


        /// <summary>
        /// Lets the runtime rebuild the exception from serialized data.
        /// </summary>
        protected WebRestSecurityException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
