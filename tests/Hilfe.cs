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
    /// Startet Haupt wie Main, drückt Felder und liest den Zustand des Fensters. Die Einstellungen
    /// liegen in einem eigenen Ordner und beginnen in jedem Test bei ihren Vorgaben.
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
        /// Drückt das Feld und lässt die Nachrichten laufen, bis ein Bild, das PictureBox im
        /// Hintergrund lädt, fertig ist (Mono lädt ImageLocation nie zwei Mal zugleich).
        /// </summary>
        protected static void Klicken(Button knopf)
        {
            knopf.PerformClick();
            Pumpen(100);
        }

        protected void Taste(Keys taste)
        {
            typeof(Haupt).GetMethod("Haupt_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(haupt, new object[] { haupt, new KeyEventArgs(taste) });
        }

        /// <summary>Legt einen Ordner mit den genannten Dateien an; .jpg-Dateien sind echte Bilder.</summary>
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
