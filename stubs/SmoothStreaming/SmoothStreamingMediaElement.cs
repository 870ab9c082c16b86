// Stand-in for the IIS Smooth Streaming client's SmoothStreamingMediaElement (headless: reads the manifest, no decoding, no adaptive switching).
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Microsoft.Web.Media.SmoothStreaming
{
    public class SmoothStreamingMediaElement : Control
    {
        Uri smoothStreamingSource, source;
        TimeSpan position;
        readonly Stopwatch clock = new Stopwatch();
        bool opened;
        int generation;

        public SmoothStreamingMediaElement()
        {
            AutoPlay = true;
            Volume = 0.5;
            NaturalDuration = new Duration(TimeSpan.Zero);
        }

        public bool AutoPlay { get; set; }
        public double Volume { get; set; }
        public bool IsMuted { get; set; }
        public SmoothStreamingMediaElementState CurrentState { get; private set; }
        public Duration NaturalDuration { get; private set; }
        public TrackInfo VideoDownloadTrack { get; private set; }

        public event RoutedEventHandler MediaOpened;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;
        public event EventHandler<TrackChangedEventArgs> DownloadTrackChanged;

        public Uri SmoothStreamingSource
        {
            get { return smoothStreamingSource; }
            set
            {
                int gen = Reset();
                smoothStreamingSource = value;
                if (value == null) { SetState(SmoothStreamingMediaElementState.Closed); return; }
                SetState(SmoothStreamingMediaElementState.Opening);
                var client = new WebClient();
                client.DownloadStringCompleted += (s, e) =>
                {
                    Exception error = e.Error;
                    if (error == null)
                        try { ReadManifest(XDocument.Parse(e.Result).Root); }
                        catch (Exception ex) { error = ex; }
                    Opened(gen, error);
                };
                client.DownloadStringAsync(value);
            }
        }

        /// <summary>
        /// In this stub a plain file is opened through a hidden MediaElement only to learn its
        /// duration; nothing is played from it, and the stopwatch alone drives Position, unlike the
        /// real element, which plays the file.
        /// </summary>
        public Uri Source
        {
            get { return source ?? smoothStreamingSource; }
            set
            {
                int gen = Reset();
                source = value;
                if (value == null) { SetState(SmoothStreamingMediaElementState.Closed); return; }
                SetState(SmoothStreamingMediaElementState.Opening);
                var file = new MediaElement { AutoPlay = false };
                file.MediaOpened += (s, e) =>
                {
                    NaturalDuration = file.NaturalDuration;
                    Opened(gen, null);
                };
                file.MediaFailed += (s, e) => Opened(gen, e.ErrorException);
                file.Source = value;
            }
        }

        /// <summary>
        /// Here Position is the stored offset plus a stopwatch, capped at NaturalDuration when that
        /// has a time span, so it advances with no media decoded; the real element reports the
        /// position of actual playback.
        /// </summary>
        public TimeSpan Position
        {
            get
            {
                TimeSpan p = position + clock.Elapsed;
                return NaturalDuration.HasTimeSpan && p > NaturalDuration.TimeSpan ? NaturalDuration.TimeSpan : p;
            }
            set
            {
                position = value < TimeSpan.Zero ? TimeSpan.Zero : value;
                if (clock.IsRunning) clock.Restart();
            }
        }

        public void Play()
        {
            if (!opened || CurrentState == SmoothStreamingMediaElementState.Playing) return;
            clock.Start();
            SetState(SmoothStreamingMediaElementState.Playing);
        }

        public void Pause()
        {
            if (CurrentState != SmoothStreamingMediaElementState.Playing && CurrentState != SmoothStreamingMediaElementState.Stopped) return;
            position = Position;
            clock.Reset();
            SetState(SmoothStreamingMediaElementState.Paused);
        }

        public void Stop()
        {
            if (!opened) return;
            clock.Reset();
            position = TimeSpan.Zero;
            SetState(SmoothStreamingMediaElementState.Stopped);
        }

        int Reset()
        {
            opened = false;
            clock.Reset();
            position = TimeSpan.Zero;
            NaturalDuration = new Duration(TimeSpan.Zero);
            VideoDownloadTrack = null;
            smoothStreamingSource = null;
            source = null;
            return ++generation;
        }

        void Opened(int gen, Exception error)
        {
            if (gen != generation) return;
            if (error != null)
            {
                SetState(SmoothStreamingMediaElementState.Closed);
                if (MediaFailed != null) MediaFailed(this, new ExceptionRoutedEventArgs(error) { OriginalSource = this });
                return;
            }
            opened = true;
            CurrentState = SmoothStreamingMediaElementState.Stopped;
            if (VideoDownloadTrack != null && DownloadTrackChanged != null) DownloadTrackChanged(this, new TrackChangedEventArgs());
            if (MediaOpened != null) MediaOpened(this, new RoutedEventArgs { OriginalSource = this });
            if (gen != generation || CurrentState != SmoothStreamingMediaElementState.Stopped) return;
            if (AutoPlay) Play();
            else SetState(SmoothStreamingMediaElementState.Paused);
        }

        void ReadManifest(XElement media)
        {
            double timeScale = (double?)media.Attribute("TimeScale") ?? 10000000;
            // A live stream is open-ended: its duration has no time span.
            if (string.Equals((string)media.Attribute("IsLive"), "TRUE", StringComparison.OrdinalIgnoreCase)) NaturalDuration = Duration.Automatic;
            else NaturalDuration = new Duration(TimeSpan.FromTicks((long)((long)media.Attribute("Duration") * (10000000 / timeScale))));
            XElement video = media.Elements("StreamIndex").FirstOrDefault(s => (string)s.Attribute("Type") == "video");
            if (video == null) return;
            var stream = new StreamInfo();
            foreach (XElement level in video.Elements("QualityLevel"))
                stream.SelectedTracks.Add(new TrackInfo((uint?)level.Attribute("Index") ?? (uint)stream.SelectedTracks.Count, (ulong)level.Attribute("Bitrate"), stream));
            VideoDownloadTrack = stream.SelectedTracks.FirstOrDefault();
        }

        void SetState(SmoothStreamingMediaElementState state)
        {
            CurrentState = state;
            Dispatcher.BeginInvoke(() =>
            {
                if (CurrentStateChanged != null) CurrentStateChanged(this, new RoutedEventArgs { OriginalSource = this });
            });
        }
    }
}
