/*
 * Shapes for a list of API messages read with Newtonsoft.Json, each holding a type string and a
 * text string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace midaLio
{
    internal sealed class MessagesResponse
    {
        public MessagesResponse()
        {
            // Starts with an empty list, so a reply without a messages field leaves an empty list
            // instead of null.
            Messages = new List<ApiMessage>();
        }

        [JsonProperty(PropertyName = "messages")]
        public List<ApiMessage> Messages { get; set; }

    }

    internal sealed class ApiMessage
    {
        public ApiMessage()
        {
        }

        [JsonProperty(PropertyName = "message_type")]
        public string MessageType { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
