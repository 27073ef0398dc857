/*
 * Names the two framework JSON serializers a caller can choose between.
 */
using System.Runtime.Serialization.Json;

namespace Web.Enhancements.Rest
{
    public enum JsonSerializerType
    {
        JavaScriptSerializer,
        DataContractJsonSerializer
    }    
}
