/*
 * Writes ResultData as JSON straight to the response stream using DataContractJsonSerializer.
 */
using System.Web;
using System.Runtime.Serialization.Json;

namespace Web.Enhancements.Rest.Templates {
    internal class DataContractJsonTemplate : ITemplatedResult {
        public object ResultData { get; set; }

        public DataContractJsonTemplate() {
        }

        public DataContractJsonTemplate(object resultData) {
            this.ResultData = resultData;
        }

        public void RenderResult(HttpResponse response) {
            // The serializer is built for the runtime type of ResultData, so ResultData must be
            // set before rendering.
            DataContractJsonSerializer ser = new DataContractJsonSerializer(this.ResultData.GetType());
            ser.WriteObject(response.OutputStream, this.ResultData);
        }
    }
}
