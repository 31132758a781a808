/*
 * Wraps the shared LicenceService instance for one application module. It writes the configured
 * name, prefix, suffix and flags into LicenceService's static settings, subscribes to the
 * instance's completed and monitor events, and keeps a local valid flag that only notifies
 * subscribers when it changes. IsLicenceValid merges that flag with the service's status, trial
 * state and count check. ApplyOfflineKey verifies a key locally from an MD5 hash of the app name,
 * MAC address and suffix, then pushes the result back into the service. Dispose removes both
 * subscriptions and disposes the service instance.
 */
using System;
using System.Text;
using System.Linq;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Net.Https;
using Crestron.SimplSharp.Cryptography;
using Newtonsoft.Json;

namespace midaLio
{
    internal sealed class LicenceManager : IDisposable
    {
        /// <summary>
        /// Unpacks a LicenceConfig into the full constructor, so the config must be filled in
        /// before this call.
        /// </summary>
        public LicenceManager(LicenceConfig config) : this(config.GetAppName(), config.GetPrefix(), config.GetSuffix(), config.IsDebugEnabled(), config.GetUseTimeCheck())
        {
        }

        public LicenceManager(string appName,
                      string prefix,
                      string suffix,
                      bool debugEnabled,
                      bool useTimeCheck)
        {
            // The static settings are written before GetInstance is first called from this
            // constructor.
            LicenceService.SetAppName(appName);
            LicenceService.SetPrefix(prefix);
            LicenceService.SetSuffix(suffix);
            LicenceService.SetDebugEnabled(debugEnabled);
            LicenceService.UseTimeCheck = useTimeCheck;

            LicenceService cs = LicenceService.GetInstance();
            // Delegates are combined with +; Dispose removes them with -, which works because
            // delegates built from the same instance method on the same object compare equal.
            cs.SetCompletedHandler(cs.GetCompletedHandler() + new System.EventHandler<LicenceChangedArgs>(this.TransmitCompletedHandler));
            LicenceService cs1 = LicenceService.GetInstance();
            cs1.SetMonitorHandler(cs1.GetMonitorHandler() + new System.EventHandler(this.TokenMonitorHandler));
            // _valid starts false, so a false result here raises nothing; and since no
            // state-changed handler can be attached yet, a true result reaches no subscriber
            // either.
            SetValid(LicenceService.GetInstance().IsValid());
        }

        /// <summary>
        /// Single subscriber slot set by replacement; callers that want to add rather than replace
        /// must combine with the value from GetStateChangedHandler.
        /// </summary>
        private EventHandler<LicenceChangedArgs> _OnLicenceStatus;

        public EventHandler<LicenceChangedArgs> GetStateChangedHandler()
        {
            return _OnLicenceStatus;
        }

        public void SetStateChangedHandler(EventHandler<LicenceChangedArgs> value)
        {
            _OnLicenceStatus = value;
        }

        /// <summary>
        /// Local copy of the service's validity, updated by the constructor, the monitor event and
        /// ApplyOfflineKey.
        /// </summary>
        private bool _valid;

        public bool IsValid()
        {
            return _valid;
        }

        private void SetValid(bool value)
        {
            // Only a real change raises the event, so repeated monitor ticks with the same result
            // stay silent.
            if (_valid != value)
            {
                _valid = value;
                RaiseStateChanged();
            }
        }

        /// <summary>
        /// Combined answer: trial mode or a trial flag counts as valid on its own; otherwise the
        /// local flag must be set and the status must be neither revoked nor expired.
        /// </summary>
        public bool IsLicenceValid()
        {
            bool interpretedValid = LicenceService.GetInstance().GetStatus() == LicenceStatus.TrialMode ||
            IsTrial() ||
            (IsValid() && LicenceService.GetInstance().GetStatus() != LicenceStatus.LicenceRevoked && LicenceService.GetInstance().GetStatus() != LicenceStatus.LicenceExpired);

            // With the count check on, GetRemaining must not exceed the service count; for example
            // remaining 0 against count 5 passes, remaining 6 against count 5 fails even with a
            // valid licence.
            if (LicenceService.CheckLicenceCount())
            {
                return interpretedValid && (GetRemaining() <= LicenceService.GetInstance().GetCount());
            }
            else
            {
                return interpretedValid;
            }
        }

        /// <summary>
        /// Builds fresh args on every raise, recomputing validity, trial state, count and status
        /// from the service at that moment rather than from cached values.
        /// </summary>
        public void RaiseStateChanged()
        {
            if (GetStateChangedHandler() != null)
            {
                EventHandler<LicenceChangedArgs> handler = GetStateChangedHandler();
                LicenceChangedArgs args = new LicenceChangedArgs();
                args.SetValid(IsLicenceValid());
                args.SetTrial(LicenceService.GetInstance().IsTrial());
                // The count placed in the args is the service's count, the same value
                // GetDaysRemaining returns.
                args.SetCount(GetDaysRemaining());
                args.SetStatus(GetLicenceStatus());
                handler.Invoke(this, args);
            }
        }

