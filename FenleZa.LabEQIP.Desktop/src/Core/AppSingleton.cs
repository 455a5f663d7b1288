/*
 * Decides, on first use of the class, whether this process is the only running instance. The
 * static constructor registers a window message named after the mutex and then asks for ownership
 * of the named mutex. If the mutex already existed, IsSingle is false and the message is broadcast
 * to all top-level windows.
 */
using System;
using System.Threading;

namespace FenleZa.LabEQIP.Desktop.Core
{
    internal static class AppSingleton
    {
        public const string MutexName = "FenleZa.LabEQIP.Desktop{9325C8DB-8015-4777-AC44-A44A7C630E6F}";

        public static readonly bool IsSingle;
        public static readonly int Message;
        public static readonly Mutex Mutex;

        static AppSingleton()
        {
            Message = WinAPI.RegisterWindowMessage(MutexName);
            Mutex = new Mutex(true, MutexName, out IsSingle);
            if (!IsSingle) WinAPI.PostMessage((IntPtr)WinAPI.HWND_BROADCAST, Message, IntPtr.Zero, IntPtr.Zero);
        }

        public static void DisposeMutex()
        {
            Mutex.Dispose();
        }
    }
}
