using System;
using System.Runtime.InteropServices;

namespace SingleInstance
{
    public static class SingleApplication
    {
        /// <summary>
        /// The window functions from user32 that Tobii_Click uses to bring another application's
        /// window to the front.
        /// </summary>
        public static class SafeNativeMethods
        {
            [DllImport("user32.dll")]
            internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll")]
            internal static extern bool SetForegroundWindow(IntPtr hWnd);
        }
    }
}
