/*
 * Tests for Haupt's Deezer and News pages, run against a local HttpListener service that
 * Stubs.Webdienst starts on a free port. The constructor sends all requests that use the
 * process-wide default proxy to that port. It also sets the Deezer settings and two static Haupt
 * fields before any window exists. Some tests then point the proxy or the API setting at a freed
 * port where nothing listens, to see how the window copes without answers. Dispose waits for the
 * window's check thread, detaches the static title label, lets Hilfe close the windows and only
 * then stops the service.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Einstellung = Dalrono.Properties.Settings;

namespace HauptTests
{
    /// <summary>
    /// Deezer and News against the Webdienst from stubs/, reached through the proxy as in use.
    /// </summary>
    public class DeezerTests : Hilfe
    {
        /// <summary>
        /// Picked once per test instance; the constructor binds the web service to this port.
        /// </summary>
        private readonly int port = FreierPort();
        private readonly HttpListener webdienst;

        public DeezerTests()
        {
            webdienst = Stubs.Webdienst.Starten(port);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            Einstellung.Default.deezer = true;
            Einstellung.Default.deezerapi = "http://api.deezer.com";
            Einstellung.Default.deezerpfad = "1001";
            Einstellung.Default.token = "abc";
            // haupt is still null here, so Setzen can only succeed on static fields of Haupt.
            // These outlive each window, so every test starts them from the same values.
            Setzen("flowtitel", 0);
            Setzen("load", false);
        }

        public override void Dispose()
        {
            // haupt stays null when a test fails before Starten; then there is no window or thread
            // to wait for.
            if (haupt != null)
            {
                // The check threads still report to the window; deezerlab is static and outlives
                // the window.
                Warten(() => !Feld<Thread>("onlinetest").IsAlive);
                Pumpen(300);
                // Disposing a form disposes its child controls, so the static label is taken out
                // of this window before base.Dispose closes it.
                Feld<Label>("deezerlab").Parent = null;
            }
            base.Dispose();
            // Closed after base.Dispose, so the service still answers while the windows and their
            // threads shut down.
            webdienst.Close();
        }

        /// <summary>
        /// Binding to port 0 lets the system choose a free loopback port. The listener stops at
        /// once, so the number is free but not held; tests also use it as an address where nothing
        /// listens.
        /// </summary>
        private static int FreierPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        private Label Titel { get { return Feld<Label>("deezerlab"); } }
        private System.Windows.Forms.Timer Uhr { get { return Feld<System.Windows.Forms.Timer>("timer1"); } }

        [Fact]
        public void News_listet_die_Beiträge_und_spielt_ihr_Video()
        {
            Einstellung.Default.news = true;
            Einstellung.Default.newssymbol = true;
            Starten("news");
            // Eight tiles are expected: two picture tiles without text, four broadcasts in the
            // given order, then one starting with the programme name. Clicking the third must play
            // its video.
            Button[] kacheln = Knöpfe(Bereich);
            Assert.Equal(8, kacheln.Length);
            Assert.All(kacheln.Take(2), k => Assert.True(k.BackgroundImage != null && k.Text == ""));
            Assert.Equal(new[] { "tagesschau 20:00 Uhr", "tagesschau 17:00 Uhr", "heute 19:00 Uhr", "heute Xpress" }, kacheln.Skip(2).Take(4).Select(k => k.Text));
            Assert.StartsWith("Wissen macht Ah!", kacheln[6].Text);

            Klicken(kacheln[2]);
            Assert.Equal("http://www.tagesschau.de/video/tagesschau-2000.mp4", Spieler.URL);
            Assert.Equal(WMPLib.WMPPlayState.wmppsPlaying, Spieler.playState);
        }

        [Fact]
        public void Deezer_listet_Flow_Alben_und_Empfehlungen_und_spielt_ein_Album()
        {
            Einstellung.Default.deezerflow = true;
            Einstellung.Default.deezerempf = true;
            Starten("deezer");
            Button[] kacheln = Knöpfe(Bereich);
            // The Flow tile is tagged flow and each album by its id, and all four carry a picture.
            Assert.Equal(new object[] { "flow", "100001", "100002", "100003" }, kacheln.Select(k => k.Tag));
            Assert.All(kacheln, k => Assert.NotNull(k.BackgroundImage));

            Klicken(kacheln[1]);
            string[] lieder = { "Sonnenschein", "Am Badesee", "Eis am Stiel" };
            // Any of the album's three titles is accepted first; Weiter must switch to a different
            // one of them.
            Assert.Contains(Titel.Text, lieder);
            Assert.NotNull(Bereich.Controls.OfType<PictureBox>().Single().Image);
            UnterDemCover(Titel);
            Assert.Contains(Knöpfe(Bereich), k => k.Text == "Zurück");
            string vorher = Titel.Text;
            Drücken(Bereich, "Weiter");
            Assert.Contains(Titel.Text, lieder);
            Assert.NotEqual(vorher, Titel.Text);
        }

        /// <summary>The player reaches its tracks through a proxy that does not answer.</summary>
        private void PlayerOhneVerbindung()
        {
            // FreierPort releases its number before returning, so requests through this proxy find
            // no listener.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", FreierPort());
        }

        [Fact]
        public void Album_ohne_Titel_vom_Player_öffnet_und_geht_weiter()
        {
            Starten("deezer");
            // Cut only after Starten, so the album list is already loaded; opening the album and
            // pressing Weiter must still leave the player with its Zurück field.
            PlayerOhneVerbindung();
            Klicken(Knöpfe(Bereich)[0]);
            Drücken(Bereich, "Weiter");
            Assert.Contains(Knöpfe(Bereich), k => k.Text == "Zurück");
        }

        [Fact]
        public void Flow_ohne_Titel_vom_Player_öffnet_und_geht_zurück()
        {
            // The API is addressed by the service's own port, and the test expects the Flow list
            // of four to load though the default proxy no longer answers.
            Einstellung.Default.deezerapi = "http://127.0.0.1:" + port;
            PlayerOhneVerbindung();
            Starten("haupt");
            // Sent through Haupt_KeyDown; F5 starts Flow from the main page.
            Taste(Keys.F5);
            Assert.Equal(4, Feld<ListBox>("listBox1").Items.Count);
            Drücken(Bereich, "Zurück");
            Assert.Contains(Knöpfe(Bereich), k => k.Text == "Weiter");
        }

        [Fact]
        public void Flow_spielt_Titel_für_Titel_und_geht_von_selbst_weiter()
        {
            Starten("haupt");
            Taste(Keys.F5);
            Assert.Equal(4, Feld<ListBox>("listBox1").Items.Count);
            Assert.Equal("Schneeflocken", Titel.Text);
            UnterDemCover(Titel);
            // Each Flow title sets the timer to its own interval, 3000 ms for the first and 5000
            // ms for the second.
            Assert.Equal(3000, Uhr.Interval);
            Assert.True(Uhr.Enabled);

            Drücken(Bereich, "Weiter");
            Assert.Equal("Am Badesee", Titel.Text);
            Assert.Equal(5000, Uhr.Interval);
            // Waiting up to 8000 ms leaves room for the 5000 ms tick to reach the third title on
            // its own.
            Assert.True(Warten(() => Titel.Text == "Kastanien", 8000));
        }

        [Fact]
        public void Flow_nach_dem_Ende_beginnt_neu_und_Zurück_hält_die_Uhr_an()
        {
            Starten("haupt");
            Taste(Keys.F5);
            // With four entries, three presses reach the last title and a fourth wraps to the
            // first.
            for (int n = 0; n < 3; n++) Drücken(Bereich, "Weiter");
            Assert.Equal("Am Kamin", Titel.Text);
            Drücken(Bereich, "Weiter");
            Assert.Equal("Schneeflocken", Titel.Text);
            Assert.Equal(4, Feld<ListBox>("listBox1").Items.Count);

            Drücken(Leiste, "zurück");
            Assert.Equal("haupt", Feld<string>("seite"));
            Assert.False(Uhr.Enabled);
        }

        [Fact]
        public void Deezerfeld_wird_frei_sobald_die_API_antwortet()
        {
            // A freed port keeps the Deezer field disabled. After the setting points at the live
            // service, the test waits up to 15 s for a later check to enable it.
            Einstellung.Default.deezerapi = "http://127.0.0.1:" + FreierPort();
            Starten("haupt");
            Button feld = (Button)Leiste.Controls["Deezer"];
            Pumpen(500);
            Assert.False(feld.Enabled);
            Einstellung.Default.deezerapi = "http://127.0.0.1:" + port;
            Assert.True(Warten(() => feld.Enabled, 15000));
        }
    }
}
