/*
 * SIMPL# module that sends an activate or deactivate action as a JSON POST to a configured URL
 * with a bearer token. It builds a LicenceManager on construction and refuses to send while the
 * licence is invalid. The outcome of each trigger goes back to the caller as a number through
 * RequestStatusUpdate.
 */
using System;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Net.Https;
using midaLio;

namespace Zenvatix.SimplSharp.AvigilonRulePost
{
    public class AvigilonRulePost
    {
        /// <summary>
        /// ushort and SimplSharpString parameters match the analog and string types that SIMPL+ can
        /// pass.
        /// </summary>
        public delegate void UShortDelegate(ushort val);

        private string baseUrl = string.Empty;
        private string apiToken = string.Empty;
        private bool _debugEnabled = false;
        private UShortDelegate _requestStatusUpdate;

        public UShortDelegate RequestStatusUpdate
        {
            get => _requestStatusUpdate;
            set => _requestStatusUpdate = value;
        }

        private LicenceManager _licenceManager;

        /// <summary>
        /// The licence settings are fixed here, with debug off and the time check on; the module's
        /// own Debug method does not change the licence debug flag.
        /// </summary>
        public AvigilonRulePost()
        {
            LicenceConfig config = new LicenceConfig();
            config.SetPrefix("");
            config.SetAppName("AvigilonRulePost");
            config.SetSuffix("PRODUCT_KEY_PLACEHOLDER");
            config.SetDebugEnabled(false);
            config.SetUseTimeCheck(true);
            _licenceManager = new LicenceManager(config);
        }

        public void SetUrl(SimplSharpString url)
        {
            baseUrl = url.ToString();
        }

        public void SetToken(SimplSharpString tok)
        {
            apiToken = tok.ToString();
        }

        public void Debug(ushort en)
        {
            // Any nonzero value turns debug logging on; zero turns it off.
            _debugEnabled = en != 0;
        }

        public void TriggerRule(ushort active)
        {
            // A refused trigger reports 0, so a listener can tell it apart from an HTTP code or
            // the 500 used for exceptions.
            if (!_licenceManager.IsLicenceValid())
            {
                Log.LogError(@"AvigilonRulePost", @"HttpsRequest", @"Cannot execute rule - licence is invalid");
                PushStatus(0);
                return;
            }

            Log.WriteDebugIf(_debugEnabled, @"AvigilonRulePost", "HttpsRequest", "Attempting ({0})", baseUrl);

            // Any nonzero input sends activate; zero sends deactivate.
            String action = active != 0 ? "activate" : "deactivate";

            using (var client = new HttpsClient())
            {
                // A new client is created and disposed on every trigger, and the call blocks until
                // a response, a timeout or an exception.
                client.TimeoutEnabled = true;
                client.Timeout = 5000;
                client.HostVerification = true;
                client.PeerVerification = true;

                try
                {
                    HttpsClientRequest req = new HttpsClientRequest();
                    req.Header.AddHeader(new HttpsHeader("Authorization: Bearer " + apiToken));
                    req.Header.AddHeader(new HttpsHeader("Content-Type: application/json"));
                    req.RequestType = RequestType.Post;
                    req.Url = new UrlParser(baseUrl);
                    // Doubled braces are escaped literal braces, so the body becomes
                    // {"action":"activate"} or {"action":"deactivate"}.
                    req.ContentString = String.Format("{{\"action\":\"{0}\"}}", action);

                    HttpsClientResponse response = client.Dispatch(req);

                    if (response.Code == 200)
                    {
                        Log.WriteDebugIf(_debugEnabled, "AvigilonRulePost", "HttpsRequest", "Received (200) = " + response.ContentString);
                    }
                    else
                    {
                        Log.LogError(@"AvigilonRulePost", @"HttpsRequest", "Error: " + response.Code);
                    }
                    // Every received response is reported, success or not, as its HTTP code cast
                    // to ushort.
                    PushStatus((ushort)response.Code);
                }
                catch (Exception e)
                {
                    Log.LogError(@"AvigilonRulePost", @"HttpsRequest", "Error: " + e.Message);
                    // Exceptions such as timeouts or a bad URL are reported as 500, the same value
                    // a server error would produce.
                    PushStatus(500);
                }
            }
        }

        private void PushStatus(ushort val)
        {
            // With no delegate assigned, the status is dropped without error.
            if (RequestStatusUpdate != null)
            {
                RequestStatusUpdate(val);
            }
        }
    }
}
