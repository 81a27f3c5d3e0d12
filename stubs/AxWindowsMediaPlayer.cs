// Stand-in for the Windows Media Player ActiveX control (AxWMPLib, WMPLib), which this machine
// doesn't have. A renderer is not rebuilt: it keeps the playlist, the current item, the play
// state and the position, and raises PlayStateChange, but decodes and sounds nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined, wmppsStopped, wmppsPaused, wmppsPlaying, wmppsScanForward, wmppsScanReverse,
        wmppsBuffering, wmppsWaiting, wmppsMediaEnded, wmppsTransitioning, wmppsReady
    }

    public interface IWMPMedia
    {
        string name { get; }
    }

    public interface IWMPControls
    {
        void play();
        void stop();
        void next();
        void previous();
        IWMPMedia currentItem { get; set; }
        double currentPosition { get; set; }
    }

    public interface IWMPPlaylist
    {
        void clear();
        void insertItem(int lIndex, IWMPMedia pIWMPMedia);
        IWMPMedia get_Item(int lIndex);
    }
}

namespace AxWMPLib
{
    using WMPLib;

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class AxWindowsMediaPlayer : Control, ISupportInitialize, IWMPControls, IWMPPlaylist
    {
        private class Medium : IWMPMedia
        {
            public string name { get; set; }
        }

        private readonly List<IWMPMedia> liste = new List<IWMPMedia>();
        private int aktuell;
        private string url = "";
        // Position in seconds at the last start, stop or jump; the clock adds the time played since.
        private double position;
        private readonly Stopwatch uhr = new Stopwatch();

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public AxWindowsMediaPlayer()
        {
            BackColor = System.Drawing.Color.Black;
        }

        public AxHost.State OcxState { get; set; }
        public bool stretchToFit { get; set; }
        public string uiMode { get; set; }
        public WMPPlayState playState { get; private set; }
        public IWMPControls Ctlcontrols { get { return this; } }
        public IWMPPlaylist currentPlaylist { get { return this; } }
        public IWMPMedia currentMedia { get { return liste.Count > 0 ? liste[aktuell] : null; } }

        public string URL
        {
            get { return url; }
            // In this stub, setting URL neither starts nor stops playback and leaves the play
            // state as it was; the real control starts playing when its autoStart setting is on,
            // as it is by default.
            set
            {
                url = value;
                liste.Clear();
                liste.Add(newMedia(value));
                aktuell = 0;
                Springen(0);
            }
        }

        public IWMPMedia newMedia(string bstrURL)
        {
            return new Medium { name = Path.GetFileNameWithoutExtension(bstrURL) };
        }

        public void BeginInit() { }
        public void EndInit() { }

        private void Zustand(WMPPlayState neu)
        {
            if (playState == neu) return;
            playState = neu;
            PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent((int)neu));
        }

        private void Springen(double sekunden)
        {
            position = sekunden;
            if (uhr.IsRunning) uhr.Restart(); else uhr.Reset();
        }

        private void Wechseln(int schritt)
        {
            if (liste.Count == 0) return;
            aktuell = (aktuell + schritt + liste.Count) % liste.Count;
            Springen(0);
            if (playState == WMPPlayState.wmppsPlaying)
            {
                Zustand(WMPPlayState.wmppsTransitioning);
                Zustand(WMPPlayState.wmppsPlaying);
            }
        }

        void IWMPControls.play()
        {
            if (liste.Count == 0) return;
            uhr.Start();
            Zustand(WMPPlayState.wmppsPlaying);
        }

        void IWMPControls.stop()
        {
            if (playState != WMPPlayState.wmppsPlaying && playState != WMPPlayState.wmppsPaused && playState != WMPPlayState.wmppsTransitioning) return;
            uhr.Reset();
            position = 0;
            Zustand(WMPPlayState.wmppsStopped);
        }

        void IWMPControls.next() { Wechseln(1); }
        void IWMPControls.previous() { Wechseln(-1); }

        IWMPMedia IWMPControls.currentItem
        {
            get { return currentMedia; }
            set { aktuell = liste.IndexOf(value); Springen(0); }
        }

        double IWMPControls.currentPosition
        {
            // In this stub the position grows without bound: no item ever ends and wmppsMediaEnded
            // is never raised, whereas the real control reports it when a media item finishes.
            get { return position + uhr.Elapsed.TotalSeconds; }
            set { Springen(value); }
        }

        void IWMPPlaylist.clear()
        {
            liste.Clear();
            aktuell = 0;
        }

        void IWMPPlaylist.insertItem(int lIndex, IWMPMedia pIWMPMedia) { liste.Insert(lIndex, pIWMPMedia); }
        IWMPMedia IWMPPlaylist.get_Item(int lIndex) { return liste[lIndex]; }
    }
}
