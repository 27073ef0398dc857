/*
 * General exception for the REST pipeline, with overloads that build the message through
 * string.Format from up to three arguments and can wrap an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Web.Enhancements.Rest {

    [Serializable]
    public class WebRestException : Exception {
        /// <summary>
        /// The parameterless form uses a fixed generic message.
        /// </summary>
        public WebRestException()
            : base("WebRest process thrown an exception.") {
        }

        public WebRestException(string message)
            : base(message) {
        }

        public WebRestException(string message, Exception innerException)
            : base(message, innerException) {
        }

        /// <summary>
        /// Formatting happens before the base constructor runs, so a mismatch between placeholders
        /// and arguments raises FormatException.
        /// </summary>
        public WebRestException(string format, object arg0, Exception innerException)
            : this(string.Format(format, arg0), innerException) {
        }

        public WebRestException(string format, object arg0)
            : this(string.Format(format, arg0)) {
        }
        public WebRestException(string format, object arg0, object arg1, Exception innerException)
            : this(string.Format(format, arg0, arg1), innerException) {
        }
        public WebRestException(string format, object arg0, object arg1)
            : this(string.Format(format, arg0, arg1)) {
        }
        public WebRestException(string format, object arg0, object arg1, object arg2, Exception innerException)
            : this(string.Format(format, arg0, arg1, arg2), innerException) {
        }
        public WebRestException(string format, object arg0, object arg1, object arg2)
            : this(string.Format(format, arg0, arg1, arg2)) {
        }

        /// <summary>
        /// Supports rebuilding the exception from serialized data.
        /// </summary>
        protected WebRestException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
