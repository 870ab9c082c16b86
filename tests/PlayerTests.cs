/*
 * Tests the MediaPlayerCS player of the example page end to end in a headless AppHost. Start
 * builds the host from an init string and optional query, loading ControlsExample.xap from the web
 * folder that Web finds or from another folder. The host is kept in a field that Dispose stops
 * after the test. The helpers read text, visibility, the skin's scale transform and container
 * children by name, and Until polls for the player's asynchronous downloads.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using eldevia.silverlight.controls;
using Silverlight.Hosting;
using Xunit;

public class PlayerTests : IDisposable
{
    /// <summary>
    /// Base init parameters: 800 by 600 gives a scale of 1, since 800 × 0.00125 = 1, the per-pixel
    /// factor L8 checks.
    /// </summary>
    const string Skin = "MediaSkin=mediaplayercs,ScaleWidth=800,ScaleHeight=600";
    /// <summary>
    /// xUnit makes a new instance per test; when a test calls Start again, this field holds the
    /// newer host, and Dispose stops that one.
    /// </summary>
    AppHost host;

    /// <summary>
    /// Searches upward from the test output folder, then from this source file's folder given by
    /// CallerFilePath, for examples/ControlsExample/web, and throws if neither search finds it.
    /// </summary>
    static string Web([CallerFilePath] string source = "")
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(source) })
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "examples", "ControlsExample", "web"))) return Path.Combine(d.FullName, "examples", "ControlsExample", "web");
        throw new DirectoryNotFoundException("examples/ControlsExample/web");
    }

    MediaPlayerCS Start(string init = Skin, string query = null, string folder = null)
    {
        // folder lets a test load the xap from another directory such as data/player, from which
        // the player's relative downloads then come.
        var source = new Uri(Path.Combine(folder ?? Web(), "ControlsExample.xap"));
        // Each pair is split at its first '=', so a value may itself hold '=' or a URI as in L2. A
        // pair without '=' makes p[1] throw, a value cannot hold a comma, and "MediaSkin=" gives
        // an empty value.
        host = AppHost.Start(() => new ControlsExample.App(), source, init.Split(',').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]), query);
        // The result is null if the root visual is not a MediaPlayerCS.
        return host.Application.RootVisual as MediaPlayerCS;
    }

    public void Dispose() { if (host != null) host.Stop(); }

    string Text(string name) { return host.Find<TextBlock>(name).Text; }
    bool Shown(string name) { return host.Find(name).Visibility == Visibility.Visible; }
    /// <summary>
    /// Fails the test if the condition is still false after ten seconds of running the host.
    /// </summary>
    void Until(Func<bool> shown) { Assert.True(host.RunUntil(shown, TimeSpan.FromSeconds(10))); }
    /// <summary>
    /// Reads the RenderTransform of the player's first child canvas; gives null if that transform
    /// is not a ScaleTransform.
    /// </summary>
    ScaleTransform Scale(MediaPlayerCS player) { return ((Canvas)player.Children[0]).RenderTransform as ScaleTransform; }
    /// <summary>
    /// Every child of the container must be a Canvas, or the cast throws.
    /// </summary>
    Canvas[] Items(string container) { return host.Find<Canvas>(container).Children.Cast<Canvas>().ToArray(); }
    /// <summary>
    /// Looks the name up from the given item, to reach a part of one particular catalog or gallery
    /// item.
    /// </summary>
    static FrameworkElement In(Canvas item, string name) { return (FrameworkElement)item.FindName(name); }

    [Fact]
    public void L1_PlayerLoadsBuiltInSkinScaledToTheAskedSize()
    {
        MediaPlayerCS player = Start("MediaSkin=mediaplayercs,ScaleWidth=400,ScaleHeight=300");
        Assert.Equal(400, player.Width);
        // 400 × 0.00125 gives ScaleX 0.5, while ScaleY comes out at 0.498, so the two axes use
        // different factors.
        Assert.Equal(0.5, Scale(player).ScaleX, 3);
        Assert.Equal(0.498, Scale(player).ScaleY, 3);
        Assert.True(Shown("PlayPauseButton"));
        Assert.Empty(host.Alerts);
    }

    [Fact]
    public void L2_PlayerLoadsUserSkinsByDownload()
    {
        // The same user skin is loaded three ways: by a name downloaded from beside the xap, by an
        // absolute file URI, and by a relative path from the test output folder.
        Start("MediaSkin=seagreencs.xaml,ScaleWidth=800,ScaleHeight=600");
        Until(() => host.Dump().Contains("sea green user skin"));
        MediaPlayerCS player = Start("MediaSkin=" + new Uri(Path.Combine(Web(), "seagreencs.xaml")) + ",ScaleWidth=800,ScaleHeight=600");
        Until(() => host.Dump().Contains("sea green user skin"));
        Assert.True(Shown("PlayPauseButton"));
        Assert.Equal(1, Scale(player).ScaleX, 3);
        player = Start("MediaSkin=data/player/expression.xaml,ScaleWidth=400,ScaleHeight=300", folder: AppContext.BaseDirectory);
        Until(() => player.Children.Count == 1);
        // At 400 by 300 the downloaded skin gets the same 0.5 and 0.498 as the built-in skin in
        // L1.
        Assert.Equal(new[] { 0.5, 0.498 }, new[] { Math.Round(Scale(player).ScaleX, 3), Math.Round(Scale(player).ScaleY, 3) });
    }

    [Fact]
    public void L3_PlayerPlaysPausesSeeksMutesAndStops()
    {
        // AutoPlay=false leaves the clip paused after opening until the play button is clicked.
        MediaPlayerCS player = Start(Skin + ",VideoID=v2,AutoPlay=false");
        Until(() => host.Find<MediaElement>("StandardME").CurrentState == MediaElementState.Paused);
        host.Click("PlayPauseButton");
        Until(() => Text("TotalTimeText") == "00:00:12" && Text("CurrentTimeText") != "00:00:00");
        Assert.True(Shown("PauseSymbol"));
        Assert.False(Shown("BufferingArea"));
        // Clicking the time slider seeks to 00:00:06, shown in both the time text and the balloon,
        // and the play symbol shows again.
        host.Click("TimeSlider");
        Assert.Equal("00:00:06", Text("CurrentTimeText"));
        Assert.Equal("00:00:06", Text("txtTimeBalloon"));
        Assert.True(Shown("PlaySymbol"));
        host.Click("MuteButton");
        Assert.True(Shown("MuteOnSymbol"));
        double thumb = Canvas.GetLeft(host.Find("VolumeThumb"));
        // Volume up moves the thumb right even though mute was just turned on.
        host.Click("VolumeUpButton");
        Assert.True(Canvas.GetLeft(host.Find("VolumeThumb")) > thumb);
        host.Click("PlayPauseButton");
        Assert.True(Shown("PauseSymbol"));
        host.Click("StopButton");
        Assert.True(Shown("PlaySymbol"));
        Until(() => host.Find<MediaElement>("StandardME").CurrentState == MediaElementState.Stopped);

        // The live manifest goes to the SSME, which has to settle in Paused after opening;
        // pressing play then has to bring the time text to 00:00:01.
        player.VideoSource = new Uri(Path.Combine(AppContext.BaseDirectory, "data", "player", "live.ism", "Manifest")).AbsoluteUri;
        Until(() => host.Find<Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElement>("SSME").CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Paused);
        host.Click("PlayPauseButton");
        Until(() => Text("CurrentTimeText") == "00:00:01");
        Assert.Empty(host.Alerts);
    }

    [Fact]
    public void L4_PlayerShowsTheClipsPlaceholderAndCaption()
    {
        Start();
        Until(() => Items("GalleryItemContainer").Length == 7);
        // The third gallery item is Clip 3; clicking its image shows its caption fully opaque and
        // its poster as the placeholder.
        host.Click(In(Items("GalleryItemContainer")[2], "ClipImage"));
        Assert.Equal("Clip 3: media/clip3.wmv", Text("CaptionText"));
        Assert.Equal(1, host.Find("CaptionArea").Opacity);
        Assert.Equal("images/poster3.png", ((BitmapImage)host.Find<Image>("PlaceholderImage").Source).UriSource.OriginalString);
    }

    [Fact]
    public void L5_PlayerTakesItsSettingsFromThePage()
    {
        // UsrPath and VideoID are given both in the init string and in the query; the expected
        // caption and time belong to the query's eldevia and v22.
        MediaPlayerCS player = Start("MediaSkin=mediaplayerblog,ScaleWidth=640,ScaleHeight=480,UsrPath=nobody,VideoID=v21,AutoPlay=true", "UsrPath=eldevia&VideoID=v22");
        Until(() => Text("CaptionText") == "Member clip 22: media/clip3.wmv" && Text("TotalTimeText") == "00:00:08");
        Assert.Equal(640, player.Width);
        Assert.Empty(host.Alerts);
    }

    [Fact]
    public void L6_PlayerCatalogAndGalleryFillAndPage()
    {
        Start();
        Until(() => Items("CatalogItemContainer").Length == 8 && Items("GalleryItemContainer").Length == 7);
        Canvas[] catalogs = Items("CatalogItemContainer");
        // The first three catalog items sit at left 10, 375, 10, alternating between two columns.
        Assert.Equal(new double[] { 10, 375, 10 }, catalogs.Take(3).Select(Canvas.GetLeft));
        host.Click("CatalogButton");
        Assert.True(Shown("Catalog"));
        host.Click("CatalogUpButton");
        // One page up moves the catalog strip to top -354 and one page down returns it to 0; the
        // gallery here pages by 672, against 702 in the blue library.
        Assert.Equal(-354, Canvas.GetTop(host.Find("CatalogItemContainer")));
        host.Click("CatalogDownButton");
        Assert.Equal(0, Canvas.GetTop(host.Find("CatalogItemContainer")));
        host.Click("GalleryRight");
        Assert.Equal(-672, Canvas.GetLeft(host.Find("GalleryItemContainer")));
        host.Click("GalleryLeft");
        Assert.Equal(0, Canvas.GetLeft(host.Find("GalleryItemContainer")));
        // Clicking the second catalog narrows the gallery to its single Clip 8.
        host.Click(In(catalogs[1], "MainCanvas"));
        Canvas clip = Items("GalleryItemContainer").Single();
        Assert.Equal("Clip 8", ((TextBlock)In(clip, "Caption")).Text);
        host.Click(In(clip, "ClipImage"));
        Assert.Equal("Clip 8: media/clip3.wmv", Text("CaptionText"));
        host.Click("GalleryButton");
        Assert.False(Shown("Gallery"));
    }

    [Fact]
    public void L8_PlayerGoesFullScreenAndBack()
    {
        MediaPlayerCS player = Start();
        host.Click("FullScreenButton");
        // Full screen is expected at 1920 by 1084, and the scale follows the same per-pixel
        // factor: 1920 × 0.00125 = 2.4; the second click restores 800 by 600.
        Assert.Equal(new[] { 1920.0, 1084.0 }, new[] { player.Width, player.Height });
        Assert.Equal(1920 * 0.00125, Scale(player).ScaleX, 3);
        host.Click("FullScreenButton");
        Assert.Equal(new[] { 800.0, 600.0 }, new[] { player.Width, player.Height });
    }

    [Fact]
    public void L9_PlayerExpandsCollapsesItsMenuAndAnimatesItsControls()
    {
        Start();
        // ExpandButton hides and then shows the media library; EmbedButton shows the embed area
        // until the pointer leaves Menu.
        host.Click("ExpandButton");
        Assert.False(Shown("MediaLibraryContainer"));
        host.Click("ExpandButton");
        Assert.True(Shown("MediaLibraryContainer"));
        host.Click("EmbedButton");
        Assert.True(Shown("EmbedArea"));
        host.Leave("Menu");
        Assert.False(Shown("EmbedArea"));
        // Buttons go to opacity 1 on hover or click and back to 0.6 on leave; leaving
        // PlayerControls takes that panel to 0.
        host.Hover("NextButton");
        Assert.Equal(1, host.Find("NextButton").Opacity);
        host.Leave("NextButton");
        Assert.Equal(0.6, host.Find("NextButton").Opacity);
        host.Click("PreviousButton");
        Assert.Equal(1, host.Find("PreviousButton").Opacity);
        host.Leave("PlayerControls");
        Assert.Equal(0, host.Find("PlayerControls").Opacity);
    }

    [Fact]
    public void L10_PlayerSharePanelIsEmptyWithTheTrialReminder()
    {
        Start(Skin + ",VideoID=v1");
        host.Click("EmbedButton");
        // Without the trial gate cleared, the share panel shows TrialText and leaves both the link
        // and embed boxes empty.
        Assert.True(Shown("EmbedArea") && Shown("TrialText"));
        Assert.Equal("", host.Find<TextBox>("URLText").Text);
        Assert.Equal("", host.Find<TextBox>("EMBText").Text);
    }

    [Fact]
    public void SharePanel_BehindTheTrialGate_GivesLinkAndEmbedCode()
    {
        MediaPlayerCS player = Start(Skin + ",VideoID=v1", "a=1");
        // Clears the private isTrial field by reflection to get past the trial gate.
        typeof(MediaPlayerCS).GetField("isTrial", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(player, false);
        Until(() => Text("CaptionText").StartsWith("Clip 1"));
        host.Click("EmbedButton");
        // The link keeps the page query a=1 and appends VideoID and an empty UsrPath; the embed
        // code names the skin by its full component path with UsrPath=eldevia and the scale.
        Assert.EndsWith("?a=1&VideoID=v1&UsrPath=", host.Find<TextBox>("URLText").Text);
        string embed = host.Find<TextBox>("EMBText").Text;
        Assert.Contains("MediaSkin=eldevia.silverlight.controls;component/skins/mediaplayercs.xaml,UsrPath=eldevia,VideoID=v1,", embed);
        Assert.Contains("ScaleWidth=800,ScaleHeight=600,", embed);
    }

    [Fact]
    public void BuildCatalog_HidesPrivateClipsFromALoggedInMember()
    {
        MediaPlayerCS player = Start();
        Until(() => Items("GalleryItemContainer").Length == 7);
        // Marks the member logged in and rebuilds the catalog; Clip 5 drops out, leaving six of
        // the seven clips.
        player.CurrentMember.isLoggedIn = true;
        player.GetCatalogXML();
        Until(() => Items("GalleryItemContainer").Length == 6);
        Assert.DoesNotContain("Clip 5", host.Dump("GalleryItemContainer"));
    }

    [Fact]
    public void BuildCatalog_VideoIdPreselectsOnlyAMatchingClip()
    {
        // VideoID v4 selects Clip 4, whose smooth manifest goes to the SSME; VideoID=none matches
        // no clip, leaving the caption empty and the MediaElement without a source.
        Start(Skin + ",VideoID=v4");
        Until(() => Text("CaptionText").StartsWith("Clip 4"));
        Assert.Equal("media/sample.ism/Manifest", host.Find<Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElement>("SSME").SmoothStreamingSource.OriginalString);
        Start(Skin + ",VideoID=none");
        Until(() => Items("GalleryItemContainer").Length == 7);
        Assert.Equal("", Text("CaptionText"));
        Assert.Null(host.Find<MediaElement>("StandardME").Source);
    }

    [Fact]
    public void Catalog_MissingOrBrokenFile_GivesItsAlert()
    {
        // UsrPath=nobody gives a catalog that cannot be found; the data/player folder supplies one
        // with broken clip items; each case gives exactly one alert.
        Start(Skin + ",UsrPath=nobody");
        Until(() => host.Alerts.Any());
        Assert.StartsWith("The config file was not found.", host.Alerts.Single());
        Start(Skin, folder: Path.Combine(AppContext.BaseDirectory, "data", "player"));
        Until(() => host.Alerts.Any());
        Assert.StartsWith("There is a problem with your catalog config file clip items.", host.Alerts.Single());
    }

    [Fact]
    public void ProcessParameters_BadValues_GiveTheirAlerts()
    {
        // These alerts are raised during Start, so nothing is awaited: missing ScaleWidth, an
        // empty MediaSkin, then one alert each, in parameter order, for the two values that are
        // not true or false.
        Start("MediaSkin=mediaplayercs,ScaleHeight=600");
        Assert.StartsWith("ScaleWidth or ScaleHeight is not set in the Object Tag! : ", host.Alerts.Single());
        Start("MediaSkin=,ScaleWidth=800,ScaleHeight=600");
        Assert.Equal("MediaSkin is not set in the Object Tag!", host.Alerts.Single());
        Start(Skin + ",AutoPlay=yes,isClosedCaption=no");
        Assert.Equal(new[] { "AutoPlay", "isClosedCaption" }, host.Alerts.Select(a => a.Split(' ')[0]));
        Assert.All(host.Alerts, a => Assert.Contains("is not set correctly in the Object Tag! It must be 'true' or 'false': ", a));
    }

    [Fact]
    public void SetScale_UsesTheDefaultFactorsButForListedUserSkins()
    {
        // 637 × 0.00125 gives 0.796 for the built-in skin, while the downloaded expression.xaml at
        // the same size gives 1.0 and 0.999, a different factor.
        MediaPlayerCS player = Start("MediaSkin=mediaplayerblog,ScaleWidth=637,ScaleHeight=478");
        Assert.Equal(new[] { 0.796, 0.793 }, new[] { Math.Round(Scale(player).ScaleX, 3), Math.Round(Scale(player).ScaleY, 3) });
        player = Start("MediaSkin=expression.xaml,ScaleWidth=637,ScaleHeight=478", folder: Path.Combine(AppContext.BaseDirectory, "data", "player"));
        Until(() => player.Children.Count == 1);
        Assert.Equal(new[] { 1.0, 0.999 }, new[] { Math.Round(Scale(player).ScaleX, 3), Math.Round(Scale(player).ScaleY, 3) });
    }

    [Fact]
    public void UserSkin_ThatCannotBeHad_ShowsTheFailureAndItsError()
    {
        // A skin that cannot be had leaves two TextBlocks in the player: the spaced failure
        // message and a non-empty error text 300 wide.
        MediaPlayerCS player = Start("MediaSkin=missing.xaml,ScaleWidth=800,ScaleHeight=600");
        Until(() => player.Children.Count == 2);
        TextBlock[] texts = player.Children.Cast<TextBlock>().ToArray();
        Assert.Equal("S K I N  F A I L E D  T O  L O A D", texts[0].Text);
        Assert.NotEmpty(texts[1].Text);
        Assert.Equal(300, texts[1].Width);
    }
}
