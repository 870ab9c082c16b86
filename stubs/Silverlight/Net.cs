// Stand-in for Silverlight 4's System.Net.WebClient and System.Net.Browser (relative addresses resolve against the XAP).
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace System.Net
{
    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);
    public delegate void DownloadStringCompletedEventHandler(object sender, DownloadStringCompletedEventArgs e);

    public class OpenReadCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly Stream result;
        internal OpenReadCompletedEventArgs(Stream result, Exception error, object userState) : base(error, false, userState) { this.result = result; }
        public Stream Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class DownloadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly string result;
        internal DownloadStringCompletedEventArgs(string result, Exception error, object userState) : base(error, false, userState) { this.result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class WebClient
    {
        private bool busy;

        public event OpenReadCompletedEventHandler OpenReadCompleted;
        public event DownloadStringCompletedEventHandler DownloadStringCompleted;

        public void OpenReadAsync(Uri address) { OpenReadAsync(address, null); }

        public void OpenReadAsync(Uri address, object userState)
        {
            Start(address, (data, error) =>
            {
                if (OpenReadCompleted != null) OpenReadCompleted(this, new OpenReadCompletedEventArgs(data == null ? null : new MemoryStream(data), error, userState));
            });
        }

        public void DownloadStringAsync(Uri address) { DownloadStringAsync(address, null); }

        public void DownloadStringAsync(Uri address, object userState)
        {
            Start(address, (data, error) =>
            {
                string text = null;
                if (data != null) using (StreamReader r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) text = r.ReadToEnd();
                if (DownloadStringCompleted != null) DownloadStringCompleted(this, new DownloadStringCompletedEventArgs(text, error, userState));
            });
        }

        private void Start(Uri address, Action<byte[], Exception> done)
        {
            if (address == null) throw new ArgumentNullException("address");
            if (busy) throw new NotSupportedException("WebClient does not support concurrent I/O operations.");
            busy = true;
            Uri abs = address;
            if (!abs.IsAbsoluteUri)
            {
                Uri source = Application.Current == null ? null : Application.Current.Host.Source;
                if (source == null) throw new InvalidOperationException("A relative address needs the application's source.");
                abs = new Uri(source, address);
            }
            Dispatcher ui = Dispatcher.Ui;
            Task.Run(() =>
            {
                byte[] data = null;
                Exception error = null;
                try
                {
                    if (abs.IsFile) data = File.ReadAllBytes(abs.LocalPath);
                    else
                        using (HttpClient client = new HttpClient())
                        using (HttpResponseMessage response = client.GetAsync(abs).GetAwaiter().GetResult())
                        {
                            if (!response.IsSuccessStatusCode) throw new WebException("The remote server returned an error: " + response.StatusCode + ".", WebExceptionStatus.ProtocolError);
                            data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        }
                }
                catch (WebException ex) { error = ex; }
                catch (Exception ex) { error = new WebException("The remote server returned an error: NotFound.", ex); }
                ui.BeginInvoke(() => { busy = false; done(data, error); });
            });
        }
    }
}

namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        private sealed class Creator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri) { return WebRequest.CreateHttp(uri); }
        }

        private static readonly IWebRequestCreate creator = new Creator();
        /// <summary>
        /// Both stacks hand out the same creator, which builds an ordinary HTTP request. In
        /// Silverlight, BrowserHttp and ClientHttp select two different networking stacks.
        /// </summary>
        public static IWebRequestCreate ClientHttp { get { return creator; } }
        public static IWebRequestCreate BrowserHttp { get { return creator; } }
    }
}
