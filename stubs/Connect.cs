// Steht für das Deezer-Player-SDK, Teil Verbindung (DeezerPlayerLib.Engine: ConnectConfig, Connect,
// ConnectEvent): nimmt die Aufträge an und meldet sie als Ereignis an ccConnectEventCb, eins nach
// dem anderen auf einem eigenen Hintergrund-Thread. Es gibt keine echte Verbindung.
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
        /// Was geschehen ist, als Text (wird nur ausgegeben).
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
    /// Liefert Ereignisse in ihrer Reihenfolge eins nach dem anderen auf einem Hintergrund-Thread
    /// aus, nie im Aufruf, der sie ausgelöst hat. Der Thread läuft, solange etwas ansteht.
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
