// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp.Net.Https): the HTTPS client
// that the project calls, making the real request with HttpClient. Not Crestron's code.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Crestron.SimplSharp.Net.Https
{
    public class UrlParser
    {
        public UrlParser(string url)
        {
            Uri = new Uri(url);
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// This stub has only Post, whereas Crestron's RequestType also has Get, Put, Delete and other
    /// methods.
    /// </summary>
    public enum RequestType
    {
        Post
    }

    public class HttpsHeader
    {
        public HttpsHeader(string line)
        {
            int colon = line.IndexOf(':');
            Name = line.Substring(0, colon).Trim();
            Value = line.Substring(colon + 1).Trim();
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }

    public class HttpsHeaders
    {
        internal readonly List<HttpsHeader> All = new List<HttpsHeader>();

        public void AddHeader(HttpsHeader header)
        {
            All.Add(header);
        }
    }

    public class HttpsClientRequest
    {
        public HttpsClientRequest()
        {
            Header = new HttpsHeaders();
        }

        public HttpsHeaders Header { get; private set; }

        public RequestType RequestType { get; set; }

        public UrlParser Url { get; set; }

        public string ContentString { get; set; }
    }

    public class HttpsClientResponse
    {
        public int Code { get; internal set; }

        public string ContentString { get; internal set; }
    }

    public class HttpsClient : IDisposable
    {
        private readonly HttpClient client = new HttpClient();

        public bool TimeoutEnabled { get; set; }

        /// <summary>In milliseconds; used while TimeoutEnabled is set.</summary>
        public int Timeout { get; set; }

        /// <summary>
        /// HostVerification and PeerVerification are stored but never read by Dispatch in this
        /// stub, whereas Crestron's client uses them for certificate checks.
        /// </summary>
        public bool HostVerification { get; set; }

        public bool PeerVerification { get; set; }

        /// <summary>Sends the request and waits for the answer; throws when none comes in time.</summary>
        public HttpsClientResponse Dispatch(HttpsClientRequest request)
        {
            if (TimeoutEnabled)
            {
                client.Timeout = TimeSpan.FromMilliseconds(Timeout);
            }
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.RequestType.ToString().ToUpperInvariant()), request.Url.Uri);
            message.Content = new StringContent(request.ContentString ?? string.Empty);
            foreach (HttpsHeader header in request.Header.All)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Name, header.Value))
                {
                    message.Content.Headers.Remove(header.Name);
                    message.Content.Headers.TryAddWithoutValidation(header.Name, header.Value);
                }
            }
            using (HttpResponseMessage response = client.Send(message))
            {
                HttpsClientResponse result = new HttpsClientResponse();
                result.Code = (int)response.StatusCode;
                result.ContentString = response.Content.ReadAsStringAsync().Result;
                return result;
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
