/*
 * Builds a method's argument array from a name-value collection such as form or query variables.
 * GetInitializer accepts a method only if it has no out parameters and every in parameter is a
 * scalar or an array of scalars, apart from one parameter exempted by name; Initialize stores the
 * in parameters, which Read then walks in order. The one parameter named by the body context is
 * read through HttpBodyParameterReader, and the rest are parsed with ScalarFormatter.
 */
using System;
using System.Reflection;
using System.Collections.Specialized;
using System.Web.Services.Protocols;


namespace Web.Enhancements.Rest
{
    [Serializable]
    abstract class ValueCollectionParameterReader : MimeParameterReader
    {
        /// <summary>
        /// Set by Initialize; Read indexes it, so Initialize must run first.
        /// </summary>
        private ParameterInfo[] paramInfos;

        protected ValueCollectionParameterReader() { }
        
        public override object GetInitializer(LogicalMethodInfo methodInfo, string allowedUnsupportedParamName)
        {
            // An unsupported method yields null rather than an exception.
            if (!IsSupported(methodInfo, allowedUnsupportedParamName)) return null;
            return methodInfo.InParameters;
        }
        
        public override void Initialize(object obj)
        {
            paramInfos = (ParameterInfo[])obj;
        }
             
        public static bool IsSupported(ParameterInfo paramInfo)
        {
            Type paramType = paramInfo.ParameterType;
            // An array parameter is supported when its element type is, e.g. int[] qualifies if
            // int does.
            if (paramType.IsArray) paramType = paramType.GetElementType();
            return ScalarFormatter.IsTypeSupported(paramType);
        }

        public static bool IsSupported(LogicalMethodInfo methodInfo, string allowedUnsupportedParamName)
        {
            if (methodInfo.OutParameters.Length > 0)
                return false;

            // Name matching is case-insensitive, so an exempt name "Body" also covers a parameter
            // "body".
            foreach (ParameterInfo pi in methodInfo.InParameters)
                if (!IsSupported(pi) && string.Compare(pi.Name, allowedUnsupportedParamName, true) != 0)
                    return false;

            return true;
        }

        public override object[] Read(NameValueCollection collection, HttpBodyParameterContext ppContext)
        {
            object[] values = new object[paramInfos.Length];

            for (int i = 0; i < paramInfos.Length; ++i)
            {
                ParameterInfo pi = paramInfos[i];

                // The body parameter is matched by name case-insensitively. If the collection also
                // carries a value under that name, that string is converted instead of the body
                // and the stream is left unread.
                if (ppContext.HasHttpBodyParameterInstructions &&
                    String.Compare(pi.Name, ppContext.ParameterName, true) == 0)
                {
                    HttpBodyParameterReader hpr = new HttpBodyParameterReader(collection, ppContext);
                    String p = collection[pi.Name];
                    if (p == null)
                    {
                        values[i] = hpr.Read(pi.ParameterType);
                    }
                    else
                    {
                        values[i] = hpr.ReadFromString(p, pi.ParameterType);
                    }

                    continue;
                }


                // Each repeated value of the name becomes one element, e.g. ids=1&ids=2 gives a
                // two-element array, and a missing name an empty one.
                if (pi.ParameterType.IsArray)
                {
                    string[] array = collection.GetValues(pi.Name) ?? new string[0];
                    Type elementType = pi.ParameterType.GetElementType();
                    Array typedArray = Array.CreateInstance(elementType, array.Length);
                    for (int j = 0; j < array.Length; ++j)
                    {
                        string value = array[j];
                        typedArray.SetValue(ScalarFormatter.FromString(value, elementType), j);
                    }
                    values[i] = typedArray;
                    continue;
                }

                // A missing scalar falls back to the parameter's declared default only when it is
                // optional; an empty string counts as present and goes to ScalarFormatter.
                string s = collection[pi.Name];

                if (s == null)
                {
                    if (pi.IsOptional)
                        values[i] = pi.RawDefaultValue;
                    else
                        throw new InvalidOperationException(String.Format("Parameter {0} is missing.", pi.Name));
                }
                else
                    values[i] = ScalarFormatter.FromString(s, pi.ParameterType);
            }

            return values;
        }
    }
}
