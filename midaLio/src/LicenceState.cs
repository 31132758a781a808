/*
 * Plain holder for a licence state snapshot: status, count, trial flag, valid-to and last-checked
 * times, and the auth token list. It has no logic; every field is read and written through paired
 * get and set methods.
 */
using System.Collections.Generic;
using System;

namespace midaLio
{
    internal sealed class LicenceState
    {
        /// <summary>
        /// Fields keep their defaults until set: status is the enum's zero value, count 0, trial
        /// false, both dates DateTime.MinValue and the token list null.
        /// </summary>
        private LicenceStatus status;
        private int count;
        private bool trial;
        private DateTime validTo;
        private DateTime lastChecked;
        private List<AuthToken> authTokens;

        public LicenceState()
        {
        }

        public LicenceStatus GetStatus()
        {
            return status;
        }

        public void SetStatus(LicenceStatus value)
        {
            status = value;
        }

        public int GetCount()
        {
            return count;
        }

        public void SetCount(int value)
        {
            count = value;
        }

        public bool IsTrial()
        {
            return trial;
        }

        public void SetTrial(bool value)
        {
            trial = value;
        }

        public DateTime GetValidTo()
        {
            return validTo;
        }

        public void SetValidTo(DateTime value)
        {
            validTo = value;
        }

        public DateTime GetLastChecked()
        {
            return lastChecked;
        }

        public void SetLastChecked(DateTime value)
        {
            lastChecked = value;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by a caller show up in this
        /// state.
        /// </summary>
        public List<AuthToken> GetAuthTokens()
        {
            return authTokens;
        }

        public void SetAuthTokens(List<AuthToken> value)
        {
            authTokens = value;
        }
    }
}
