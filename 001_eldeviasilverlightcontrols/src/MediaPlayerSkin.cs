/*
 * Supplies fixed skin identifiers for a media player through read-only static properties backed by
 * private static fields. Four are resource paths to XAML skin files in this assembly, and two are
 * plain tokens for user-defined skins, local and remote.
 */
namespace eldevia.silverlight.controls
{		
    public static class MediaPlayerSkin
    {
        /// <summary>
        /// Each path is the assembly name, then ";component/", then the XAML file's location inside
        /// that assembly.
        /// </summary>
        private static string professional = "eldevia.silverlight.controls;component/skins/professional.xaml";
        private static string expression = "eldevia.silverlight.controls;component/skins/expression.xaml";
        private static string quicksilver = "eldevia.silverlight.controls;component/skins/quicksilver.xaml";
        private static string audiogray = "eldevia.silverlight.controls;component/skins/audiogray.xaml";

        /// <summary>
        /// Unlike the paths above, these two name no resource; each is only a marker string.
        /// </summary>
        private static string userdefinedlocal = "userdefinedlocal";
        private static string userdefinedremote = "userdefinedremote";

        public static string Professional
        {
            get { return professional; }
        }

        public static string Expression
        {
            get { return expression; }
        }

        public static string Quicksilver
        {
            get { return quicksilver; }
        }

        public static string Audiogray
        {
            get { return audiogray; }
        }

        public static string UserdefinedLocal
        {
            get { return userdefinedlocal; }
        }

        public static string UserdefinedRemote
        {
            get { return userdefinedremote; }
        }
    }
}
