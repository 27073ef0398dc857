/*
 * Renders its result object as XML straight into the HTTP response output stream.
 */
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;

namespace Web.Enhancements.Rest.Templates
{ 
    internal class XmlTemplate: ITemplatedResult
    {
        public object ResultData { get; set; }

        public XmlTemplate()
        {
        }

        public XmlTemplate(object resultData)
        {
            this.ResultData = resultData;
        }

        public void RenderResult(HttpResponse response)
        {
            // The serializer is built from the runtime type, so ResultData must be non-null and
            // that type must be XML-serializable.
            XmlSerializer serializer = new XmlSerializer(ResultData.GetType());
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // A single empty prefix and namespace keeps the serializer from adding its default xsi
            // and xsd declarations to the root element.
            ns.Add("", "");
            serializer.Serialize(response.OutputStream, ResultData, ns);            
        }
    }
}
