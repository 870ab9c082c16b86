/*
 * Loads a XAML skin from an application resource, parses it into a Canvas and hosts it, as the
 * base for library controls tied to a media player or an image viewer. Each constructor stores its
 * control and calls GetSkin at once, so a subclass's GetSkin override runs before the subclass
 * constructor body. Subclasses supply element lookup, catalog building and the show and hide
 * steps. MediaPlayerSkin lists packaged skin resource paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

using System.Windows.Resources;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Browser;
using System.Xml.Linq;
using eldevia.silverlight.controls.interfaces;

namespace eldevia.silverlight.controls.classes
{
    public abstract class MediaLibrary : Canvas
    {
        #region Variables

        public MediaPlayerCS Player;
        public ImageViewerCS Viewer;

        private string gSkin;

        private Canvas _MainCanvas;
        #endregion

        #region Public methods


        /// <summary>
        /// Only Player is set here and Viewer stays null; the other constructor does the reverse.
        /// </summary>
        public MediaLibrary(MediaPlayerCS Player, string SkinPath)
        {
            this.Player = Player;
            GetSkin(SkinPath);
        }
        public MediaLibrary(ImageViewerCS Viewer, string SkinPath)
        {
            this.Viewer = Viewer;
            GetSkin(SkinPath);
        }

        /// <summary>
        /// Reads the whole resource as text, keeps it in ControlXaml, parses it into MainCanvas and
        /// adds that as a child, so each call adds another child.
        /// </summary>
        public virtual void GetSkin(string skinpath)
        {
            StreamResourceInfo r = Application.GetResourceStream(new Uri(skinpath, UriKind.Relative));


            TextReader tr = new StreamReader(r.Stream);

            ControlXaml = tr.ReadToEnd();
            tr.Close();
            // Only \r\n pairs are removed, and the as-cast gives null when the root element is not
            // a Canvas.
            MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
            this.Children.Add(MainCanvas);


        }

        public abstract void GetXamlElements();



        #endregion

        private string ControlXaml
        {
            get { return gSkin; }
            set { gSkin = value; }
        }
        public Canvas MainCanvas
        {
            get { return _MainCanvas; }
            set { _MainCanvas = value; }
        }

        public abstract void BuildCatalog();

        public abstract void BuildCatalog(XDocument CatalogXML);



        public abstract void Show();

        public abstract void Hide();

        public abstract void ShowCatalog();

        public abstract void HideCatalog();

        public abstract void ShowGallery();

        public abstract void HideGallery();

        /// <summary>
        /// Public field, false unless a caller sets it.
        /// </summary>
        public  bool isSharepoint;
    }
}

/// <summary>
/// Declared outside the namespace, so it sits in the global namespace.
/// </summary>
public static class MediaPlayerSkin
{
    static string mediaplayercs = "eldevia.silverlight.controls;component/skins/mediaplayercs.xaml";

    static string mediaplayercsmini = "eldevia.silverlight.controls;component/skins/mediaplayermini.xaml";

    static string mediaplayercsblog = "eldevia.silverlight.controls;component/skins/mediaplayerblog.xaml";

    static string mediaplayercsraw = "eldevia.silverlight.controls;component/skins/mediaplayerraw.xaml";

    static string audiogray = "eldevia.silverlight.controls;component/skins/audiogray.xaml";

    /// <summary>
    /// These two values are plain markers, not resource paths like the five above.
    /// </summary>
    static string userdefinedlocal = "userdefinedlocal";

    static string userdefinedremote = "userdefinedremote";

    public static string MediaplayerCS
    {
        get { return MediaPlayerSkin.mediaplayercs; }
    }


    public static string MediaplayerCSMini
    {
        get { return MediaPlayerSkin.mediaplayercsmini; }
    }

    public static string MediaplayerCSBlog
    {
        get { return MediaPlayerSkin.mediaplayercsblog; }
    }

    public static string MediaplayerCSRaw
    {
        get { return MediaPlayerSkin.mediaplayercsraw; }
    }

    public static string Audiogray
    {
        get { return MediaPlayerSkin.audiogray; }
    }

    public static string UserdefinedLocal
    {
        get { return MediaPlayerSkin.userdefinedlocal; }
    }
    public static string UserdefinedRemote
    {
        get { return MediaPlayerSkin.userdefinedremote; }
    }


}
