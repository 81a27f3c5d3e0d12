using System;
using System.Runtime.InteropServices;

namespace SingleInstance
{
    public static class SingleApplication
    {
        /// <summary>
        /// Die Fensterbefehle aus user32, mit denen Tobii_Click das Fenster einer anderen
        /// Anwendung nach vorn holt.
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
