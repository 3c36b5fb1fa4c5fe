/*
 * Funnels the application's logging through one NLog logger created when the class is first used;
 * each level method forwards its message, format arguments or exception unchanged. SetUnitTest
 * replaces the process-wide NLog configuration with a single file target.
 */
using System;
using System.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace FenteRix
{
    public static class Log
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static void Trace(string msg) => logger.Trace(msg);
        public static void Trace(string format, params object[] args) => logger.Trace(format, args);

        public static void Debug(string msg) => logger.Debug(msg);
        public static void Debug(string format, params object[] args) => logger.Debug(format, args);

        public static void Info(string msg) => logger.Info(msg);
        public static void Info(string format, params object[] args) => logger.Info(format, args);

        public static void Warn(string msg) => logger.Warn(msg);
        public static void Warn(string format, params object[] args) => logger.Warn(format, args);
        public static void Warn(Exception ex) => logger.Warn(ex);
        public static void Warn(Exception ex, string msg) => logger.Warn(ex, msg);

        public static void Error(string msg) => logger.Error(msg);
        public static void Error(string format, params object[] args) => logger.Error(format, args);
        public static void Error(Exception ex) => logger.Error(ex);
        public static void Error(Exception ex, string msg) => logger.Error(ex, msg);
        /// <summary>
        /// The first element must be the message template and the rest are its arguments, so
        /// Error(ex, "id {0}", 5) logs "id 5"; an empty array throws IndexOutOfRangeException.
        /// </summary>
        public static void Error(Exception ex, params object[] args) => logger.Error(ex, (string)args[0], args.Skip(1).ToArray());

        public static void SetUnitTest()
        {
            var cnf = new LoggingConfiguration();
            var tgt = new FileTarget();
            cnf.AddTarget("file", tgt);
            tgt.FileName = "${basedir}/UnitTest.log";
            // skipFrames=1 skips the wrapper's own frame, so the call site shown is the method
            // that called Log.
            tgt.Layout = "${longdate}[${level:uppercase=true}] ${callsite:skipFrames=1} ${exception} ${message}";
            // The "*" pattern matches every logger name, and the Debug minimum drops Trace
            // entries.
            var rl = new LoggingRule("*", LogLevel.Debug, tgt);
            cnf.LoggingRules.Add(rl);
            LogManager.Configuration = cnf;
        }
    }
}
