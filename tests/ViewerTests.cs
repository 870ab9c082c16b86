/*
 * Runs the ControlsExample app in the test host to check the image viewer: catalog and gallery
 * paging, slide wrap-around, caption and full screen, and skin scale factors, plus the two add
 * dialogs and the random string helper. ControlsExampleHost finds the built .xap relative to this
 * source file and turns a comma-separated init string into init parameters. Each viewer test
 * starts its own host, waits for the catalog strip to fill, and stops the host in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using eldevia.silverlight.controls;
using eldevia.silverlight.controls.children;
using eldevia.silverlight.controls.classes;
using Silverlight.Hosting;
using Xunit;

static class ControlsExampleHost
{
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// The compiler fills here with this source file's path, so the examples folder is found from
    /// the source tree rather than the working directory.
    /// </summary>
    public static AppHost Start(string init, [CallerFilePath] string here = null)
    {
        string web = Path.Combine(Path.GetDirectoryName(here), "..", "examples", "ControlsExample", "web");
        // "Control=viewer" becomes one pair; an entry without '=' throws, and so does a repeated
        // key.
        var initParams = init.Split(',').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
        return AppHost.Start(() => new ControlsExample.App(), new Uri(Path.GetFullPath(Path.Combine(web, "ControlsExample.xap"))), initParams);
    }
}

public class ViewerTests
{
    /// <summary>
    /// The viewer counts as ready once all 8 catalog items are on the canvas.
    /// </summary>
    static AppHost StartViewer()
    {
        AppHost host = ControlsExampleHost.Start("Control=viewer");
        Assert.True(host.RunUntil(() => host.Find<Canvas>("CatalogItemContainer").Children.Count == 8, ControlsExampleHost.Wait));
        return host;
    }

    static string Picture(AppHost host)
    {
        return ((BitmapImage)((ImageBrush)host.Find("CaptionArea").FindName("PlaceHolder")).ImageSource).UriSource.OriginalString;
    }

    static string Caption(AppHost host)
    {
        return host.Find<TextBlock>("CaptionText").Text;
    }

    /// <summary>
    /// The gallery pages by 672 pixels and the catalog strip by 354. Catalog #2 holds only Photo 8;
    /// opening it changes the caption, but the caption picture stays photo2. Full screen sets the
    /// root to 1920 wide and back to 800.
    /// </summary>
    [Fact]
    public void L12_ImageViewer_ShowsCatalogsGallerySlidesCaptionAndFullScreen()
    {
        AppHost host = StartViewer();
        try
        {
            Canvas gallery = host.Find<Canvas>("GalleryItemContainer"), catalog = host.Find<Canvas>("CatalogItemContainer");
            Assert.Equal("Album 2", host.Find<TextBlock>("CatalogItemCaption#2").Text);
            Assert.Equal(7, gallery.Children.Count);
            Assert.Equal(Visibility.Visible, host.Find("Gallery").Visibility);

            // Play shows the pause symbol and loads the first picture; Next moves on and brings
            // back the play symbol.
            host.Click("PlayPauseButton");
            Assert.Equal(Visibility.Visible, host.Find("PauseSymbol").Visibility);
            Assert.True(host.RunUntil(() => host.Find("CaptionArea").FindName("PlaceHolder") is ImageBrush b && b.ImageSource != null, ControlsExampleHost.Wait));
            Assert.Equal("images/photo1.png", Picture(host));
            host.Click("NextButton");
            Assert.Equal("images/photo2.png", Picture(host));
            Assert.Equal(Visibility.Visible, host.Find("PlaySymbol").Visibility);

            host.Click("GalleryRight");
            Assert.Equal(-672, Canvas.GetLeft(gallery));
            host.Click("GalleryLeft");
            Assert.Equal(0, Canvas.GetLeft(gallery));
            host.Click("CatalogUpButton");
            Assert.Equal(-354, Canvas.GetTop(catalog));
            host.Click("CatalogDownButton");
            Assert.Equal(0, Canvas.GetTop(catalog));

            host.Click("CatalogItemCaption#2");
            Assert.Equal("Photo 8", ((TextBlock)gallery.Children.Cast<FrameworkElement>().Single().FindName("Caption")).Text);
            host.Click("ClipImage");
            Assert.Equal("Photo 8, full caption", Caption(host));
            Assert.Equal("images/photo2.png", Picture(host));

            // Closing the caption fades it to opacity 0, and hovering restores 1.
            host.Click("CaptionClose");
            Assert.Equal(0, host.Find("CaptionArea").Opacity);
            host.Hover("CaptionArea");
            Assert.Equal(1, host.Find("CaptionArea").Opacity);

            host.Click("FullScreenButton");
            Assert.Equal(1920, ((FrameworkElement)host.Application.RootVisual).Width);
            host.Click("FullScreenButton");
            Assert.Equal(800, ((FrameworkElement)host.Application.RootVisual).Width);
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void L14_Dialogs_CloseThroughOkTrueAndCancelFalse()
    {
        AppHost host = StartViewer();
        try
        {
            // Each add dialog is shown twice: OK closes it with DialogResult true, Cancel with
            // false, and no window is left open.
            foreach (Func<ChildWindow> make in new Func<ChildWindow>[] { () => new ChildAddNewCatalog(), () => new ChildAddNewMedia() })
                foreach (var (button, result) in new[] { ("OKButton", true), ("CancelButton", false) })
                {
                    ChildWindow dialog = make();
                    dialog.Show();
                    Assert.Contains(dialog, host.OpenWindows);
                    host.Click(button);
                    Assert.Equal(result, dialog.DialogResult);
                    Assert.Empty(host.OpenWindows);
                }
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void L15_RandomString_GivesLettersOfTheAskedSizeAndCase()
    {
        // false gives upper-case letters and true lower-case, exactly as many as asked.
        Assert.Matches(new Regex("^[A-Z]{12}$"), Generator.RandomString(12, false));
        Assert.Matches(new Regex("^[a-z]{5}$"), Generator.RandomString(5, true));
    }

    /// <summary>
    /// From the first opened slide, Previous wraps to Photo 7, the last of seven. After a catalog
    /// is chosen, the first Next shows Photo 1, so eight Nexts end back on Photo 1. Catalog #8 has
    /// no gallery items, and there Next and Previous leave the caption at Photo 1.
    /// </summary>
    [Fact]
    public void Viewer_NextAndPreviousWrapAroundTheSlides()
    {
        AppHost host = StartViewer();
        try
        {
            host.Click("ClipImage");
            host.Click("PreviousButton");
            Assert.Equal("Photo 7, full caption", Caption(host));

            host.Click("CatalogItemCaption");
            // Traced from a fresh catalog: 1, 2, back to 1, wrap to 7, 6, then forward to 7 and
            // wrap to 1.
            var steps = new[] { "NextButton", "NextButton", "PreviousButton", "PreviousButton", "PreviousButton", "NextButton", "NextButton" }.Select(b => { host.Click(b); return Caption(host); }).ToArray();
            Assert.Equal(new[] { "Photo 1", "Photo 2", "Photo 1", "Photo 7", "Photo 6", "Photo 7", "Photo 1" }, steps.Select(c => c.Replace(", full caption", "")));

            host.Click("CatalogItemCaption");
            var shown = Enumerable.Range(0, 8).Select(i => { host.Click("NextButton"); return Caption(host); }).ToArray();
            Assert.Equal(new[] { "Photo 1", "Photo 2", "Photo 3", "Photo 4", "Photo 5", "Photo 6", "Photo 7", "Photo 1" }, shown.Select(c => c.Replace(", full caption", "")));

            host.Click("CatalogItemCaption#8");
            Assert.Empty(host.Find<Canvas>("GalleryItemContainer").Children);
            host.Click("NextButton");
            host.Click("PreviousButton");
            Assert.Equal("Photo 1, full caption", Caption(host));
        }
        finally { host.Stop(); }
    }

    /// <summary>
    /// Paging is clamped: Left at the start and Right past the last page leave the strips where
    /// they are, and a one-item gallery does not page.
    /// </summary>
    [Fact]
    public void Viewer_PagingStopsAtTheEnds()
    {
        AppHost host = StartViewer();
        try
        {
            Canvas gallery = host.Find<Canvas>("GalleryItemContainer"), catalog = host.Find<Canvas>("CatalogItemContainer");
            host.Click("GalleryLeft");
            Assert.Equal(0, Canvas.GetLeft(gallery));
            host.Click("GalleryRight");
            host.Click("GalleryRight");
            Assert.Equal(-672, Canvas.GetLeft(gallery));

            host.Click("CatalogDownButton");
            Assert.Equal(0, Canvas.GetTop(catalog));
            host.Click("CatalogUpButton");
            host.Click("CatalogUpButton");
            Assert.Equal(-354, Canvas.GetTop(catalog));

            host.Click("CatalogItemCaption#2");
            host.Click("GalleryRight");
            Assert.Equal(0, Canvas.GetLeft(gallery));
        }
        finally { host.Stop(); }
    }

    /// <summary>
    /// Each skin gets its own factors for an 800 × 600 target; the user-defined seagreencs.xaml
    /// matches MediaplayerCS. Skins load asynchronously, so the test waits until every viewer has a
    /// child, then compares to three decimal places.
    /// </summary>
    [Fact]
    public void Viewer_SetScale_UsesEachSkinsFactors()
    {
        AppHost host = StartViewer();
        try
        {
            var cases = new (ImageViewerCS Viewer, double X, double Y)[]
            {
                (new ImageViewerCS(MediaPlayerSkin.MediaplayerCS), 1.0, 0.996),
                (new ImageViewerCS(eldevia.silverlight.controls.MediaPlayerSkin.Professional), 1.0, 0.996),
                (new ImageViewerCS(eldevia.silverlight.controls.MediaPlayerSkin.Quicksilver), 1.44, 1.914),
                (new ImageViewerCS(eldevia.silverlight.controls.MediaPlayerSkin.Expression), 1.256, 1.254),
                (new ImageViewerCS(MediaPlayerSkin.UserdefinedLocal, "seagreencs.xaml"), 1.0, 0.996),
            };
            foreach (var c in cases)
            {
                c.Viewer.ScaleWidth = 800;
                c.Viewer.ScaleHeight = 600;
            }
            Assert.True(host.RunUntil(() => cases.All(c => c.Viewer.Children.Count > 0), ControlsExampleHost.Wait));
            foreach (var c in cases)
            {
                ScaleTransform scale = (ScaleTransform)((Canvas)c.Viewer.Children[0]).FindName("RootTransform");
                Assert.Equal(c.X, scale.ScaleX, 3);
                Assert.Equal(c.Y, scale.ScaleY, 3);
            }
        }
        finally { host.Stop(); }
    }
}
