// Stand-in for Silverlight 4's System.Windows.Browser HTML bridge: the host records alerts, scripts and submits.
using System;
using System.Collections.Generic;
using System.Net;

namespace System.Windows.Browser
{
    /// <summary>
    /// Holds the page state the stubbed HTML bridge reads and writes. Alerts, evaluated scripts and
    /// submits are recorded in lists instead of reaching a browser, and Reset rebuilds them with a
    /// parsed query string and screen size.
    /// </summary>
    internal static class Browser
    {
        internal static List<string> Alerts = new List<string>();
        internal static List<string> Scripts = new List<string>();
        internal static List<string> Submits = new List<string>();
        internal static List<string> Requests = new List<string>();
        internal static Dictionary<string, object> Scriptables = new Dictionary<string, object>();
        internal static Dictionary<string, string> QueryString = new Dictionary<string, string>();
        internal static HtmlWindow Window = new HtmlWindow();
        internal static HtmlDocument Document = new HtmlDocument();
        internal static HtmlElement Plugin = new HtmlElement("silverlightControl");

        internal static void Reset(Uri documentUri, string queryString, double screenWidth, double screenHeight)
        {
            Alerts = new List<string>();
            Scripts = new List<string>();
            Submits = new List<string>();
            Requests = new List<string>();
            Scriptables = new Dictionary<string, object>();
            QueryString = new Dictionary<string, string>();
            foreach (string pair in (queryString ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                QueryString[k] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            Window = new HtmlWindow();
            ScriptObject screen = new ScriptObject();
            screen.properties["width"] = screenWidth;
            screen.properties["height"] = screenHeight;
            Window.properties["screen"] = screen;
            UriBuilder page = new UriBuilder(documentUri) { Query = (queryString ?? "").TrimStart('?') };
            Document = new HtmlDocument { DocumentUri = page.Uri };
        }
    }

    public class ScriptObject
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object GetProperty(string name)
        {
            object v;
            return properties.TryGetValue(name, out v) ? v : null;
        }
    }

    public class HtmlObject : ScriptObject { }

    public sealed class HtmlWindow : HtmlObject
    {
        internal HtmlWindow() { }
        public void Alert(string alertText) { Browser.Alerts.Add(alertText); }
        /// <summary>
        /// Eval only records the code and returns null; no script runs.
        /// </summary>
        public object Eval(string code) { Browser.Scripts.Add(code); return null; }
    }

    public sealed class HtmlDocument : HtmlObject
    {
        internal HtmlDocument() { }
        public Uri DocumentUri { get; internal set; }
        public IDictionary<string, string> QueryString { get { return new Dictionary<string, string>(Browser.QueryString); } }
        public void Submit() { Browser.Submits.Add(DocumentUri == null ? "" : DocumentUri.ToString()); }
    }

    public sealed class HtmlElement : HtmlObject
    {
        internal HtmlElement(string id) { Id = id; }
        public string Id { get; private set; }
    }

    public static class HtmlPage
    {
        /// <summary>
        /// This is always true here, while in Silverlight it is false when the bridge is
        /// unavailable.
        /// </summary>
        public static bool IsEnabled { get { return true; } }
        public static HtmlWindow Window { get { return Browser.Window; } }
        public static HtmlDocument Document { get { return Browser.Document; } }
        public static HtmlElement Plugin { get { return Browser.Plugin; } }
        public static void RegisterScriptableObject(string scriptKey, object instance) { Browser.Scriptables[scriptKey] = instance; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class ScriptableMemberAttribute : Attribute { }

    public static class HttpUtility
    {
        public static string HtmlEncode(string html) { return WebUtility.HtmlEncode(html); }
    }
}
