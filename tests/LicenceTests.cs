using System;
using midaLio;
using Xunit;

namespace Tests
{
    public class LicenceTests : RefusedLicenceTest
    {
        private static LicenceManager NewManager()
        {
            return new LicenceManager("AvigilonRulePost", "", "PRODUCT_KEY_PLACEHOLDER", false, true);
        }

        [Fact]
        public void RefusingServerLeavesNoLicence()
        {
            LicenceManager manager = NewManager();

            Assert.Contains(LicenceServer.Program.Refusal, Output.ToString());
            Assert.Equal(LicenceStatus.NoLicence, manager.GetLicenceStatus());
            Assert.False(LicenceService.GetInstance().IsValid());
            Assert.False(manager.IsLicenceValid());
        }

        [Fact]
        public void OfflineKeyEmptyDoesNothingAndWrongAsksForTrialAndStaysInvalid()
        {
            LicenceManager manager = NewManager();
            // Clears the log so that the empty-key check sees only what ApplyOfflineKey("")
            // writes.
            Output.GetStringBuilder().Clear();

            manager.ApplyOfflineKey("");
            Assert.Equal("", Output.ToString());

            // Spaces and dashes are stripped and the rest is upper-cased, so the log should show
            // "ABCDEFGH".
            manager.ApplyOfflineKey("abcd-ef gh");
            string log = Output.ToString();
            string invalid = "Invalid offline key entered [ABCDEFGH] for MAC Address : " + LicenceService.GetInstance().GetMacAddress();
            Assert.Contains(invalid, log);
            // Searches only after the invalid-key line, so the refusal must come from a new
            // request made after the wrong key, not from the startup check.
            Assert.Contains(LicenceServer.Program.Refusal, log.Substring(log.IndexOf(invalid)));
            Assert.Equal(LicenceStatus.NoLicence, manager.GetLicenceStatus());
            Assert.False(manager.IsLicenceValid());
        }

        [Fact]
        public void NoReplyIsLoggedAndLeavesTheLicenceRefused()
        {
            // The base constructor set this variable; clearing it leaves only the path as the URL.
            // The next test's constructor sets it again.
            Environment.SetEnvironmentVariable("MIDALIO_LICENCE_SERVER", null);
            LicenceManager manager = NewManager();

            Assert.Contains("No reply from the licence server", Output.ToString());
            Assert.False(manager.IsLicenceValid());
        }
    }
}
