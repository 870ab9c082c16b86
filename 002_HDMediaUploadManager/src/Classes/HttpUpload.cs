/*
 * Uploads one file's bytes to a server with an HTTP PUT and reports progress in the MainPage's
 * progress window. UploadHTTP builds the target URI and opens the request stream.
 * RequestStreamCallback then writes the body in 100 KB chunks and asks for the response, and
 * ResponseCallback marks the file complete or failed. On every failure path the MainPage's upload
 * index is advanced, so the next file or the thumbnail upload starts. The callbacks run off the UI
 * thread, so each UI change goes through Sender.Dispatcher. The file name and bytes sit in fields
 * shared by the callbacks, so an instance carries one upload at a time.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Net;
using System.Net.Browser;
using System.IO;
using System.Windows.Threading;

namespace HD_Media_Upload_Manager.Classes
{
    public class HttpUpload
    {
        /// <summary>
        /// Owner of the progress window and the upload queue (VideoUploadListIndex, Upload,
        /// UploadThumbs) that the callbacks drive.
        /// </summary>
        MainPage Sender;
        string FileName;
        /// <summary>
        /// The whole file held in memory; RequestStreamCallback wraps it in a MemoryStream to send
        /// it.
        /// </summary>
        byte[] filebytes;
        string LibraryName = string.Empty;
        string CatalogName = string.Empty;
        /// <summary>
        /// Kept as a double so the percent division in RequestStreamCallback is not integer
        /// division.
        /// </summary>
        double TotalLength;
        double Percent;
        public Uri ServerPath;
        
        /// <summary>
        /// Seeds the library and catalog names from the page; UploadHTTP overwrites them with its
        /// own arguments.
        /// </summary>
        public HttpUpload(MainPage sender)
        {
            this.Sender = sender;
            LibraryName = Sender.LibraryName;
            CatalogName = Sender.CatalogName;
            // Routes http and https requests to the client HTTP stack, because the Silverlight
            // browser stack allows only GET and POST and this class sends PUT.
            WebRequest.RegisterPrefix("http://", WebRequestCreator.ClientHttp);
            WebRequest.RegisterPrefix("https://", WebRequestCreator.ClientHttp);
        }
        public void UploadHTTP(string domain, string libraryname, string catalogname,string filename, byte[] bytes)
        {
            FileName = filename;
            TotalLength = bytes.Length;
            LibraryName = libraryname;
            CatalogName = catalogname;

            // Each name is escaped, so a "#", "%" or "/" in it stays part of that name.
            ServerPath = new Uri(domain + "/" + Uri.EscapeDataString(libraryname) + "/" + Uri.EscapeDataString(catalogname) + "/" + Uri.EscapeDataString(filename));
            filebytes = bytes;
            HttpWebRequest request = WebRequestCreator.ClientHttp.Create(ServerPath) as HttpWebRequest;
            request.Method = "PUT";
            // With buffering off the body is streamed as written, so ContentLength must be set, as
            // the next line does, before the stream is requested.
            request.AllowWriteStreamBuffering = false;
            request.ContentLength = filebytes.Length;
            IAsyncResult r = request.BeginGetRequestStream(new AsyncCallback(RequestStreamCallback), request);
        }

        /// <summary>
        /// Runs on a background thread once the request stream is ready, and sends the body from
        /// filebytes.
        /// </summary>
        private void RequestStreamCallback(IAsyncResult ar)
        {
            HttpWebRequest request = ar.AsyncState as HttpWebRequest;
            Stream requestStream = null;
            try
            {
                requestStream = request.EndGetRequestStream(ar);
            
                // Write the file in chunks
                int chunkSize = 102400; // 100 kb
                byte[] bytes = new byte[chunkSize];

                MemoryStream contentStream = new MemoryStream(this.filebytes);
                int count = 0;
                double countall = 0;
                // Read chunk from source file
                while ((count = contentStream.Read(bytes, 0, bytes.Length)) != 0)
                {
                    // Write chunk to destination file
                    requestStream.Write(bytes, 0, count);
                    requestStream.Flush();
                    countall = countall + count;
                    // For a 256000-byte file the reads are 102400, 102400 and 51200 bytes, giving
                    // 40, 80 and 100 percent.
                    Percent = countall / TotalLength * 100;
                    if (Percent > 0)
                    {
                        // The lambda reads the Percent field when it runs on the UI thread, not
                        // when it is queued, so the indicator may already show a later chunk's
                        // value.
                        Sender.Dispatcher.BeginInvoke(() =>
                        {
                            Sender.ShowProgress.SetIndicatorPercent(FileName, Percent);
                        });
                    }
                }
                // The body must be complete and the stream closed before the response is asked
                // for.
                requestStream.Close();

                request.BeginGetResponse(new AsyncCallback(ResponseCallback), request);
            }
            catch (Exception)
            {
                // A refused or broken connection fails the file here, as a failed response does,
                // and the upload goes on with the next one.
                if (requestStream != null)
                    requestStream.Close();
                // The indicator is found by Sender.CurrentVideoFileUploading rather than FileName,
                // so both must name the same file for the right row to change.
                Sender.Dispatcher.BeginInvoke(() =>
                {
                    Sender.ShowProgress.SetIndicatorMessage(Sender.CurrentVideoFileUploading, "Failed(4)");
                    Sender.ShowProgress.TurnOffSpinner(Sender.CurrentVideoFileUploading);
                    // The index is compared inclusively with the maximum: with a maximum of 2,
                    // index 2 becomes 3 and the thumbnails upload next.
                    Sender.VideoUploadListIndex++;
                    if (Sender.VideoUploadListIndex <= Sender.VideoUploadListIndexMax)
                        Sender.Upload(Sender.VideoUploadListIndex);
                    else
                        Sender.UploadThumbs();
                });
            }
        }
        /// <summary>
        /// EndGetResponse throws on an error status or a refused connection. The four catches
        /// differ only in the code shown: WebException gives "Failed(1)", SecurityException
        /// "Failed(2).", NotSupportedException "Failed(3)." and anything else "Failed(4)". The
        /// specific types must stay above the general Exception catch.
        /// </summary>
        private void ResponseCallback(IAsyncResult ar)
        {
            HttpWebRequest request = ar.AsyncState as HttpWebRequest;
            WebResponse response = null;
            try
            {
                response = request.EndGetResponse(ar);
                // Nothing is read from the response, so it is closed to free the connection.
                response.Close();
            }
            catch (WebException webex)
            {
                Sender.Dispatcher.BeginInvoke(() =>
                {
                    Sender.ShowProgress.SetIndicatorMessage(Sender.CurrentVideoFileUploading, "Failed(1)");
                    Sender.ShowProgress.TurnOffSpinner(Sender.CurrentVideoFileUploading);
                    Sender.VideoUploadListIndex++;
                    if (Sender.VideoUploadListIndex <= Sender.VideoUploadListIndexMax)
                        Sender.Upload(Sender.VideoUploadListIndex);
                    else
                        Sender.UploadThumbs();
                });
            }
            catch (System.Security.SecurityException sEx)
            {
                Sender.Dispatcher.BeginInvoke(() =>
                {
                    Sender.ShowProgress.SetIndicatorMessage(Sender.CurrentVideoFileUploading, "Failed(2).");
                    Sender.ShowProgress.TurnOffSpinner(Sender.CurrentVideoFileUploading);
                    Sender.VideoUploadListIndex++;
                    if (Sender.VideoUploadListIndex <= Sender.VideoUploadListIndexMax)
                        Sender.Upload(Sender.VideoUploadListIndex);
                    else
                        Sender.UploadThumbs();
                });
            }
            catch (NotSupportedException nsEx)
            {
                Sender.Dispatcher.BeginInvoke(() =>
                {
                    Sender.ShowProgress.SetIndicatorMessage(Sender.CurrentVideoFileUploading, "Failed(3).");
                    Sender.ShowProgress.TurnOffSpinner(Sender.CurrentVideoFileUploading);
                    Sender.VideoUploadListIndex++;
                    if (Sender.VideoUploadListIndex <= Sender.VideoUploadListIndexMax)
                        Sender.Upload(Sender.VideoUploadListIndex);
                    else
                        Sender.UploadThumbs();
                });
            }
            catch (Exception ex)
            {
                Sender.Dispatcher.BeginInvoke(() =>
                {
                    Sender.ShowProgress.SetIndicatorMessage(Sender.CurrentVideoFileUploading, "Failed(4)"); 
                    Sender.ShowProgress.TurnOffSpinner(Sender.CurrentVideoFileUploading);
                    Sender.VideoUploadListIndex++;
                    if (Sender.VideoUploadListIndex <= Sender.VideoUploadListIndexMax)
                        Sender.Upload(Sender.VideoUploadListIndex);
                    else
                        Sender.UploadThumbs();
                });
            }
            // Only a file the server took gets "Response Complete" and its properties; the catches
            // above already moved a failed one on.
            if (response != null)
            Sender.Dispatcher.BeginInvoke(() =>
            {
                   Sender.ShowProgress.SetIndicatorMessage(FileName , "Response Complete");
                   Sender.SetProperties();
            });
        }
    }
}
