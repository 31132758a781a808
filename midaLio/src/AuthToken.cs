/*
 * One token entry in AuthResponse, with id, access token, region and expiry; expires_at is
 * nullable, so a missing or null value deserialises to null rather than zero.
 */
using Newtonsoft.Json;

namespace midaLio
{
    internal sealed class AuthToken
    {
        public AuthToken()
        {
        }

        [JsonProperty(PropertyName = "o_auth_id")]
        public string OAuthId { get; set; }

        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "expires_at")]
        public long? ExpiresAt { get; set; }

        [JsonProperty(PropertyName = "region")]
        public string Region { get; set; }
    }
}
