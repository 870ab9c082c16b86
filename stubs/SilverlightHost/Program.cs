// Stand-in for the browser page and the Silverlight plug-in: starts an application headless and takes typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Silverlight.Hosting;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: SilverlightHost <HD_Media_Upload_Manager|ControlsExample> [--init k=v,...] [--query k=v&...] [--source URL] [--screen WxH]");
            return 2;
        }
        string app = args[0], query = null, source = null;
        Dictionary<string, string> init = null;
        int width = 1920, height = 1080;
        for (int i = 1; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--init":
                    init = value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                        .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
                    break;
                case "--query": query = value; break;
                case "--source": source = value; break;
                case "--screen":
                    string[] wh = value.Split('x');
                    width = int.Parse(wh[0]);
                    height = int.Parse(wh[1]);
                    break;
                default:
                    Console.Error.WriteLine("unknown option " + args[i]);
                    return 2;
            }
        }
        if (source == null)
            source = app == "ControlsExample"
                ? Path.Combine(RepositoryRoot(), "examples", "ControlsExample", "web", "ControlsExample.xap")
                : "http://127.0.0.1/ClientBin/" + app + ".xap";
        Uri sourceUri = Uri.TryCreate(source, UriKind.Absolute, out Uri absolute) ? absolute : new Uri(Path.GetFullPath(source));
        Type appType = Assembly.Load(app).GetTypes().First(t => t.IsSubclassOf(typeof(Application)));

        AppHost host = AppHost.Start(() => (Application)Activator.CreateInstance(appType), sourceUri, init, query, width, height);
        var seen = new Seen(host);
        host.Run(TimeSpan.FromSeconds(0.5));
        Console.WriteLine("started " + appType.FullName + " from " + sourceUri);
        seen.Report();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            if (w[0] == "quit") break;
            try
            {
                Run(host, w, line.Trim());
                host.Run(TimeSpan.FromSeconds(0.5));
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
            }
            seen.Report();
        }
        host.Stop();
        return 0;
    }

    static void Run(AppHost host, string[] w, string line)
    {
        switch (w[0])
        {
            case "click": host.Click(w[1]); break;
            case "type": host.Type(w[1], line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? ""); break;
            case "check": host.Check(w[1], bool.Parse(w[2])); break;
            case "select": host.Select(w[1], int.Parse(w[2])); break;
            case "files": host.ChooseFiles(w.Skip(1).Select(Path.GetFullPath).ToArray()); break;
            case "drop": host.Drop(w[1], w.Skip(2).Select(Path.GetFullPath).ToArray()); break;
            case "drag": host.Drag(w[1], int.Parse(w[2]), int.Parse(w[3])); break;
            case "hover": host.Hover(w[1]); break;
            case "leave": host.Leave(w[1]); break;
            case "fullscreen": host.FullScreen(); break;
            case "wait": host.Run(TimeSpan.FromSeconds(double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture))); break;
            case "show": Console.Write(host.Dump(w.Length > 1 ? w[1] : null)); break;
            case "unload": string answer = host.Unload(); Console.WriteLine("onbeforeunload: " + (answer == null ? "(nothing)" : "\"" + answer + "\"")); break;
            default: Console.WriteLine("unknown command " + w[0]); break;
        }
    }

    static string RepositoryRoot()
    {
        for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "examples"))) return dir.FullName;
        return Directory.GetCurrentDirectory();
    }

    class Seen
    {
        readonly AppHost host;
        int alerts, scripts, submits, requests;
        List<ChildWindow> windows = new List<ChildWindow>();
        string[] tree = new string[0];

        public Seen(AppHost host) { this.host = host; }

        public void Report()
        {
            foreach (string a in host.Alerts.Skip(alerts)) Console.WriteLine("alert: " + a);
            foreach (string s in host.Scripts.Skip(scripts)) Console.WriteLine("script: " + s);
            foreach (string s in host.Submits.Skip(submits)) Console.WriteLine("submit: " + s);
            foreach (string r in host.Requests.Skip(requests)) Console.WriteLine("request: " + r);
            alerts = host.Alerts.Count;
            scripts = host.Scripts.Count;
            submits = host.Submits.Count;
            requests = host.Requests.Count;
            var open = host.OpenWindows.ToList();
            foreach (ChildWindow c in windows.Except(open)) Console.WriteLine("window closed: " + c.GetType().Name);
            foreach (ChildWindow c in open.Except(windows)) Console.WriteLine("window opened: " + c.GetType().Name);
            windows = open;
            string[] now = host.Dump().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            var changed = Difference(tree, now).Select(l => "- " + l.Trim()).Concat(Difference(now, tree).Select(l => "+ " + l.Trim())).ToList();
            if (tree.Length > 0)
            {
                foreach (string c in changed.Take(40)) Console.WriteLine(c);
                if (changed.Count > 40) Console.WriteLine("... " + (changed.Count - 40) + " more changes (show)");
            }
            tree = now;
        }

        static IEnumerable<string> Difference(IEnumerable<string> a, IEnumerable<string> b)
        {
            var rest = b.GroupBy(l => l).ToDictionary(g => g.Key, g => g.Count());
            foreach (string l in a)
            {
                if (rest.TryGetValue(l, out int n) && n > 0) rest[l] = n - 1;
                else yield return l;
            }
        }
    }
}
