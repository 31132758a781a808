/*
 * Shape for a licence API reply, read with Newtonsoft.Json: a message, an error code and a
 * LicenceInfo payload mapped from snake_case names.
 */
using Newtonsoft.Json;

namespace midaLio
{
    internal sealed class ApiResponse
    {
        public ApiResponse()
        {
        }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "error_code")]
        public string ErrorCode { get; set; }

        [JsonProperty(PropertyName = "data")]
        public LicenceInfo Data { get; set; }
    }
}
