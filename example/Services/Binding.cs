/*
 * Service methods exercise argument binding. Describe takes scalars, an enum, an array and an
 * optional string. The Order methods differ only in the body parameter's conversion hint. Shout,
 * Measure and Square read text, bytes and a number from the body, and Register builds a Person
 * from form or query fields. Each answer is built from the bound values.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using Web.Enhancements.Rest;

namespace Example.Services
{
    /// <summary>
    /// ScalarFormatter parses enums with Enum.Parse, so a request sends "Blue" and Describe prints
    /// "Blue" back.
    /// </summary>
    public enum Color
    {
        Red,
        Green,
        Blue
    }

    /// <summary>
    /// DataMember names differ from the property names, so JSON read or written by the data
    /// contract serializer is told apart from JavaScriptSerializer's.
    /// </summary>
    [DataContract]
    public class Order
    {
        [DataMember(Name = "item")]
        public string Item { get; set; }

        [DataMember(Name = "quantity")]
        public int Quantity { get; set; }

        public override string ToString()
        {
            // Quantity comes first: Quantity 2 and Item "tea" give "2 x tea", the answer of every
            // Order method.
            return string.Format("{0} x {1}", Quantity, Item);
        }
    }

    public class Person
    {
        [PropertyWebBinding(MappingName = "full_name")]
        public string Name { get; set; }

        [PropertyWebBinding(IsRequired = true)]
        public int Age { get; set; }

        public string[] Tags { get; set; }
    }

    /// <summary>
    /// Shows how arguments are bound: from the query string, form fields and the request body.
    /// </summary>
    public class Binding : IWebRestService
    {
        [WebRestMethod]
        public string Describe(int count, double ratio, bool flag, DateTime when, Color color, int[] ids, string note = "none")
        {
            // The invariant culture keeps the text alike on every server, so ratio 1.5 prints as
            // 1.5 and not 1,5. Flag true prints as True and ids {7} as 7, as the client test
            // expects.
            return string.Format(CultureInfo.InvariantCulture, "count={0} ratio={1} flag={2} when={3:yyyy-MM-dd} color={4} ids={5} note={6}",
                count, ratio, flag, when, color, string.Join(",", ids), note);
        }

        /// <summary>
        /// Names no body parameter, so no reader can bind its class argument.
        /// </summary>
        [WebRestMethod]
        public string Unbound(Order order)
        {
            return order.ToString();
        }

        /// <summary>
        /// The Order methods share one body and differ only in the hint, so each call shows which
        /// reader accepted the body.
        /// </summary>
        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "order", ConversionHint = ParameterConversionHint.Json)]
        public string JsonOrder(Order order)
        {
            return order.ToString();
        }

        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "order", ConversionHint = ParameterConversionHint.JsonContract)]
        public string ContractOrder(Order order)
        {
            return order.ToString();
        }

        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "order", ConversionHint = ParameterConversionHint.Xml)]
        public string XmlOrder(Order order)
        {
            return order.ToString();
        }

        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "order", ConversionHint = ParameterConversionHint.JsonOrXml)]
        public string AnyOrder(Order order)
        {
            return order.ToString();
        }

        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "text", ConversionHint = ParameterConversionHint.Text)]
        public string Shout(string text)
        {
            // ToUpperInvariant keeps casing independent of the server culture, so "i" becomes "I".
            return text.ToUpperInvariant();
        }

        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "data", ConversionHint = ParameterConversionHint.Binary)]
        public int Measure(byte[] data)
        {
            return data.Length;
        }

        /// <summary>
        /// No ConversionHint is given, so the attribute's default hint applies; 7 returns 49.
        /// </summary>
        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "number")]
        public int Square(int number)
        {
            return number * number;
        }

        [WebRestMethod]
        [HttpBodyParameter(ParameterName = "person", ConversionHint = ParameterConversionHint.FormOrQueryVars)]
        public string Register(Person person)
        {
            // Null Tags print as empty brackets: Name "Ann", Age 30 and no tags give "Ann, 30,
            // []"; tags a and b give "[a,b]".
            return string.Format("{0}, {1}, [{2}]", person.Name, person.Age, person.Tags == null ? "" : string.Join(",", person.Tags));
        }
    }
}
