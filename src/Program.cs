using System;
using System.Windows.Forms;

namespace Dalrono
{
    static class Program
    {
        /// <summary>
        /// Der Start: "Haupt.exe [seite]" öffnet das Hauptfenster auf der Seite "haupt" oder der
        /// angegebenen.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new Haupt(args.Length > 0 ? args[0] : "haupt"));
        }
    }
}