        /// <summary>
        /// Forwards the service's completion event as a state-changed event, ignoring the args it
        /// received and rebuilding them from current state.
        /// </summary>
        private void TransmitCompletedHandler(object sender, LicenceChangedArgs e)
        {
            RaiseStateChanged();
            return;
        }

        public bool IsTrial()
        {
            return LicenceService.GetInstance().IsTrial();
        }

        public LicenceStatus GetLicenceStatus()
        {
            return LicenceService.GetInstance().GetStatus();
        }

        public int GetDaysRemaining()
        {
            return LicenceService.GetInstance().GetCount();
        }

        /// <summary>
        /// Checks a user-entered key against one computed locally; a match marks the licence valid
        /// and tells the service, a mismatch marks it invalid and triggers SendTrialKey.
        /// </summary>
        public void ApplyOfflineKey(string offlineKey)
        {
            // Null or empty input is ignored with no logging and no state change.
            if (String.IsNullOrEmpty(offlineKey))
            {
                return;
            }

            // Refreshes first so the trial and revoked checks below see current status.
            LicenceService.GetInstance().Refresh(null);

            // In trial mode the key is not checked at all and state is left unchanged.
            if (LicenceService.GetInstance().GetStatus() == LicenceStatus.TrialMode)
            {
                return;
            }
            if (LicenceService.GetInstance().GetStatus() == LicenceStatus.LicenceRevoked)
            {
                Log.LogError(LicenceService.GetLogName(), @"ApplyOfflineKey", @"Offline key verification failed - Licence is revoked");
                return;
            }

            // The cleaned key is what gets compared and what is later passed to LicenceChange.
            offlineKey = LicenceService.CleanKey(offlineKey);

            MD5 md5 = MD5.Create();
            // Name and suffix are lowercased and trimmed, the MAC address only lowercased, so
            // whitespace inside the MAC string still affects the hash.
            string combinator = string.Format("{0}{1}{2}", LicenceService.GetAppName().ToLower().Trim(),
                                                           LicenceService.GetInstance().GetMacAddress().ToLower(),
                                                           LicenceService.GetSuffix().ToLower().Trim());
            // ASCII encoding turns any non-ASCII character in these values into a question mark
            // before hashing.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(combinator);

            byte[] hash = md5.ComputeHash(inputBytes);

            // Sixteen-character alphabet, one character per 4-bit value.
            char[] CHARACTERS = "ACEGJLNPRTVXBDFH".ToCharArray();
            string keyWorking = string.Empty;
            // The 16-byte MD5 hash yields 32 characters: even positions take a byte's high nibble
            // and odd positions its low nibble, so a byte 0x3A contributes alphabet indexes 3 and
            // then 10.
            for (int i = 0; i < 32; i++)
            {
                keyWorking += CHARACTERS[(i % 2 == 0) ? (hash[i / 2] >> 4) : (hash[i / 2] & 0xF)];
            }

            // Exact, case-sensitive string comparison against the cleaned key.
            if (keyWorking == offlineKey)
            {
                Log.LogNotice(LicenceService.GetLogName(), @"ApplyOfflineKey", @"Offline key applied successfully!");

                // Leaves the trial state before the licence is marked valid.
                if (LicenceService.GetInstance().IsTrial())
                {
                    Log.LogNotice(LicenceService.GetLogName(), @"TrialState", @"Elevating from trial state to valid offline key.");
                    LicenceService.GetInstance().QuitTrial();
                }

                SetValid(true);
                // Runs after SetValid, so local subscribers are notified before the service is
                // told of the new key.
                LicenceService.GetInstance().LicenceChange(offlineKey);
            }
            else
            {
                // Logs the rejected key with the MAC address it was checked against.
                Log.LogNotice(LicenceService.GetLogName(), @"ApplyOfflineKey", @"Invalid offline key entered [{0}] for MAC Address : {1}",
                    offlineKey, LicenceService.GetInstance().GetMacAddress());
                LicenceService.GetInstance().SendTrialKey();
                SetValid(false);
            }
        }

        /// <summary>
        /// Read by the count check in IsLicenceValid; only SetRemaining changes it, and it starts
        /// at zero.
        /// </summary>
        private int remaining;

        public int GetRemaining()
        {
            return remaining;
        }

        private void SetRemaining(int quantity)
        {
            remaining = quantity;
        }

        /// <summary>
        /// Called on each monitor event to re-sync the local flag with the service.
        /// </summary>
        private void TokenMonitorHandler(object sender, System.EventArgs e)
        {
            SetValid(LicenceService.GetInstance().IsValid());
        }

        /// <summary>
        /// Unsubscribes both handlers before disposing the service instance that GetInstance
        /// returns.
        /// </summary>
        public void Dispose()
        {
            LicenceService cs = LicenceService.GetInstance();
            cs.SetCompletedHandler(cs.GetCompletedHandler() - new System.EventHandler<LicenceChangedArgs>(this.TransmitCompletedHandler));
            LicenceService cs1 = LicenceService.GetInstance();
            cs1.SetMonitorHandler(cs1.GetMonitorHandler() - new System.EventHandler(this.TokenMonitorHandler));
            LicenceService.GetInstance().Dispose();
        }
    }
}
