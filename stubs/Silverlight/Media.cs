// Stand-in for Silverlight 4's System.Windows.Media, .Media.Imaging and MediaElement (headless: no decoding, no pixels drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped, Individualizing, AcquiringLicense }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    public sealed class Colors
    {
        private Colors() { }
        private static Color C(uint argb) { return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb); }
        public static Color Red { get { return C(0xFFFF0000); } }
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; set; }
        public override string ToString() { return Source; }
    }

    public class Geometry : DependencyObject
    {
        internal string text;
        public override string ToString() { return text; }
    }

    public abstract class Brush : DependencyObject
    {
        protected Brush() { Opacity = 1.0; }
        public double Opacity { get; set; }
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public abstract class TileBrush : Brush { }

    public sealed class ImageBrush : TileBrush
    {
        public ImageSource ImageSource { get; set; }
    }

    public sealed class VideoBrush : TileBrush { }

    public abstract class ImageSource : DependencyObject { }

    public abstract class GeneralTransform : DependencyObject { }
    public abstract class Transform : GeneralTransform { }

    public sealed class ScaleTransform : Transform
    {
        public ScaleTransform() { ScaleX = 1; ScaleY = 1; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
    }

    public sealed class RotateTransform : Transform
    {
        public double Angle { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }

        /// <summary>
        /// Only the size fields of a PNG or JPEG header found in the first 64 KB of the stream are
        /// read. Any other data leaves PixelWidth and PixelHeight unchanged. Silverlight instead
        /// decodes the whole image.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
            byte[] h = new byte[64 * 1024];
            int n = 0, r;
            while (n < h.Length && (r = streamSource.Read(h, n, h.Length - n)) > 0) n += r;
            if (n >= 24 && h[0] == 0x89 && h[1] == (byte)'P' && h[2] == (byte)'N' && h[3] == (byte)'G')
            {
                PixelWidth = (h[16] << 24) | (h[17] << 16) | (h[18] << 8) | h[19];
                PixelHeight = (h[20] << 24) | (h[21] << 16) | (h[22] << 8) | h[23];
                return;
            }
            for (int i = 2; h[0] == 0xFF && h[1] == 0xD8 && i + 9 < n;)
            {
                if (h[i] != 0xFF) { i++; continue; }
                byte m = h[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    PixelHeight = (h[i + 5] << 8) | h[i + 6];
                    PixelWidth = (h[i + 7] << 8) | h[i + 8];
                    return;
                }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
                i += 2 + ((h[i + 2] << 8) | h[i + 3]);
            }
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>
        /// The bitmap's size comes only from the element's ActualWidth and ActualHeight, multiplied
        /// by a ScaleTransform's factors. Any other transform is ignored, and Pixels stays all
        /// zero. Silverlight instead renders the element through the transform into the bitmap.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this(Scaled(element, transform, true), Scaled(element, transform, false)) { }

        public int[] Pixels { get; private set; }

        private static int Scaled(UIElement element, Transform transform, bool width)
        {
            FrameworkElement fe = element as FrameworkElement;
            double size = fe == null ? 0 : width ? fe.ActualWidth : fe.ActualHeight;
            ScaleTransform st = transform as ScaleTransform;
            if (st != null) size *= width ? st.ScaleX : st.ScaleY;
            return Math.Max(0, (int)Math.Round(size));
        }
    }
}

namespace System.Windows.Controls
{
    public sealed class MediaElement : FrameworkElement
    {
        private Uri source;
        private MediaElementState state = MediaElementState.Closed;
        private TimeSpan position;
        private TimeSpan playStart;
        private int generation;
        private DispatcherTimer endTimer;

        public MediaElement() { AutoPlay = true; Volume = 0.5; NaturalDuration = new Duration(TimeSpan.Zero); }

        public bool AutoPlay { get; set; }
        public double Volume { get; set; }
        public bool IsMuted { get; set; }
        public Duration NaturalDuration { get; private set; }
        public MediaElementState CurrentState { get { return state; } }

        public event RoutedEventHandler MediaOpened;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                if (value == null) { Reset(); SetState(MediaElementState.Closed); return; }
                Uri abs = value;
                if (!abs.IsAbsoluteUri && Application.Current != null && Application.Current.Host.Source != null)
                    abs = new Uri(Application.Current.Host.Source, value);
                Open(() => ReadSource(abs));
            }
        }

        public void SetSource(Stream stream)
        {
            source = null;
            byte[] data = null;
            Exception error = null;
            try
            {
                long at = stream.Position;
                MemoryStream copy = new MemoryStream();
                stream.CopyTo(copy);
                stream.Position = at;
                data = copy.ToArray();
            }
            catch (Exception ex) { error = ex; }
            Open(() => { if (error != null) throw error; return data; });
        }

        public TimeSpan Position
        {
            get
            {
                TimeSpan p = state == MediaElementState.Playing ? position + (Dispatcher.Now - playStart) : position;
                TimeSpan d = NaturalDuration.HasTimeSpan ? NaturalDuration.TimeSpan : TimeSpan.Zero;
                return p > d ? d : p;
            }
            set
            {
                position = value < TimeSpan.Zero ? TimeSpan.Zero : value;
                playStart = Dispatcher.Now;
                if (state == MediaElementState.Playing) ScheduleEnd();
            }
        }

        public void Play()
        {
            if (state == MediaElementState.Closed || state == MediaElementState.Opening || state == MediaElementState.Playing) return;
            playStart = Dispatcher.Now;
            SetState(MediaElementState.Playing);
            ScheduleEnd();
        }

        public void Pause()
        {
            if (state != MediaElementState.Playing && state != MediaElementState.Stopped) return;
            position = Position;
            SetState(MediaElementState.Paused);
        }

        public void Stop()
        {
            if (state == MediaElementState.Closed || state == MediaElementState.Opening) return;
            position = TimeSpan.Zero;
            SetState(MediaElementState.Stopped);
        }

        private void Reset()
        {
            generation++;
            position = TimeSpan.Zero;
            NaturalDuration = new Duration(TimeSpan.Zero);
            if (endTimer != null) endTimer.Stop();
        }

        private void Open(Func<byte[]> read)
        {
            Reset();
            int gen = generation;
            SetState(MediaElementState.Opening);
            Dispatcher ui = Dispatcher;
            Task.Run(() =>
            {
                byte[] data = null;
                Exception error = null;
                try
                {
                    data = read();
                    if (data.Length == 0) error = new InvalidDataException("The media file is empty.");
                }
                catch (Exception ex) { error = ex; }
                ui.BeginInvoke(() => Opened(gen, data, error));
            });
        }

        private void Opened(int gen, byte[] data, Exception error)
        {
            if (gen != generation) return;
            if (error != null)
            {
                SetState(MediaElementState.Closed);
                if (MediaFailed != null) MediaFailed(this, new ExceptionRoutedEventArgs(error) { OriginalSource = this });
                return;
            }
            // Duration is read only from an ASF File Properties object or an MP4 mvhd box. Any
            // other non-empty data still opens, with a zero duration. Silverlight instead raises
            // MediaFailed for media it cannot decode.
            NaturalDuration = new Duration(MediaHeader.Duration(data));
            state = MediaElementState.Stopped;
            if (MediaOpened != null) MediaOpened(this, new RoutedEventArgs { OriginalSource = this });
            if (gen != generation || state != MediaElementState.Stopped) return;
            state = MediaElementState.Paused;
            if (AutoPlay) Play(); else SetState(MediaElementState.Paused, true);
        }

        private void SetState(MediaElementState s, bool force = false)
        {
            if (state == s && !force) return;
            state = s;
            Dispatcher.BeginInvoke(() => { if (CurrentStateChanged != null) CurrentStateChanged(this, new RoutedEventArgs { OriginalSource = this }); });
        }

        private void ScheduleEnd()
        {
            if (!NaturalDuration.HasTimeSpan || NaturalDuration.TimeSpan <= TimeSpan.Zero) return;
            if (endTimer == null)
            {
                endTimer = new DispatcherTimer();
                endTimer.Tick += (s, e) =>
                {
                    endTimer.Stop();
                    if (state != MediaElementState.Playing) return;
                    if (Position < NaturalDuration.TimeSpan) { ScheduleEnd(); return; }
                    position = NaturalDuration.TimeSpan;
                    SetState(MediaElementState.Paused);
                };
            }
            endTimer.Stop();
            TimeSpan left = NaturalDuration.TimeSpan - Position;
            endTimer.Interval = left > TimeSpan.Zero ? left : TimeSpan.Zero;
            endTimer.Start();
        }

        private static byte[] ReadSource(Uri uri)
        {
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            using (HttpClient client = new HttpClient()) return client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
        }
    }

    internal static class MediaHeader
    {
        private static readonly Guid AsfHeader = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        private static readonly Guid AsfFileProperties = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");

        internal static TimeSpan Duration(byte[] d)
        {
            try
            {
                if (d.Length >= 30 && new Guid(new ReadOnlySpan<byte>(d, 0, 16)) == AsfHeader)
                {
                    int count = BitConverter.ToInt32(d, 24);
                    long at = 30;
                    for (int i = 0; i < count && at + 24 <= d.Length; i++)
                    {
                        long size = BitConverter.ToInt64(d, (int)at + 16);
                        if (new Guid(new ReadOnlySpan<byte>(d, (int)at, 16)) == AsfFileProperties)
                        {
                            long play = BitConverter.ToInt64(d, (int)at + 64);
                            long preroll = BitConverter.ToInt64(d, (int)at + 80);
                            return TimeSpan.FromTicks(Math.Max(0, play - preroll * 10000));
                        }
                        if (size <= 0) break;
                        at += size;
                    }
                    return TimeSpan.Zero;
                }
                return Mp4(d, 0, d.Length, false);
            }
            catch (ArgumentException) { return TimeSpan.Zero; }
        }

        private static TimeSpan Mp4(byte[] d, long start, long end, bool inMoov)
        {
            for (long at = start; at + 8 <= end;)
            {
                long size = U32(d, at);
                string type = System.Text.Encoding.ASCII.GetString(d, (int)at + 4, 4);
                int head = 8;
                if (size == 1) { size = (long)((ulong)U32(d, at + 8) << 32 | (ulong)U32(d, at + 12)); head = 16; }
                else if (size == 0) size = end - at;
                if (size < head) break;
                if (!inMoov && type == "moov") return Mp4(d, at + head, Math.Min(end, at + size), true);
                if (inMoov && type == "mvhd")
                {
                    long p = at + head;
                    bool v1 = d[p] == 1;
                    long scale = U32(d, p + (v1 ? 20 : 12));
                    long dur = v1 ? (long)((ulong)U32(d, p + 24) << 32 | (ulong)U32(d, p + 28)) : U32(d, p + 16);
                    return scale == 0 ? TimeSpan.Zero : TimeSpan.FromTicks((long)(dur * (double)TimeSpan.TicksPerSecond / scale));
                }
                at += size;
            }
            return TimeSpan.Zero;
        }

        private static long U32(byte[] d, long at)
        {
            if (at + 4 > d.Length) throw new ArgumentException("truncated");
            return (long)((uint)d[at] << 24 | (uint)d[at + 1] << 16 | (uint)d[at + 2] << 8 | d[at + 3]);
        }
    }
}

namespace System.Windows.Ink
{
    internal sealed class InkPlaceholder { }
}

namespace System.Windows.Documents
{
    internal sealed class DocumentsPlaceholder { }
}

namespace System.Windows.Media.Effects
{
    internal sealed class EffectsPlaceholder { }
}
