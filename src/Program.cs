using System;
using System.Windows.Forms;

namespace Dalrono
{
    static class Program
    {
        /// <summary>
        /// The start: "Haupt.exe [seite]" opens the main window on the page "haupt" or the one
        /// given.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Haupt haupt = new Haupt(args.Length > 0 ? args[0] : "haupt");
            // Windows gives a maximized form the screen's size before Load lays it out; Mono only
            // later, through the window manager.
            haupt.Size = Screen.PrimaryScreen.Bounds.Size;
            Application.Run(haupt);
        }
    }
}
