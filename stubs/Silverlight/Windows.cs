// Stand-in for Silverlight 4's System.Windows core, .Input, .Interop and .Resources (headless, no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Controls.Primitives")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Media")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Media.Animation")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Media.Imaging")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/client/2007", "System.Windows")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/client/2007", "System.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/client/2007", "System.Windows.Controls.Primitives")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/client/2007", "System.Windows.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/client/2007", "System.Windows.Media")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/client/2007", "System.Windows.Media.Animation")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/client/2007", "System.Windows.Media.Imaging")]

namespace System.Windows
{
    internal sealed class NameScope : Dictionary<string, object> { }

    public class DependencyObject
    {
        internal Dictionary<string, object> attached;
        internal NameScope Scope;
        internal NameScope OwnScope;

        public Dispatcher Dispatcher { get { return Dispatcher.Ui; } }

        internal object GetAttached(string key, object dflt)
        {
            object v;
            return attached != null && attached.TryGetValue(key, out v) ? v : dflt;
        }

        internal void SetAttached(string key, object value)
        {
            if (attached == null) attached = new Dictionary<string, object>();
            attached[key] = value;
        }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) : this() { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }

    public struct Duration
    {
        private readonly TimeSpan? timeSpan;
        private readonly bool forever;
        public Duration(TimeSpan timeSpan) { this.timeSpan = timeSpan; forever = false; }
        private Duration(bool forever) { timeSpan = null; this.forever = forever; }
        public static Duration Automatic { get { return new Duration(false); } }
        public static Duration Forever { get { return new Duration(true); } }
        public bool HasTimeSpan { get { return timeSpan.HasValue; } }
        public TimeSpan TimeSpan
        {
            get
            {
                if (!timeSpan.HasValue) throw new InvalidOperationException("This Duration has no TimeSpan.");
                return timeSpan.Value;
            }
        }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
        public override string ToString() { return HasTimeSpan ? timeSpan.Value.ToString() : forever ? "Forever" : "Automatic"; }
    }

    public struct FontWeight
    {
        internal int weight;
        public override string ToString() { return weight.ToString(CultureInfo.InvariantCulture); }
    }

    public static class FontWeights
    {
        private static FontWeight W(int w) { return new FontWeight { weight = w }; }
        public static FontWeight Bold { get { return W(700); } }
    }

    public struct FontStyle
    {
        internal string name;
        public override string ToString() { return name ?? "Normal"; }
    }

    public static class FontStyles
    {
        public static FontStyle Italic { get { return new FontStyle { name = "Italic" }; } }
    }

