// Stand-in for the SharePoint web front end: a small HTTP server storing PUT files in the site folder and returning them on GET.
using System;
using System.IO;
using System.Net;
using System.Threading;
using IOFile = System.IO.File;

namespace Microsoft.SharePoint.Client
{
    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        readonly string sitePath;
        readonly string root;

        Server(string siteUrl, string root)
        {
            sitePath = new Uri(siteUrl).AbsolutePath.TrimEnd('/');
            this.root = Path.GetFullPath(root);
            Directory.CreateDirectory(this.root);
            listener.Prefixes.Add(siteUrl.TrimEnd('/') + "/");
        }

        public static Server Start(string siteUrl, string root)
        {
            var server = new Server(siteUrl, root);
            server.listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        /// <summary>
        /// Only PUT and GET are served here, and any other method gets 405, while SharePoint also
        /// accepts WebDAV methods such as DELETE, MKCOL and PROPFIND.
        /// </summary>
        void Handle(HttpListenerContext context)
        {
            string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Substring(sitePath.Length).Trim('/');
            string path = Path.Combine(root, relative);
            HttpListenerResponse response = context.Response;
            if (context.Request.HttpMethod == "PUT")
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    response.StatusCode = 409;
                else
                    lock (Store.Gate)
                    {
                        response.StatusCode = IOFile.Exists(path) ? 200 : 201;
                        using (FileStream file = IOFile.Create(path))
                            context.Request.InputStream.CopyTo(file);
                        Store.Register(root, path);
                    }
            }
            else if (context.Request.HttpMethod == "GET" && IOFile.Exists(path))
            {
                byte[] content = IOFile.ReadAllBytes(path);
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
            }
            else
                response.StatusCode = context.Request.HttpMethod == "GET" ? 404 : 405;
            response.Close();
        }

        static void Main(string[] args)
        {
            Start(args[0], Environment.GetEnvironmentVariable("SHAREPOINT_ROOT") ?? "sharepoint-site");
            Console.WriteLine("SharePoint stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
