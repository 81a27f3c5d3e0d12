/*
 * UI tests for Haupt's local pages: start through the entry point, music folders as playlists,
 * resuming audiobooks, picture books, pictures, videos, scrolling, back navigation, keys, volume
 * and eye-tracking fields. Each test builds folders under ordner with Anlegen, points the matching
 * path setting at them, opens a page with Starten and presses fields by their text. State is read
 * back through reflection on Haupt's fields, from the media player, from files the program writes
 * and from the log of user32 calls. Windows that open by themselves, such as messages or settings,
 * are handled by Sobald timers set up before the call that opens them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dalrono;
using Tobii.TecSDK.Client;
using Tobii.TecSDK.Client.Interaction.Forms;
using Xunit;
using Einstellung = Dalrono.Properties.Settings;

namespace HauptTests
{
    public class HauptTests : Hilfe
    {
        [Fact]
        public void Start_zeigt_Werkzeugleiste_über_den_Bildschirm_und_Fehlermeldung()
        {
            // Hilfe turns schließen off for every test; here it is on, so the bar begins with
            // Schließen.
            Einstellung.Default.schließen = true;
            string[] felder = null;
            int breite = 0;
            // Set up before the entry point runs: the timer reads the bar from the window that
            // appears, then closes it. The assertions after Invoke read what the timer stored, so
            // they rely on Invoke returning only after that.
            Sobald(() => Application.OpenForms.OfType<Haupt>().SingleOrDefault(), fenster =>
            {
                haupt = fenster;
                // Only fields whose bottom lies within the bar's height count, that is, those in
                // the visible row.
                felder = Knöpfe(Leiste).Where(b => b.Bottom <= Leiste.Height).Select(b => b.Text).ToArray();
                breite = Leiste.Width;
            });
            typeof(Haupt).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            Assert.Equal(Screen.PrimaryScreen.Bounds.Width, breite);
            Assert.Equal(new[] { "Schließen", "", "Musik", "Bücher", "Bilder", "Videos", "" }, felder);
            Assert.Empty(Knöpfe(Bereich));

            string meldung = "Die Datei fehlt: C:\\Musik";
            // A page name that is no page becomes an error: the window stays on the main page and
            // a Fehler form shows the text.
            Starten(meldung);
            Assert.Equal("haupt", Feld<string>("seite"));
            Fehler fehler = Application.OpenForms.OfType<Fehler>().Single();
            Assert.Contains(fehler.Controls.OfType<Label>(), l => l.Text == meldung);
            Drücken(fehler, "OK");
            Assert.True(fehler.IsDisposed || !fehler.Visible);
        }

        [Fact]
        public void Musikordner_spielt_als_Wiedergabeliste()
        {
            Anlegen("Musik/Album", "Kapitel1.mp3", "Kapitel2.mp3", "Kapitel3.mp3", "cover.jpg");
            Anlegen("Musik/Leer", "text.txt");
            Einstellung.Default.musikpfad = Path.Combine(ordner, "Musik");
            Starten("musik");
            // Tiles carry their folder path as Tag. The album with cover.jpg shows it as
            // background, while Leer, without music, shows its name.
            Button album = Knöpfe(Bereich).Single(b => ((string)b.Tag).EndsWith("Album"));
            Assert.NotNull(album.BackgroundImage);
            Assert.Equal("Leer", Knöpfe(Bereich).Single(b => b != album).Text);

            Klicken(album);
            Assert.Equal(WMPLib.WMPPlayState.wmppsPlaying, Spieler.playState);
            // The three mp3 files are queued in order, and the title is the file name without
            // extension.
            Assert.Equal(new[] { "Kapitel1", "Kapitel2", "Kapitel3" }, Enumerable.Range(0, 3).Select(n => Spieler.currentPlaylist.get_Item(n).name));
            Assert.Equal("Kapitel1", haupt.titel.Text);
            Assert.NotNull(Bereich.Controls.OfType<PictureBox>().Single().Image);
            UnterDemCover(haupt.titel);
            Drücken(Bereich, "Weiter");
            Assert.Equal("Kapitel2", haupt.titel.Text);
            Drücken(Bereich, "Zurück");
            Assert.Equal("Kapitel1", haupt.titel.Text);
        }

        [Fact]
        public void Musikordner_ohne_Musik_meldet_es_und_öffnet_den_Spieler()
        {
            Anlegen("Musik/Leer", "text.txt");
            Einstellung.Default.musikpfad = Path.Combine(ordner, "Musik");
            Starten("musik");
            bool gemeldet = false;
            // Any other visible form counts as the message; Sobald closes it so the click's
            // handling can go on.
            Sobald(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != haupt && f.Visible), fenster => gemeldet = true);
            Klicken(Knöpfe(Bereich).Single());
            Assert.True(gemeldet);
            Assert.Equal("", haupt.titel.Text);
            Assert.Contains(Knöpfe(Bereich), b => b.Text == "Weiter");
        }

        [Fact]
        public void Hörbuch_setzt_fort_und_speichert_beim_Verlassen()
        {
            string buch = Anlegen("Musik/Hörbuch Eins", "1.mp3", "2.mp3", "3.mp3");
            // titel 1 names the second file, 2.mp3, and zeit 42 the position in seconds. The range
            // up to 50 allows for playback between resuming and the check.
            File.WriteAllText(buch + "\\hörbuch.xml", "<Files><titel>1</titel><zeit>42</zeit></Files>");
            Einstellung.Default.musikpfad = Path.Combine(ordner, "Musik");
            Starten("musik");
            Klicken(Knöpfe(Bereich).Single());
            Assert.Equal("2", haupt.titel.Text);
            Assert.InRange(Spieler.Ctlcontrols.currentPosition, 42, 50);

            // Weiter moves to 3.mp3, index 2. Leaving player and list saves that index with
            // position 7, again allowing for playback time.
            Drücken(Bereich, "Weiter");
            Spieler.Ctlcontrols.currentPosition = 7;
            Drücken(Leiste, "zurück");
            Drücken(Leiste, "zurück");
            Assert.Equal("haupt", Feld<string>("seite"));
            Assert.Equal(WMPLib.WMPPlayState.wmppsStopped, Spieler.playState);
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(File.ReadAllText(buch + "\\hörbuch.xml"));
            Assert.Equal("2", xml.SelectSingleNode("Files/titel").InnerText);
            Assert.InRange(Convert.ToDouble(xml.SelectSingleNode("Files/zeit").InnerText), 7, 15);

            // Chosen again, also straight from the list, it resumes and is saved again.
            Drücken(Leiste, "Musik");
            // Opening, going back to the list and opening again from there must still resume at
            // 3.mp3.
            Klicken(Knöpfe(Bereich).Single());
            Drücken(Leiste, "zurück");
            Klicken(Knöpfe(Bereich).Single());
            Assert.Equal("3", haupt.titel.Text);
            // Zurück moves to 2.mp3, index 1, which is saved with position 20 once both levels are
            // left.
            Drücken(Bereich, "Zurück");
            Spieler.Ctlcontrols.currentPosition = 20;
            Drücken(Leiste, "zurück");
            Drücken(Leiste, "zurück");
            xml.LoadXml(File.ReadAllText(buch + "\\hörbuch.xml"));
            Assert.Equal("1", xml.SelectSingleNode("Files/titel").InnerText);
            Assert.InRange(Convert.ToDouble(xml.SelectSingleNode("Files/zeit").InnerText), 20, 28);
        }

        [Fact]
        public void Bilderbuch_blättert_mit_Ton_und_endet_in_der_Liste()
        {
            string buch = Anlegen("Bücher/Raupe", "Seite1.jpg", "Seite2.jpg", "Seite3.jpg");
            string[] seiten = { Path.Combine(buch, "Seite1.jpg"), Path.Combine(buch, "Seite2.jpg"), Path.Combine(buch, "Seite3.jpg") };
            Einstellung.Default.buchpfad = Path.Combine(ordner, "Bücher");
            Starten("buch");
            Klicken(Knöpfe(Bereich).Single());
            PictureBox seite = Feld<PictureBox>("pictureBox1");
            Assert.Equal(seiten[0], seite.ImageLocation);
            // Each page's sound path is the page's path with .wav for .jpg; no sound file exists,
            // yet Ton wiedergeben is offered.
            Assert.Equal(seiten[0].Replace(".jpg", ".wav"), Feld<string>("musikpfad"));
            Assert.Contains(Knöpfe(Bereich), b => b.Text == "Ton wiedergeben");

            Drücken(Bereich, "Nächste Seite");
            Assert.Equal(seiten[1], seite.ImageLocation);
            Assert.Equal(seiten[1].Replace(".jpg", ".wav"), Feld<string>("musikpfad"));
            // zurück inside the tile area turns back one page, unlike zurück in the bar.
            Drücken(Bereich, "zurück");
            Assert.Equal(seiten[0], seite.ImageLocation);
            // From page 1, two presses reach page 3 and the third leaves the book, showing the
            // list with the book's folder as its only tile.
            for (int n = 0; n < 3; n++) Drücken(Bereich, "Nächste Seite");
            Assert.Equal(buch, Knöpfe(Bereich).Single().Tag);
        }

        [Fact]
        public void Bilderbuch_mit_autoton_blättert_auch_zu_Seiten_ohne_Ton()
        {
            string buch = Anlegen("Bücher/Raupe", "Seite1.jpg", "Seite2.jpg");
            Einstellung.Default.buchpfad = Path.Combine(ordner, "Bücher");
            // autoton is on and neither page has a .wav file, so turning to a page must not stop
            // at its missing sound.
            Einstellung.Default.autoton = true;
            Starten("buch");
            Klicken(Knöpfe(Bereich).Single());
            Drücken(Bereich, "Nächste Seite");
            Assert.Equal(Path.Combine(buch, "Seite2.jpg"), Feld<PictureBox>("pictureBox1").ImageLocation);
            Assert.Contains(Knöpfe(Bereich), b => b.Text == "Nächste Seite");
            // The missing sound is not handed to SoundPlayer, which would throw on loading it.
            Assert.Equal("", Feld<System.Media.SoundPlayer>("sp").SoundLocation);
        }

        [Fact]
        public void Bilderbuch_und_Bilder_ohne_jpg_öffnen_leer_und_führen_zur_Liste()
        {
            string leer = Anlegen("Bücher/Leer", "text.txt");
            Anlegen("Bücher/Raupe", "Seite1.jpg");
            Anlegen("Bilder/Leer", "text.txt");
            Einstellung.Default.buchpfad = Path.Combine(ordner, "Bücher");
            Einstellung.Default.bildpfad = Path.Combine(ordner, "Bilder");
            Starten("buch");
            // Raupe, having a picture, is the tile without text; Leer shows its name.
            Klicken(Knöpfe(Bereich).Single(b => b.Text == ""));
            Drücken(Leiste, "zurück");
            Klicken(Knöpfe(Bereich).Single(b => b.Text == "Leer"));
            Assert.Null(Feld<PictureBox>("pictureBox1").Image);
            // A book without pictures opens with no image. Sound and page turn still work, and the
            // turn leads to the list with Leer's tile.
            Drücken(Bereich, "Ton wiedergeben");
            Drücken(Bereich, "Nächste Seite");
            Assert.Contains(Knöpfe(Bereich), b => (string)b.Tag == leer);

            Drücken(Leiste, "zurück");
            Drücken(Leiste, "Bilder");
            Klicken(Knöpfe(Bereich).Single());
            // A picture folder without jpg files ends in the list the same way after one page
            // turn.
            Drücken(Bereich, "Nächste Seite");
            Assert.Equal("Leer", Knöpfe(Bereich).Single().Text);
        }

        [Fact]
        public void Bilderbuch_nach_der_letzten_Seite_führt_zurück_einmal_zur_Hauptseite()
        {
            Anlegen("Bücher/Raupe", "Seite1.jpg");
            Einstellung.Default.buchpfad = Path.Combine(ordner, "Bücher");
            Starten("buch");
            Klicken(Knöpfe(Bereich).Single());
            // After the last page the list shows, and a single zurück from there reaches the main
            // page.
            Drücken(Bereich, "Nächste Seite");
            Drücken(Leiste, "zurück");
            Assert.Equal("haupt", Feld<string>("seite"));
        }

        [Fact]
        public void Bilder_blättern_und_enden_in_der_Liste()
        {
            string ordnerbilder = Anlegen("Bilder/Urlaub", "Bild1.jpg", "Bild2.jpg", "Bild3.jpg");
            string[] bilder = { Path.Combine(ordnerbilder, "Bild1.jpg"), Path.Combine(ordnerbilder, "Bild2.jpg"), Path.Combine(ordnerbilder, "Bild3.jpg") };
            Einstellung.Default.bildpfad = Path.Combine(ordner, "Bilder");
            Starten("bild");
            Klicken(Knöpfe(Bereich).Single());
            PictureBox bild = Feld<PictureBox>("pictureBox1");
            Assert.Equal(bilder[0], bild.ImageLocation);
            Drücken(Bereich, "Nächste Seite");
            Assert.Equal(bilder[1], bild.ImageLocation);
            Drücken(Bereich, "Nächste Seite");
            Assert.Equal(bilder[2], bild.ImageLocation);
            Drücken(Bereich, "zurück");
            Assert.Equal(bilder[1], bild.ImageLocation);
            Drücken(Bereich, "Nächste Seite");
            Drücken(Bereich, "Nächste Seite");
            // Past the third picture the list returns with the folder as its only tile, and the
            // player flag is off.
            Assert.Equal(ordnerbilder, Knöpfe(Bereich).Single().Tag);
            Assert.False(Feld<bool>("player"));
        }

        [Fact]
        public void Video_füllt_die_Kachelfläche_und_sein_Ende_zeigt_die_Liste()
        {
            string videos = Anlegen("Videos/Tiere", "Hund.mp4", "Hund.jpg", "Katze.AVI");
            Einstellung.Default.videopfad = Path.Combine(ordner, "Videos");
            Starten("video");
            // Only Hund is expected as a tile, pictured by Hund.jpg; Katze.AVI, with its
            // upper-case extension, gets none.
            Button hund = Knöpfe(Bereich).Single();
            Assert.NotNull(hund.BackgroundImage);
            Klicken(hund);
            Assert.Equal(Path.Combine(videos, "Hund.mp4"), Spieler.URL);
            Assert.Equal(WMPLib.WMPPlayState.wmppsPlaying, Spieler.playState);
            Assert.Same(Bereich, Spieler.Parent);
            // The player moves into the tile area, sized to its full height and its width less 15.
            Assert.Equal(Bereich.Width - 15, Spieler.Width);
            Assert.Equal(Bereich.Height, Spieler.Height);

            Spieler.Ctlcontrols.stop();
            Assert.Equal(hund.Tag, Knöpfe(Bereich).Single().Tag);
        }

        [Fact]
        public void Mehr_Kacheln_als_ein_Bildschirm_blättern_zeilenweise()
        {
            // Anlegen with no file names only creates the folder; 25 of them give more tiles than
            // fit.
            for (int n = 0; n < 25; n++) Anlegen("Bilder/Ordner" + n);
            Einstellung.Default.bildpfad = Path.Combine(ordner, "Bilder");
            Starten("bild");
            foreach (string text in new[] { "Nach oben", "Nach unten" })
            {
                Button feld = Knöpfe(Leiste).First(b => b.Text == text);
                Assert.True(feld.Right <= Leiste.Width && feld.Bottom <= Leiste.Height, text + " liegt außerhalb");
            }
            Button letzte = Knöpfe(Bereich).Last();
            Assert.True(letzte.Bottom > Bereich.ClientSize.Height);
            // One scroll step is a third of the area's height, for example 300 for 900. After one
            // step the last tile must be fully visible.
            int zeile = Bereich.Height / 3;
            Drücken(Leiste, "Nach unten");
            Assert.Equal(zeile, Bereich.VerticalScroll.Value);
            Assert.InRange(letzte.Bottom, 0, Bereich.ClientSize.Height);
            Drücken(Leiste, "Nach oben");
            Assert.Equal(0, Bereich.VerticalScroll.Value);
        }

        [Fact]
        public void Zurück_führt_vom_Spieler_zur_Liste_und_zur_Hauptseite()
        {
            Anlegen("Musik/Album", "a.mp3");
            Einstellung.Default.musikpfad = Path.Combine(ordner, "Musik");
            Starten("musik");
            Klicken(Knöpfe(Bereich).Single());
            // From the player, zurück shows the list while music goes on; a second one reaches the
            // main page, stops playback and clears the tiles.
            Drücken(Leiste, "zurück");
            Assert.Equal("musik", Feld<string>("seite"));
            Assert.Single(Knöpfe(Bereich));
            Assert.Equal(WMPLib.WMPPlayState.wmppsPlaying, Spieler.playState);
            Drücken(Leiste, "zurück");
            Assert.Equal("haupt", Feld<string>("seite"));
            Assert.Equal(WMPLib.WMPPlayState.wmppsStopped, Spieler.playState);
            Assert.Empty(Knöpfe(Bereich));
        }

        [Fact]
        public void Tasten_F1_übernimmt_gespeicherte_Einstellungen_und_F4_schließt()
        {
            Starten("haupt");
            // F1 opens the settings window; the timer sets breit to 3 on the object in its
            // PropertyGrid and closes it.
            Sobald(() => Application.OpenForms.OfType<Einstellungen>().FirstOrDefault(), fenster =>
            {
                var grid = fenster.Controls.OfType<PropertyGrid>().Single();
                ((Einstellung)grid.SelectedObject).breit = 3;
            });
            Taste(Keys.F1);
            // With breit 3 each bar field is a third of the bar's width less 10, for example 630
            // for 1920.
            Assert.Equal(Leiste.Width / 3 - 10, Knöpfe(Leiste).First().Width);
            // Reload reads the stored settings: breit must have been saved, while toolbar and
            // deezerapi, left alone in the grid, keep their values.
            Einstellung.Default.Reload();
            Assert.Equal(3, Einstellung.Default.breit);
            Assert.Equal("DimGray", Einstellung.Default.toolbar.Name);
            Assert.Equal("https://api.deezer.com", Einstellung.Default.deezerapi);

            Taste(Keys.F4);
            Assert.True(haupt.IsDisposed || !haupt.Visible);
        }

        [Fact]
        public void Lauter_und_leiser_senden_Lautstärkeschritte()
        {
            Anlegen("Musik/Album", "a.mp3");
            Einstellung.Default.musikpfad = Path.Combine(ordner, "Musik");
            Starten("musik");
            Klicken(Knöpfe(Bereich).Single());
            string fenster = Zeiger(haupt.Handle);
            // Each press of lauter or leiser must log four identical SendMessageW calls to the
            // window's handle; the two differ only in the last argument. Zeiger formats the handle
            // as the log does.
            Assert.Equal(Enumerable.Repeat("SendMessageW(" + fenster + ", 0x319, " + fenster + ", 0xA0000)", 4), User32Aufrufe(() => Drücken(Bereich, "lauter")));
            Assert.Equal(Enumerable.Repeat("SendMessageW(" + fenster + ", 0x319, " + fenster + ", 0x90000)", 4), User32Aufrufe(() => Drücken(Bereich, "leiser")));
        }

        [Fact]
        public void Tobiifeld_holt_die_Anwendung_nach_vorn()
        {
            Einstellung.Default.tobii = true;
            Einstellung.Default.anwendung = "sleep";
            // anwendung names the process started here; it is kept for 30 s at most and killed at
            // the end.
            using (Process anwendung = Process.Start("sleep", "30"))
            {
                Starten("haupt");
                // A process without a main window has a zero handle, which Zeiger writes as (nil).
                string fenster = Zeiger(anwendung.MainWindowHandle);
                // Pressing Tobii must call ShowWindow with 9 and then SetForegroundWindow on that
                // window, in this order.
                Assert.Equal(new[] { "ShowWindow(" + fenster + ", 9)", "SetForegroundWindow(" + fenster + ")" }, User32Aufrufe(() => Drücken(Leiste, "Tobii")));
                anwendung.Kill();
            }
        }

        [Fact]
        public void Pausefeld_schaltet_die_Blicksteuerung_aus_und_ein()
        {
            Einstellung.Default.tobii = true;
            Einstellung.Default.pause = true;
            Starten("haupt");
            // With tobii and pause on, interaction starts on, and each press of Pause toggles
            // TecClient's mode.
            Assert.Equal(InteractionMode.Interactive, TecClient.InteractionMode);
            Drücken(Leiste, "Pause");
            Assert.Equal(InteractionMode.NotInteractive, TecClient.InteractionMode);
            // While interaction is off, the Pause field still has an always-interactive region.
            Assert.True(Knöpfe(Leiste).First(b => b.Text == "Pause").GetInteractionRegion().AlwaysInteractive);
            Drücken(Leiste, "Pause");
            Assert.Equal(InteractionMode.Interactive, TecClient.InteractionMode);
        }

        [Fact]
        public void Mit_tobii_ist_das_Fenster_blickgesteuert_das_Cover_nicht()
        {
            Anlegen("Musik/Album", "a.mp3", "cover.jpg");
            Einstellung.Default.musikpfad = Path.Combine(ordner, "Musik");
            Einstellung.Default.tobii = true;
            Starten("musik");
            // With tobii on the window is an interaction region, while the cover shown during
            // playback is excluded.
            Assert.True(haupt.GetInteractionRegion().IsInteractive);
            Klicken(Knöpfe(Bereich).Single());
            Assert.False(Bereich.Controls.OfType<PictureBox>().Single().GetInteractionRegion().IsInteractionRegion);
        }
    }
}
