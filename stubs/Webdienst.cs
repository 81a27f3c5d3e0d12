// Stand-in for the network: the Deezer web API (api.deezer.com, XML responses) and the four
// news podcasts from Haupt.News() (RSS 2.0), with the data from Webdienst.xml. An
// HttpListener with the prefix http://*:PORT/ answers direct requests and proxy requests
// (http_proxy) alike; the response is chosen by the path of the URL.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace Stubs
{
    public static class Webdienst
    {
        /// <summary>
        /// "Stubs.exe PORT": runs until the process is terminated.
        /// </summary>
        static void Main(string[] args)
        {
            Starten(Convert.ToInt32(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts the service on a background thread. Stop() or Close() on the result stops
        /// it.
        /// </summary>
        public static HttpListener Starten(int port)
        {
            XElement daten = XDocument.Load(Path.Combine(Path.GetDirectoryName(typeof(Webdienst).Assembly.Location), "Webdienst.xml")).Root;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Thread faden = new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    try
                    {
                        c = listener.GetContext();
                    }
                    catch
                    {
                        return;
                    }
                    Beantworten(c, daten);
                }
            });
            faden.IsBackground = true;
            faden.Name = "Webdienst";
            faden.Start();
            Console.WriteLine("Webdienst auf Port " + port);
            return listener;
        }

        private static void Beantworten(HttpListenerContext c, XElement daten)
        {
            // For a proxy request RawUrl holds the full URL, otherwise only the path and query.
            string roh = c.Request.RawUrl;
            string host = c.Request.Headers["Host"];
            try
            {
                Uri url = new Uri(roh.StartsWith("http://") ? roh : "http://localhost" + roh);
                string pfad = url.AbsolutePath;
                Dictionary<string, string> abfrage = new Dictionary<string, string>();
                foreach (string teil in url.Query.TrimStart('?').Split('&').Where(t => t.Contains("=")))
                {
                    abfrage[teil.Substring(0, teil.IndexOf('='))] = Uri.UnescapeDataString(teil.Substring(teil.IndexOf('=') + 1));
                }

                XElement feed = daten.Elements("feed").FirstOrDefault(f => (string)f.Attribute("pfad") == pfad);
                Match bild = Regex.Match(pfad, @"^/album/(\d+)/image$");
                XElement album = bild.Success ? Suchen(daten, "album", bild.Groups[1].Value) : null;
                if (feed != null)
                {
                    Senden(c, Xml(Rss(feed)), "application/rss+xml; charset=utf-8");
                }
                else if (album != null)
                {
                    string größe;
                    abfrage.TryGetValue("size", out größe);
                    Senden(c, Bild((string)album.Attribute("farbe"), größe), "image/png");
                }
                else
                {
                    Senden(c, Xml(Api(pfad, abfrage, host, daten)), "application/xml; charset=utf-8");
                }
                Console.WriteLine(c.Request.HttpMethod + " " + roh + " 200");
            }
            catch (Exception e)
            {
                Console.WriteLine(c.Request.HttpMethod + " " + roh + " 500 " + e.Message);
                try
                {
                    c.Response.StatusCode = 500;
                    c.Response.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// The Deezer routes. An unknown path or an unknown id yields, as with the real API, an
        /// error response root/error.
        /// </summary>
        private static XElement Api(string pfad, Dictionary<string, string> abfrage, string host, XElement daten)
        {
            if (pfad == "/")
            {
                return new XElement("root", new XElement("name", "Deezer API (Webdienst)"));
            }
            // Without limit this stub returns the whole list at once, with no total or next; the
            // real API returns its lists in pages, 25 items by default, and gives total and next.
            int limit = abfrage.ContainsKey("limit") ? Convert.ToInt32(abfrage["limit"]) : int.MaxValue;

            Match m = Regex.Match(pfad, @"^/user/(\d+)/(albums|recommendations/albums|flow)$");
            if (m.Success)
            {
                XElement benutzer = Suchen(daten, "benutzer", m.Groups[1].Value);
                if (benutzer == null)
                {
                    return Fehler("DataException", "no data", 800);
                }
                if (m.Groups[2].Value == "flow")
                {
                    return new XElement("root", new XElement("data",
                        benutzer.Elements("flow").Select(f => Suchen(daten, "lied", (string)f.Attribute("lied"))).Take(limit).Select(l =>
                            new XElement("track", Lied(l), new XElement("album",
                                new XElement("cover_medium", Cover(host, l.Parent, "medium")))))));
                }
                // Each album here carries only id and cover_small, and the cover URL points back
                // to this service; the real album objects also carry title, artist and further
                // fields.
                List<XElement> alben = benutzer.Elements(m.Groups[2].Value == "albums" ? "gespeichert" : "empfohlen").Select(g => Suchen(daten, "album", (string)g.Attribute("album"))).ToList();
                XElement antwort = new XElement("root",
                    new XElement("data", alben.Take(limit).Select(a => new XElement("album",
                        new XElement("id", (string)a.Attribute("id")),
                        new XElement("cover_small", Cover(host, a, "small"))))));
                if (m.Groups[2].Value == "albums")
                {
                    // The checksum depends on the whole list, not on limit.
                    byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(string.Join(",", alben.Select(a => (string)a.Attribute("id")))));
                    antwort.Add(new XElement("checksum", BitConverter.ToString(hash).Replace("-", "").ToLower()));
                }
                return antwort;
            }

            m = Regex.Match(pfad, @"^/album/(\d+)/tracks$");
            if (m.Success)
            {
                XElement album = Suchen(daten, "album", m.Groups[1].Value);
                if (album == null)
                {
                    return Fehler("DataException", "no data", 800);
                }
                return new XElement("root",
                    new XElement("data", album.Elements("lied").Take(limit).Select(l => new XElement("track", Lied(l)))));
            }

            m = Regex.Match(pfad, @"^/track/(\d+)$");
            if (m.Success)
            {
                XElement lied = Suchen(daten, "lied", m.Groups[1].Value);
                return lied == null ? Fehler("DataException", "no data", 800) : new XElement("root", Lied(lied));
            }

            m = Regex.Match(pfad, @"^/album/(\d+)/image$");
            if (m.Success)
            {
                return Fehler("DataException", "no data", 800);
            }
            return Fehler("InvalidQueryException", "Unknown path " + pfad, 600);
        }

        private static XElement Suchen(XElement daten, string art, string id)
        {
            return daten.Descendants(art).FirstOrDefault(e => (string)e.Attribute("id") == id);
        }

        /// <summary>
        /// Tracks here have only id, title and duration, fewer fields than the real API's track
        /// objects, which also name the artist and the album.
        /// </summary>
        private static XElement[] Lied(XElement lied)
        {
            return new[]
            {
                new XElement("id", (string)lied.Attribute("id")),
                new XElement("title", (string)lied.Attribute("titel")),
                new XElement("duration", (string)lied.Attribute("dauer"))
            };
        }

        private static string Cover(string host, XElement album, string größe)
        {
            return "http://" + host + "/album/" + (string)album.Attribute("id") + "/image?size=" + größe;
        }

        private static XElement Fehler(string typ, string text, int code)
        {
            return new XElement("root", new XElement("error",
                new XElement("type", typ), new XElement("message", text), new XElement("code", code)));
        }

        private static XElement Rss(XElement feed)
        {
            return new XElement("rss", new XAttribute("version", "2.0"),
                new XElement("channel",
                    new XElement("title", (string)feed.Attribute("titel")),
                    feed.Elements("beitrag").Select(b => new XElement("item",
                        new XElement("title", (string)b.Attribute("titel")),
                        new XElement("enclosure", new XAttribute("url", (string)b.Attribute("url")), new XAttribute("type", "video/mp4"))))));
        }

        /// <summary>
        /// An album's cover: a square in its color, as large as size asks for.
        /// </summary>
        private static byte[] Bild(string farbe, string größe)
        {
            // The cover is a flat square in the album's colour, sent as PNG, whereas the real
            // covers are JPEG pictures.
            int seite = größe == "small" ? 56 : größe == "medium" ? 250 : größe == "big" ? 500 : größe == "xl" ? 1000 : 120;
            using (Bitmap bild = new Bitmap(seite, seite))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bild))
                {
                    g.Clear(Color.FromName(farbe));
                }
                bild.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        private static byte[] Xml(XElement wurzel)
        {
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + wurzel.ToString(SaveOptions.DisableFormatting));
        }

        private static void Senden(HttpListenerContext c, byte[] inhalt, string typ)
        {
            c.Response.StatusCode = 200;
            c.Response.ContentType = typ;
            c.Response.ContentLength64 = inhalt.Length;
            c.Response.OutputStream.Write(inhalt, 0, inhalt.Length);
            c.Response.Close();
        }
    }
}
