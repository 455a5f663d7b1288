// Stand-in for Vici.CoolStorage's CSConfig, written from this program's callers.
using System;
using System.IO;

namespace Vici.CoolStorage
{
    public static class CSConfig
    {
        private static readonly object LogLock = new object();
        private static StreamWriter _log;
        private static string _logPath;
        private static CSDataProvider _db;
        [ThreadStatic] private static CSDataProvider _threadDb;
        [ThreadStatic] private static CSDataProvider _threadDbOrigin;

        public static bool Logging { get; set; }
        public static string LogFileName { get; set; }

        /// <summary>
        /// Only one provider, for the default context, is kept here; CoolStorage's own CSConfig
        /// also accepts providers registered under a context name.
        /// </summary>
        public static void SetDB(CSDataProvider provider)
        {
            _db = provider;
        }

        /// <summary>This thread's clone of the provider given to SetDB, made on first use.</summary>
        internal static CSDataProvider DB
        {
            get
            {
                if (_db == null) throw new InvalidOperationException("CSConfig.SetDB was not called");
                if (_threadDbOrigin != _db)
                {
                    _threadDb?.Dispose();
                    _threadDb = _db.Clone();
                    _threadDbOrigin = _db;
                }
                return _threadDb;
            }
        }

        internal static void Log(string sql)
        {
            if (!Logging || string.IsNullOrEmpty(LogFileName)) return;
            lock (LogLock)
            {
                if (_logPath != LogFileName || !File.Exists(LogFileName))
                {
                    _log?.Dispose();
                    _log = new StreamWriter(LogFileName, true) { AutoFlush = true };
                    _logPath = LogFileName;
                }
                _log.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + sql);
            }
        }
    }
}