    public sealed class PropertyPath : DependencyObject
    {
        /// <summary>
        /// pathParameters is ignored and only the path string is kept. Silverlight uses the
        /// parameters to resolve the path.
        /// </summary>
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public string Path { get; private set; }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception e) { ErrorException = e; }
        public Exception ErrorException { get; private set; }
    }

    public interface IDataObject
    {
        object GetData(string format);
    }

    internal sealed class DataObject : IDataObject
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();
        internal DataObject(string format, object value) { data[format] = value; }
        public object GetData(string format) { object v; return data.TryGetValue(format, out v) ? v : null; }
    }

    public static class DataFormats
    {
        public static readonly string FileDrop = "FileDrop";
    }

    public sealed class DragEventArgs : RoutedEventArgs
    {
        internal DragEventArgs(IDataObject data) { Data = data; }
        public IDataObject Data { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public class PresentationFrameworkCollection<T> : DependencyObject, IList<T>, IList
    {
        private readonly List<T> items = new List<T>();

        internal virtual void OnAdding(T item) { }
        internal virtual void OnRemoved(T item) { }
        internal virtual void OnChanged() { }

        public T this[int index]
        {
            get { return items[index]; }
            set { T old = items[index]; OnAdding(value); items[index] = value; OnRemoved(old); OnChanged(); }
        }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(T item) { OnAdding(item); items.Add(item); OnChanged(); }
        public void Insert(int index, T item) { OnAdding(item); items.Insert(index, item); OnChanged(); }
        public void Clear()
        {
            T[] old = items.ToArray();
            items.Clear();
            foreach (T item in old) OnRemoved(item);
            OnChanged();
        }
        public bool Contains(T item) { return items.Contains(item); }
        public int IndexOf(T item) { return items.IndexOf(item); }
        public bool Remove(T item)
        {
            if (!items.Remove(item)) return false;
            OnRemoved(item);
            OnChanged();
            return true;
        }
        public void RemoveAt(int index) { T old = items[index]; items.RemoveAt(index); OnRemoved(old); OnChanged(); }
        public void CopyTo(T[] array, int index) { items.CopyTo(array, index); }
        public IEnumerator<T> GetEnumerator() { return items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        object IList.this[int index] { get { return this[index]; } set { this[index] = (T)value; } }
        bool IList.IsFixedSize { get { return false; } }
        int IList.Add(object value) { Add((T)value); return Count - 1; }
        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }
        void IList.Insert(int index, object value) { Insert(index, (T)value); }
        void IList.Remove(object value) { if (value is T) Remove((T)value); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return items; } }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
    }

    public class UIElement : DependencyObject
    {
        public UIElement() { Opacity = 1.0; }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }
        public Transform RenderTransform { get; set; }
        public bool AllowDrop { get; set; }

        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event DragEventHandler Drop;

        internal void RaiseMouseEnter() { if (MouseEnter != null) MouseEnter(this, new MouseEventArgs { OriginalSource = this }); }
        internal void RaiseMouseLeave() { if (MouseLeave != null) MouseLeave(this, new MouseEventArgs { OriginalSource = this }); }

        internal void RaiseMouseButton(bool down)
        {
            MouseButtonEventArgs e = new MouseButtonEventArgs { OriginalSource = this, position = this is FrameworkElement f ? new Point(f.ActualWidth / 2, f.ActualHeight / 2) : new Point() };
            for (UIElement el = this; el != null && !e.Handled; el = (el as FrameworkElement)?.Parent as UIElement)
            {
                // A button handles its own mouse button events (its Click comes from them).
                if (el is System.Windows.Controls.Primitives.ButtonBase) break;
                MouseButtonEventHandler h = down ? el.MouseLeftButtonDown : el.MouseLeftButtonUp;
                if (h != null) h(el, e);
            }
        }

        internal void RaiseDrop(DragEventArgs e)
        {
            e.OriginalSource = this;
            for (UIElement el = this; el != null && !e.Handled; el = (el as FrameworkElement)?.Parent as UIElement)
                if (el.AllowDrop && el.Drop != null) el.Drop(el, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        private ResourceDictionary resources;
        internal bool live;

        public FrameworkElement() { Width = double.NaN; Height = double.NaN; }

        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// There is no layout pass, so the actual size is just the set Width (or Height), or 0 when
        /// it is unset. Silverlight reports the size that layout computed.
        /// </summary>
        public double ActualWidth { get { return double.IsNaN(Width) ? 0 : Width; } }
        public double ActualHeight { get { return double.IsNaN(Height) ? 0 : Height; } }
        public string Name { get; set; }
        public DependencyObject Parent { get; internal set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Cursor Cursor { get; set; }
        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        internal virtual IEnumerable<UIElement> Kids { get { yield break; } }

        public object FindName(string name)
        {
            FrameworkElement owner = this;
            while (owner.OwnScope == null && owner.Parent is FrameworkElement) owner = (FrameworkElement)owner.Parent;
            object found;
            if (owner.OwnScope != null && owner.OwnScope.TryGetValue(name, out found)) return found;
            if (owner.OwnScope == null && Scope != null && Scope.TryGetValue(name, out found)) return found;
            return Search(owner, name);
        }

        private static object Search(FrameworkElement el, string name)
        {
            foreach (FrameworkElement kid in el.Kids.OfType<FrameworkElement>())
            {
                if (kid.Name == name) return kid;
                if (kid.OwnScope != null) continue;
                object found = Search(kid, name);
                if (found != null) return found;
            }
            return null;
        }

        internal void Adopt(UIElement child)
        {
            FrameworkElement fe = child as FrameworkElement;
            if (fe == null) return;
            if (fe.Parent != null) throw new InvalidOperationException("Element is already the child of another element.");
            fe.Parent = this;
            if (live) fe.SetLive(true);
        }

        internal void Release(UIElement child)
        {
            FrameworkElement fe = child as FrameworkElement;
            if (fe == null || fe.Parent != this) return;
            fe.Parent = null;
            if (fe.live) fe.SetLive(false);
        }

        internal void SetLive(bool on)
        {
            if (live == on) return;
            live = on;
            foreach (FrameworkElement kid in Kids.OfType<FrameworkElement>().ToList()) kid.SetLive(on);
            RoutedEventHandler h = on ? Loaded : Unloaded;
            Dispatcher.BeginInvoke(() => { if (h != null) h(this, new RoutedEventArgs { OriginalSource = this }); });
        }
    }

    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs(IDictionary<string, string> initParams) { InitParams = initParams; }
        public IDictionary<string, string> InitParams { get; private set; }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        private static Application current;
        private UIElement rootVisual;
        public Application()
        {
            current = this;
            Host = new SilverlightHost();
        }

        public static Application Current { get { return current; } }
        public SilverlightHost Host { get; private set; }
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                if (rootVisual != null) throw new InvalidOperationException("RootVisual can be set only once.");
                rootVisual = value;
                FrameworkElement fe = value as FrameworkElement;
                if (fe != null) fe.SetLive(true);
            }
        }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal static void Clear() { current = null; }
        internal void RaiseStartup(IDictionary<string, string> initParams) { if (Startup != null) Startup(this, new StartupEventArgs(initParams)); }
        internal void RaiseExit() { if (Exit != null) Exit(this, EventArgs.Empty); }

        internal bool RaiseUnhandled(Exception ex)
        {
            if (UnhandledException == null) return false;
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException(this, e);
            return e.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            StreamResourceInfo info = GetResourceStream(resourceLocator);
            if (info == null) throw new XamlParseException("Resource not found: " + resourceLocator, 0, 0);
            using (StreamReader r = new StreamReader(info.Stream)) XamlReader.LoadInto(r.ReadToEnd(), component);
        }

        /// <summary>
        /// Looks first in the assembly's manifest resources, then, for a file-based source, in a
        /// loose file beside that source. Silverlight reads resources from the packaged XAP and its
        /// assemblies.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string s = uriResource.IsAbsoluteUri ? uriResource.AbsolutePath : uriResource.OriginalString;
            s = s.TrimStart('/');
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            Stream stream;
            if (c >= 0)
            {
                Assembly asm = FindAssembly(s.Substring(0, c));
                stream = asm == null ? null : OpenResource(asm, s.Substring(c + ";component/".Length));
            }
            else
            {
                Assembly app = current == null ? null : current.GetType().Assembly;
                stream = app == null ? null : OpenResource(app, s);
                if (stream == null && current != null && current.Host.Source != null && current.Host.Source.IsFile)
                {
                    string file = new Uri(current.Host.Source, Uri.UnescapeDataString(s)).LocalPath;
                    if (File.Exists(file)) stream = File.OpenRead(file);
                }
            }
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }

        internal static Assembly FindAssembly(string name)
        {
            Assembly asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (asm != null) return asm;
            try { return Assembly.Load(new AssemblyName(name)); }
            catch (Exception) { return null; }
        }

        private static Stream OpenResource(Assembly asm, string path)
        {
            path = Uri.UnescapeDataString(path).Replace('\\', '/');
            string[] names = asm.GetManifestResourceNames();
            string name = names.FirstOrDefault(n => n == path) ?? names.FirstOrDefault(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase));
            return name == null ? null : asm.GetManifestResourceStream(name);
        }
    }

    public class Deployment : DependencyObject
    {
        private static readonly Deployment current = new Deployment();
        public static Deployment Current { get { return current; } }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        /// <summary>
        /// contentType is dropped. Silverlight keeps it and exposes it through a ContentType
        /// property.
        /// </summary>
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; }
        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        internal static Tuple<Uri, IDictionary<string, string>, double, double> Next;

        internal SilverlightHost()
        {
            Content = new Content();
            InitParams = new Dictionary<string, string>();
            if (Next == null) return;
            Source = Next.Item1;
            InitParams = Next.Item2;
            Content.ScreenWidth = Next.Item3;
            Content.ScreenHeight = Next.Item4;
        }

        public Content Content { get; private set; }
        public Uri Source { get; internal set; }
        public IDictionary<string, string> InitParams { get; internal set; }
    }

    public sealed class Content
    {
        private bool isFullScreen;
        internal double ScreenWidth = 1024, ScreenHeight = 768;

        /// <summary>
        /// The size is the root visual's set Width and Height, falling back to a fixed screen size
        /// of 1024 by 768 or the host-supplied one. Silverlight reports the plug-in's rendered
        /// size.
        /// </summary>
        public double ActualWidth { get { return isFullScreen ? ScreenWidth : RootSize(true); } }
        public double ActualHeight { get { return isFullScreen ? ScreenHeight : RootSize(false); } }

        /// <summary>
        /// Any caller can switch full-screen mode here, and the change takes effect at once.
        /// Silverlight enters full screen only from a user-initiated input event.
        /// </summary>
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                if (isFullScreen == value) return;
                isFullScreen = value;
                if (FullScreenChanged != null) FullScreenChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler FullScreenChanged;

        private double RootSize(bool width)
        {
            FrameworkElement root = Application.Current == null ? null : Application.Current.RootVisual as FrameworkElement;
            double v = root == null ? double.NaN : width ? root.Width : root.Height;
            return double.IsNaN(v) ? (width ? ScreenWidth : ScreenHeight) : v;
        }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point position;
        /// <summary>
        /// relativeTo is ignored and the stored point is returned. That point is the element's
        /// centre for button events raised here and the origin for enter and leave. Silverlight
        /// gives the pointer position relative to the given element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return position; }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public sealed class Cursor
    {
        internal Cursor(string name) { Name = name; }
        internal string Name { get; private set; }
        public override string ToString() { return Name; }
    }

    public static class Cursors
    {
        public static Cursor Hand { get { return new Cursor("Hand"); } }
    }
}
