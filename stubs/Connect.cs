// Stand-in for the Deezer player SDK, connection part (DeezerPlayerLib.Engine: ConnectConfig,
// Connect, ConnectEvent): accepts the requests and reports them as events to ccConnectEventCb, one
// after another on a background thread of its own. There is no real connection.
using System;
using System.Collections.Generic;
using System.Threading;

namespace DeezerPlayerLib.Engine
{
    public class ConnectConfig
    {
        public string ccAppId;
        public string product_id;
        public string product_build_id;
        public string ccUserProfilePath;
        public Action<Connect, ConnectEvent> ccConnectEventCb;
    }

    public class ConnectEvent
    {
        /// <summary>
        /// What happened, as text (only printed).
        /// </summary>
        public string eventType { get; private set; }

        public ConnectEvent(string eventType)
        {
            this.eventType = eventType;
        }
    }

    public class Connect
    {
        private readonly ConnectConfig config;
        private readonly Ereignisfaden ereignisse = new Ereignisfaden("Connect-Ereignisse");

        public Connect(ConnectConfig config)
        {
            this.config = config;
        }

        public void Start()
        {
            Melden("Verbindung gestartet (" + config.ccAppId + ", " + config.product_id + " " + config.product_build_id + ")");
        }

        public void SetAccessToken(string token)
        {
            Melden("Token gesetzt");
        }

        public void ConnectOfflineMode()
        {
            Melden("Offline-Modus");
        }

        public void SetSmartCache(string pfad, int größe)
        {
            Melden("Smart-Cache " + pfad + " (" + größe + ")");
        }

        private void Melden(string was)
        {
            Action<Connect, ConnectEvent> rückruf = config.ccConnectEventCb;
            if (rückruf != null)
            {
                ereignisse.Senden(() => rückruf(this, new ConnectEvent(was)));
            }
        }
    }

    /// <summary>
    /// Delivers events in order, one after another, on a background thread, never within the call
    /// that raised them. The thread runs as long as something is pending.
    /// </summary>
    internal class Ereignisfaden
    {
        private readonly Queue<Action> warteschlange = new Queue<Action>();
        private readonly string name;
        private bool läuft;

        public Ereignisfaden(string name)
        {
            this.name = name;
        }

        public void Senden(Action ereignis)
        {
            lock (warteschlange)
            {
                warteschlange.Enqueue(ereignis);
                if (läuft)
                {
                    return;
                }
                läuft = true;
            }
            new Thread(Abarbeiten) { IsBackground = true, Name = name }.Start();
        }

        private void Abarbeiten()
        {
            while (true)
            {
                Action ereignis;
                lock (warteschlange)
                {
                    if (warteschlange.Count == 0)
                    {
                        läuft = false;
                        return;
                    }
                    ereignis = warteschlange.Dequeue();
                }
                try
                {
                    ereignis();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(name + ": " + e);
                }
            }
        }
    }
}
