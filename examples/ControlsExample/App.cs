using System.Collections.Generic;
using System.Windows;
using eldevia.silverlight.controls;
using mpcsblue.classes;

namespace ControlsExample
{
    /// <summary>
    /// The library's example page: the init parameters pick the player (default), the image viewer
    /// (Control=viewer) or the player with the blue media library (Library=blue).
    /// </summary>
    public class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            IDictionary<string, string> init = Host.InitParams ?? new Dictionary<string, string>();
            string value;

            if (init.TryGetValue("Control", out value) && value == "viewer")
            {
                ImageViewerCS viewer = new ImageViewerCS();
                viewer.ScaleWidth = init.TryGetValue("ScaleWidth", out value) ? double.Parse(value) : 800;
                viewer.ScaleHeight = init.TryGetValue("ScaleHeight", out value) ? double.Parse(value) : 600;
                this.RootVisual = viewer;
                return;
            }

            // The embeddable player reads MediaSkin, ScaleWidth, ScaleHeight, UsrPath, VideoID,
            // AutoPlay and isClosedCaption from the page itself.
            MediaPlayerCS player = new MediaPlayerCS();
            player.isScrubbable = true;
            this.RootVisual = player;

            if (init.TryGetValue("Library", out value) && value == "blue")
            {
                player.GetCustomLibrary(new bluemedialibrary(new bluecatalog("mpcsblue;component/skins/bluecatalog.xaml"),
                    new bluegallery("mpcsblue;component/skins/bluegallery.xaml"), player, "mpcsblue;component/skins/bluemedialibrary.xaml"));
            }
        }
    }
}
