/*
 * The data payload of ApiResponse; valid_to is nullable so a missing value stays null, while a
 * missing count leaves zero.
 */
using Newtonsoft.Json;

namespace midaLio
{
    internal sealed class LicenceInfo
    {
        public LicenceInfo()
        {
        }

        [JsonProperty(PropertyName = "valid_to")]
        public long? ValidTo { get; set; }

        [JsonProperty(PropertyName = "count")]
        public int Count { get; set; }
    }
}
