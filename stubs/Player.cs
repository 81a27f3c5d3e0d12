// Stand-in for the Deezer player SDK, playback part (DeezerPlayerLib.Engine.Player, PlayerEvent,
// DeezerPlayerLib.Enum, DeezerPlayer.Model.Song): a renderer without sound, only state. LoadStream
// reads the tracks from the Deezer web API (in tests the Webdienst, reached via http_proxy).
using System;
using System.Collections.Generic;
using System.Xml;
using DeezerPlayer.Model;
using DeezerPlayerLib.Enum;

namespace DeezerPlayerLib.Enum
{
    public enum PLAYER_EVENT_TYPE
    {
        PLAYER_EVENT_TRACKCHANGED,
        PLAYER_EVENT_NEW_TOP
    }

    public enum QUEUELIST_REPEAT_MODE
    {
        QUEUELIST_REPEAT_MODE_NONE,
        QUEUELIST_REPEAT_MODE_ALL
    }
}

namespace DeezerPlayer.Model
{
    public class Song
    {
        public string Title { get; set; }
    }
}

namespace DeezerPlayerLib.Engine
{
    public class PlayerEvent
    {
        public PLAYER_EVENT_TYPE eventType { get; private set; }

        public PlayerEvent(PLAYER_EVENT_TYPE eventType)
        {
            this.eventType = eventType;
        }
    }

    /// <summary>
    /// A queue of tracks with the current position. Events go one after another, on the player's
    /// own thread, to the callback passed to Start.
    /// </summary>
    public class Player
    {
        private readonly object sperre = new object();
        private readonly Ereignisfaden ereignisse = new Ereignisfaden("Player-Ereignisse");
        private Action<Player, PlayerEvent> rückruf;
        private QUEUELIST_REPEAT_MODE wiederholen = QUEUELIST_REPEAT_MODE.QUEUELIST_REPEAT_MODE_NONE;
        private List<Song> liste = new List<Song>();
        private int position;
        /// <summary>
        /// Play has been called since the last LoadStream: only then is there a CurrentSong, and
        /// the first Play reports the track change.
        /// </summary>
        private bool gestartet;
        private bool spielt;

        public Player(Connect connect)
        {
        }

        public void Start(Action<Player, PlayerEvent> callback)
        {
            lock (sperre)
            {
                rückruf = callback;
            }
        }

        public void SetRepeatMode(QUEUELIST_REPEAT_MODE mode)
        {
            lock (sperre)
            {
                wiederholen = mode;
            }
        }

        /// <summary>
        /// "dzmedia:///album/ID" loads the album's tracks, "dzmedia:///track/ID" that one track.
        /// The new queue replaces the old one; it is at the first track and not playing.
        /// </summary>
        public void LoadStream(string url)
        {
            List<Song> neu = Laden(url);
            lock (sperre)
            {
                liste = neu;
                position = 0;
                gestartet = false;
                spielt = false;
            }
        }

        public void Play()
        {
            lock (sperre)
            {
                if (liste.Count == 0 || spielt)
                {
                    return;
                }
                spielt = true;
                if (!gestartet)
                {
                    gestartet = true;
                    Melden(PLAYER_EVENT_TYPE.PLAYER_EVENT_TRACKCHANGED);
                }
                Melden(PLAYER_EVENT_TYPE.PLAYER_EVENT_NEW_TOP);
            }
        }

        public void Stop()
        {
            lock (sperre)
            {
                spielt = false;
            }
        }

        public void Next()
        {
            Springen(1);
        }

        public void Previous()
        {
            Springen(-1);
        }

        public Song CurrentSong
        {
            get
            {
                lock (sperre)
                {
                    return gestartet ? liste[position] : null;
                }
            }
        }

        public bool IsPlaying
        {
            get
            {
                lock (sperre)
                {
                    return spielt;
                }
            }
        }

        /// <summary>
        /// With QUEUELIST_REPEAT_MODE_ALL it wraps from the end to the start and vice versa;
        /// otherwise the position stays put at the ends.
        /// </summary>
        private void Springen(int schritt)
        {
            lock (sperre)
            {
                int neu = position + schritt;
                if (neu < 0 || neu >= liste.Count)
                {
                    if (wiederholen != QUEUELIST_REPEAT_MODE.QUEUELIST_REPEAT_MODE_ALL || liste.Count == 0)
                    {
                        return;
                    }
                    neu = (neu + liste.Count) % liste.Count;
                }
                position = neu;
                Melden(PLAYER_EVENT_TYPE.PLAYER_EVENT_TRACKCHANGED);
                if (spielt)
                {
                    Melden(PLAYER_EVENT_TYPE.PLAYER_EVENT_NEW_TOP);
                }
            }
        }

        private void Melden(PLAYER_EVENT_TYPE typ)
        {
            Action<Player, PlayerEvent> r = rückruf;
            if (r != null)
            {
                ereignisse.Senden(() => r(this, new PlayerEvent(typ)));
            }
        }

        /// <summary>
        /// Reads the tracks synchronously from the web API. An error response or a network error
        /// yields an empty list.
        /// </summary>
        private static List<Song> Laden(string url)
        {
            List<Song> titel = new List<Song>();
            string[] teile = url.Replace("dzmedia:///", "").Split('/');
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                if (teile.Length == 2 && teile[0] == "album")
                {
                    xmlDoc.Load("http://api.deezer.com/album/" + teile[1] + "/tracks?output=xml");
                    foreach (XmlNode node in xmlDoc.SelectNodes("/root/data/track/title"))
                    {
                        titel.Add(new Song { Title = node.InnerText });
                    }
                }
                else if (teile.Length == 2 && teile[0] == "track")
                {
                    xmlDoc.Load("http://api.deezer.com/track/" + teile[1] + "?output=xml");
                    XmlNode node = xmlDoc.SelectSingleNode("/root/title");
                    if (node != null)
                    {
                        titel.Add(new Song { Title = node.InnerText });
                    }
                }
                else
                {
                    Console.Error.WriteLine("Player: unbekannter Stream " + url);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Player: " + url + ": " + e.Message);
            }
            return titel;
        }
    }
}
