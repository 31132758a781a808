/*
 * Keeps one shared licence state per process and refreshes it from a licence server. GetInstance
 * makes the single LicenceService lazily; its constructor runs one check at once and then starts
 * an hourly timer. Each check posts the app name and MAC address as JSON, maps the reply's error
 * code to a LicenceStatus, and stores any count both in the state and in CounterRegistry.Counts
 * under the app name. The settings live in a static config shared by every instance, so the app
 * name must be set before the first GetInstance. Dispose stops the timer and drops the singleton,
 * so the next GetInstance builds a new service and checks again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Net.Https;
using Newtonsoft.Json;

namespace midaLio
{
    /// <summary>
    /// Asks the licence server, at once and then every hour, and keeps the licence state. The
    /// server's base URL is read from the environment variable MIDALIO_LICENCE_SERVER.
    /// </summary>
    internal sealed class LicenceService : IDisposable
    {
        private const string ServerSetting = "MIDALIO_LICENCE_SERVER";
        private const string CheckPath = "/licence/check";
        private const string TrialPath = "/licence/trial";
        /// <summary>
        /// One hour in milliseconds, used as both the due time and the period, so the second check
        /// comes an hour after the one the constructor makes.
        /// </summary>
        private const long CheckInterval = 3600000;

        private static readonly LicenceConfig config = new LicenceConfig();
        private static readonly object instanceLock = new object();
        private static LicenceService instance;

        private readonly LicenceState state = new LicenceState();
        private readonly CTimer timer;
        private EventHandler<LicenceChangedArgs> completedHandler;
        private EventHandler monitorHandler;

        private LicenceService()
        {
            // Runs synchronously, still inside GetInstance's lock, so the first caller waits for
            // the request or its 5 s timeout. The handlers are still null at this point, so this
            // first check never raises the monitor handler.
            Refresh(null);
            timer = new CTimer(Refresh, null, CheckInterval, CheckInterval);
        }

        public static void SetAppName(string value)
        {
            config.SetAppName(value);
        }

        public static string GetAppName()
        {
            return config.GetAppName();
        }

        public static void SetPrefix(string value)
        {
            config.SetPrefix(value);
        }

        public static void SetSuffix(string value)
        {
            config.SetSuffix(value);
        }

        public static string GetSuffix()
        {
            return config.GetSuffix();
        }

        public static void SetDebugEnabled(bool value)
        {
            config.SetDebugEnabled(value);
        }

        public static bool UseTimeCheck
        {
            get => config.GetUseTimeCheck();
            set => config.SetUseTimeCheck(value);
        }

        public static LicenceService GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new LicenceService();
                }
                return instance;
            }
        }

        public static string GetLogName()
        {
            return config.GetPrefix() + config.GetAppName();
        }

        public static string CleanKey(string key)
        {
            // Drops spaces and dashes and upper-cases the rest, so "abcd-ef gh" becomes
            // "ABCDEFGH".
            return key.Replace(" ", "").Replace("-", "").ToUpper();
        }

        public static bool CheckLicenceCount()
        {
            // True only after some reply carried data for the current app name; it is false while
            // Counts has never been created.
            return CounterRegistry.Counts != null && CounterRegistry.Counts.ContainsKey(config.GetAppName());
        }

        public EventHandler<LicenceChangedArgs> GetCompletedHandler()
        {
            return completedHandler;
        }

        public void SetCompletedHandler(EventHandler<LicenceChangedArgs> value)
        {
            completedHandler = value;
        }

        public EventHandler GetMonitorHandler()
        {
            return monitorHandler;
        }

        public void SetMonitorHandler(EventHandler value)
        {
            monitorHandler = value;
        }

        public bool IsValid()
        {
            // Only LicenceValid counts, so TrialMode, expired, revoked and NoLicence all give
            // false.
            return state.GetStatus() == LicenceStatus.LicenceValid;
        }

        public LicenceStatus GetStatus()
        {
            return state.GetStatus();
        }

        public int GetCount()
        {
            return state.GetCount();
        }

        public bool IsTrial()
        {
            return state.IsTrial();
        }

        public void QuitTrial()
        {
            // Clears only the trial flag; the status, for example TrialMode, stays until the next
            // successful check replaces it.
            state.SetTrial(false);
        }

        public string GetMacAddress()
        {
            // Takes the first interface, in the order the OS lists them, that is not loopback and
            // has a hardware address. PhysicalAddress.ToString gives the bytes as hex digits with
            // no separators. When no interface qualifies, the result is an empty string, and that
            // is what gets posted.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
        }

        /// <summary>Timer callback, and the check made when the service starts.</summary>
        public void Refresh(object userSpecific)
        {
            // The last-checked time moves only when the server replied. The monitor handler is
            // raised after every attempt, including failed ones.
            if (Ask(CheckPath))
            {
                state.SetLastChecked(DateTime.Now);
            }
            if (monitorHandler != null)
            {
                monitorHandler(this, EventArgs.Empty);
            }
        }

        public void SendTrialKey()
        {
            // The result is not checked, so the completed handler fires even when no reply came,
            // and then reports the state as it was before.
            Ask(TrialPath);
            RaiseCompleted();
        }

        /// <summary>Keeps a key that the caller has already verified as a valid licence.</summary>
        public void LicenceChange(string key)
        {
            // The key itself is not checked here; the status simply becomes LicenceValid until the
            // next check overwrites it with the server's answer. The key is logged only when
            // debugging is enabled.
            Log.WriteDebugIf(config.IsDebugEnabled(), GetLogName(), @"LicenceChange", @"Licence key {0} applied", key);
            state.SetStatus(LicenceStatus.LicenceValid);
            RaiseCompleted();
        }

        private void RaiseCompleted()
        {
            // Nothing is built when no handler is set. Otherwise each value is read from the state
            // at the moment the event is raised.
            if (completedHandler != null)
            {
                LicenceChangedArgs args = new LicenceChangedArgs();
                args.SetValid(IsValid());
                args.SetTrial(IsTrial());
                args.SetCount(GetCount());
                args.SetStatus(GetStatus());
                completedHandler(this, args);
            }
        }

        /// <summary>Posts the app name and MAC address to the server and takes in its reply; false
        /// when no reply came, and then the state stays as it was.</summary>
        private bool Ask(string path)
        {
            // Declared outside the try so that the mapping below can use it after the client has
            // been disposed.
            ApiResponse reply;
            try
            {
                using (HttpsClient client = new HttpsClient())
                {
                    client.TimeoutEnabled = true;
                    // The timeout is 5000 ms. A server that does not answer in that time ends in
                    // the catch, so the check returns false and the state is left unchanged.
                    client.Timeout = 5000;

                    HttpsClientRequest req = new HttpsClientRequest();
                    req.Header.AddHeader(new HttpsHeader("Content-Type: application/json"));
                    req.RequestType = RequestType.Post;
                    // The variable is read on every request, so a change takes effect at the next
                    // check. The test that clears it expects this request to end in the catch,
                    // with no reply logged.
                    req.Url = new UrlParser(Environment.GetEnvironmentVariable(ServerSetting) + path);
                    req.ContentString = JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        { "app_name", GetAppName() },
                        { "mac_address", GetMacAddress() }
                    });

                    // The HTTP status code is only logged, never checked: any body that parses
                    // counts as a reply. A 403 whose body has error_code "unlicensed" therefore
                    // still returns true and sets NoLicence. An empty body deserializes to null,
                    // and reading reply.Message then throws into the catch.
                    HttpsClientResponse response = client.Dispatch(req);
                    Log.WriteDebugIf(config.IsDebugEnabled(), GetLogName(), @"Licence", @"Received ({0}) = {1}", response.Code, response.ContentString);
                    reply = JsonConvert.DeserializeObject<ApiResponse>(response.ContentString);
                    Log.LogNotice(GetLogName(), @"Licence", reply.Message);
                }
            }
            catch (Exception e)
            {
                Log.LogError(GetLogName(), @"Licence", @"No reply from the licence server: {0}", e.Message);
                return false;
            }

            LicenceStatus status;
            // A missing error code means valid, and any code not listed here, such as
            // "unlicensed", means NoLicence. Only "trial" sets the trial flag; no case clears it,
            // which only QuitTrial does.
            switch (reply.ErrorCode)
            {
                case null:
                    status = LicenceStatus.LicenceValid;
                    break;
                case "trial":
                    status = LicenceStatus.TrialMode;
                    state.SetTrial(true);
                    break;
                case "expired":
                    status = LicenceStatus.LicenceExpired;
                    break;
                case "revoked":
                    status = LicenceStatus.LicenceRevoked;
                    break;
                default:
                    status = LicenceStatus.NoLicence;
                    break;
            }
            // A reply without data leaves the stored count and valid-to date as they were. The
            // shared dictionary is created on first use.
            if (reply.Data != null)
            {
                if (CounterRegistry.Counts == null)
                {
                    CounterRegistry.Counts = new Dictionary<string, int>();
                }
                CounterRegistry.Counts[GetAppName()] = reply.Data.Count;
                state.SetCount(reply.Data.Count);
                if (reply.Data.ValidTo.HasValue)
                {
                    // ValidTo is in Unix seconds and becomes a UTC date; for example, 0 gives
                    // 1970-01-01 00:00 UTC.
                    state.SetValidTo(DateTimeOffset.FromUnixTimeSeconds(reply.Data.ValidTo.Value).UtcDateTime);
                    // Only when UseTimeCheck is set: a past date turns the server's status into
                    // LicenceExpired, even when the server reported the licence as valid. Both
                    // sides of the comparison are UTC.
                    if (UseTimeCheck && state.GetValidTo() < DateTime.UtcNow)
                    {
                        status = LicenceStatus.LicenceExpired;
                    }
                }
            }
            // Written once, after all the mapping, so callers never see a status from halfway
            // through.
            state.SetStatus(status);
            return true;
        }

        public void Dispose()
        {
            // The timer is stopped before it is disposed, so no new hourly check starts
            // afterwards.
            timer.Stop();
            timer.Dispose();
            lock (instanceLock)
            {
                // Only the current singleton clears the field. The next GetInstance then makes a
                // new service that checks the server again, which the tests rely on between cases.
                if (instance == this)
                {
                    instance = null;
                }
            }
        }
    }
}
