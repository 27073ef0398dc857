/*
 * Turns a call's argument array into text in two shapes: a comma-separated JavaScript argument
 * list, or a URL query string of name=value pairs. Formatters are made by type through the shared
 * factory, which creates the instance and then hands it the method whose parameters it formats.
 * The query-string formatter needs that method for parameter names and count, while the JavaScript
 * formatter keeps it but does not read it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Reflection;

namespace Web.Enhancements.Rest
{
    interface IParameterFormatter
    {
        void Initialize(MethodInfo initializer);

        string FormatParameters(object[] parameters);
    }


    /// <summary>
    /// Base for formatters that are created by type through Activator and then initialized with
    /// the method whose parameters they format.
    /// </summary>
    [Serializable]
    abstract class ParameterFormatter : IParameterFormatter
    {
        protected MethodInfo methodInfo;

        protected ParameterFormatter() { }

        public abstract void Initialize(MethodInfo initializer);

        public abstract string FormatParameters(object[] parameters);

        /// <summary>
        /// The type must derive from ParameterFormatter and have a parameterless constructor,
        /// otherwise the cast or Activator throws.
        /// </summary>
        public static ParameterFormatter CreateInstance(Type type, MethodInfo initializer)
        {
            ParameterFormatter instance = (ParameterFormatter)Activator.CreateInstance(type);
            instance.Initialize(initializer);
            return instance;
        }
    }


    [Serializable]
    class ParameterJSFormatter : ParameterFormatter
    {
        public ParameterJSFormatter() : base() { }

        public static ParameterJSFormatter CreateInstance()
        {
            // No method is passed because the JavaScript list is built from the values alone.
            return (ParameterJSFormatter)ParameterFormatter.CreateInstance(typeof(ParameterJSFormatter), null);
        }

        public override void Initialize(MethodInfo initializer)
        {
            this.methodInfo = initializer;
        }

        /// <summary>
        /// Enums are written as their underlying number, Booleans in lower case, other primitives
        /// in invariant culture, and everything else single-quoted. For example {3, true, "a"}
        /// gives 3,true,'a'. Each element must be non-null because GetType is called on it.
        /// </summary>
        public override string FormatParameters(object[] parameters)
        {
            StringBuilder strBuilder = new StringBuilder();

            Type paramType = null;
            foreach (var item in parameters)
            {
                paramType = item.GetType();
                if (paramType.IsEnum)
                {
                    // Converting to the underlying type writes the number rather than the member
                    // name, so a member with value 2 becomes 2.
                    strBuilder.AppendFormat("{0},", Convert.ChangeType(item, paramType.GetEnumUnderlyingType()).ToString());
                }
                else if (paramType.IsPrimitive)
                {
                    switch (paramType.Name)
                    {
                        case "Char":
                        case "DateTime":
                        case "DateSpan":
                            strBuilder.AppendFormat("'{0}',", item.ToString());
                            break;
                        // JavaScript spells its booleans in lower case.
                        case "Boolean":
                            strBuilder.AppendFormat("{0},", item.ToString().ToLower());
                            break;
                        default:
                            // Invariant culture keeps the decimal point fixed, so 1.5 is written
                            // 1.5 on any server culture.
                            strBuilder.AppendFormat("{0},", Convert.ToString(item, CultureInfo.InvariantCulture));
                            break;
                    }
                }
                else
                {
                    strBuilder.AppendFormat("'{0}',", item.ToString());
                }
            }

            // Drops the trailing comma left by the loop. An empty array yields an empty string.
            if (strBuilder.Length > 0 && strBuilder[strBuilder.Length - 1] == ',')
                strBuilder = strBuilder.Remove(strBuilder.Length - 1, 1);

            return strBuilder.ToString();
        }
    }


    [Serializable]
    class ParameterUrlFormatter : ParameterFormatter
    {
        public ParameterUrlFormatter() : base() { }

        public static ParameterUrlFormatter CreateInstance(MethodInfo initializer)
        {
            return (ParameterUrlFormatter)ParameterFormatter.CreateInstance(typeof(ParameterUrlFormatter), initializer);
        }

        public override void Initialize(MethodInfo initializer)
        {
            this.methodInfo = initializer;
        }

        public override string FormatParameters(object[] parameters)
        {
            // methodInfo must have been set through Initialize, and the argument count must equal
            // the method's parameter count because names are taken by position.
            ParameterInfo[] methodParams = methodInfo.GetParameters();
            if (methodParams.Length != parameters.Length)
                throw new WebRestException(ErrorMessages.ResourceManager.GetString("NumberOfParametersMismatched"), methodParams.Length.ToString(), methodInfo.Name, parameters.Length.ToString());

            List<string> values = new List<string>();

            Type paramType = null;
            Object item = null;
            string itemValue = "";
            for (int i = 0; i < parameters.Length;i++ )
            {
                item = parameters[i];
                paramType = item.GetType();

                if (paramType.IsEnum)
                {
                    itemValue = Convert.ChangeType(item, paramType.GetEnumUnderlyingType()).ToString();
                }
                else if (paramType.IsPrimitive)
                {
                    switch (paramType.Name)
                    {
                        case "Char":
                        case "DateTime":
                        case "DateSpan":
                            itemValue = System.Web.HttpUtility.UrlEncode(item.ToString());
                            break;
                        default:
                            itemValue = Convert.ToString(item, CultureInfo.InvariantCulture);
                            break;
                    }
                }
                else
                {
                    // Non-primitive values are URL-encoded from ToString(). Numeric primitives are
                    // written unencoded because their invariant-culture text is taken to need no
                    // escaping.
                    itemValue = System.Web.HttpUtility.UrlEncode(item.ToString());
                }

                // Pairs are built in parameter order, so a method (int id, string name) called
                // with {5, "a b"} gives id=5&name=a+b, since UrlEncode writes a space as +.
                values.Add(string.Format("{0}={1}", methodParams[i].Name, itemValue));                
            }

            // No leading question mark is added, and an empty argument array gives an empty
            // string.
            return string.Join("&", values.ToArray());
        }
    }
}
