/*
 * Tests the blue custom media library and the catalog and gallery controls inside the example
 * player, started through ControlsExampleHost. Each test starts its own host and polls with
 * RunUntil until the asynchronous downloads land. It then drives the page through host clicks and
 * leave events, and stops the host in a finally block. StartBlue puts Library=blue in front of the
 * shared init string and returns only once the blue library is present with eight catalog items.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using eldevia.silverlight.controls.controls;
using Microsoft.Web.Media.SmoothStreaming;
using mpcsblue.classes;
using Silverlight.Hosting;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// Init parameters as comma-separated key=value pairs, shared by all tests here; the blue tests
    /// prepend Library=blue.
    /// </summary>
    const string Player = "MediaSkin=mediaplayercs,ScaleWidth=800,ScaleHeight=600,AutoPlay=true";
    /// <summary>
    /// The timeout comes from ControlsExampleHost; the preview test allows 35 seconds where it
    /// waits for a preview to give up.
    /// </summary>
    static readonly TimeSpan Wait = ControlsExampleHost.Wait;

    static bluemedialibrary Library(AppHost host)
    {
        // SingleOrDefault gives null until the library has been added, which lets RunUntil keep
        // polling, and it throws if two are present.
        return host.Find<Canvas>("MediaLibraryContainer").Children.OfType<bluemedialibrary>().SingleOrDefault();
    }

    static AppHost StartBlue()
    {
        AppHost host = ControlsExampleHost.Start("Library=blue," + Player);
        // The null check comes before the catalog is read, so polling before the library exists
        // just returns false instead of throwing.
        Assert.True(host.RunUntil(() => Library(host) != null && Library(host).CatalogControl.CatalogItemContainer.Children.Count == 8, Wait));
        return host;
    }

    static string[] Captions(Canvas gallery)
    {
        // Each child must be a FrameworkElement with a TextBlock named Caption in its name scope,
        // or the cast or the Text read throws.
        return gallery.Children.Cast<FrameworkElement>().Select(g => ((TextBlock)g.FindName("Caption")).Text).ToArray();
    }

    [Fact]
    public void L7_Player_HostsTheCustomLibraryBuiltFromTheDownloadedCatalog()
    {
        AppHost host = StartBlue();
        try
        {
            bluemedialibrary library = Library(host);
            var items = library.CatalogControl.CatalogItemContainer.Children.Cast<bluecatalogitem>().ToArray();
            // These texts come from the catalog the example downloads; at start the gallery shows
            // the seven clips of the first catalog.
            Assert.Equal("Demo", items[0].CatalogItemCaption.Text);
            Assert.Equal("Seven clips", items[0].CatalogItemText.Text);
            Assert.Equal("Catalog 8", items[7].CatalogItemCaption.Text);
            Assert.Equal(new[] { "Clip 1", "Clip 2", "Clip 3", "Clip 4", "Clip 5", "Clip 6", "Clip 7" }, Captions(library.GalleryControl.GalleryItemContainer));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void L13_BlueLibrary_CatalogClickFillsTheGalleryWhoseItemsPlayAndPage()
    {
        AppHost host = StartBlue();
        try
        {
            Canvas gallery = Library(host).GalleryControl.GalleryItemContainer;
            // Selecting the catalog named by CatalogItemCaption#2 replaces the seven clips with
            // its single Clip 8.
            host.Click("CatalogItemCaption#2");
            Assert.Equal(new[] { "Clip 8" }, Captions(gallery));

            // Clicking that clip sets the caption and starts the standard MediaElement on its .wmv
            // source.
            host.Click("ClipImage#9");
            Assert.Equal("Clip 8: media/clip3.wmv", host.Find<TextBlock>("CaptionText").Text);
            MediaElement video = host.Find<MediaElement>("StandardME");
            Assert.True(host.RunUntil(() => video.CurrentState == MediaElementState.Playing, Wait));
            Assert.Equal("media/clip3.wmv", video.Source.OriginalString);

            host.Click("CatalogItemCaption#1");
            // One page right moves the gallery strip to -702; one page left brings it back to 0.
            host.Click("GalleryRight");
            Assert.Equal(-702, Canvas.GetLeft(gallery));
            host.Click("GalleryLeft");
            Assert.Equal(0, Canvas.GetLeft(gallery));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void BlueGallery_PagesOnlyWithinItsStrip()
    {
        AppHost host = StartBlue();
        try
        {
            Canvas gallery = Library(host).GalleryControl.GalleryItemContainer;
            // Paging left from 0 leaves the strip at 0.
            host.Click("GalleryLeft");
            Assert.Equal(0, Canvas.GetLeft(gallery));
            host.Click("GalleryRight");
            // A second page right from -702 stays at -702, the last page of the seven clips.
            host.Click("GalleryRight");
            Assert.Equal(-702, Canvas.GetLeft(gallery));
            // From -400, one page left would give 302, but the strip is held at 0; from -300, one
            // page right would give -1002, but it stops at -702.
            Canvas.SetLeft(gallery, -400);
            host.Click("GalleryLeft");
            Assert.Equal(0, Canvas.GetLeft(gallery));
            Canvas.SetLeft(gallery, -300);
            host.Click("GalleryRight");
            Assert.Equal(-702, Canvas.GetLeft(gallery));

            // With the single-clip catalog there is no second page, so paging right leaves the
            // strip at 0.
            host.Click("CatalogItemCaption#2");
            host.Click("GalleryRight");
            Assert.Equal(0, Canvas.GetLeft(gallery));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void L11_SmoothClip_PlaysFromItsManifestWithPreviewsAndBitrateGraph()
    {
        AppHost host = ControlsExampleHost.Start(Player);
        try
        {
            // The fourth gallery item (index 3) is the smooth clip. Its preview runs on its
            // SmoothStreamingMediaElement while the plain clip element stays collapsed.
            Assert.True(host.RunUntil(() => host.Find<Canvas>("GalleryItemContainer").Children.Count == 7, Wait));
            GalleryItemControl smooth = host.Find<Canvas>("GalleryItemContainer").Children.Cast<GalleryItemControl>().ElementAt(3);
            SmoothStreamingMediaElement preview = (SmoothStreamingMediaElement)smooth.FindName("ssmeclip");
            // Waiting for Buffering to collapse lets the preview finish opening before its
            // visibility is checked.
            Assert.True(host.RunUntil(() => ((FrameworkElement)smooth.FindName("Buffering")).Visibility == Visibility.Collapsed, Wait));
            Assert.Equal(Visibility.Visible, preview.Visibility);
            Assert.Equal(Visibility.Collapsed, ((FrameworkElement)smooth.FindName("mediafailed")).Visibility);
            Assert.Equal(Visibility.Collapsed, ((FrameworkElement)smooth.FindName("clip")).Visibility);

            // Playing the smooth clip sets the main SSME's SmoothStreamingSource. That element
            // only reaches Playing after downloading and reading the manifest.
            host.Click("ClipImage#4");
            SmoothStreamingMediaElement video = host.Find<SmoothStreamingMediaElement>("SSME");
            Assert.True(host.RunUntil(() => video.CurrentState == SmoothStreamingMediaElementState.Playing, Wait));
            Assert.Equal("media/sample.ism/Manifest", video.SmoothStreamingSource.OriginalString);
            // Three rate boxes are expected to show bitrates and the fourth to stay unset; ??
            // turns its null Text into an empty string to match the last entry.
            Assert.Equal(new[] { "2000000", "1000000", "500000", "" }, Enumerable.Range(1, 4).Select(i => host.Find<TextBlock>("txtrate" + i).Text ?? ""));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void Previews_PlainClipsUseTheMediaElementAndGiveUpAfter60Ticks()
    {
        AppHost host = ControlsExampleHost.Start(Player);
        try
        {
            Canvas catalog = host.Find<Canvas>("CatalogItemContainer");
            Assert.True(host.RunUntil(() => catalog.Children.Count > 0, Wait));
            // The first catalog item's preview plays its .mp4 through the plain MediaElement, with
            // the smooth element collapsed.
            CatalogItemControl item = (CatalogItemControl)catalog.Children[0];
            MediaElement preview = (MediaElement)item.FindName("clip");
            Assert.True(host.RunUntil(() => preview.CurrentState == MediaElementState.Playing, Wait));
            Assert.Equal("media/clip1.mp4", preview.Source.OriginalString);
            Assert.Equal(Visibility.Collapsed, ((FrameworkElement)item.FindName("ssmeclip")).Visibility);
            // After the pointer leaves, the preview is expected to stop itself: up to 35 seconds
            // are allowed for mediafailed to show, with the source cleared and Buffering hidden.
            host.Leave("clip");

            FrameworkElement failed = (FrameworkElement)item.FindName("mediafailed");
            Assert.True(host.RunUntil(() => failed.Visibility == Visibility.Visible, TimeSpan.FromSeconds(35)));
            Assert.Null(preview.Source);
            Assert.Equal(Visibility.Collapsed, ((FrameworkElement)item.FindName("Buffering")).Visibility);

            // Calling GetImageFromVideo directly restarts the preview, and a second leave must
            // clear the source again.
            item.GetImageFromVideo("media/clip1.mp4");
            Assert.True(host.RunUntil(() => preview.CurrentState == MediaElementState.Playing, Wait));
            host.Leave("clip");
            Assert.True(host.RunUntil(() => preview.Source == null, TimeSpan.FromSeconds(35)));
        }
        finally { host.Stop(); }
    }
}
