using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dalrono;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HauptTests
{
    /// <summary>
    /// Starts Haupt as Main does, presses fields and reads the window's state. The settings live
    /// in a folder of their own and start from their defaults in every test.
    /// </summary>
    public abstract class Hilfe : IDisposable
    {
        static Hilfe()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "HauptTests-Einstellungen"));
        }

        protected readonly string ordner = Path.Combine(Path.GetTempPath(), "HauptTests-" + Guid.NewGuid().ToString("N"));
        protected Haupt haupt;

        protected Hilfe()
        {
            Dalrono.Properties.Settings.Default.Reset();
            Dalrono.Properties.Settings.Default.schließen = false;
            Directory.CreateDirectory(ordner);
        }

        public virtual void Dispose()
        {
            haupt?.Dispose();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
            Directory.Delete(ordner, true);
        }

        protected Haupt Starten(string seite)
        {
            haupt = new Haupt(seite);
            haupt.Show();
            Pumpen(100);
            return haupt;
        }

        protected static void Pumpen(int ms)
        {
            Warten(() => false, ms);
        }

        protected static bool Warten(Func<bool> bedingung, int ms = 10000)
        {
            var uhr = Stopwatch.StartNew();
            while (!bedingung())
            {
                if (uhr.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        protected T Feld<T>(string name)
        {
            FieldInfo f = typeof(Haupt).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)f.GetValue(f.IsStatic ? null : haupt);
        }

        protected void Setzen(string name, object wert)
        {
            FieldInfo f = typeof(Haupt).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
            f.SetValue(f.IsStatic ? null : haupt, wert);
        }

        protected FlowLayoutPanel Leiste { get { return Feld<FlowLayoutPanel>("leisteoben"); } }
        protected FlowLayoutPanel Bereich { get { return Feld<FlowLayoutPanel>("Anzeigebereich"); } }
        protected AxWMPLib.AxWindowsMediaPlayer Spieler { get { return Feld<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer1"); } }

        protected static Button[] Knöpfe(Control bereich)
        {
            return bereich.Controls.OfType<Button>().ToArray();
        }

        protected static void Drücken(Control bereich, string text)
        {
            Button knopf = Knöpfe(bereich).FirstOrDefault(b => b.Text == text);
            Assert.True(knopf != null, text + " fehlt in: " + string.Join(", ", Knöpfe(bereich).Select(b => b.Text)));
            Klicken(knopf);
        }

        /// <summary>
        /// Presses the field and runs the message loop until a picture that PictureBox loads in
        /// the background is done (Mono never loads ImageLocation twice at once).
        /// </summary>
        protected static void Klicken(Button knopf)
        {
            knopf.PerformClick();
            Pumpen(100);
        }

        /// <summary>
        /// Once finden returns a window, runs tun on it and closes it. A timer polls, so the
        /// window may be a modal one that the next call opens.
        /// </summary>
        protected static void Sobald<T>(Func<T> finden, Action<T> tun) where T : Form
        {
            var uhr = new System.Windows.Forms.Timer { Interval = 200 };
            uhr.Tick += (s, e) =>
            {
                T fenster = finden();
                if (fenster == null) return;
                uhr.Stop();
                tun(fenster);
                fenster.Close();
            };
            uhr.Start();
        }

        /// <summary>
        /// The playing title lies under the cover, within the tile area's visible height.
        /// </summary>
        protected void UnterDemCover(Label titel)
        {
            PictureBox cover = Bereich.Controls.OfType<PictureBox>().Single();
            Assert.InRange(titel.Left, cover.Left, cover.Right);
            Assert.InRange(titel.Top, cover.Bottom, Bereich.ClientSize.Height);
            Assert.InRange(titel.Bottom, cover.Bottom, Bereich.ClientSize.Height);
        }

        /// <summary>The calls that the user32 stand-in is given while aktion runs.</summary>
        protected string[] User32Aufrufe(Action aktion)
        {
            string datei = Path.Combine(ordner, "user32.log");
            File.Delete(datei);
            Environment.SetEnvironmentVariable("USER32_LOG", datei);
            try { aktion(); }
            finally { Environment.SetEnvironmentVariable("USER32_LOG", null); }
            return File.Exists(datei) ? File.ReadAllLines(datei) : new string[0];
        }

        /// <summary>A handle as the stand-in prints it (C's %p).</summary>
        protected static string Zeiger(IntPtr h)
        {
            return h == IntPtr.Zero ? "(nil)" : "0x" + h.ToString("x");
        }

        protected void Taste(Keys taste)
        {
            typeof(Haupt).GetMethod("Haupt_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(haupt, new object[] { haupt, new KeyEventArgs(taste) });
        }

        /// <summary>Creates a folder with the named files; .jpg files are real pictures.</summary>
        protected string Anlegen(string pfad, params string[] dateien)
        {
            string ziel = Path.Combine(ordner, pfad);
            Directory.CreateDirectory(ziel);
            foreach (string datei in dateien)
            {
                if (datei.EndsWith(".jpg"))
                {
                    using (var bmp = new Bitmap(8, 8)) bmp.Save(Path.Combine(ziel, datei), ImageFormat.Jpeg);
                }
                else
                {
                    File.WriteAllText(Path.Combine(ziel, datei), datei);
                }
            }
            return ziel;
        }
    }
}
