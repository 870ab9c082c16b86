using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using System.Windows.Media.Animation;
using System.Windows.Ink;

namespace eldevia.silverlight.controls.classes
{
    /// <summary>
    /// Fixed string tags for the two kinds of media element; the values can be read but not
    /// changed.
    /// </summary>
    public class PlayerTypes
    {
        private static string ssme = "SSME";
        public static string SSME
        {
            get { return ssme; }
        }

        private static string standardme = "StandardME";
        public static string StandardME
        {
            get { return standardme; }
        }
    }

    /// <summary>
    /// Skinnable base: subclasses supply the item container, element lookup, Show and Hide, and the
    /// skin XAML becomes MainCanvas.
    /// </summary>
    public abstract class Catalog : Canvas
    {
      /// <summary>
      /// Catalog XAML Definition
      /// </summary>
      private string ControlXaml { get; set; }

      Canvas maincanvas;
      public Canvas MainCanvas { get { return maincanvas; } set { maincanvas = value; } }

      /// <summary>
      /// Catalog Item Container Canvas
      /// </summary>
      public abstract Canvas CatalogItemContainer { get; set; }

      public abstract void GetXamlElements();

      /// <summary>
      /// Show Catalog definition
      /// </summary>
      public abstract void Show();

      /// <summary>
      /// Hide Catalog definition
      /// </summary>
      public abstract void Hide();
      
      /// <summary>
      /// Blank Catalog constructor
      /// </summary>
      protected Catalog()
      {
      }

      /// <summary>
      /// Catalog constructor that loads a skin
      /// </summary>
      /// <param name="SkinPath">Full url to xaml skin for catalog - WARNING: do not set name values on in catalog skin</param>
      public Catalog(string SkinPath): this()
      {
        // A null path leaves the catalog without a skin, and MainCanvas stays null.
        if (SkinPath != null)
						GetSkin(SkinPath);
      }

      /// <summary>
      /// Method that retrieves catalog skin.
      /// </summary>
      /// <param name="skinpath">path to catalog skin.</param>
      public virtual void GetSkin(string skinpath)
      {
        // The path is resolved as a relative application resource. A missing resource gives a null
        // result, and reading its Stream then throws.
        StreamResourceInfo sri = Application.GetResourceStream(
            new Uri(skinpath, UriKind.Relative));

        TextReader tr = new StreamReader(sri.Stream);
        ControlXaml = tr.ReadToEnd();
        tr.Close();

        // CRLF pairs are stripped before parsing. If the root element is not a Canvas, the `as`
        // cast gives null and that null is added as a child.
        MainCanvas = System.Windows.Markup.XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;

        Children.Add(MainCanvas);
      }
    }

}
