using System;
using System.Runtime.InteropServices;

namespace FenleZa.LabEQIP.Desktop.Core
{
    /// <summary>
    /// The user32 calls that let a second instance signal the running one.
    /// </summary>
    internal static class WinAPI
    {
        /// <summary>
        /// Posting to this handle sends the message to every top-level window.
        /// </summary>
        public const int HWND_BROADCAST = 0xffff;

        /// <summary>
        /// Returns the same message id for the same name in every process.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string message);

        [DllImport("user32")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, int message, IntPtr wParameter, IntPtr lParameter);
    }
}
