/*
 * Mutable holder for the five settings LicenceManager takes: app name, prefix, suffix, debug flag
 * and time-check flag.
 */
namespace midaLio
{
    /// <summary>
    /// Strings start as null and flags as false; LicenceManager reads every value once in its
    /// constructor, so setter calls made after the manager is built do not reach it.
    /// </summary>
    internal sealed class LicenceConfig
    {
        private string appName;
        private string prefix;
        private string suffix;
        private bool debugEnabled;
        private bool useTimeCheck;

        public LicenceConfig()
        {
        }

        public string GetAppName()
        {
            return appName;
        }

        public void SetAppName(string value)
        {
            appName = value;
        }

        public string GetPrefix()
        {
            return prefix;
        }

        public void SetPrefix(string value)
        {
            prefix = value;
        }

        public string GetSuffix()
        {
            return suffix;
        }

        public void SetSuffix(string value)
        {
            suffix = value;
        }

        public bool IsDebugEnabled()
        {
            return debugEnabled;
        }

        public void SetDebugEnabled(bool value)
        {
            debugEnabled = value;
        }

        public bool GetUseTimeCheck()
        {
            return useTimeCheck;
        }

        public void SetUseTimeCheck(bool value)
        {
            useTimeCheck = value;
        }
    }
}
