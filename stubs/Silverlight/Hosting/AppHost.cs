// Stand-in for the Silverlight 4 plug-in and its browser page: runs one application in-process and acts as its user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Silverlight.Hosting
{
    public interface IDragSource
    {
        void HostDrag(int from, int to);
    }

    public sealed class AppHost
    {
        private static AppHost current;

        private AppHost() { }

        public Application Application { get; private set; }
        public List<string> Alerts { get { return Browser.Alerts; } }
        public List<string> Scripts { get { return Browser.Scripts; } }
        public List<string> Submits { get { return Browser.Submits; } }
        public List<string> Requests { get { return Browser.Requests; } }
        public IList<ChildWindow> OpenWindows { get { return ChildWindow.Open.ToList(); } }

        public static AppHost Start(Func<Application> factory, Uri source = null, IDictionary<string, string> initParams = null,
                                    string queryString = null, double screenWidth = 1920, double screenHeight = 1080)
        {
            if (current != null) current.Stop();
            Dispatcher.Reset();
            ChildWindow.Open.Clear();
            OpenFileDialog.Next = null;
            source = source ?? new Uri(Path.Combine(AppContext.BaseDirectory, "ClientBin", "App.xap"));
            string folder = source.Segments.Length > 1 ? source.Segments[source.Segments.Length - 2].TrimEnd('/') : "";
            Browser.Reset(new Uri(source, folder.Equals("ClientBin", StringComparison.OrdinalIgnoreCase) ? "../" : "./"), queryString, screenWidth, screenHeight);
            SilverlightHost.Next = Tuple.Create(source, (IDictionary<string, string>)new Dictionary<string, string>(initParams ?? new Dictionary<string, string>()), screenWidth, screenHeight);
            AppHost host = new AppHost();
            current = host;
            try { host.Application = factory(); }
            finally { SilverlightHost.Next = null; }
            Dispatcher.Guard(() => host.Application.RaiseStartup(host.Application.Host.InitParams));
            host.Pump();
            return host;
        }

        public FrameworkElement Find(string name)
        {
            int hash = name.LastIndexOf('#'), n;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash); else n = 1;
            FrameworkElement found = Roots().SelectMany(r => Search(r, name)).Skip(n - 1).FirstOrDefault();
            if (found == null) throw new InvalidOperationException("No element named '" + name + "' is shown.");
            return found;
        }

        public T Find<T>(string name) where T : FrameworkElement
        {
            FrameworkElement el = Find(name);
            T t = el as T;
            if (t == null) throw new InvalidOperationException("'" + name + "' is a " + el.GetType().Name + ", not a " + typeof(T).Name + ".");
            return t;
        }

        public void Click(string name)
        {
            Click(Find(name));
        }

        public void Click(FrameworkElement el)
        {
            // Only IsEnabled up the parent chain is checked, so a collapsed element still gets the
            // click here. The plug-in sends no mouse input to a collapsed element.
            if (!Enabled(el)) return;
            Act(() =>
            {
                el.RaiseMouseEnter();
                el.RaiseMouseButton(true);
                el.RaiseMouseButton(false);
                ButtonBase b = el as ButtonBase;
                if (b != null) b.RaiseClick();
                el.RaiseMouseLeave();
            });
        }

        public void Hover(string name)
        {
            FrameworkElement el = Find(name);
            Act(el.RaiseMouseEnter);
        }

        public void Leave(string name)
        {
            FrameworkElement el = Find(name);
            Act(el.RaiseMouseLeave);
        }

        public void Type(string name, string text)
        {
            TextBox box = Find<TextBox>(name);
            if (!Enabled(box) || box.IsReadOnly) return;
            Act(() => box.Text = text);
        }

        public void Check(string name, bool value)
        {
            ToggleButton t = Find<ToggleButton>(name);
            if (!Enabled(t)) return;
            Act(() =>
            {
                if (t.IsChecked != value) t.RaiseClick();
                if (t.IsChecked != value) t.IsChecked = value;
            });
        }

        public void Select(string name, int index)
        {
            Selector s = Find<Selector>(name);
            if (!Enabled(s)) return;
            Act(() => s.SelectedIndex = index);
        }

        public void ChooseFiles(params string[] paths)
        {
            OpenFileDialog.Next = paths.Select(p => new FileInfo(p)).ToArray();
        }

        public void Drop(string name, params string[] paths)
        {
            FrameworkElement el = Find(name);
            FileInfo[] files = paths.Select(p => new FileInfo(p)).ToArray();
            Act(() => el.RaiseDrop(new DragEventArgs(new DataObject(DataFormats.FileDrop, files))));
        }

        public void Drag(string name, int from, int to)
        {
            IDragSource source = Find(name) as IDragSource;
            if (source == null) throw new InvalidOperationException("'" + name + "' cannot be dragged in.");
            Act(() => source.HostDrag(from, to));
        }

        public void FullScreen()
        {
            Content content = Application.Host.Content;
            Act(() => content.IsFullScreen = !content.IsFullScreen);
        }

        public string Unload()
        {
            string script = Scripts.LastOrDefault(s => s.Contains("onbeforeunload"));
            Match m = script == null ? Match.Empty : Regex.Match(script, @"\.Content\.(\w+)\.(\w+)\(");
            object target;
            if (!m.Success || !Browser.Scriptables.TryGetValue(m.Groups[1].Value, out target)) return null;
            MethodInfo method = target.GetType().GetMethod(m.Groups[2].Value, BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
            if (method == null || method.GetCustomAttribute<ScriptableMemberAttribute>() == null) return null;
            object answer = null;
            Act(() => answer = method.Invoke(target, null));
            return answer == null ? null : answer.ToString();
        }

        public void Run(TimeSpan time)
        {
            DateTime end = DateTime.UtcNow + time;
            do
            {
                if (!Dispatcher.Ui.RunOnce()) Thread.Sleep(5);
            } while (DateTime.UtcNow < end);
        }

        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (!condition())
            {
                if (DateTime.UtcNow >= end) return false;
                if (!Dispatcher.Ui.RunOnce()) Thread.Sleep(5);
            }
            return true;
        }

        public string Dump(string name = null)
        {
            StringBuilder sb = new StringBuilder();
            foreach (FrameworkElement root in name == null ? Roots() : new[] { Find(name) }) Dump(root, 0, sb);
            return sb.ToString();
        }

        public void Stop()
        {
            if (current != this) return;
            try { if (Application != null) Dispatcher.Guard(Application.RaiseExit); }
            finally
            {
                current = null;
                ChildWindow.Open.Clear();
                OpenFileDialog.Next = null;
                Dispatcher.Reset();
                Application.Clear();
            }
        }

        private void Act(Action a)
        {
            Dispatcher.Guard(a);
            Pump();
        }

        private void Pump()
        {
            // Queued dispatcher work runs only inside an action, Start, Run and RunUntil, and at
            // most 100 items per action. The plug-in works through its dispatcher queue on its own
            // whenever the UI thread is idle.
            for (int i = 0; i < 100 && Dispatcher.Ui.RunOnce(); i++) { }
        }

        private IEnumerable<FrameworkElement> Roots()
        {
            List<FrameworkElement> roots = ChildWindow.Open.AsEnumerable().Reverse().Cast<FrameworkElement>().ToList();
            FrameworkElement root = Application == null ? null : Application.RootVisual as FrameworkElement;
            if (root != null) roots.Add(root);
            return roots;
        }

        private static bool Enabled(FrameworkElement el)
        {
            for (DependencyObject d = el; d != null; d = (d as FrameworkElement)?.Parent)
                if (d is Control && !((Control)d).IsEnabled) return false;
            return true;
        }

        private static IEnumerable<FrameworkElement> Search(FrameworkElement el, string name)
        {
            if (el.Name == name) yield return el;
            foreach (FrameworkElement kid in el.Kids.OfType<FrameworkElement>())
                foreach (FrameworkElement f in Search(kid, name)) yield return f;
        }

        private static void Dump(FrameworkElement el, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(el.GetType().Name);
            if (!string.IsNullOrEmpty(el.Name)) sb.Append(" ").Append(el.Name);
            if (el.Visibility == Visibility.Collapsed) sb.Append(" [collapsed]");
            if (el.Opacity == 0) sb.Append(" [transparent]");
            if (Canvas.GetLeft(el) != 0 || Canvas.GetTop(el) != 0) sb.Append(" @").Append(Math.Round(Canvas.GetLeft(el))).Append(',').Append(Math.Round(Canvas.GetTop(el)));
            System.Windows.Media.ScaleTransform scale = el.RenderTransform as System.Windows.Media.ScaleTransform;
            if (scale != null && (scale.ScaleX != 1 || scale.ScaleY != 1)) sb.Append(" scale ").Append(Math.Round(scale.ScaleX, 3)).Append(',').Append(Math.Round(scale.ScaleY, 3));
            System.Windows.Media.Imaging.BitmapImage picture = el is Image ? ((Image)el).Source as System.Windows.Media.Imaging.BitmapImage : null;
            if (picture != null && picture.UriSource != null) sb.Append(" <").Append(picture.UriSource).Append('>');
            string text = el is TextBlock ? ((TextBlock)el).Text : el is TextBox ? ((TextBox)el).Text : el is ContentControl ? ((ContentControl)el).Content as string : null;
            if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            ToggleButton t = el as ToggleButton;
            if (t != null) sb.Append(t.IsChecked == true ? " [x]" : " [ ]");
            ItemsControl items = el as ItemsControl;
            if (items != null && items.Items.Any(i => !(i is UIElement))) sb.Append(" {").Append(string.Join(", ", items.Items.Where(i => !(i is UIElement)))).Append('}');
            sb.Append('\n');
            foreach (FrameworkElement kid in el.Kids.OfType<FrameworkElement>()) Dump(kid, depth + 1, sb);
        }
    }
}
