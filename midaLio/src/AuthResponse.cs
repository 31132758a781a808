/*
 * Shape for an authentication reply, read with Newtonsoft.Json: the data array becomes AuthToken
 * entries, next to message and error code strings.
 */
using Newtonsoft.Json;

namespace midaLio
{
    internal sealed class AuthResponse
    {
        public AuthResponse()
        {
        }

        [JsonProperty(PropertyName = "data")]
        public AuthToken[] Tokens { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "error_code")]
        public string ErrorCode { get; set; }
    }
}
