using System.ComponentModel;
using System.Threading;

namespace FenleZa.LabEQIP.Desktop.Services.Classification {

    /// <summary>
    /// Allows a normal background worker to be aborted via a new
    /// Abort() method.
    /// </summary>
    public class AbortableBackgroundWorker : BackgroundWorker {
        private Thread _workerThread;
        /// <summary>
        /// Records the thread that runs DoWork, so that Abort can target it.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e) {
            _workerThread = Thread.CurrentThread;
            try {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException) {
                // Turns the abort into a cancellation. ResetAbort stops the exception from
                // rethrowing when the catch block ends, so the worker completes through its normal
                // cancelled path.
                e.Cancel = true;
                Thread.ResetAbort();
            }
            finally {
                // The thread goes back to the pool, where Abort must no longer reach it.
                _workerThread = null;
            }
        }

        public void Abort() {
            if (_workerThread != null) {
                _workerThread.Abort();
                _workerThread = null;
            }
        }
    }

}
