/*
 * Gives the SQliteDatabase namespace a static logging API in which each overload forwards straight
 * to FenteRix.Log at the same severity. Callers choose the severity by method name. They can pass
 * a plain message, a tag with a message, a tag with a format string and arguments, or an exception
 * with an optional message. The tag variants never hand the tag on, only the message or the
 * format.
 */
using System;

namespace SQliteDatabase
{
    /// <summary>
    /// Static facade for the database layer; every call goes to FenteRix.Log, so no state
    /// other than LOG_LEVEL lives here.
    /// </summary>
    class Log
    {
        /// <summary>
        /// Severity codes rise with severity, from DEBUG at 1 to ERROR at 4, and NONE at 99 sits
        /// well above every real level.
        /// </summary>
        public static readonly int LOG_LEVEL_DEBUG = 1;
        public static readonly int LOG_LEVEL_INFO = 2;
        public static readonly int LOG_LEVEL_WARN = 3;
        public static readonly int LOG_LEVEL_ERROR = 4;
        public static readonly int LOG_LEVEL_NONE = 99;

        /// <summary>
        /// It is settable at runtime and starts at LOG_LEVEL_DEBUG, the lowest defined code, but
        /// the forwarding methods here pass every message on whatever its value.
        /// </summary>
        public static int LOG_LEVEL { get; set; } = LOG_LEVEL_DEBUG;
        /// <summary>
        /// The constructor is private, so the class is used only through its static members.
        /// </summary>
        private Log()
        {

        }

        public static void Trace(string message)
        {
            FenteRix.Log.Trace(message);
        }
        public static void Debug(string message)
        {
            FenteRix.Log.Debug(message);
        }
        public static void Info(string message)
        {
            FenteRix.Log.Info(message);
        }
        public static void Warn(string message)
        {
            FenteRix.Log.Warn(message);
        }
        public static void Error(string message)
        {
            FenteRix.Log.Error(message);
        }
        /// <summary>
        /// From here on, the tag parameter is accepted but never forwarded, so a tag given here
        /// does not reach FenteRix.Log.
        /// </summary>
        public static void Trace(string tag, string message)
        {
            FenteRix.Log.Trace(message);
        }
        public static void Debug(string tag, string message)
        {
            FenteRix.Log.Debug(message);
        }
        public static void Info(string tag, string message)
        {
            FenteRix.Log.Info(message);
        }
        public static void Warn(string tag, string message)
        {
            FenteRix.Log.Warn(message);
        }
        public static void Error(string tag, string message)
        {
            FenteRix.Log.Error(message);
        }

        /// <summary>
        /// The format and args pass through unchanged; placeholder handling is up to FenteRix,
        /// and the tag is dropped as above.
        /// </summary>
        public static void Trace(string tag, string format, params object[] args)
        {
            FenteRix.Log.Trace(format, args);
        }
        public static void Debug(string tag, string format, params object[] args)
        {
            FenteRix.Log.Debug(format, args);
        }
        public static void Info(string tag, string format, params object[] args)
        {
            FenteRix.Log.Info(format, args);
        }
        public static void Warn(string tag, string format, params object[] args)
        {
            FenteRix.Log.Warn(format, args);
        }
        public static void Error(string tag, string format, params object[] args)
        {
            FenteRix.Log.Error(format, args);
        }

        /// <summary>
        /// Exception overloads exist only for Warn and Error, and the exception and optional msg go
        /// to FenteRix as given.
        /// </summary>
        public static void Warn(Exception ex)
        {
            FenteRix.Log.Warn(ex);
        }
        public static void Warn(Exception ex, string msg)
        {
            FenteRix.Log.Warn(ex, msg);
        }
        public static void Error(Exception ex)
        {
            FenteRix.Log.Error(ex);
        }
        public static void Error(Exception ex, string msg)
        {
            FenteRix.Log.Error(ex, msg);
        }
    }
}
