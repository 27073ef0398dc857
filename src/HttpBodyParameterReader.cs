/*
 * Converts the raw HTTP body, or one value already read as a string, into an object of a method
 * parameter's type. The ParameterContext's ConversionHint picks the conversion; the combined hints
 * such as XmlOrJson choose by the request Content-Type, and with no matching hint the default
 * branch tries byte arrays, then scalars, then the content type. Read consumes
 * ParameterContext.InputStream, while ReadFromString works on a value taken from the form or query
 * collection and does not read that stream. The private helpers wrap stream reading,
 * JavaScriptSerializer, DataContractJsonSerializer and XmlSerializer.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.Collections.Specialized;
using System.Web.Script.Serialization;

namespace Web.Enhancements.Rest
{
    class HttpBodyParameterReader
    {
        public NameValueCollection Collection
        {
            get;
            set;
        }

        public HttpBodyParameterContext ParameterContext
        {
            get;
            set;
        }

        public HttpBodyParameterReader(NameValueCollection collection, HttpBodyParameterContext ppContext)
        {
            Collection = collection;
            ParameterContext = ppContext;
        }

        public object Read(Type convertToType)
        {
            // Lowercased once so the "json" and "xml" checks below match any letter case, e.g.
            // "Application/JSON; charset=utf-8" selects JSON.
            string reqContentType = ParameterContext.ContentType.ToLower();
            Stream data = ParameterContext.InputStream;

            switch (ParameterContext.ConversionHint)
            {
                // A binary hint is honored only for a byte[] parameter; any other type throws
                // rather than falling through to another conversion.
                case ParameterConversionHint.Binary:
                    if (convertToType == typeof(Byte[]))
                        return ConvertToBinary(data);

                    throw new InvalidOperationException(
                        string.Format("Parameter data cannot be converted from {0} to binary as instructed by hint.", convertToType.FullName));
                case ParameterConversionHint.Text:
                    return ConvertToString(data);
                case ParameterConversionHint.Xml:
                    return DeserializeFromXml(data, convertToType);
                case ParameterConversionHint.Json:
                    return DeserializeFromJson(ConvertToString(data), convertToType);
                // JsonContract uses DataContractJsonSerializer, which follows data contract
                // attributes, whereas Json uses JavaScriptSerializer.
                case ParameterConversionHint.JsonContract:
                    return DeserializeDataContract(ConvertToString(data), convertToType);
                // In the combined hints the second-named format is used only when the Content-Type
                // contains its name, and the first-named format otherwise, including when the
                // content type names neither.
                case ParameterConversionHint.XmlOrJson:
                    if (reqContentType.Contains("json"))
                        return DeserializeFromJson(ConvertToString(data), convertToType);

                    return DeserializeFromXml(data, convertToType);
                case ParameterConversionHint.JsonOrXml:
                    if (reqContentType.Contains("xml"))
                        return DeserializeFromXml(data, convertToType);

                    return DeserializeFromJson(ConvertToString(data), convertToType);
                case ParameterConversionHint.XmlOrJsonContract:
                    if (reqContentType.Contains("json"))
                        return DeserializeDataContract(ConvertToString(data), convertToType);

                    return DeserializeFromXml(data, convertToType);
                case ParameterConversionHint.JsonContractOrXml:
                    if (reqContentType.Contains("xml"))
                        return DeserializeFromXml(data, convertToType);

                    return DeserializeDataContract(ConvertToString(data), convertToType);
                // Form and query values come from Collection, not from the body stream, and are
                // mapped onto the target type by HtmlFormSerializer.
                case ParameterConversionHint.FormOrQueryVars:
                    HtmlFormSerializer hfs = new HtmlFormSerializer();
                    return hfs.Deserialize(Collection, convertToType);
                // The default order is: byte[] reads raw bytes, scalar types parse the text, then
                // a content type containing "json" uses the data-contract serializer and one
                // containing "xml" uses XmlSerializer; anything else throws.
                default:
                    if (convertToType == typeof(Byte[]))
                        return ConvertToBinary(data);
     
                    // The body is read to a string before the scalar check, so every remaining
                    // branch works on that string and the stream has been consumed.
                    string dataAsString = ConvertToString(data);
                    if (ScalarFormatter.IsTypeSupported(convertToType))
                        return ScalarFormatter.FromString(dataAsString, convertToType);
                    
                    if (reqContentType.Contains("json"))
                        return DeserializeDataContract(dataAsString, convertToType);

                    if (reqContentType.Contains("xml"))
                        return DeserializeFromXml(dataAsString, convertToType);

                    throw new InvalidOperationException(
                                string.Format("Parameter data cannot be converted to {0}. Providing Parameter Conversion Hint may help to resolve the type correctly.", convertToType.FullName));
            }
        }

        /// <summary>
        /// There is no FormOrQueryVars case here, so that hint falls to the default branch, which
        /// has no content-type fallback and throws for any type that is neither byte[] nor scalar.
        /// </summary>
        public object ReadFromString(string data, Type convertToType)
        {
            string reqContentType = ParameterContext.ContentType.ToLower();

            switch (ParameterContext.ConversionHint)
            {
                case ParameterConversionHint.Binary:
                    if (convertToType == typeof(Byte[]))
                        return Encoding.Default.GetBytes(data);

                    throw new InvalidOperationException(
                        string.Format("Parameter data cannot be converted from {0} to binary as instructed by hint.", convertToType.FullName));
                case ParameterConversionHint.Text:
                    return data;
                case ParameterConversionHint.Xml:
                    return DeserializeFromXml(data, convertToType);
                case ParameterConversionHint.Json:
                    return DeserializeFromJson(data, convertToType);
                case ParameterConversionHint.JsonContract:
                    return DeserializeDataContract(data, convertToType);
                case ParameterConversionHint.XmlOrJson:
                    if (reqContentType.Contains("json"))
                        return DeserializeFromJson(data, convertToType);

                    return DeserializeFromXml(data, convertToType);
                case ParameterConversionHint.JsonOrXml:
                    if (reqContentType.Contains("xml"))
                        return DeserializeFromXml(data, convertToType);

                    return DeserializeFromJson(data, convertToType);
                case ParameterConversionHint.XmlOrJsonContract:
                    if (reqContentType.Contains("json"))
                        return DeserializeDataContract(data, convertToType);

                    return DeserializeFromXml(data, convertToType);
                case ParameterConversionHint.JsonContractOrXml:
                    if (reqContentType.Contains("xml"))
                        return DeserializeFromXml(data, convertToType);

                    return DeserializeDataContract(data, convertToType);

                default:
                    if (convertToType == typeof(Byte[]))
                        return Encoding.Default.GetBytes(data);

                    if (ScalarFormatter.IsTypeSupported(convertToType))
                        return ScalarFormatter.FromString(data, convertToType);

                    throw new InvalidOperationException(
                                string.Format("Parameter data cannot be converted to {0}. Providing Parameter Conversion Hint may help to resolve the type correctly.", convertToType.FullName));
            }
        }

        /// <summary>
        /// Stream.Length is read, so the stream must support it; the check is needed because
        /// BinaryReader.ReadBytes takes an int count, capping a body at Int32.MaxValue bytes.
        /// </summary>
        byte[] ConvertToBinary(Stream stream)
        {
            if (stream.Length > Int32.MaxValue)
                throw new InvalidOperationException("The amount of data exceeds the maximum of 2Gb.");

            BinaryReader br = new BinaryReader(stream);
            return br.ReadBytes((int)stream.Length);
        }

        /// <summary>
        /// StreamReader defaults to UTF-8 and detects a byte order mark, so a body in another
        /// encoding without a BOM is decoded as UTF-8.
        /// </summary>
        string ConvertToString(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            return sr.ReadToEnd();
        }

        object DeserializeFromJson(string jsonData, Type targetType)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Deserialize(jsonData, targetType);
        }

        /// <summary>
        /// The JSON text is re-encoded as UTF-8 because DataContractJsonSerializer reads from a
        /// stream.
        /// </summary>
        object DeserializeDataContract(string json, Type targetType)
        {
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
            DataContractJsonSerializer js = new DataContractJsonSerializer(targetType);
            object result = js.ReadObject(ms);
            ms.Close();
            ms.Dispose();
            return result;
        }

        /// <summary>
        /// DTDs in the body are skipped and, with XmlResolver null, no external entity or schema is
        /// fetched while deserializing.
        /// </summary>
        object DeserializeFromXml(Stream data, Type targetType)
        {
            XmlSerializer serializer = new XmlSerializer(targetType);
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XmlReader reader = XmlReader.Create(data, settings);
            return serializer.Deserialize(reader);
        }

        /// <summary>
        /// Turns the string into UTF-8 bytes so the stream-based overload can parse it.
        /// </summary>
        object DeserializeFromXml(string data, Type targetType)
        {
            byte[] xmlData = Encoding.UTF8.GetBytes(data);
            Stream stream = new MemoryStream(xmlData);

            object result = DeserializeFromXml(stream, targetType);

            stream.Close();
            return result;
        }
    }
}
