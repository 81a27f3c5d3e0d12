/*
 * Runs a full-screen launcher built from tiles: a toolbar row at the top picks a section, and the
 * panel below shows one button tile per item. The sections are local music folders, picture books
 * with page sounds, photo folders, videos, news podcast feeds, and a Deezer album list with its
 * flow. Every section switch goes through Haupt_Load, which sizes both panels from the hoch and
 * breit settings and calls Füllen. Füllen dispatches on the seite string to a builder that fills
 * the panel and counts anzahlkacheln; Toolbarleiste then uses that count to decide on scroll
 * fields. Every tile click lands in Kachel_Click, which saves any audiobook position, resets the
 * counters and dispatches on seite again to a play method that replaces the tiles with a player or
 * page view. The player flag then makes the close field return to the listing instead of the main
 * page, while local media runs through the hidden Windows Media Player control and Deezer audio
 * through static Player instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DeezerPlayerLib.Engine;
using System.Runtime.InteropServices;
using System.Media;
using DeezerPlayer.Model;
using Connect = DeezerPlayerLib.Engine.Connect;
using Tobii.TecSDK.Client.Interaction.Forms;
using Tobii.TecSDK.Client;
using SingleInstance;

namespace Dalrono
{
    /// <summary>
    /// Keeps all navigation state in fields rather than in separate views: seite picks the section
    /// and player marks a detail view. Both panels are cleared and rebuilt on each change, so every
    /// builder has to leave Anzeigebereich and leisteoben complete by itself.
    /// </summary>
    public class Haupt : Form
    {
        /// <summary>
        /// Section key read by Füllen, Kachel_Click, Weiter_Click, Zurück_Click and
        /// Schließen_Click. The values they handle are haupt, flow, musik, buch, bild, video,
        /// deezer and news; any other value leaves the display area empty.
        /// </summary>
        private string seite = "haupt";
        /// <summary>
        /// Margin in pixels on every side of each tile and toolbar field, loaded from abstand in
        /// Haupt_Load. Sizes subtract 2*A, so a tile plus its two margins fills exactly one grid
        /// cell.
        /// </summary>
        private int A;
        /// <summary>
        /// True while a detail view opened by Kachel_Click is shown. Schließen_Click then only
        /// rebuilds the current listing instead of leaving the section. Weiter_Click clears it when
        /// paging runs past the last page.
        /// </summary>
        private bool player;
        /// <summary>
        /// Holds a different value per section: the chosen music folder, the Deezer album id or
        /// flow, or the wav path of the current book page that Ton_Click plays. Hörbuchsave also
        /// uses it as the folder to write into.
        /// </summary>
        private string musikpfad;
        /// <summary>
        /// Folder or album id that was last started. Musikplay and Deezerplay compare the clicked
        /// tile's tag with it, so the running playlist continues instead of being rebuilt.
        /// </summary>
        private string aktuell;
        /// <summary>
        /// Set when an audiobook folder is opened. Whoever leaves that folder (Kachel_Click, or
        /// Schließen_Click in the music section) writes the position first, and Hörbuchsave clears
        /// the flag.
        /// </summary>
        private bool hörbuch;
        DirectoryInfo ParentDirectory = new DirectoryInfo(@"C:\");
        /// <summary>
        /// Zero-based number of the current track in the media player's playlist. It is kept in
        /// step by the next and previous buttons and by PlayStateChange at each track end, and
        /// Hörbuchsave stores it as the audiobook track.
        /// </summary>
        private int index;
        /// <summary>
        /// Number of tiles the current builder created. Toolbarleiste compares it with the capacity
        /// of one screen to decide whether scroll fields are shown.
        /// </summary>
        private int anzahlkacheln;
        /// <summary>
        /// Playback position in seconds, as last read from an audiobook file.
        /// </summary>
        private double zeit;
        /// <summary>
        /// Zero-based index into bilder of the page shown in the book or picture view.
        /// </summary>
        private int bildindex;
        /// <summary>
        /// Full paths of the open folder's jpg files, sorted by path ignoring case; these are the
        /// pages of the view.
        /// </summary>
        private string[] bilder;
        /// <summary>
        /// Written by the polling thread and by Toolbarleiste. The loop in
        /// CheckForInternetConnection ends once it is true.
        /// </summary>
        public bool online;
        /// <summary>
        /// Polling thread started by each Toolbarleiste call while the Deezer field is enabled;
        /// only the latest one is kept here.
        /// </summary>
        public Thread onlinetest;
        /// <summary>
        /// Static so the static player callbacks can reach it. It shows the current Deezer track
        /// title, and each Deezer view moves it into its display area.
        /// </summary>
        private static Label deezerlab = new Label();
        /// <summary>
        /// Index into listBox1 of the flow track now playing. Being static, it survives leaving and
        /// reopening the flow view.
        /// </summary>
        private static int flowtitel=0;
        /// <summary>
        /// Shows the name of the current local track. Musikplay places it, and PlayStateChange
        /// refreshes it whenever playback starts.
        /// </summary>
        public Label titel = new Label();
        /// <summary>
        /// Single picture box reused by the book and picture views. Each view moves it into the
        /// freshly cleared display area.
        /// </summary>
        private PictureBox pictureBox1 = new PictureBox();
        /// <summary>
        /// Plays the wav file that belongs to a book page. It is stopped when a page is turned or
        /// the book section is left.
        /// </summary>
        SoundPlayer sp = new SoundPlayer();
        /// <summary>
        /// Shared configuration for the Connect instance below. GetDeezerTempFolder creates the
        /// profile folder during static initialization, and connection events go to OnConnect.
        /// </summary>
        private static ConnectConfig connectConfig = new ConnectConfig
        {
            ccAppId = "YOUR_DEEZER_APP_ID",
            product_id = "Obdatix",
            product_build_id = "00001",
            ccUserProfilePath = GetDeezerTempFolder(),
            ccConnectEventCb = OnConnect,
        };
        /// <summary>
        /// Built when the form is constructed. Deezer and Deezerflow call Start on it, set the
        /// token and switch to offline mode each time they open.
        /// </summary>
        private Connect connect = new Connect(connectConfig);
        /// <summary>
        /// Player currently used for Deezer playback. It is null until the first album or flow is
        /// opened, which is why the Stop calls on it are wrapped in try blocks; it is static so the
        /// static event handlers can read it.
        /// </summary>
        private static Player dplayer;
        /// <summary>
        /// Cover picture of the flow view. The flow paging methods swap its image for the cover of
        /// the current track.
        /// </summary>
        private PictureBox pbflow;
        /// <summary>
        /// Flips with each track change event in OnPlayerEvent. While it is false, the next change
        /// calls Next.
        /// </summary>
        private static bool load=false;

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel leisteoben;
        private FlowLayoutPanel Anzeigebereich;
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        /// <summary>
        /// Hidden list used as storage for the flow tracks, one string per track in the form
        /// id,coverurl,seconds, indexed by flowtitel.
        /// </summary>
        private ListBox listBox1;
        /// <summary>
        /// Advances the flow once the current track's length plus one second has passed; the
        /// interval is set anew for every track.
        /// </summary>
        private System.Windows.Forms.Timer timer1;


        /// <summary>
        /// A string longer than ten characters is taken as an error text and shown in a Fehler
        /// window, and seite stays haupt. Shorter strings are section keys, all of which have at
        /// most ten characters. When the tobii setting is true, the whole form is made interactive.
        /// </summary>
        public Haupt(string seite1)
        {
            InitializeComponent();

            if (seite1.Count() > 10)
            {
                Fehler fg = new Fehler(seite1);
                fg.Show();
            }
            else
            {
                seite = seite1;
            }

            // Any exception while reading the setting or switching on interaction is ignored, and
            // the form opens anyway.
            try
            {
                if (Dalrono.Properties.Settings.Default.tobii == true)
                {
                    this.SetIsInteractive(true);
                }
            }
            catch { }
        }


        /// <summary>
        /// Runs on the Load event and again on every section switch, settings change and return to
        /// a listing. It re-applies the layout from the current settings and rebuilds everything
        /// through Füllen. With hoch rows, the toolbar takes one row and the display area the rest:
        /// for a 1080-pixel form and hoch 4, leisteoben is 270 high at y 0, and the display area
        /// starts at 1080 - 270*3 = 270 and is 1080 - 270 + 15 = 825 high.
        /// </summary>
        private void Haupt_Load(object sender, EventArgs e)
        {
            Anzeigebereich.FlowDirection = FlowDirection.LeftToRight;
            // The extra 15 pixels on height and width push the lower and right edges of the panel
            // past the form. Tile sizes subtract the same 15, so the tiles fit the visible part.
            Anzeigebereich.Height = (this.Height - (this.Height / Convert.ToInt32(Properties.Settings.Default.hoch)))+15;
            Anzeigebereich.Width = this.Width+15;
            Anzeigebereich.Location = new Point(0, this.Height - (this.Height / Convert.ToInt32(Properties.Settings.Default.hoch) * (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)));
            leisteoben.Height = this.Height / Convert.ToInt32(Properties.Settings.Default.hoch);
            leisteoben.Width = this.Width;
            leisteoben.Location = new Point(0, 0);
            // A must be set before Füllen, because every builder and every toolbar field uses it
            // for sizes and margins.
            A = Properties.Settings.Default.abstand;
            Füllen();
        }

        /// <summary>
        /// Builds the Deezer listing: an optional flow tile, then one tile per album saved by the
        /// user and, with deezerempf, up to ten recommended albums. All lists are requested as XML
        /// from the deezerapi address with the stored token. Each tile's Tag holds the album id, or
        /// flow for the flow tile, and Kachel_Click passes it on to Deezerplay. Covers are
        /// downloaded one after another on the UI thread, and the panel stays hidden until all
        /// tiles exist. A failed request, or a missing id or cover node, throws out of this method.
        /// </summary>
        private void Deezer()
        {
            connect.Start();
            connect.SetAccessToken(Properties.Settings.Default.token);
            connect.ConnectOfflineMode();
            connect.SetSmartCache("C:/dztemp", 2000000);

            // The count starts at zero and includes the flow tile, because Toolbarleiste needs the
            // full total to decide on paging.
            anzahlkacheln = 0;
            Anzeigebereich.Visible = false;
            Anzeigebereich.Controls.Clear();
            Anzeigebereich.BackColor = Properties.Settings.Default.deezerback;
            
            if (Properties.Settings.Default.deezerflow == true)
            {
                 // Each tile fills one grid cell. With a visible width of 1920, breit 6 and A 5, a
                 // tile is 1920/6 - 10 = 310 wide, plus 5 pixels of margin on each side. The
                 // height divides the visible display height by hoch-1 rows in the same way.
                 Button flow = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A*2),
                    Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    TabStop = true,
                    TabIndex = anzahlkacheln,
                    BackgroundImage = Dalrono.Properties.Resources.deezer,
                    BackgroundImageLayout = ImageLayout.Zoom,
                    Tag = "flow",
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.deezerfeld
                };

                flow.Click += Kachel_Click;
                anzahlkacheln++;
            }

            // Asks for at most 100 albums in XML, passing the token in the query string.
            string pfad = Properties.Settings.Default.deezerapi + "/user/"+Properties.Settings.Default.deezerpfad+"/albums?output=xml&access_token="+Properties.Settings.Default.token+"&limit=100";
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(pfad);

            // The XPath expects a root element named root, with album elements under data. A
            // response of another shape yields no tiles.
            foreach (XmlNode node in xmlDoc.SelectNodes("//root/data/album"))
            {
                XmlNode albumid = node.SelectSingleNode("id");
                XmlNode coverklein = node.SelectSingleNode("cover_small");
                

                Button neu = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A * 2),
                    Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    TabStop = true,
                    TabIndex = anzahlkacheln,
                    BackgroundImage = GetImageFromURL(coverklein.InnerText),
                    BackgroundImageLayout = ImageLayout.Zoom,
                    Tag = albumid.InnerText,
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.deezerfeld
                };
                   
                neu.Click += Kachel_Click;
                   
                anzahlkacheln++;
            }

            if (Properties.Settings.Default.deezerempf == true)
            {
                // Recommendations ask for at most ten albums and reuse the same XmlDocument, whose
                // content Load replaces entirely.
                string pfad1 = Properties.Settings.Default.deezerapi + "/user/" + Properties.Settings.Default.deezerpfad + "/recommendations/albums?output=xml&limit=10&access_token=" + Properties.Settings.Default.token;

                xmlDoc.Load(pfad1);

                foreach (XmlNode node in xmlDoc.SelectNodes("//root/data/album"))
                {
                    XmlNode albumid = node.SelectSingleNode("id");
                    XmlNode coverklein = node.SelectSingleNode("cover_small");
                   

                    Button empfehlung = new Button
                    {
                        Parent = Anzeigebereich,
                        Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A * 2),
                        Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                        Margin = new Padding(A, A, A, A),
                        TabStop = true,
                        TabIndex = anzahlkacheln,
                        BackgroundImageLayout = ImageLayout.Zoom,
                        Tag = albumid.InnerText,
                        FlatStyle = FlatStyle.Flat,
                        BackColor = Properties.Settings.Default.deezerfeld
                    };

                    empfehlung.Click += Kachel_Click;

                    empfehlung.BackgroundImage = GetImageFromURL(coverklein.InnerText);
                    anzahlkacheln++;
                }
            }
            
            // Toolbarleiste runs only after the tiles exist, because it reads anzahlkacheln.
            Toolbarleiste();
            Anzeigebereich.Visible = true;
            Tobiifertig();

        }

        /// <summary>
        /// Downloads a picture synchronously, so the caller is blocked until it arrives. The
        /// picture is copied into a new Bitmap because an Image read from a stream needs that
        /// stream for its whole life; the copy stays valid after the response is closed. Network
        /// and decoding errors pass on to the caller.
        /// </summary>
        private static Image GetImageFromURL(string url)
        {
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            // The response is closed once the picture is copied; an open one holds its connection.
            using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
            {
                return new Bitmap(Image.FromStream(response.GetResponseStream()));
            }
        }

        /// <summary>
        /// Connection event callback named in the config; it only writes the event type to the
        /// console.
        /// </summary>
        private static void OnConnect(Connect connect, ConnectEvent connectEvent)
        {
            Console.WriteLine(connectEvent.eventType);
        }

        /// <summary>
        /// Event callback for album playback, registered by Deezerplay. On a track change, the
        /// static load flag flips each time. When it is false, the handler calls Next and sets the
        /// flag; the change caused by that Next finds it set and clears it, so the following change
        /// calls Next again. A new-top event refreshes the title label through deezerlabel, which
        /// handles the switch of thread.
        /// </summary>
        private static void OnPlayerEvent(Player player, PlayerEvent playerEvent)
        {
            Console.WriteLine($"{DateTime.Now} - {playerEvent.eventType}");
            if (playerEvent.eventType == DeezerPlayerLib.Enum.PLAYER_EVENT_TYPE.PLAYER_EVENT_TRACKCHANGED)
            {
                if (load == false)
                {
                    player.Next();
                    load = true;
                }
                else { load = false; }
                }
            if (playerEvent.eventType == DeezerPlayerLib.Enum.PLAYER_EVENT_TYPE.PLAYER_EVENT_NEW_TOP)
            {
                deezerlabel();
            }
        }

        /// <summary>
        /// Flow playback only logs player events; track changes in the flow are driven by timer1
        /// instead.
        /// </summary>
        private void OnPlayerEvent2(Player player, PlayerEvent playerEvent)
        {
            Console.WriteLine($"{DateTime.Now} - {playerEvent.eventType}");
        }

        /// <summary>
        /// Player events may arrive on a thread other than the one that created the label. In that
        /// case Invoke runs this same method again on the label's thread, and the first call
        /// returns without touching the label.
        /// </summary>
        private static void deezerlabel()
        {
            if (deezerlab.InvokeRequired)
            {
                deezerlab.Invoke(new Action(deezerlabel));
                return;
            }
            deezerlab.Text = dplayer.CurrentSong.Title.ToString();
        }

        /// <summary>
        /// Returns the DeezerPlayer folder inside the user's temp path, creating it if needed. It
        /// runs during static initialization of the config, before any form code.
        /// </summary>
        private static string GetDeezerTempFolder()
        {
            var source = Path.Combine(Path.GetTempPath(), "DeezerPlayer");

            if (!Directory.Exists(source))
                Directory.CreateDirectory(source);

            return source;
        }

        /// <summary>
        /// Opens the flow view. It fetches the user's flow track list and stores each track as
        /// id,coverurl,seconds in listBox1. It then stops any running Deezer player and starts a
        /// new one on the single track at flowtitel. Tracks are loaded one at a time with repeat
        /// off, so timer1 is armed with the track length plus one second to step to the next. Back
        /// and optional louder buttons form the first column, the cover and title the middle
        /// columns, next and optional quieter the last.
        /// </summary>
        private void Deezerflow(object sender, EventArgs e)
        {
            // While seite is flow, deezerzurück and deezerweiter step through listBox1 instead of
            // calling the player, and Schließen_Click stops timer1 on leaving.
            seite = "flow";
            listBox1.Items.Clear();
            Anzeigebereich.Controls.Clear();
            Anzeigebereich.FlowDirection = FlowDirection.TopDown;
            
            connect.Start();
            connect.SetAccessToken(Properties.Settings.Default.token);
            connect.ConnectOfflineMode();

            string pfad = Properties.Settings.Default.deezerapi + "/user/" + Properties.Settings.Default.deezerpfad + "/flow?output=xml&access_token=" + Properties.Settings.Default.token;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(pfad);

            // Each track needs an id, an album/cover_medium and a duration node; if one is
            // missing, the loop throws here.
            foreach (XmlNode node in xmlDoc.SelectNodes("//root/data/track"))
            {
                XmlNode trackid = node.SelectSingleNode("id");
                XmlNode cover = node.SelectSingleNode("album/cover_medium");
                XmlNode dauer = node.SelectSingleNode("duration");

                listBox1.Items.Add(trackid.InnerText+","+cover.InnerText+","+dauer.InnerText);
            }

            // dplayer is null until the first Deezer playback, so the stop is tried and any
            // exception ignored.
            try
            {
                dplayer.Stop();
            }
            catch
            {
                
            }

            // flowtitel is static, so reopening the flow starts at the same position in the
            // freshly fetched list; after running past its end it starts at the first track.
            if (flowtitel >= listBox1.Items.Count)
            {
                flowtitel = 0;
            }
            // Splitting on commas gives part 0 as the track id, part 1 as the cover url and part 2
            // as the duration in seconds.
            string trackid0 = listBox1.Items[flowtitel].ToString().Split(',')[0];
            string trackzeit = listBox1.Items[flowtitel].ToString().Split(',')[2];

            dplayer = new Player(this.connect);
            dplayer.Start(OnPlayerEvent2);
            dplayer.SetRepeatMode(DeezerPlayerLib.Enum.QUEUELIST_REPEAT_MODE.QUEUELIST_REPEAT_MODE_NONE);
            dplayer.LoadStream("dzmedia:///track/" + trackid0);
            // Blocks the UI thread for one second after loading and one second after starting,
            // before the title is read; the form does not repaint during these waits.
            Thread.Sleep(1000);
            dplayer.Play();
            Thread.Sleep(1000);

            // Worked example: a duration of 215 seconds gives 215*1000 + 1000 = 216000 ms before
            // timer1_Tick loads the next track.
            timer1.Interval = (Convert.ToInt32(trackzeit) * 1000)+1000;
            timer1.Start();

            // If no title is available yet, the catch only makes sure the track is playing, and
            // the label keeps its previous text.
            try
            {
                deezerlab.Text = dplayer.CurrentSong.Title;
            }
            catch
            {
                if (dplayer.IsPlaying == false)
                {
                    dplayer.Play();
                }
            }

            Button Zurück = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };

            // The lambda reads the static dplayer when it is clicked, so it always acts on the
            // player current at that moment, not necessarily the one created here.
            Zurück.Click += (s, ev) =>
            {
                deezerzurück(s, ev, dplayer);
            };

            if (Properties.Settings.Default.musikzurück != "")
            {
                Zurück.BackgroundImageLayout = ImageLayout.Zoom;
                Zurück.BackgroundImage = Image.FromFile(Properties.Settings.Default.musikzurück);
            }
            else
            {
                Zurück.Text = "Zurück";
            }

            if (Properties.Settings.Default.lauter == true)
            {
                Button lauter = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.toolbarfeld
                };

                lauter.Click += Lauter_Click;

                if (Properties.Settings.Default.lauterbild != "")
                {
                    lauter.BackgroundImageLayout = ImageLayout.Zoom;
                    lauter.BackgroundImage = Image.FromFile(Properties.Settings.Default.lauterbild);
                }
                else
                {
                    lauter.Text = "lauter";
                }
            }

            // The picture spans breit-2 grid columns; with 320-pixel cells and breit 6 it is 1280
            // wide. Its height leaves 70 pixels below it for the 60-pixel title label, so in the
            // top-down flow both share the middle columns.
            var pb = new PictureBox
            {
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = GetImageFromURL(listBox1.Items[flowtitel].ToString().Split(',')[1]),
                Width = (((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit)))) * (Convert.ToInt32(Properties.Settings.Default.breit) - 2),
                Height = Anzeigebereich.Height-70,
                Margin = new Padding(0, 0, 0, 0),
                Parent = Anzeigebereich,
                BackColor = Properties.Settings.Default.deezerfeld,
            };
            pbflow = pb;
            // With the tobii setting on, the picture is marked as not being an interaction region.
            if (Properties.Settings.Default.tobii.ToString() == "True")
            {
                pbflow.SetIsInteractionRegion(false);
            }

            // The static label outlives every Controls.Clear, which removes it without disposing
            // it. It is moved into the current display area and its style is set again here.
            deezerlab.Parent = Anzeigebereich;
            deezerlab.BackColor = Properties.Settings.Default.deezerback;
            deezerlab.TextAlign = ContentAlignment.TopCenter;
            deezerlab.Font = new Font(System.Drawing.FontFamily.GenericSansSerif, 15);
            deezerlab.Size = new System.Drawing.Size((((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit)))) * (Convert.ToInt32(Properties.Settings.Default.breit) - 2)-20, 60);

            Button weiter = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };
            
            weiter.Click += (s, ev) =>
            {
                deezerweiter(s, ev, dplayer);
            };

            if (Properties.Settings.Default.musikvor != "")
            {
                weiter.BackgroundImage = Image.FromFile(Properties.Settings.Default.musikvor);
                weiter.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                weiter.Text = "Weiter";
            }

            if (Properties.Settings.Default.leiser == true)
            {
                Button leiser = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.toolbarfeld
                };

                leiser.Click += Leiser_Click;

                if (Properties.Settings.Default.leiserbild != "")
                {
                    leiser.BackgroundImageLayout = ImageLayout.Zoom;
                    leiser.BackgroundImage = Image.FromFile(Properties.Settings.Default.leiserbild);
                }
                else
                {
                    leiser.Text = "leiser";
                }
            }

            Toolbarleiste();


        }

        /// <summary>
        /// Handles an album tile or the flow tile. The tag flow hands over to Deezerflow. The album
        /// id already in aktuell only resumes the existing player. Any other id stops the old
        /// player and starts a new one, which loads the whole album with OnPlayerEvent as callback.
        /// The controls are then laid out like the flow view, with the album's large cover fetched
        /// from deezerapi.
        /// </summary>
        private void Deezerplay(object sender, EventArgs e)
        {
            string musik = (sender as Button).Tag.ToString();
            musikpfad = musik;

            if (musikpfad == "flow")
            {
                Deezerflow(null,null);
            }
            else
            {

                // Both branches continue to the control layout below, so returning to the same
                // album rebuilds the buttons but keeps the player running where it was.
                if (musikpfad == aktuell)
                {
                    dplayer.Play();
                }
                else
                {
                    aktuell = musikpfad;

                    try
                    {
                        dplayer.Stop();
                    }
                    catch { }
                    dplayer = new Player(this.connect);
                    dplayer.Start(OnPlayerEvent);
                    // Repeat-all keeps the album playing from its first track after its last one.
                    dplayer.SetRepeatMode(DeezerPlayerLib.Enum.QUEUELIST_REPEAT_MODE.QUEUELIST_REPEAT_MODE_ALL);
                    dplayer.LoadStream("dzmedia:///album/" + musikpfad);
                    Thread.Sleep(1000);
                    dplayer.Play();
                    Thread.Sleep(1000);
                    try
                    {
                        
                        deezerlab.Text = dplayer.CurrentSong.Title;

                    }
                    catch
                    {
                        // The title is not there yet: play once more; the player's next track
                        // event sets it.
                        dplayer.Play();
                    }
                }

                Button Zurück = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.toolbarfeld
                };
                Zurück.Click += (s, ev) =>
                {
                    deezerzurück(s, ev, dplayer);
                };

                aktuell = musik;

                if (Properties.Settings.Default.musikzurück != "")
                {
                    Zurück.BackgroundImageLayout = ImageLayout.Zoom;
                    Zurück.BackgroundImage = Image.FromFile(Properties.Settings.Default.musikzurück);
                }
                else
                {
                    Zurück.Text = "Zurück";
                }


                if (Properties.Settings.Default.lauter == true)
                {
                    Button lauter = new Button
                    {
                        Parent = Anzeigebereich,
                        Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                        Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                        Margin = new Padding(A, A, A, A),
                        FlatStyle = FlatStyle.Flat,
                        BackColor = Properties.Settings.Default.toolbarfeld
                    };

                    lauter.Click += Lauter_Click;

                    if (Properties.Settings.Default.lauterbild != "")
                    {
                        lauter.BackgroundImageLayout = ImageLayout.Zoom;
                        lauter.BackgroundImage = Image.FromFile(Properties.Settings.Default.lauterbild);
                    }
                    else
                    {
                        lauter.Text = "lauter";
                    }
                }

                // Errors while fetching or placing the cover are ignored; the label and the
                // right-hand buttons are still added.
                try
                {
                    var pb = new PictureBox
                    {
                        SizeMode = PictureBoxSizeMode.Zoom,
                        Image = GetImageFromURL(Properties.Settings.Default.deezerapi + "/album/" + musikpfad + "/image?size=big"),
                        Width = (((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit)))) * (Convert.ToInt32(Properties.Settings.Default.breit) - 2),
                        Height = Anzeigebereich.Height-70,
                        Margin = new Padding(0, 0, 0, 0),
                        Parent = Anzeigebereich,
                        BackColor = Properties.Settings.Default.deezerfeld
                    };
                    if (Properties.Settings.Default.tobii.ToString() == "True")
                    {
                        pb.SetIsInteractionRegion(false);
                    }
                }
                catch { }
                deezerlab.Parent = Anzeigebereich;
                deezerlab.BackColor = Properties.Settings.Default.deezerback;
                deezerlab.TextAlign = ContentAlignment.TopCenter;
                deezerlab.Font = new Font(System.Drawing.FontFamily.GenericSansSerif, 15);
                deezerlab.Size = new System.Drawing.Size((((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit)))) * (Convert.ToInt32(Properties.Settings.Default.breit) - 2) - 20, 60);

                Button weiter = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.toolbarfeld
                };
                weiter.Click += (s, ev) =>
                {
                    deezerweiter(s, ev, dplayer);
                };
                if (Properties.Settings.Default.musikvor != "")
                {
                    weiter.BackgroundImage = Image.FromFile(Properties.Settings.Default.musikvor);
                    weiter.BackgroundImageLayout = ImageLayout.Zoom;
                }
                else
                {
                    weiter.Text = "Weiter";
                }

                if (Properties.Settings.Default.leiser == true)
                {
                    Button leiser = new Button
                    {
                        Parent = Anzeigebereich,
                        Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                        Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                        Margin = new Padding(A, A, A, A),
                        FlatStyle = FlatStyle.Flat,
                        BackColor = Properties.Settings.Default.toolbarfeld
                    };

                    leiser.Click += Leiser_Click;

                    if (Properties.Settings.Default.leiserbild != "")
                    {
                        leiser.BackgroundImageLayout = ImageLayout.Zoom;
                        leiser.BackgroundImage = Image.FromFile(Properties.Settings.Default.leiserbild);
                    }
                    else
                    {
                        leiser.Text = "leiser";
                    }
                }
                Toolbarleiste();

            }

        }

        private void Dplayer_SongChanged(object sender, Song e)
        {
        }

        /// <summary>
        /// Back button of both Deezer views. In the flow it steps flowtitel back by one track,
        /// never below 0, so at the first track it reloads that same track. timer1 is restarted
        /// with the reloaded track's length and the cover is swapped. In an album it asks the given
        /// player for the previous track.
        /// </summary>
        private void deezerzurück(object sender, EventArgs e, Player player)
        {
            if (seite == "flow")
            {
                if (flowtitel > 0)
                {
                    flowtitel--;
                }
                else
                {
                    flowtitel = 0;
                }

                timer1.Stop();

                string trackid0 = listBox1.Items[flowtitel].ToString().Split(',')[0];
                dplayer.LoadStream("dzmedia:///track/" + trackid0);
                string trackzeit = listBox1.Items[flowtitel].ToString().Split(',')[2];
                timer1.Interval = (Convert.ToInt32(trackzeit) * 1000) + 1000;
                
                timer1.Start();
                dplayer.Play();
                pbflow.Image = GetImageFromURL(listBox1.Items[flowtitel].ToString().Split(',')[1]);
                
                Thread.Sleep(1000);
                
                // The null-conditional leaves the label empty if no song is current after the
                // wait.
                deezerlab.Text = dplayer.CurrentSong?.Title;
            }
            else
            {
                player.Previous();
            }
        }

        /// <summary>
        /// Next button of both Deezer views. In the flow it advances flowtitel; past the last
        /// stored track the list access throws, and the catch reopens the flow through Deezerflow.
        /// Example: with 25 tracks, flowtitel 24 becomes 25 and Items[25] throws. Deezerflow
        /// fetches again and resets flowtitel to 0 only if the new list has 25 tracks or fewer. In
        /// an album it calls Next and shows the new title after one second.
        /// </summary>
        private void deezerweiter(object sender, EventArgs e, Player player)
        {
            if (seite == "flow")
            {
                timer1.Stop();
                
                try 
                { 
                    flowtitel++;

                    string trackid0 = listBox1.Items[flowtitel].ToString().Split(',')[0];
                    dplayer.LoadStream("dzmedia:///track/" + trackid0);
                    string trackzeit = listBox1.Items[flowtitel].ToString().Split(',')[2];

                    timer1.Interval = (Convert.ToInt32(trackzeit) * 1000) + 1000;
                    timer1.Start();
                    dplayer.Play();
                    pbflow.Image = GetImageFromURL(listBox1.Items[flowtitel].ToString().Split(',')[1]);
                    Thread.Sleep(1000);

                    deezerlab.Text = dplayer.CurrentSong.Title;
                }
                catch
                {
                    Deezerflow(sender, e);
                }
            }
            else
            {
                player.Next();
                Thread.Sleep(1000);
                deezerlab.Text = player.CurrentSong?.Title;
            }
        }

        private void deezerstop(object sender, EventArgs e, DeezerPlayerLib.Engine.Player player)
        {
            player.Stop();
        }

        /// <summary>
        /// Lists the folders directly under musikpfad, one tile per folder, with the folder path as
        /// Tag. The first jpg in the folder, in path order ignoring case, becomes a 150×150
        /// thumbnail; a folder without one shows its name. Subfolders are not searched for pictures
        /// here.
        /// </summary>
        private void Musik()
        {
            Anzeigebereich.Visible = false;
            Anzeigebereich.BackColor = Properties.Settings.Default.musikback;
            anzahlkacheln = 0;
            ParentDirectory = new DirectoryInfo(Properties.Settings.Default.musikpfad);

            foreach (DirectoryInfo dir in ParentDirectory.GetDirectories())
            {
                string[] picture;

                if (Directory.Exists(dir.FullName))
                    picture = Directory.GetFiles(dir.FullName, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
                else
                    picture = new string[0];

                Button buch = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    Tag = dir.FullName,
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.musikfeld
                };
                
                buch.Click += Kachel_Click;

                if (picture.Count() != 0)
                {
                    // The thumbnail is a separate image, so disposing the loaded Bitmap at the end
                    // of the block releases the jpg file while the tile keeps its picture.
                    using (Bitmap bmp = new Bitmap(picture[0]))
                    {
                        buch.BackgroundImage = bmp.GetThumbnailImage(150, 150, null, IntPtr.Zero);
                        buch.BackgroundImageLayout = ImageLayout.Zoom;
                    }
                }
                else
                {
                    buch.Text = dir.Name;
                }
                anzahlkacheln++;
            }
            Anzeigebereich.Visible = true;
        }

        /// <summary>
        /// Opens a music folder tile. When the folder differs from aktuell, the playlist is rebuilt
        /// from all mp3 files in the folder and its subfolders, or from all wma files if there is
        /// no mp3; the two are never mixed. A folder whose path contains hörbuch or Hörbuch is
        /// treated as an audiobook: the saved track and position are restored, and hörbuch is set
        /// so the position is written when the folder is left. The view then gets back, louder,
        /// cover, title, next and quieter in the same columns as the Deezer player. Back and next
        /// go to Zurück_Click and Weiter_Click.
        /// </summary>
        private void Musikplay(object sender, EventArgs e)
        {
            string buch = (sender as Button).Tag.ToString();
            musikpfad = buch;

            // The playlist is rebuilt only when a different folder is chosen. Choosing the same
            // folder again just continues playback; an audiobook then reads back the position
            // that Kachel_Click has just saved, so it is saved again when it is left.
            if (aktuell != buch)
            {
                axWindowsMediaPlayer1.Ctlcontrols.stop();

                if (Directory.Exists(buch))
                {
                    var searchOption = SearchOption.AllDirectories;
                    // Sorting is ordinal by full path, ignoring case. CD1\02.mp3 comes before
                    // CD2\01.mp3, but 10.mp3 comes before 2.mp3 because 1 sorts before 2.
                    var files = Directory.GetFiles(buch, "*.mp3", searchOption).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
                    if (files.Count() <= 0)
                    {
                        files = Directory.GetFiles(buch, "*.wma", searchOption).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
                    }
                    int i = 0;

                    axWindowsMediaPlayer1.currentPlaylist.clear();

                    if (files.Count() != 0)
                    {

                        foreach (var item in files)
                        {
                            WMPLib.IWMPMedia media = axWindowsMediaPlayer1.newMedia(item);
                            // Inserting at the running position keeps the playlist in name order,
                            // as NTFS returns the files; other file systems return them unsorted.
                            axWindowsMediaPlayer1.currentPlaylist.insertItem(i, media);
                            i++;
                        }
                        if (buch.Contains("hörbuch"))
                        {
                            Hörbuchread(musikpfad);
                            hörbuch = true;
                        }
                        if (buch.Contains("Hörbuch"))
                        {
                            Hörbuchread(musikpfad);
                            hörbuch = true;
                        }
                        aktuell = buch;
                    }
                    else
                    {
                        // An empty folder leaves aktuell unchanged and the playlist already
                        // cleared, so the play call below has nothing to start.
                        MessageBox.Show("Der gewählte Ordner enthält keine MP3 bzw. WMA-Dateien.");
                    }

                }
            }
            else if (buch.Contains("hörbuch") || buch.Contains("Hörbuch"))
            {
                Hörbuchread(musikpfad);
                hörbuch = true;
            }
            
                // Play also runs when the same folder is chosen again, and then continues where
                // the playlist stands.
                axWindowsMediaPlayer1.Ctlcontrols.play();
                

            Button Zurück = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };
            Zurück.Click += Zurück_Click;
            if (File.Exists(Properties.Settings.Default.musikzurück))
            {
                Zurück.BackgroundImageLayout = ImageLayout.Zoom;
                Zurück.BackgroundImage = Image.FromFile(Properties.Settings.Default.musikzurück);
            }
            else
            {
                Zurück.Text = "Zurück";
            }


            if (Properties.Settings.Default.lauter == true)
            {
                Button lauter = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.toolbarfeld
                };

                lauter.Click += Lauter_Click;

                if (Properties.Settings.Default.lauterbild != "")
                {
                    lauter.BackgroundImageLayout = ImageLayout.Zoom;
                    lauter.BackgroundImage = Image.FromFile(Properties.Settings.Default.lauterbild);
                }
                else
                {
                    lauter.Text = "lauter";
                }
            }

            string[] picture;
            if (Directory.Exists(buch))
                picture = Directory.GetFiles(buch, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            else
                picture = new string[0];

            PictureBox pb = new PictureBox();
            if (picture.Count() != 0)
            {
                if (File.Exists(picture[0]))
                {
                    pb.Image = Image.FromFile(picture[0]);
                    pb.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }
            
            pb.Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) * (Convert.ToInt32(Properties.Settings.Default.breit) - 2);
            // The 62 pixels below the cover leave room for the 60-pixel title label.
            pb.Height = Anzeigebereich.Height-62;
            pb.Margin = new Padding(0, 0, 0, 0);
            pb.Parent = Anzeigebereich;
            pb.BackColor = Properties.Settings.Default.musikfeld;
            if (Properties.Settings.Default.tobii.ToString() == "True")
            {
                pb.SetIsInteractionRegion(false);
            }

            // currentMedia can still be null right after play; PlayStateChange fills in the name
            // once playback has started.
            titel.Text=axWindowsMediaPlayer1.currentMedia?.name;
            titel.Parent = Anzeigebereich;
            titel.BackColor = Properties.Settings.Default.musikfeld;
            titel.TextAlign = ContentAlignment.TopCenter;
            titel.Font=new Font(System.Drawing.FontFamily.GenericSansSerif, 15);
            titel.Size= new System.Drawing.Size((((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))))* (Convert.ToInt32(Properties.Settings.Default.breit)-2)-20,60);


            Button weiter = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };
            weiter.Click += Weiter_Click;
            if (File.Exists(Properties.Settings.Default.musikvor))
            {
                weiter.BackgroundImage = Image.FromFile(Properties.Settings.Default.musikvor);
                weiter.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                weiter.Text = "Weiter";
            }
         

            if (Properties.Settings.Default.leiser == true)
            {
                Button leiser = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.toolbarfeld
                };

                leiser.Click += Leiser_Click;

                if (File.Exists(Properties.Settings.Default.leiserbild))
                {
                    leiser.BackgroundImageLayout = ImageLayout.Zoom;
                    leiser.BackgroundImage = Image.FromFile(Properties.Settings.Default.leiserbild);
                }
                else
                {
                    leiser.Text = "leiser";
                }
            }
        }

        /// <summary>
        /// Lists the book folders under buchpfad the way Musik lists music folders, but with 50×50
        /// thumbnails of each folder's first jpg. A folder is one book, and its jpg files are the
        /// pages.
        /// </summary>
        private void Buch()
        {
            Anzeigebereich.Visible = false;
            Anzeigebereich.BackColor = Properties.Settings.Default.buchback;
            anzahlkacheln = 0;
            ParentDirectory = new DirectoryInfo(Properties.Settings.Default.buchpfad);

            foreach (DirectoryInfo dir in ParentDirectory.GetDirectories())
            {
                string[] picture;

                if (Directory.Exists(dir.FullName))
                    picture = Directory.GetFiles(dir.FullName, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
                else
                    picture = new string[0];

                Button buch = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A*2),
                    Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    Tag = dir.FullName,
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.buchfeld
                };
                
                buch.Click += Kachel_Click;

                if (picture.Count() != 0)
                {
                    using (Bitmap bmp = new Bitmap(picture[0]))
                    {
                        buch.BackgroundImage = bmp.GetThumbnailImage(50, 50, null, IntPtr.Zero);
                        buch.BackgroundImageLayout = ImageLayout.Zoom;
                    }
                }
                else
                {
                    buch.Text = dir.Name;
                }
                anzahlkacheln++;
            }
            Anzeigebereich.Visible = true;
            Tobiifertig();
        }

        /// <summary>
        /// Opens a book with back, the page picture over breit-2 columns, next page and a sound
        /// button, in the top-down column layout. The sound for a page is the file of the same name
        /// with jpg or JPG replaced by wav or WAV; its path is left in musikpfad for Ton_Click. The
        /// first page's sound is not played here, only by the sound button or by paging with
        /// autoton.
        /// </summary>
        private void Buchplay(object sender, EventArgs e)
        {
            string buch = (sender as Button).Tag.ToString();

            Button Zurück = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };
            Zurück.Click += Zurück_Click;
            if (File.Exists(Properties.Settings.Default.buchzurück))
            {
                Zurück.BackgroundImage = Image.FromFile(Properties.Settings.Default.buchzurück);
                Zurück.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                Zurück.Text = "zurück";
            }
            
            string[] picture;
            if (Directory.Exists(buch))
                picture = Directory.GetFiles(buch, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            else
                picture = new string[0];

            if (picture.Count() != 0)
            {
                if (File.Exists(picture[0]))
                {
                    pictureBox1.Image = Image.FromFile(picture[0]);
                    pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }
            // The page takes the full display height; this view has no title label.
            pictureBox1.Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) * (Convert.ToInt32(Properties.Settings.Default.breit) - 2);
            pictureBox1.Height = Anzeigebereich.Height;
            pictureBox1.Margin = new Padding(0, 0, 0, 0);
            pictureBox1.Parent = Anzeigebereich;
            pictureBox1.BackColor = Properties.Settings.Default.buchfeld;

            try
            {
                if (Properties.Settings.Default.tobii.ToString() == "True")
                {
                    pictureBox1.SetIsInteractionRegion(false);
                }
            }
            catch { }
            Button weiter = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };
            weiter.Click += Weiter_Click;
            if (File.Exists(Properties.Settings.Default.buchvor))
            {
                weiter.BackgroundImage = Image.FromFile(Properties.Settings.Default.buchvor);
                weiter.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                weiter.Text = "Nächste Seite";
            }

            Button tonfeld = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };
            tonfeld.Click += Ton_Click;

            if (Properties.Settings.Default.buchton != "")
            {
                tonfeld.BackgroundImage = Image.FromFile(Properties.Settings.Default.buchton);
                tonfeld.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                tonfeld.Text = "Ton wiedergeben";
            }

            // Pages are the folder's jpg files in name order, as NTFS returns them. bildindex is
            // the current page and is reset to 0 by Kachel_Click before this runs.
            bilder = Directory.GetFiles(buch, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            // A folder without pages opens empty and without sound; the next field leads back to
            // the list.
            if (bilder.Count() == 0)
            {
                pictureBox1.Image = null;
                musikpfad = "";
                return;
            }
            // ImageLocation loads the page by path. Weiter_Click and Zurück_Click turn pages by
            // changing only this index and the sound path.
            pictureBox1.ImageLocation = bilder[bildindex];

            // Example: a page seite03.jpg gives seite03.wav, and SEITE03.JPG gives SEITE03.WAV.
            string ton = bilder[bildindex].Replace("JPG", "WAV");
            musikpfad = ton.Replace("jpg","wav");
        }

        /// <summary>
        /// Lists the photo folders under bildpfad, one tile per folder, with a 100×100 thumbnail of
        /// each folder's first jpg.
        /// </summary>
        private void Bild()
        {
            Anzeigebereich.Visible = false;
            Anzeigebereich.BackColor = Properties.Settings.Default.bildback;
            anzahlkacheln = 0;
            ParentDirectory = new DirectoryInfo(Properties.Settings.Default.bildpfad);

            foreach (DirectoryInfo dir in ParentDirectory.GetDirectories())
            {
                string[] picture;

                if (Directory.Exists(dir.FullName))
                    picture = Directory.GetFiles(dir.FullName, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
                else
                    picture = new string[0];

                Button bild = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A*2),
                    Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    Tag = dir.FullName,
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.bildfeld
                };
                
                bild.Click += Kachel_Click;

                if (picture.Count() != 0)
                {
                    using (Bitmap bmp = new Bitmap(picture[0]))
                    {
                        bild.BackgroundImage = bmp.GetThumbnailImage(100, 100, null, IntPtr.Zero);
                        bild.BackgroundImageLayout = ImageLayout.Zoom;
                    }
                }
                else
                {
                    bild.Text = dir.Name;
                }
                anzahlkacheln++;
            }
            Anzeigebereich.Visible = true;
            Tobiifertig();
        }

        /// <summary>
        /// Opens a photo folder as a slide view with back, the photo over breit-2 columns and a
        /// next button. Paging works through bilder and bildindex as in the book view, but without
        /// sound.
        /// </summary>
        private void Bildplay(object sender, EventArgs e)
        {
            string bild = (sender as Button).Tag.ToString();

            Button Zurück = new Button
            {
                Parent = Anzeigebereich,
                Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                Margin = new Padding(A, A, A, A),
                FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
            };
            Zurück.Click += Zurück_Click;
            if (File.Exists(Properties.Settings.Default.bildzurück))
            {
                Zurück.BackgroundImage = Image.FromFile(Properties.Settings.Default.bildzurück);
                Zurück.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                Zurück.Text = "zurück";
            }
            
            string[] picture;
            if (Directory.Exists(bild))
                picture = Directory.GetFiles(bild, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            else
                picture = new string[0];

            if (picture.Count() != 0)
            {
                if (File.Exists(picture[0]))
                {
                    pictureBox1.Image = Image.FromFile(picture[0]);
                    pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }
            
            pictureBox1.Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) * (Convert.ToInt32(Properties.Settings.Default.breit) - 2);
            pictureBox1.Height = Anzeigebereich.Height;
            pictureBox1.Margin = new Padding(0, 0, 0, 0);
            pictureBox1.Parent = Anzeigebereich;
            pictureBox1.BackColor = Properties.Settings.Default.bildfeld;
            try
            {
                if (Properties.Settings.Default.tobii.ToString() == "True")
            {
                pictureBox1.SetIsInteractionRegion(false);
            }
            }
            catch { }

                Button weiter = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    FlatStyle = FlatStyle.Flat,
                BackColor = Properties.Settings.Default.toolbarfeld
                };
            weiter.Click += Weiter_Click;
            if (File.Exists(Properties.Settings.Default.bildvor))
            {
                weiter.BackgroundImage = Image.FromFile(Properties.Settings.Default.bildvor);
                weiter.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else 
            { 
                weiter.Text = "Nächste Seite";
            }

            bilder = Directory.GetFiles(bild, "*.jpg").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            // A folder without pictures opens empty; the next field leads back to the list.
            if (bilder.Count() == 0)
            {
                pictureBox1.Image = null;
                return;
            }
            pictureBox1.ImageLocation = bilder[bildindex];

        }

        /// <summary>
        /// Lists every video file anywhere under videopfad as a tile whose Tag is the file path.
        /// The extension test is case-sensitive, so film.MP4 is not listed. A jpg of the same name
        /// beside the video, such as film.jpg for film.mp4, becomes the tile picture; otherwise the
        /// tile shows the file name.
        /// </summary>
        private void Video()
        {
            
            Anzeigebereich.Visible = false;
            Anzeigebereich.BackColor = Properties.Settings.Default.videoback;
            
            anzahlkacheln = 0;
            ParentDirectory = new DirectoryInfo(Properties.Settings.Default.videopfad);

            foreach (var d in ParentDirectory.GetFiles("*.*", SearchOption.AllDirectories).Where(d => d.Extension.Contains(".avi") || d.Extension.Contains(".mp4") || d.Extension.Contains(".wmv") || d.Extension.Contains(".mov") || d.Extension.Contains(".mpg")))
            {
                
                Button bild = new Button
                {
                    Parent = Anzeigebereich,
                    Width = ((Anzeigebereich.Width - 15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                    Height = ((Anzeigebereich.Height - 15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                    Margin = new Padding(A, A, A, A),
                    BackgroundImageLayout = ImageLayout.Zoom,
                    Tag = d.FullName,
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Properties.Settings.Default.videofeld
                };
                bild.Click += Kachel_Click;
                string extension = d.Extension;

                if (File.Exists(d.FullName.Replace(extension, ".jpg")))
                {
                    bild.BackgroundImage = Image.FromFile(d.FullName.Replace(extension, ".jpg"));
                }
                else
                {
                    bild.Text = d.Name;
                }
                anzahlkacheln++;
            }
            Anzeigebereich.Visible = true;
            Tobiifertig();
        }

        /// <summary>
        /// Plays a local video, or a news enclosure url, in the media player control. The control
        /// is moved into the cleared display area and stretched over it, without controls of its
        /// own. The view is left through the close field, or when playback stops, which
        /// PlayStateChange handles.
        /// </summary>
        private void Videoplay(object sender, EventArgs e)
        {
            Anzeigebereich.Controls.Clear();
            string video = (sender as Button).Tag.ToString();
            axWindowsMediaPlayer1.URL = video;
            axWindowsMediaPlayer1.Ctlcontrols.play();

            axWindowsMediaPlayer1.stretchToFit = true;
            axWindowsMediaPlayer1.uiMode = "none";

            axWindowsMediaPlayer1.Visible = true;
            axWindowsMediaPlayer1.Width = Anzeigebereich.Width-15;
            axWindowsMediaPlayer1.Height = Anzeigebereich.Height;
            axWindowsMediaPlayer1.Margin = new Padding(0, 0, 0, 0);
            axWindowsMediaPlayer1.Parent = Anzeigebereich;
        }

        /// <summary>
        /// Builds one tile per feed item for each feed switched on by its own setting, in the order
        /// written. Each feed is downloaded to an xml file in the working directory, replacing the
        /// previous copy, and parsed from there. The tile's Tag is the item's enclosure url, which
        /// Videoplay streams. A failed download, or an item without an enclosure, throws out of
        /// this method.
        /// </summary>
        private void News()
        {
            Anzeigebereich.BackColor = Properties.Settings.Default.newsback;
            anzahlkacheln = 0;

            if (Properties.Settings.Default.Logo == true)
            {
                WebClient client = new WebClient();
                string url = "http://www.zdf.de/rss/podcast/video/zdf/kinder/logo";
                // The file is written relative to the working directory, so its location depends
                // on where the program was started.
                client.DownloadFile(url, "logo.xml");

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("logo.xml");
                foreach (XmlNode node in xmlDoc.SelectNodes("//channel/item"))
                {
                    XmlNode title = node.SelectSingleNode("title");
                    XmlNode media = node.SelectSingleNode("enclosure");
                    
                    Button news = new Button
                    {
                        Parent = Anzeigebereich,
                        Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A*2),
                        Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                        Margin = new Padding(A, A, A, A),
                        BackgroundImageLayout = ImageLayout.Zoom,
                        Tag = media.Attributes["url"].Value,
                        FlatStyle = FlatStyle.Flat,
                        BackColor = Properties.Settings.Default.newsfeld
                    };
                    
                    // With newssymbol, the tile shows a weekday picture instead of the title. The
                    // title's third space-separated word, with its last five characters cut off,
                    // is matched against the German weekday names; Montag followed by five
                    // characters picks the Monday picture. This needs at least three words, the
                    // third at least five characters long. A word that matches no weekday leaves
                    // the tile with neither picture nor text.
                    if (Properties.Settings.Default.newssymbol == true)
                    {
                        string[] wörter = title.InnerText.Split(' ');

                        switch (wörter[2].Remove(wörter[2].Length-5,5))
                        {
                            case "Montag": news.BackgroundImage = Dalrono.Properties.Resources.montag; break;
                            case "Dienstag": news.BackgroundImage = Dalrono.Properties.Resources.dienstag; break;
                            case "Mittwoch": news.BackgroundImage = Dalrono.Properties.Resources.mittwoch; break;
                            case "Donnerstag": news.BackgroundImage = Dalrono.Properties.Resources.donnerstag; break;
                            case "Freitag": news.BackgroundImage = Dalrono.Properties.Resources.freitag; break;
                            case "Samstag": news.BackgroundImage = Dalrono.Properties.Resources.samstag; break;
                            case "Sonntag": news.BackgroundImage = Dalrono.Properties.Resources.sonntag; break;
                        }

                    }
                    else
                    {
                        news.Text = title.InnerText;

                    }
                    news.Click += Kachel_Click;
                    anzahlkacheln++;
                }
            }

            if (Properties.Settings.Default.Tagesschau == true)
            {
                WebClient client = new WebClient();
                string url = "http://www.tagesschau.de/export/video-podcast/webl/tagesschau/";
                client.DownloadFile(url, "TS.xml");

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("TS.xml");

                foreach (XmlNode node in xmlDoc.SelectNodes("//channel/item"))
                {

                    XmlNode title = node.SelectSingleNode("title");
                    XmlNode media = node.SelectSingleNode("enclosure");

                    Button news = new Button
                    {
                        Parent = Anzeigebereich,
                        Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit))) - (A * 2),
                        Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                        Margin = new Padding(A, A, A, A),
                        BackgroundImageLayout = ImageLayout.Zoom,
                        Tag = media.Attributes["url"].Value,
                        FlatStyle = FlatStyle.Flat,
                        BackColor = Properties.Settings.Default.newsfeld,
                        Text = title.InnerText
                    };
                    news.Click += Kachel_Click;
                    anzahlkacheln++;

                }
            }

            if (Properties.Settings.Default.Heute == true)
            {
                WebClient client = new WebClient();
                string url = "http://www.zdf.de/rss/podcast/video/zdf/nachrichten/heute-sendungen";
                client.DownloadFile(url, "Heute.xml");

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("Heute.xml");
                foreach (XmlNode node in xmlDoc.SelectNodes("//channel/item"))
                {
                    XmlNode title = node.SelectSingleNode("title");
                    XmlNode media = node.SelectSingleNode("enclosure");
                    
                    Button news = new Button
                    {
                        Parent = Anzeigebereich,
                        Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A*2),
                        Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                        Margin = new Padding(A, A, A, A),
                        BackgroundImageLayout = ImageLayout.Zoom,
                        Tag = media.Attributes["url"].Value,
                        FlatStyle = FlatStyle.Flat,
                        BackColor = Properties.Settings.Default.newsfeld,
                        Text = title.InnerText
                    };
                    news.Click += Kachel_Click;
                    anzahlkacheln++;

                }
            }

            if (Properties.Settings.Default.Wissen == true)
            {
                WebClient client = new WebClient();
                string url = "http://www1.wdr.de/mediathek/video/podcast/channel-wissen-macht-ah-100.podcast";
                client.DownloadFile(url, "Wissen.xml");

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("Wissen.xml");
                foreach (XmlNode node in xmlDoc.SelectNodes("//channel/item"))
                {
                    XmlNode title = node.SelectSingleNode("title");
                    XmlNode media = node.SelectSingleNode("enclosure");
                    
                    Button news = new Button
                    {
                        Parent = Anzeigebereich,
                        Width = ((Anzeigebereich.Width-15) / (Convert.ToInt32(Properties.Settings.Default.breit)))-(A*2),
                        Height = ((Anzeigebereich.Height-15) / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1)) - (A * 2),
                        Margin = new Padding(A, A, A, A),
                        BackgroundImageLayout = ImageLayout.Zoom,
                        Tag = media.Attributes["url"].Value,
                        FlatStyle = FlatStyle.Flat,
                        BackColor = Properties.Settings.Default.newsfeld,
                        Text = title.InnerText
                    };
                    news.Click += Kachel_Click;
                    anzahlkacheln++;

                }
            }
            Anzeigebereich.Visible = true;
            Tobiifertig();
        }

        private void Ton_Click(object sender, EventArgs e)
        {
            
            // SoundPlayer plays wav files. musikpfad must hold the page's sound path set by
            // Buchplay or paging; a page without its wav file stays silent.
            if (File.Exists(musikpfad))
            {
                // SoundPlayer.Play plays asynchronously, and starting a new sound stops the one
                // still running.
                sp.SoundLocation=musikpfad;
                sp.Play();
            }
        }

        /// <summary>
        /// Four volume-down steps per click; see VolDown.
        /// </summary>
        private void Leiser_Click(object sender, EventArgs e)
        {
            VolDown(); VolDown(); VolDown(); VolDown();
        }

        /// <summary>
        /// Next button of the local views. For music it skips to the next playlist item and keeps
        /// index in step. The deezer case does nothing, because the Deezer views use their own
        /// handlers. For books and photos it advances bildindex and shows that page.
        /// </summary>
        private void Weiter_Click(object sender, EventArgs e)
        {
            switch (seite)
            {
                case "musik": axWindowsMediaPlayer1.Ctlcontrols.next(); index++; break;
                case "deezer": break;
                // Paging past the last page throws on bilder[bildindex]. The catch treats that as the
                // end of the book and returns to the book list.
                case "buch": try
                {
                    sp.Stop();
                    bildindex++;
                    pictureBox1.ImageLocation = bilder[bildindex];
                    string ton = bilder[bildindex].Replace("JPG", "WAV");
                    musikpfad = ton.Replace("jpg", "wav");
                    if (Properties.Settings.Default.autoton == true)
                    {
                        Ton_Click(sender, e);
                    }
                }
                catch
                {
                    // Füllen rebuilds the listing of the same section, and player is cleared
                    // because the detail view is gone.
                    Füllen();
                    player = false;
                }; break;
                // Photos follow the same end rule as books: past the last picture the lookup
                // throws, the listing is rebuilt and the detail flag cleared.
                case "bild": try
                {

                    bildindex++;
                    pictureBox1.ImageLocation = bilder[bildindex];
                }
                catch { 
                        Füllen();
                        player = false;    
                }; break;
            }
        }

        /// <summary>
        /// Four volume-up steps per click; see VolUp.
        /// </summary>
        private void Lauter_Click(object sender, EventArgs e)
        {
            VolUp(); VolUp(); VolUp(); VolUp();
        }

        /// <summary>
        /// Back button of the local views: the previous track for music, with index lowered, or the
        /// previous page for books and photos. At page 0 nothing happens, so paging back never
        /// leaves the view.
        /// </summary>
        private void Zurück_Click(object sender, EventArgs e)
        {
            switch (seite)
            {
                case "musik": axWindowsMediaPlayer1.Ctlcontrols.previous(); index--; break;
                case "deezer": break;
                case "buch":
                    if (bildindex > 0)
                    {
                        sp.Stop();
                        bildindex--;
                        pictureBox1.ImageLocation = bilder[bildindex];
                        string ton = bilder[bildindex].Replace("JPG", "WAV");
                        musikpfad = ton.Replace("jpg", "wav");


                    }
                    break;


                case "bild": if (bildindex > 0)
                    {
                        bildindex--;
                        pictureBox1.ImageLocation = bilder[bildindex];
                    }; break;


            }
        }
        /// <summary>
        /// Restores an audiobook from hörbuch.xml in the folder. Files/titel is the zero-based
        /// playlist item and Files/zeit the position in seconds. It must run after the playlist is
        /// filled, because get_Item needs that index to exist. Without the file nothing changes,
        /// and playback starts at the first track.
        /// </summary>
        public void Hörbuchread(string ziel)
        {
            if (File.Exists(ziel + "\\hörbuch.xml"))
            {
                XmlDocument xDoc = new XmlDocument();
                // Read as a file, the name File.Exists checked and Hörbuchsave writes: Load would take
                // it as an address, where Mono turns the backslash into a folder.
                xDoc.LoadXml(File.ReadAllText(ziel + "\\hörbuch.xml"));
                XmlNode titel = xDoc.SelectSingleNode("Files/titel");
                // The stored index has to lie within the rebuilt playlist; the file does not
                // record how many tracks there were.
                index = Convert.ToInt32(titel.InnerText);
                 axWindowsMediaPlayer1.Ctlcontrols.currentItem = axWindowsMediaPlayer1.currentPlaylist.get_Item(index);

                XmlNode position = xDoc.SelectSingleNode("Files/zeit");
                zeit = Convert.ToDouble(position.InnerText);
                axWindowsMediaPlayer1.Ctlcontrols.currentPosition = zeit;
            }
        }

        /// <summary>
        /// Writes the audiobook state into hörbuch.xml in the folder ziel, replacing any earlier
        /// file: the given track index and the player's current position in seconds. Callers run it
        /// before they stop the player, so the position is still the listening point. hörbuch is
        /// cleared, so the state is written once per visit.
        /// </summary>
        private void Hörbuchsave(string ziel, int titel)
        {
            // A null encoding makes the writer use UTF-8 and leave the encoding attribute out of
            // the declaration.
            XmlTextWriter writer = new XmlTextWriter(ziel+"\\hörbuch.xml", null);
            writer.WriteStartDocument();
            writer.WriteStartElement("Files");
            writer.WriteStartElement("titel");
            writer.WriteString(titel.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("zeit");
            writer.WriteString(axWindowsMediaPlayer1.Ctlcontrols.currentPosition.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();

            hörbuch = false;
        }

        /// <summary>
        /// Shared click handler for the tiles of every listing. It clears both panels and saves a
        /// running audiobook while the player still holds its position. It resets index, bildindex
        /// and hörbuch, switches to the top-down column flow and rebuilds the toolbar. It then
        /// dispatches on seite to the view's play method, stopping the other players first.
        /// Afterwards the view counts as a detail view, so player is set and the form takes the
        /// focus.
        /// </summary>
        private void Kachel_Click(object sender, EventArgs e)
        {
            Anzeigebereich.Controls.Clear();
            leisteoben.Controls.Clear();
            if (hörbuch == true)
            {
                Hörbuchsave(musikpfad, index);
            }
            index = 0;
            bildindex = 0;
            hörbuch = false;
            Anzeigebereich.FlowDirection = FlowDirection.TopDown;
            Toolbarleiste();

            switch (seite)
            {
                // Deezer tiles stop local audio, and local sections stop the Deezer player through
                // Deezerkill. Books also stop local audio, video and news stop all three players,
                // and photos leave any playing music running.
                case "deezer": axWindowsMediaPlayer1.Ctlcontrols.stop();Deezerplay(sender, e); break;
                case "musik": Deezerkill(); Musikplay(sender, e); break;
                case "buch": Deezerkill(); axWindowsMediaPlayer1.Ctlcontrols.stop(); Buchplay(sender, e); break;
                case "bild": Bildplay(sender, e); break;
                case "video": axWindowsMediaPlayer1.Ctlcontrols.stop(); Deezerkill(); sp.Stop(); Videoplay(sender, e); break;
                case "news": axWindowsMediaPlayer1.Ctlcontrols.stop(); Deezerkill(); sp.Stop(); Videoplay(sender, e); break;

            }
            player = true;
            Focus();
        }

        /// <summary>
        /// Stops the Deezer player if there is one; when there is none yet, the exception is
        /// ignored.
        /// </summary>
        private void Deezerkill()
        {
            try
            {
                dplayer.Stop();
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Downloads the user's album list into a folder under the roaming application data folder
        /// and compares its root/checksum node with the deezercheck setting. On a difference it
        /// shows a Fehler window with both values, then opens a Deezer window modally with true as
        /// argument.
        /// </summary>
        private  void Deezervergleich()
        {

            string coververzeichnis = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/ObdatixDeezer";
            if (!Directory.Exists(coververzeichnis))
            {
                Directory.CreateDirectory(coververzeichnis);
            }
            WebClient webClient = new WebClient();

            string pfad = Properties.Settings.Default.deezerapi + "/user/"+Properties.Settings.Default.deezerpfad+"/albums?output=xml";
            webClient.DownloadFile(pfad, coververzeichnis+"/deezeralben.xml");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(coververzeichnis + "/deezeralben.xml");
            XmlNode node = xmlDoc.SelectSingleNode("//root/checksum");

            if (node.InnerText!=Dalrono.Properties.Settings.Default.deezercheck)
            {
                Fehler b = new Fehler("Die Deezer-Datenbank muss geupdatet werden. Sobald dieses Fenster geschlossen wird, beginnt automatisch das Update. XML= " + node.InnerText + " Settings= " + Dalrono.Properties.Settings.Default.deezercheck);
                b.ShowDialog();
                Deezer d = new Deezer(true);
                d.ShowDialog();

            }
            
        }

        /// <summary>
        /// Fills leisteoben with a row of breit fields in a fixed order. Unless rechts is on, a
        /// close or back field comes first, then a scroll-up field if the tiles overflow one
        /// screen, or an empty field otherwise. Empty fields centre the section fields that follow:
        /// Tobii, music, Deezer, book, picture, video, news and pause, as enabled. Empty fields
        /// then fill up to the end, where scroll-down and, with rechts, the close field sit.
        /// toolbarletztefeld counts the slots used, and each padding loop fills up to a fixed slot.
        /// </summary>
        private void Toolbarleiste()
        {
            
            int toolbarletztefeld = 0;
            // Number of enabled section fields, used only for centring.
            int anzahlfelder = 0;

            leisteoben.SuspendLayout();
            
            if (Properties.Settings.Default.musik.ToString() == "True") { anzahlfelder++; }
            if (Properties.Settings.Default.buch.ToString() == "True") { anzahlfelder++; }
            if (Properties.Settings.Default.bild.ToString() == "True") { anzahlfelder++; }
            if (Properties.Settings.Default.video.ToString() == "True") { anzahlfelder++; }
            if (Properties.Settings.Default.tobii.ToString() == "True") { anzahlfelder++; }
            if (Properties.Settings.Default.pause.ToString() == "True") { anzahlfelder++; }
            if (Properties.Settings.Default.deezer.ToString() == "True") { anzahlfelder++; }
            if (Properties.Settings.Default.news.ToString() == "True") { anzahlfelder++; }
            
            while (toolbarletztefeld <= Convert.ToInt32(Properties.Settings.Default.breit))
            {

                if (Properties.Settings.Default.rechts.ToString() != "True")
                {
                    Schließenfeld();
                    toolbarletztefeld++;
                }
                // Paging is needed only when the tiles fill more than one screen. With hoch = 4
                // and breit = 6, one screen shows (4 - 1) * 6 = 18 tiles, so scroll fields appear
                // from the 19th tile on. This relies on anzahlkacheln having been counted by the
                // section builder before this method runs.
                if (anzahlkacheln > ((Convert.ToInt32(Properties.Settings.Default.hoch) - 1) * Convert.ToInt32(Properties.Settings.Default.breit)))
                {
                    
                    VorherigeSeite();
                    toolbarletztefeld++;
                }
                else
                {
                    Leerfelder();
                    toolbarletztefeld++;
                }
                // Centring adds leading empty fields until toolbarletztefeld reaches (breit -
                // anzahlfelder)/2, rounded down. With breit 10 and 3 fields that is 3, so one
                // empty field follows the close and scroll slots; with breit 8 and 3 fields it is
                // 2, and none is added. With breit-1 or more fields there is no centring.
                if (anzahlfelder < Convert.ToInt32(Properties.Settings.Default.breit)-1)
                {
                    for (; toolbarletztefeld < ((Convert.ToInt32(Properties.Settings.Default.breit) - anzahlfelder) / 2); toolbarletztefeld++)
                    {
                        Leerfelder();
                    }
                }
                        if (Properties.Settings.Default.tobii.ToString() == "True")
                {
                    Tobiifeld();
                    toolbarletztefeld++;
                }

                if (Properties.Settings.Default.musik.ToString() == "True")
                {
                    Musikfeld();
                    toolbarletztefeld++;
                }

                if (Properties.Settings.Default.deezer.ToString() == "True")
                {
                    // The Deezer field starts disabled, and online is reset so that the polling
                    // thread started below runs until the API address answers and enables the
                    // field.
                    online = false;
                    Deezerfeld();
                    toolbarletztefeld++;
                }

                if (Properties.Settings.Default.buch.ToString() == "True")
                {
                    Buchfeld();
                    toolbarletztefeld++;
                }

                if (Properties.Settings.Default.bild.ToString() == "True")
                {
                    Bildfeld();
                    toolbarletztefeld++;
                }

                if (Properties.Settings.Default.video.ToString() == "True")
                {
                    Videofeld();
                    toolbarletztefeld++;
                }

                if (Properties.Settings.Default.news.ToString() == "True")
                {
                    Newsfeld();
                    toolbarletztefeld++;
                }

                if (Properties.Settings.Default.pause.ToString() == "True")
                {
                    Pausefeld();
                    toolbarletztefeld++;
                }

                // With paging and rechts on, empty fields fill up to slot breit-2, then
                // scroll-down and close take the last two slots. Without rechts, empty fields fill
                // up to breit-1 and scroll-down takes the last slot.
                if (anzahlkacheln > ((Convert.ToInt32(Properties.Settings.Default.hoch)-1) * Convert.ToInt32(Properties.Settings.Default.breit)))
                {
                    if (Properties.Settings.Default.rechts.ToString() == "True")
                    {
                        for (; toolbarletztefeld < Convert.ToInt32(Properties.Settings.Default.breit)-2; toolbarletztefeld++)
                        {
                            Leerfelder();
                        }
                        NächsteSeite();
                        toolbarletztefeld++;
                        Schließenfeld();
                        toolbarletztefeld++;
                    }
                    else
                    {
                        for (; toolbarletztefeld < Convert.ToInt32(Properties.Settings.Default.breit) - 1; toolbarletztefeld++)
                        {
                            Leerfelder();
                        }
                        NächsteSeite();
                        toolbarletztefeld++;
                    }

                }
                else
                {
                    // Without paging, the last slot is the close field when rechts is on;
                    // otherwise empty fields fill the rest of the row.
                    if (Properties.Settings.Default.rechts.ToString() == "True")
                    {
                        for (; toolbarletztefeld < Convert.ToInt32(Properties.Settings.Default.breit) - 1; toolbarletztefeld++)
                        {
                            Leerfelder();
                        }

                        Schließenfeld();
                        toolbarletztefeld++;
                    }
                    else
                    {
                        for (; toolbarletztefeld < Convert.ToInt32(Properties.Settings.Default.breit); toolbarletztefeld++)
                        {
                            Leerfelder();
                        }
                    }
                }
                
            }

            leisteoben.ResumeLayout(true);
            // Every rebuild that shows the Deezer field starts a new polling thread and keeps only
            // its reference.
            if (Properties.Settings.Default.deezer.ToString() == "True")
            {
                onlinetest = new Thread(CheckForInternetConnection);
                onlinetest.Start();
            }
        }
         
        /// <summary>
        /// Scrolls the tile panel down by one tile row, which is the display height divided by
        /// hoch-1; for example 825/3 = 275 pixels. When a full step would reach the maximum, it
        /// jumps back to the top instead, so repeated clicks cycle through the pages.
        /// </summary>
        private void ScrollDown(ScrollableControl control, bool isLargeChange)
        {
            if (control == null) return;

            var amount = Anzeigebereich.Height / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1);

                        if (control.VerticalScroll.Value + amount < control.VerticalScroll.Maximum)
            {
                control.VerticalScroll.Value += amount;
            }
            else
                control.VerticalScroll.Value = control.VerticalScroll.Minimum;
        }

        /// <summary>
        /// Scrolls up by one tile row. A step that would reach or pass the top lands exactly on it,
        /// with no wrapping.
        /// </summary>
        private void ScrollUp(ScrollableControl control, bool isLargeChange)
        {
            if (control == null) return;

            var amount = Anzeigebereich.Height / (Convert.ToInt32(Properties.Settings.Default.hoch) - 1);

            if (control.VerticalScroll.Value - amount > control.VerticalScroll.Minimum)
            {
                control.VerticalScroll.Value -= amount;
            }
            else
                control.VerticalScroll.Value = control.VerticalScroll.Minimum;
        }

        /// <summary>
        /// Adds a disabled placeholder that fills one toolbar slot. Its width is the toolbar width
        /// divided by breit, minus both margins, so breit fields fill the row.
        /// </summary>
        private void Leerfelder()
        {
            Button leer = new Button();
            leer.Parent = leisteoben;
            leer.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            leer.Height = (leisteoben.Height) - (A * 2);
            leer.Margin = new Padding(A, A, A, A);
            leer.Enabled = false;
            leer.BackColor = Properties.Settings.Default.toolbarfeld;
            leer.FlatStyle= FlatStyle.Flat;
        }

        /// <summary>
        /// End field of the toolbar. Outside the main page it is a back field; on the main page it
        /// is a close field, but only when schließen is on. Both go to Schließen_Click, which
        /// decides from player and seite what closing means.
        /// </summary>
        private void Schließenfeld()
        {
            if(seite!="haupt")
            { 
                Button zurück = new Button();
                zurück.Parent = leisteoben;
                zurück.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
                zurück.Height = (leisteoben.Height) - (A * 2);
                zurück.Margin = new Padding(A, A, A, A);
                zurück.FlatStyle = FlatStyle.Flat;

                zurück.Click += Schließen_Click;

                if (File.Exists(Properties.Settings.Default.zurückbild))
                {
                    zurück.BackgroundImage = Image.FromFile(Properties.Settings.Default.zurückbild);
                    zurück.BackgroundImageLayout = ImageLayout.Zoom;

                }
                else
                {
                    zurück.Text = "zurück";
                }
                zurück.BackColor = Properties.Settings.Default.zurückfarbe;
            }
            else if(Properties.Settings.Default.schließen.ToString() == "True")
            {
                Button neu = new Button();
                neu.Parent = leisteoben;
                neu.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
                neu.Height = (leisteoben.Height) - (A * 2);
                neu.Margin = new Padding(A, A, A, A);
                neu.FlatStyle = FlatStyle.Flat;

                neu.Click += Schließen_Click;

                if (File.Exists(Properties.Settings.Default.schließenbild))
                {
                    neu.BackgroundImageLayout = ImageLayout.Zoom;
                    neu.BackgroundImage = Image.FromFile(Properties.Settings.Default.schließenbild);
                }
                else
                {
                    neu.Text = "Schließen";
                }
                neu.BackColor = Properties.Settings.Default.schließenfarbe;
            }
        }

        /// <summary>
        /// Scroll-down field, added by Toolbarleiste only when the tiles overflow one screen; it
        /// scrolls the tile panel through Nächste_Click.
        /// </summary>
        private void NächsteSeite()
        {
            Button neu = new Button();
            neu.Parent = leisteoben;
            neu.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            neu.Height = (leisteoben.Height) - (A * 2);
            neu.Margin = new Padding(A, A, A, A);
            neu.Enabled = true;
            neu.BackColor = Properties.Settings.Default.toolbarfeld;
            neu.FlatStyle = FlatStyle.Flat;

            if (File.Exists(Properties.Settings.Default.nächstebild))
            {
                neu.BackgroundImageLayout = ImageLayout.Zoom;
                neu.BackgroundImage = Image.FromFile(Properties.Settings.Default.nächstebild);
            }
            else
            {
                neu.Text = "Nach unten";
            }
            neu.Click += Nächste_Click;
        }

        /// <summary>
        /// Scroll-up field, with the same condition as NächsteSeite; it scrolls through
        /// Vorher_Click.
        /// </summary>
        private void VorherigeSeite()
        {
            Button neu = new Button();
            neu.Parent = leisteoben;
            neu.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            neu.Height = (leisteoben.Height) - (A * 2);
            neu.Margin = new Padding(A, A, A, A);
            neu.Enabled = true;
            neu.BackColor = Properties.Settings.Default.toolbarfeld;
            neu.FlatStyle = FlatStyle.Flat;

            if (File.Exists(Properties.Settings.Default.vorherbild))
            {
                neu.BackgroundImageLayout = ImageLayout.Zoom;
                neu.BackgroundImage = Image.FromFile(Properties.Settings.Default.vorherbild);

            }
            else
            {
                neu.Text = "Nach oben";
            }
            neu.Click += Vorher_Click;
        }

        /// <summary>
        /// Field that switches Tobii interaction on and off through Pause_Click.
        /// </summary>
        private void Pausefeld()
        {
            Button Pause = new Button();
            Pause.Parent = leisteoben;
            Pause.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            Pause.Height = (leisteoben.Height) - (A * 2);
            Pause.Margin = new Padding(A, A, A, A);
            Pause.FlatStyle = FlatStyle.Flat;
            Pause.BackColor = Properties.Settings.Default.toolbarfeld;
            Pause.Click += Pause_Click;
            if (File.Exists(Properties.Settings.Default.pausebild))
            {
                Pause.BackgroundImageLayout = ImageLayout.Zoom;
                Pause.BackgroundImage = Image.FromFile(Properties.Settings.Default.pausebild);
            }
            else
            {
                Pause.Text = "Pause";
            }
        }

        /// <summary>
        /// Section field coloured with its section's background colour. Its click sets seite and
        /// reloads through Haupt_Load. Bildfeld, Buchfeld, Newsfeld and Musikfeld follow the same
        /// pattern.
        /// </summary>
        private void Videofeld()
        {
            Button Video = new Button();
            Video.Parent = leisteoben;
            Video.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            Video.Height = (leisteoben.Height) - (A * 2);
            Video.Margin = new Padding(A, A, A, A);
            Video.FlatStyle = FlatStyle.Flat;
            Video.BackColor = Properties.Settings.Default.videoback;
            if (File.Exists(Properties.Settings.Default.videobild))
            {
                Video.BackgroundImage = Image.FromFile(Properties.Settings.Default.videobild);
                Video.BackgroundImageLayout = ImageLayout.Zoom;

            }
            else
            {
                Video.Text = "Videos";
            }
            Video.Click += Videos_Click;
        }

        private void Bildfeld()
        {
            Button bild = new Button();
            bild.Parent = leisteoben;
            bild.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            bild.Height = (leisteoben.Height) - (A * 2);
            bild.Margin = new Padding(A, A, A, A);
            bild.FlatStyle = FlatStyle.Flat;
            bild.BackColor = Properties.Settings.Default.bildback;

            if (File.Exists(Properties.Settings.Default.bildbild))
            {
                bild.BackgroundImageLayout = ImageLayout.Zoom;
                bild.BackgroundImage = Image.FromFile(Properties.Settings.Default.bildbild);
            }
            else
            {
                bild.Text = "Bilder";
            }
            bild.Click += Bilder_Click;

        }

        private void Buchfeld()
        {
            Button buch = new Button();
            buch.Parent = leisteoben;
            buch.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            buch.Height = (leisteoben.Height) - (A * 2);
            buch.Margin = new Padding(A, A, A, A);
            buch.FlatStyle = FlatStyle.Flat;
            buch.BackColor = Properties.Settings.Default.buchback;

            if (File.Exists(Properties.Settings.Default.buchbild))
            {
                buch.BackgroundImage = Image.FromFile(Properties.Settings.Default.buchbild);
                buch.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                buch.Text = "Bücher";
            }
            buch.Click += Bücher_Click;
        
    }

        private void Newsfeld()
        {
            Button neu = new Button();
            neu.Parent = leisteoben;
            neu.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            neu.Height = (leisteoben.Height) - (A * 2);
            neu.Margin = new Padding(A, A, A, A);
            neu.FlatStyle = FlatStyle.Flat;
            neu.BackColor = Properties.Settings.Default.newsback;

            if (File.Exists(Properties.Settings.Default.newsbild))
            {
                neu.BackgroundImage = Image.FromFile(Properties.Settings.Default.newsbild);
                neu.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                neu.Text = "News";
            }
            neu.Click += News_Click;
        }

        /// <summary>
        /// Named Deezer so that Deezerändern can find it among the toolbar controls. It is created
        /// disabled and can only be clicked once the polling thread has reached the API address and
        /// Deezerändern has enabled it.
        /// </summary>
        private void Deezerfeld()
        {
            Button deezer = new Button();
            deezer.Parent = leisteoben;
            deezer.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            deezer.Height = (leisteoben.Height) - (A * 2);
            deezer.Margin = new Padding(A, A, A, A);
            deezer.FlatStyle = FlatStyle.Flat;
            deezer.BackColor = Properties.Settings.Default.deezerback;
            deezer.Name = "Deezer";

            if (File.Exists(Properties.Settings.Default.deezerbild))
            {
                deezer.BackgroundImageLayout = ImageLayout.Zoom;
                deezer.BackgroundImage = Image.FromFile(Properties.Settings.Default.deezerbild);
            }
            else
            {
                deezer.Text = "Deezer";
            }
            deezer.Click += Deezer_Click;
            deezer.Enabled = false;

            leisteoben.Controls.Add(deezer);
        }

        private void Musikfeld()
        {
            Button musik = new Button();
            musik.Parent = leisteoben;
            musik.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            musik.Height = (leisteoben.Height) - (A * 2);
            musik.Margin = new Padding(A, A, A, A);
            musik.Enabled = true;
            musik.FlatStyle = FlatStyle.Flat;
            musik.BackColor = Properties.Settings.Default.musikback;
            musik.Click += Musik_Click;

            if (File.Exists(Properties.Settings.Default.musikbild))
            {
                musik.BackgroundImageLayout=ImageLayout.Zoom;
                musik.BackgroundImage = Image.FromFile(Properties.Settings.Default.musikbild);
            }
            else
            {
                musik.Text = "Musik";
            }
        }

        /// <summary>
        /// Field that brings another program's window to the front through Tobii_Click.
        /// </summary>
        private void Tobiifeld()
        {
            Button neu = new Button();

            neu.Parent = leisteoben;
            neu.Width = (leisteoben.Width / Convert.ToInt32(Properties.Settings.Default.breit)) - (A * 2);
            neu.Height = (leisteoben.Height) - (A * 2);
            neu.Margin = new Padding(A, A, A, A);
            neu.FlatStyle = FlatStyle.Flat;
            neu.BackColor = Properties.Settings.Default.tobiifarbe;

            if (File.Exists(Properties.Settings.Default.tobiibild))
            {
                neu.BackgroundImageLayout = ImageLayout.Zoom;
                neu.BackgroundImage = Image.FromFile(Properties.Settings.Default.tobiibild);
            }
            else
            {
                neu.Text = "Tobii";
            }
            neu.Click += Tobii_Click;
        }

        private void Vorher_Click(object sender, EventArgs e)
        {
            ScrollUp(Anzeigebereich, true);
        }

        private void Nächste_Click(object sender, EventArgs e)
        {
            ScrollDown(Anzeigebereich, true);
        }

        /// <summary>
        /// The toolbar section handlers only set seite and reload through Haupt_Load; they stop no
        /// playback. Music or Deezer audio started in one section therefore keeps running while
        /// another section is shown.
        /// </summary>
        private void Videos_Click(object sender, EventArgs e)
        {
            seite = "video";
            Haupt_Load(sender, e);
        }

        private void Bilder_Click(object sender, EventArgs e)
        {
            seite = "bild";
            Haupt_Load(sender, e);
        }

        private void Bücher_Click(object sender, EventArgs e)
        {
            seite = "buch";
            Haupt_Load(sender, e);
        }

        private void News_Click(object sender, EventArgs e)
        {
            seite = "news";
            Haupt_Load(sender, e);
        }

        private void Deezer_Click(object sender, EventArgs e)
        {
            seite = "deezer";
            Haupt_Load(sender, e);
        }

        private void Musik_Click(object sender, EventArgs e)
        {
            seite = "musik";
            Haupt_Load(sender, e);
        }

        /// <summary>
        /// Handler for the back and close fields. In a detail view it rebuilds the current listing
        /// and clears player, and playback started there continues. In a listing it stops that
        /// section's playback and returns to the main page. The flow also stops timer1, music first
        /// saves an audiobook position, and books stop the page sound and reset the page. On the
        /// main page it ends the application when schließen is on.
        /// </summary>
        private void Schließen_Click(object sender, EventArgs e)
        {
            if (player == true)
            {
                Haupt_Load(sender, e);
                player = false;
            }
            else
            {
                anzahlkacheln = 0;
                switch (seite)
                {
                    case "flow":
                        
                        try
                        {
                            dplayer.Stop();
                        }
                        catch
                        {
                        }
                        timer1.Stop();

                        seite = "haupt"; Haupt_Load(sender, e);
                        
                        break;
                    case "haupt":
                        if(Properties.Settings.Default.schließen.ToString() == "True")
                        { 
                            try
                            {
                                {
                                    if (onlinetest.ThreadState == System.Threading.ThreadState.Running)
                                        onlinetest.Abort();
                                }
                            }
                            catch { }
                            // A thread created with new Thread is a foreground thread.
                            // Environment.Exit ends the process anyway, whether or not the abort
                            // above ran.
                            Environment.Exit(0);
                        }
                        break;
                    case "deezer": try
                        {
                            dplayer.Stop();
                        }
                        catch
                        {
                        }
                        seite = "haupt"; Haupt_Load(sender, e); break;
                    case "news": axWindowsMediaPlayer1.Ctlcontrols.stop(); seite = "haupt"; Haupt_Load(sender, e); break;
                    case "musik":
                        // The position is saved before stop; index and hörbuch are then reset, so
                        // a later tile starts from a clean state.
                        if (hörbuch == true)
                        {
                            Hörbuchsave(musikpfad, index);
                        }
                        axWindowsMediaPlayer1.Ctlcontrols.stop();
                            index = 0;
                        hörbuch = false;

                        seite = "haupt";
                            Haupt_Load(sender, e);
                        
                        break;
                    case "video": axWindowsMediaPlayer1.Ctlcontrols.stop(); seite = "haupt"; Haupt_Load(sender, e); break;
                    // bildindex is reset here as well as in Kachel_Click.
                    case "buch": sp.Stop(); bildindex = 0; seite = "haupt"; Haupt_Load(sender, e); break;
                    case "bild": seite = "haupt"; Haupt_Load(sender, e); break;

                }
            }
        }

        /// <summary>
        /// Flips the Tobii client between Interactive and NotInteractive. With the tobii setting
        /// on, the pause button's own interaction region is first marked AlwaysInteractive.
        /// </summary>
        private void Pause_Click(object sender, EventArgs e)
        {
            Button pause = sender as Button;
            if (Properties.Settings.Default.tobii.ToString() == "True")
            {
                pause.GetInteractionRegion().AlwaysInteractive = true;
            }
            if (TecClient.InteractionMode == InteractionMode.Interactive)
            {
                TecClient.InteractionMode = InteractionMode.NotInteractive;
            }
            else
            {
                TecClient.InteractionMode = InteractionMode.Interactive;
            }

        }

        /// <summary>
        /// When anwendung is not the value tested first, it looks up running processes with that
        /// name, skipping this process, and passes the main window handle found to ShowWindow and
        /// SetForegroundWindow. With several matches the last one found wins; with none, the handle
        /// stays zero. Otherwise a helper program is started from the working directory.
        /// </summary>
        private void Tobii_Click(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.anwendung != "Snap")
            {
                IntPtr child = IntPtr.Zero;
                Process current = Process.GetCurrentProcess();

                foreach (Process process in Process.GetProcessesByName(Properties.Settings.Default.anwendung))
                if (process.Id != current.Id)
                {
                    child = process.MainWindowHandle;
                }

                    SingleInstance.SingleApplication.SafeNativeMethods.ShowWindow(child, 9);
                    SingleInstance.SingleApplication.SafeNativeMethods.SetForegroundWindow(child);
            }
            else
            {
                Process.Start("ConsoleApp1.exe");
            }
        }

        /// <summary>
        /// Central rebuild step. It clears both panels, lets the section builder for seite add and
        /// count its tiles, then builds the toolbar from that count. On the main page the display
        /// area stays empty and grey.
        /// </summary>
        public void Füllen()
        {
            Anzeigebereich.Controls.Clear();
            leisteoben.Controls.Clear();
            leisteoben.BackColor = Properties.Settings.Default.toolbar;
            Anzeigebereich.BackColor = System.Drawing.Color.Gray;

            switch (seite)
            {
                case "haupt": break;
                case "flow": Deezerflow(null, null); break;
                case "musik": Musik(); break;
                case "buch": Buch(); break;
                case "video": Video(); break;
                case "bild": Bild(); break;
                case "deezer": Deezer(); break;
                case "news": News(); break;
            }
            Toolbarleiste();
            Tobiifertig();
            // Under Mono the keys F1, F4 and F5 no longer reach the form once the control that
            // had the focus is cleared away; the form takes the focus back after each rebuild.
            Focus();
        }

        /// <summary>
        /// Runs on its own thread. Every ten seconds it tries to open the deezerapi address until
        /// it succeeds; it then sets online and enables the Deezer field through Deezerändern.
        /// </summary>
        public void CheckForInternetConnection()
        {
            while (online == false)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        using (var stream = client.OpenRead(Properties.Settings.Default.deezerapi))
                        {
                            online = true;
                            Deezerändern();
                        }
                    }
                }
                catch
                {
                    online = false;
                    System.Threading.Thread.Sleep(10000);
                }
            }
        }

        /// <summary>
        /// Called from the polling thread. BeginInvoke queues this same method on the UI thread
        /// without waiting, and that second call enables the field named Deezer.
        /// </summary>
        private void Deezerändern()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(Deezerändern));
            }
            else
            {

                Button b = (Button)leisteoben.Controls["Deezer"];

                b.Enabled = true;
                b.Update();
            }
        }

        /// <summary>
        /// Declares SendMessageW from user32 for the volume commands below.
        /// </summary>
        public static class SafeNativeMethods
        {
            [DllImport("user32.dll")]
            internal static extern IntPtr SendMessageW(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        }

        /// <summary>
        /// The command sits in the high word of lParam: 0xA0000 is 10, 0x90000 is 9 and 0x80000 is
        /// 8, each shifted left by 16 bits.
        /// </summary>
        private const int WM_APPCOMMAND = 0x319;
        private const int APPCOMMAND_VOLUME_UP = 0xA0000;
        private const int APPCOMMAND_VOLUME_DOWN = 0x90000;
        private const int APPCOMMAND_VOLUME_MUTE = 0x80000;

        /// <summary>
        /// Sends one volume-up command to the form's own window. The form does not handle it, so
        /// the default window procedure passes it on and the system volume goes up by one step.
        /// </summary>
        public void VolUp()
        {
            SafeNativeMethods.SendMessageW(this.Handle, WM_APPCOMMAND, this.Handle, (IntPtr)APPCOMMAND_VOLUME_UP);
        }

        public void Mute()
        {
            SafeNativeMethods.SendMessageW(this.Handle, WM_APPCOMMAND, this.Handle, (IntPtr)APPCOMMAND_VOLUME_MUTE);
        }

        public void VolDown()
        {
            SafeNativeMethods.SendMessageW(this.Handle, WM_APPCOMMAND, this.Handle, (IntPtr)APPCOMMAND_VOLUME_DOWN);
        }

        private void Tobiifertig()
        {
        }

        /// <summary>
        /// KeyPreview is on, so these keys reach the form before the focused button. F1 opens the
        /// settings dialog and reloads with the new values, F4 closes the form, and F5 opens the
        /// flow.
        /// </summary>
        private void Haupt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                
                Einstellungen a = new Einstellungen();
                a.ShowDialog();
                Haupt_Load(sender, e);
            }
            if (e.KeyCode == Keys.F4)
            {
                
                this.Close();
            }
            if (e.KeyCode == Keys.F5)
            {

                seite = "flow";
                Haupt_Load(sender, e);
            }
        }

        /// <summary>
        /// Counts each track end so index stays in step with the playlist, and returns video and
        /// news to their listing when playback stops. Whenever playback starts, it shows the
        /// current track name.
        /// </summary>
        private void axWindowsMediaPlayer1_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            if (axWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsMediaEnded)
            {
                index++;
            }
            if(seite=="video" && axWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsStopped)
            {
                Haupt_Load(sender, null);
            }
            if (seite == "news" && axWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsStopped)
            {
                Haupt_Load(sender, null);
            }
            if (axWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsPlaying)
            {
                titel.Text=axWindowsMediaPlayer1.currentMedia.name;
            }
        }

        /// <summary>
        /// Moves the flow to the next stored track once the current track's time is up, with the
        /// same steps and end rule as deezerweiter. Past the end of listBox1, the catch reopens the
        /// flow through Deezerflow.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first and restarted below, with the next track's length as the
            // new interval.
            timer1.Stop();

            try 
            { 
                flowtitel++;
                string trackid0 = listBox1.Items[flowtitel].ToString().Split(',')[0];
                dplayer.LoadStream("dzmedia:///track/" + trackid0);
                string trackzeit = listBox1.Items[flowtitel].ToString().Split(',')[2];

                timer1.Interval = (Convert.ToInt32(trackzeit) * 1000) + 1000;
                timer1.Start();
                dplayer.Play();
                pbflow.Image = GetImageFromURL(listBox1.Items[flowtitel].ToString().Split(',')[1]);
                Thread.Sleep(1000);

                deezerlab.Text = dplayer.CurrentSong.Title;
            }
            catch
            {
                Deezerflow(sender, e);
            }
        }

        /// <summary>
        /// Disposes the designer components container, which owns timer1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the two panels, the hidden media player and list box, and the flow timer. The
        /// sizes and places set here are replaced in Haupt_Load. The form is borderless and
        /// maximized, KeyPreview sends keys to Haupt_KeyDown, and the Load event runs Haupt_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Haupt));
            this.leisteoben = new System.Windows.Forms.FlowLayoutPanel();
            this.Anzeigebereich = new System.Windows.Forms.FlowLayoutPanel();
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            this.SuspendLayout();
            // 
            // leisteoben
            // 
            this.leisteoben.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.leisteoben.Location = new System.Drawing.Point(40, 17);
            this.leisteoben.Margin = new System.Windows.Forms.Padding(0);
            this.leisteoben.Name = "leisteoben";
            this.leisteoben.Size = new System.Drawing.Size(200, 100);
            this.leisteoben.TabIndex = 0;
            // 
            // Anzeigebereich
            // 
            this.Anzeigebereich.AutoScroll = true;
            this.Anzeigebereich.BackColor = System.Drawing.SystemColors.MenuHighlight;
            this.Anzeigebereich.Location = new System.Drawing.Point(40, 168);
            this.Anzeigebereich.Margin = new System.Windows.Forms.Padding(0);
            this.Anzeigebereich.Name = "Anzeigebereich";
            this.Anzeigebereich.Size = new System.Drawing.Size(200, 100);
            this.Anzeigebereich.TabIndex = 1;
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(130, 444);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
            this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(75, 23);
            this.axWindowsMediaPlayer1.TabIndex = 2;
            this.axWindowsMediaPlayer1.Visible = false;
            this.axWindowsMediaPlayer1.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.axWindowsMediaPlayer1_PlayStateChange);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 16;
            this.listBox1.Location = new System.Drawing.Point(544, 187);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(220, 84);
            this.listBox1.TabIndex = 3;
            this.listBox1.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Haupt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(940, 479);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.axWindowsMediaPlayer1);
            this.Controls.Add(this.Anzeigebereich);
            this.Controls.Add(this.leisteoben);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "Haupt";
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Haupt_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Haupt_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            this.ResumeLayout(false);

        }
    }

}
