/*
 * Base for per-method formatters built in two steps: GetInitializer inspects a method once and
 * returns the state a subclass needs, and Initialize hands that state to an instance.
 * CreateInstance creates an instance with Activator and initializes it, while the static
 * GetInitializer and GetInitializers create a throwaway instance only to reach the instance
 * overrides.
 */
using System;
using System.Web.Services.Protocols;

namespace Web.Enhancements.Rest
{
    [Serializable]
    abstract class MimeFormatter
    {
        protected MimeFormatter() { }

        public abstract object GetInitializer(LogicalMethodInfo methodInfo, string allowedUnsupportedParamName);

        public abstract void Initialize(object initializer);


        public static MimeFormatter CreateInstance(Type type, object initializer)
        {
            MimeFormatter instance = (MimeFormatter)Activator.CreateInstance(type);
            instance.Initialize(initializer);
            return instance;
        }

        public static object GetInitializer(Type type, LogicalMethodInfo methodInfo, string allowedUnsupportedParamName)
        {
            MimeFormatter instance = (MimeFormatter)Activator.CreateInstance(type);
            return instance.GetInitializer(methodInfo, allowedUnsupportedParamName);
        }

        /// <summary>
        /// Passes an empty allowedUnsupportedParamName for every method; the result array is
        /// index-aligned with methodInfos.
        /// </summary>
        public virtual object[] GetInitializers(LogicalMethodInfo[] methodInfos)
        {
            object[] initializers = new object[methodInfos.Length];
            for (int i = 0; i < initializers.Length; i++)
            {
                initializers[i] = GetInitializer(methodInfos[i], "");
            }
            return initializers;
        }

        public static object[] GetInitializers(Type type, LogicalMethodInfo[] methodInfos)
        {
            MimeFormatter instance = (MimeFormatter)Activator.CreateInstance(type);
            return instance.GetInitializers(methodInfos);
        }
    }
}
