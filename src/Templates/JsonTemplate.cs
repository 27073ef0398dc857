/*
 * Writes its ResultData to the HTTP response as JSON, serializing it with JavaScriptSerializer
 * into a buffer and then writing the buffer in one call.
 */
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace Web.Enhancements.Rest.Templates
{
    class JsonTemplate:ITemplatedResult
    {
        public object ResultData { get; set; }

        public JsonTemplate(): base()
        {
        }

        public JsonTemplate(object resultData)
            : this()
        {
            ResultData = resultData;
        }

        public void RenderResult(HttpResponse response)
        {

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            StringBuilder resultString = new StringBuilder();

            // A null ResultData serializes to the JSON literal null.
            serializer.Serialize(ResultData, resultString);

            response.Write(resultString.ToString());
        }
    }
}
