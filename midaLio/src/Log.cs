/*
 * Static logging helpers that write to the Crestron error log with a fixed prefix, the app name
 * and a context label. Each helper formats its message the same way, then picks a log level or an
 * output target.
 */
using System;
using Crestron.SimplSharp;

namespace midaLio
{
    internal static class Log
    {
        /// <summary>
        /// String.Format runs only when arguments are given, so a message containing literal braces
        /// and no arguments passes through unchanged instead of throwing a FormatException.
        /// </summary>
        private static String Format(String fmt, params object[] pars)
        {
            if (pars.Length > 0)
            {
                return String.Format(fmt, pars);
            }
            else
            {
                return fmt;
            }
        }

        /// <summary>
        /// Writes through the caller's delegate instead of the error log, with no enabled check;
        /// the caller decides whether and where output goes.
        /// </summary>
        public static void WriteDebugAction(Action<String> writeFnc, String appname, String context, String fmt, params object[] pars)
        {
            String msg = Format(fmt, pars);
            writeFnc(String.Format("Zenvatix Debug:{0} - {1}: {2}", appname, context, msg));
        }

        /// <summary>
        /// Debug lines go out at notice level, and only when enabled is true; otherwise the message
        /// is never even formatted.
        /// </summary>
        public static void WriteDebugIf(bool enabled, String appname, String context, String fmt, params object[] pars)
        {
            if (enabled)
            {
                String msg = Format(fmt, pars);
                ErrorLog.Notice(String.Format("Zenvatix Debug:{0} - {1}: {2}", appname, context, msg));
            }
        }

        public static void LogError(String appname, String context, String fmt, params object[] pars)
        {
            String msg = Format(fmt, pars);
            ErrorLog.Error(String.Format("Zenvatix:{0} - {1}: {2}", appname, context, msg));
        }

        public static void LogWarning(String appname, String context, String fmt, params object[] pars)
        {
            String msg = Format(fmt, pars);
            ErrorLog.Warn(String.Format("Zenvatix:{0} - {1}: {2}", appname, context, msg));
        }

        public static void LogNotice(String appname, String context, String fmt, params object[] pars)
        {
            String msg = Format(fmt, pars);
            ErrorLog.Notice(String.Format("Zenvatix:{0} - {1}: {2}", appname, context, msg));
        }

        /// <summary>
        /// Same signature as the other helpers but discards everything, so it can take their place
        /// where a logging method is passed around.
        /// </summary>
        public static void LogNoOp(String appname, String context, String fmt, params object[] pars)
        {
            return;
        }
    }
}
