// Stand-in for Vici.CoolStorage's CSTransaction, written from this program's callers.
using System;
using System.Data;

namespace Vici.CoolStorage
{
    /// <summary>
    /// A transaction on the current thread's connection; one begun inside another joins it.
    /// Disposing it without Commit rolls it back, and with it the transaction it joined.
    /// </summary>
    public class CSTransaction : IDisposable
    {
        private readonly CSDataProvider _db;
        private bool _ended;

        public CSTransaction(IsolationLevel isolationLevel)
        {
            _db = CSConfig.DB;
            _db.BeginTransaction(isolationLevel);
        }

        public void Commit() => End(true);

        public void Rollback() => End(false);

        public void Dispose() => End(false);

        private void End(bool commit)
        {
            if (_ended) return;
            _ended = true;
            _db.EndTransaction(commit);
        }
    }
}
