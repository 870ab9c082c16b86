/*
 * Drives the upload manager end to end. Each test gets a fresh temporary folder, a local server
 * for the site backed by that folder, and a host running App. Tests click, type, drop and choose
 * files by control name, then check both the UI and what reached the server folder or its list
 * items. The constructor and Dispose bracket every test. Helpers wrap the recurring dialog flows
 * and poll the host, because uploads and list queries finish asynchronously. A few tests reach
 * private members through reflection to switch the edition or call error handling directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using HD_Media_Upload_Manager;
using HD_Media_Upload_Manager.Controls;
using Microsoft.SharePoint.Client;
using Silverlight.Hosting;
using Xunit;
using IOFile = System.IO.File;

public class UploadManagerTests : IDisposable
{
    /// <summary>
    /// The GUID keeps each test's files apart; everything the test creates lives below this folder
    /// and Dispose deletes it.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "upload-tests-" + Guid.NewGuid().ToString("N"));
    readonly string siteDir, site;
    readonly Server server;
    readonly AppHost host;
    /// <summary>
    /// Holds the value before the constructor overwrites it, so Dispose can put it back (null if it
    /// was unset).
    /// </summary>
    readonly string userData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public UploadManagerTests()
    {
        siteDir = Path.Combine(root, "site");
        Directory.CreateDirectory(siteDir);
        // Both variables are process-wide, so they are set before the server and host start and
        // reset in Dispose.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
        Environment.SetEnvironmentVariable("SHAREPOINT_ROOT", siteDir);
        // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so the
        // server can take that port under /sites/media.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/sites/media";
        probe.Stop();
        server = Server.Start(site, siteDir);
        // MS.SP.url hands the site address to the app as an init parameter; H1 checks that
        // MainPage splits it into Domain and ServerRelativePath.
        host = AppHost.Start(() => new App(), new Uri("http://127.0.0.1/ClientBin/HD_Media_Upload_Manager.xap"),
                             new Dictionary<string, string> { { "MS.SP.url", site } });
        host.Run(TimeSpan.FromSeconds(0.3));
    }

    public void Dispose()
    {
        host.Stop();
        server.Stop();
        Environment.SetEnvironmentVariable("SHAREPOINT_ROOT", null);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", userData);
        // Files still held open can make deletion fail; that is ignored so cleanup does not hide
        // the test's own result.
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    MainPage Page { get { return (MainPage)host.Application.RootVisual; } }

    /// <summary>
    /// Only TextBox and TextBlock are handled; any other element type throws an
    /// InvalidCastException.
    /// </summary>
    string Text(string name)
    {
        FrameworkElement e = host.Find(name);
        return e is TextBox ? ((TextBox)e).Text : ((TextBlock)e).Text;
    }

    /// <summary>
    /// If the condition does not hold in time, the failure message lists the types of the
    /// still-open windows, which shows which dialog blocked the flow.
    /// </summary>
    void Until(Func<bool> condition, double seconds = 15)
    {
        Assert.True(host.RunUntil(condition, TimeSpan.FromSeconds(seconds)), string.Join(", ", host.OpenWindows.Select(w => w.GetType().Name)));
    }

    void UntilMessage(string message)
    {
        Until(() => host.OpenWindows.OfType<UpLoadProgress>().Any(p => ((TextBox)p.FindName("txtMessaging")).Text.Contains(message)));
    }

    /// <summary>
    /// Closes the warning with OK after reading it, so the next step starts with no dialog open.
    /// </summary>
    string Warning()
    {
        Until(() => host.OpenWindows.OfType<Warning>().Any());
        string text = Text("txtWarning");
        host.Click("OKButton");
        return text;
    }

    /// <summary>
    /// Builds a minimal MP4 file: a moov box holding a 108-byte mvhd box with timescale 1000 and
    /// duration seconds × 1000, then a free box padding to exactly size bytes. With the defaults,
    /// moov takes 116 bytes, the free box declares 1884, and 1876 zero bytes follow, giving 2000 in
    /// total.
    /// </summary>
    string Media(string name, int seconds = 5, int size = 2000)
    {
        var mvhd = new List<byte>();
        // Reverses BitConverter's bytes to write each integer most significant byte first, which
        // assumes a little-endian machine.
        void Int(List<byte> b, int v) { b.AddRange(BitConverter.GetBytes(v).Reverse()); }
        Int(mvhd, 108); mvhd.AddRange(Encoding.ASCII.GetBytes("mvhd")); Int(mvhd, 0); Int(mvhd, 0); Int(mvhd, 0);
        Int(mvhd, 1000); Int(mvhd, seconds * 1000); Int(mvhd, 0x10000);
        mvhd.AddRange(new byte[108 - mvhd.Count]);
        var file = new List<byte>();
        Int(file, 8 + mvhd.Count); file.AddRange(Encoding.ASCII.GetBytes("moov")); file.AddRange(mvhd);
        Int(file, size - file.Count); file.AddRange(Encoding.ASCII.GetBytes("free"));
        file.AddRange(new byte[size - file.Count]);
        string path = Path.Combine(root, name);
        IOFile.WriteAllBytes(path, file.ToArray());
        return path;
    }

    /// <summary>
    /// The description is always the catalog name plus " clips". Without createOnly the call
    /// returns right after OK. With createOnly it waits for the progress window's Finished! and
    /// closes it.
    /// </summary>
    void Catalog(string library, string catalog, bool createOnly = false)
    {
        host.Click("txtOpenCatalog");
        host.Type("edtLibraryName", library);
        host.Type("edtCatalogName", catalog);
        host.Type("edtCatalogDesc", catalog + " clips");
        host.Check("chkCreateOnly", createOnly);
        host.Click("OKButton");
        if (!createOnly) return;
        UntilMessage("Finished!");
        host.Click("OKButton");
    }

    /// <summary>
    /// H5 shows that each megabyte typed adds 1,000,000 bytes to the quota.
    /// </summary>
    void AddStorage(int megabytes)
    {
        host.Click("txtUpdateStorage");
        host.Type("edtSize", megabytes.ToString());
        host.Click("OKButton");
    }

    /// <summary>
    /// Puts a file on the server over HTTP, bypassing the app, so the edit tests start with
    /// existing clips; .Result blocks until the response arrives.
    /// </summary>
    void Put(string catalog, string path)
    {
        using var http = new HttpClient();
        Assert.True(http.PutAsync(site + "/Videos/" + catalog + "/" + Path.GetFileName(path), new ByteArrayContent(IOFile.ReadAllBytes(path))).Result.IsSuccessStatusCode);
    }

    /// <summary>
    /// An empty folder means the library root, where catalog folders are themselves items;
    /// "/Holidays" means a catalog. With change, every item is edited and saved in a second round
    /// trip, and null is returned instead of the list.
    /// </summary>
    List<ListItem> Items(string folder, Action<ListItem> change = null)
    {
        var context = new ClientContext(site);
        ListItemCollection items = context.Web.Lists.GetByTitle("Videos").GetItems(new CamlQuery { ViewXml = "<View />", FolderServerRelativeUrl = "/sites/media/Videos" + folder });
        context.Load(items);
        context.ExecuteQuery();
        if (change == null) return items.ToList();
        foreach (ListItem item in items) { change(item); item.Update(); }
        context.ExecuteQuery();
        return null;
    }

    ListItem Item(string folder, string name)
    {
        return Items(folder).Single(i => (string)i["FileLeafRef"] == name);
    }

    List<string> Listed(string name)
    {
        return host.Find<ListBox>(name).Items.Cast<string>().ToList();
    }

    /// <summary>
    /// Right after start the page shows the Trial Edition caption and an empty clip list, and it
    /// splits the init parameter into site and server-relative path. Three more seconds pass with
    /// no dialog and no unhandled-error script.
    /// </summary>
    [Fact]
    public void H1_StartShowsTrialPageAndStaysUsableWithoutLicenceService()
    {
        Assert.Equal("HD Media Upload Manager  Trial Edition", Text("txtCaption"));
        Assert.Empty(host.Find<StackPanel>("ClipStack").Children);
        Assert.Equal(site, Page.Domain);
        Assert.Equal("/sites/media", Page.ServerRelativePath);
        host.Run(TimeSpan.FromSeconds(3));
        Assert.Empty(host.OpenWindows);
        Assert.DoesNotContain(host.Scripts, s => s.Contains("Unhandled Error"));
        Assert.Equal(Visibility.Visible, host.Find("LayoutRoot").Visibility);
    }

    /// <summary>
    /// Empty names warn. A create-only run builds the catalog folder with a PreviewThumbs subfolder
    /// and adds the DisplayOrder and CatDesc fields and the Video content type. A second run on the
    /// same names reports both as found.
    /// </summary>
    [Fact]
    public void H2_AddCatalogCreatesOrFindsLibraryCatalogAndPreviewThumbs()
    {
        Catalog("", "");
        Assert.StartsWith("/Library/Catalog is not selected.", Warning());
        Catalog("Videos", "Holidays", true);
        Assert.True(Directory.Exists(Path.Combine(siteDir, "Videos", "Holidays", "PreviewThumbs")));
        Assert.Equal("/Videos/Holidays", Text("txtCatalog"));
        var context = new ClientContext(site);
        List list = context.Web.Lists.GetByTitle("Videos");
        context.Load(list.Fields);
        context.Load(list.ContentTypes);
        context.ExecuteQuery();
        Assert.Contains(list.Fields, f => f.StaticName == "DisplayOrder");
        Assert.Contains(list.Fields, f => f.StaticName == "CatDesc");
        Assert.Contains(list.ContentTypes, c => c.Name == "Video");
        // The catalog's folder item at the library root carries the description typed by Catalog.
        Assert.Equal("Holidays clips", Items("").Single()["CatDesc"]);
        // This second run is done by hand rather than through Catalog, so the full Found message
        // can be awaited instead of just Finished!.
        host.Click("txtOpenCatalog");
        host.Type("edtLibraryName", "Videos");
        host.Type("edtCatalogName", "Holidays");
        host.Check("chkCreateOnly", true);
        host.Click("OKButton");
        UntilMessage("Finished!\nFound Catalog: Holidays\nFound Asset Library: Videos");
    }

    /// <summary>
    /// Chosen files are copied into isolated storage under Videos/Holidays/. In the trial edition
    /// the 3145728-byte clip (3 × 1048576) is refused while the other two still arrive.
    /// </summary>
    [Fact]
    public void H3_SelectVideosCopiesThemIntoIsolatedStorageUnderTheTrialLimit()
    {
        host.Click("txtSelect");
        Assert.StartsWith("You must name a library and catalog destination.", Warning());
        Catalog("Videos", "Holidays");
        host.ChooseFiles(Media("a.mp4"), Media("b.wmv"), Media("big.mp4", 5, 3145728));
        host.Click("txtSelect");
        Assert.Contains("big.mp4 is too large. Trial Edition clips must be less than 3 Megabytes.", Warning());
        Assert.Equal(new[] { "a.mp4", "b.wmv" }, host.Find<StackPanel>("ClipStack").Children.Cast<ClipView>().Select(c => c.ClipViewName).OrderBy(n => n));
        Assert.True(Page.store.FileExists("Videos/Holidays/a.mp4"));
        Assert.False(Page.store.FileExists("Videos/Holidays/big.mp4"));
        // One byte more than the store's free space raises the free-space error, shown as
        // operation name, exception message and advice to add storage.
        host.ChooseFiles(Media("over.mp4", 5, (int)Page.store.AvailableFreeSpace + 1));
        host.Click("txtSelect");
        Assert.Equal("Select Files: There is not enough free space to perform the operation. - You may not have enough storage allocated for this operation. Please use the Add Storage button to make sure you have enough allocated disk space to edit these videos.", Warning());
    }

    /// <summary>
    /// Dropping skips the trial size check that Select applies, so the same 3145728-byte clip is
    /// kept at full length; AddStorage(3) first makes room in the store.
    /// </summary>
    [Fact]
    public void H4_DroppedVideosAreListedWithoutSizeLimit()
    {
        Catalog("Videos", "Holidays");
        AddStorage(3);
        host.Drop("ClipContainer", Media("big.mp4", 5, 3145728));
        Assert.Equal("big.mp4", Text("txtFileName"));
        Assert.Equal(3145728, host.Find<StackPanel>("ClipStack").Children.Cast<ClipView>().Single().isfCurrentVideo.Length);
    }

    /// <summary>
    /// The default quota is 1048576 bytes and the dialog divides by 1,000,000: Current is 1.048576,
    /// and Space Left is 1.046576 after the 2000-byte a.mp4. Asking for 50 requests 1048576 + 50 ×
    /// 1,000,000 = 51048576 bytes.
    /// </summary>
    [Fact]
    public void H5_AddStorageShowsQuotaAndAsksForMore()
    {
        Catalog("Videos", "Holidays");
        host.Drop("ClipContainer", Media("a.mp4"));
        host.Click("txtUpdateStorage");
        Assert.Equal("Current Size:   1.048576 Meg", Text("txtCurrent"));
        Assert.Equal("Space Left:   1.046576 Meg", Text("txtSpaceLeft"));
        // Empty or non-numeric sizes keep the dialog open and send no quota request.
        foreach (string size in new[] { "", "many" })
        {
            host.Type("edtSize", size);
            host.Click("OKButton");
            Assert.IsType<UpdateStorage>(host.OpenWindows.Single());
        }
        Assert.Empty(host.Requests);
        host.Type("edtSize", "50");
        host.Click("OKButton");
        Assert.Empty(host.OpenWindows);
        Assert.Equal("isolated storage quota 51048576 bytes: granted", host.Requests.Single());
        host.Click("txtUpdateStorage");
        Assert.Equal("Current Size:   51.048576 Meg", Text("txtCurrent"));
        host.Click("CancelButton");

        // With XDG_DATA_HOME pointing at a plain file, the dialog shows no current size and OK
        // ends in a warning. No second quota request is made, and nothing surfaces as an unhandled
        // error.
        string blocked = Path.Combine(root, "blocked");
        IOFile.WriteAllText(blocked, "");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", blocked);
        host.Click("txtUpdateStorage");
        Assert.Equal("", Text("txtCurrent"));
        host.Type("edtSize", "5");
        host.Click("OKButton");
        Assert.NotEmpty(Warning());
        Assert.Empty(host.OpenWindows);
        Assert.Single(host.Requests);
        Assert.DoesNotContain(host.Scripts, s => s.Contains("Unhandled Error"));
    }

    /// <summary>
    /// A 12-second clip has duration 12000 at timescale 1000, so the player shows 00:00:12. After
    /// about a second of playback, the snapshot is saved as a_1.jpg beside the clip.
    /// </summary>
    [Fact]
    public void H6_ClipPlaysTakesSnapshotEditsPropertiesAndIsDeleted()
    {
        Catalog("Videos", "Holidays");
        host.Drop("ClipContainer", Media("a.mp4", 12));
        host.Click("txtFileName");
        Until(() => Text("CaptionText") == "a.mp4" && Text("TotalTimeText") == "00:00:12");
        host.Run(TimeSpan.FromSeconds(1.2));
        host.Click("ImageView1");
        host.Click("btnSnapShot");
        Assert.True(Page.store.FileExists("Videos/Holidays/a_1.jpg"));
        host.Click("btnProperties");
        host.Type("edtTitle", "Beach day");
        // Two presses of btnUp raise the display order from 0 to 2.
        host.Click("btnUp");
        host.Click("btnUp");
        host.Click("OKButton");
        Assert.Equal("2", Text("txtDisplayOrder"));
        Assert.Equal("Beach day", Text("txtFilePath"));
        host.Click("btnProperties");
        host.Type("edtTitle", "");
        host.Click("OKButton");
        Assert.StartsWith("The selected clip you just edited does not have", Warning());
        host.Click("btnDelete");
        Assert.Empty(host.Find<StackPanel>("ClipStack").Children);
        Assert.False(Page.store.FileExists("Videos/Holidays/a.mp4"));
    }

    /// <summary>
    /// Both dropped clips are uploaded after the confirmation. The server copy of a.mp4 must match
    /// byte for byte, and its snapshot lands in PreviewThumbs. The typed properties, one btnUp and
    /// the thumbnail URL appear on its list item, while the unedited b.wmv keeps order 0.
    /// </summary>
    [Fact]
    public void H7_UploadSendsVideosTheirPropertiesAndThumbnails()
    {
        Catalog("Videos", "Holidays");
        host.Drop("ClipContainer", Media("a.mp4", 12, 250000), Media("b.wmv"));
        host.Click("txtFileName");
        host.Click("ImageView1");
        host.Click("btnSnapShot");
        host.Click("btnProperties");
        host.Type("edtTitle", "Beach day");
        host.Type("edtKeywords", "sea");
        host.Type("edtComments", "sunny");
        host.Click("btnUp");
        host.Click("OKButton");
        host.Click("txtUpload");
        Until(() => host.OpenWindows.OfType<YesNoWarning>().Any());
        host.Click("YesButton");
        UntilMessage("Uploading completed.");
        Assert.Equal(IOFile.ReadAllBytes(Path.Combine(root, "a.mp4")), IOFile.ReadAllBytes(Path.Combine(siteDir, "Videos", "Holidays", "a.mp4")));
        Assert.True(IOFile.Exists(Path.Combine(siteDir, "Videos", "Holidays", "PreviewThumbs", "a_1.jpg")));
        ListItem a = Item("/Holidays", "a.mp4");
        Assert.Equal(new object[] { "Beach day", "sea", "sunny", "1", site + "/Videos/Holidays/PreviewThumbs/a_1.jpg" },
                     new[] { a["Title"], a["Keywords"], a["_Comments"], a["Display_x0020_Order"], a["AlternateThumbnailUrl"] });
        Assert.StartsWith("0x0101009148F5A04DDD49CBA7127AADA5FB792B", a["ContentTypeId"].ToString());
        Assert.Equal("0", Item("/Holidays", "b.wmv")["Display_x0020_Order"]);
        Assert.Equal(new[] { "Done.", "Done." }, host.Find<StackPanel>("stackFiles").Children.Cast<FileUploadIndicator>().Select(f => ((TextBlock)f.FindName("txtProgress")).Text));
    }

    /// <summary>
    /// Runs each edit-catalog action on clips put directly on the server, re-reading the list items
    /// after each one so every change is checked where it was saved.
    /// </summary>
    [Fact]
    public void H8_EditCatalogListsReordersRenamesAndRecycles()
    {
        host.Click("txtEditCatalog");
        Assert.StartsWith("No Library is selected.", Warning());
        Catalog("Videos", "Winter", true);
        Catalog("Videos", "Holidays", true);
        Put("Holidays", Media("a.mp4"));
        Put("Holidays", Media("b.mp4"));
        Items("/Holidays", i => i["Title"] = Path.GetFileNameWithoutExtension((string)i["FileLeafRef"]));
        Items("/Holidays", i => i["Display_x0020_Order"] = (string)i["FileLeafRef"] == "b.mp4" ? "2" : "1");
        host.Click("txtEditCatalog");
        Until(() => Listed("lstCatalogs").Count == 2);
        host.Select("lstCatalogs", Listed("lstCatalogs").IndexOf("Holidays"));
        Until(() => Listed("lstGallery").SequenceEqual(new[] { "a", "b" }));
        // With a=1 and b=2, dragging entry 1 to position 0 puts b first; saving rewrites the
        // orders by position, giving b 1 and a 2.
        host.Drag("lstGalleryTarget", 1, 0);
        host.Click("btnSaveCurrent");
        Until(() => (string)Item("/Holidays", "a.mp4")["Display_x0020_Order"] == "2");
        Assert.Equal("1", Item("/Holidays", "b.mp4")["Display_x0020_Order"]);
        host.Select("lstGallery", 0);
        host.Click("btnRenameClip");
        host.Type("txtName", "Bee");
        host.Click("OKButton");
        Until(() => (string)Item("/Holidays", "b.mp4")["Title"] == "Bee");
        // After Refresh the catalog must be selected again before the gallery reloads, now showing
        // the new title first.
        host.Click("btnRefresh");
        host.Run(TimeSpan.FromSeconds(1));
        host.Select("lstCatalogs", Listed("lstCatalogs").IndexOf("Holidays"));
        Until(() => Listed("lstGallery").SequenceEqual(new[] { "Bee", "a" }));
        host.Select("lstGallery", 0);
        host.Click("btnDeleteClip");
        Until(() => !IOFile.Exists(Path.Combine(siteDir, "Videos", "Holidays", "b.mp4")));
        // Moving Winter to the top and saving the folders gives Winter order 1 and Holidays order
        // 2.
        host.Drag("lstCatalogTarget", Listed("lstCatalogs").IndexOf("Winter"), 0);
        host.Click("btnSaveCurrentFolders");
        Until(() => Items("").All(i => (string)i["Display_x0020_Order"] == ((string)i["FileLeafRef"] == "Winter" ? "1" : "2")));
        host.Select("lstCatalogs", 0);
        host.Run(TimeSpan.FromSeconds(0.5));
        host.Click("btnRenameCatalog");
        host.Type("txtName", "Snow");
        host.Type("txtDesc", "Cold");
        host.Click("OKButton");
        Until(() => Listed("lstCatalogs").SequenceEqual(new[] { "Snow", "Holidays" }));
        Assert.Equal("Cold", Item("", "Snow")["CatDesc"]);
        host.Select("lstCatalogs", 0);
        host.Run(TimeSpan.FromSeconds(0.5));
        host.Click("btnDeleteCatalog");
        Until(() => !Directory.Exists(Path.Combine(siteDir, "Videos", "Snow")));
        host.Click("btnCancelEdit");
        Assert.Equal(Visibility.Collapsed, host.Find("EditArea").Visibility);
    }

    /// <summary>
    /// Set Library Properties warns while no catalog is chosen. Once Holidays is chosen, it gives
    /// the file put on the server its name without extension as title, order 0, the Video content
    /// type and a thumbnail URL ending in a_1.jpg. The PreviewThumbs folder item gets no URL.
    /// </summary>
    [Fact]
    public void H9_SetLibraryPropertiesGivesEveryFileVideoBaseProperties()
    {
        Catalog("Videos", "Holidays", true);
        Put("Holidays", Media("a.mp4"));
        Catalog("Videos", "");
        Assert.StartsWith("/Library/Catalog is not selected.", Warning());
        host.Click("txtEditCatalog");
        host.Click("btnSetLibraryProperties");
        Assert.StartsWith("/Library/Catalog is not selected.", Warning());
        host.Click("btnCancelEdit");
        host.Run(TimeSpan.FromSeconds(0.5));
        Catalog("Videos", "Holidays");
        host.Click("txtEditCatalog");
        host.Click("btnSetLibraryProperties");
        Assert.Equal("Basic HD Media Center properties have been set for user asset library: Videos/Holidays", Warning());
        ListItem a = Item("/Holidays", "a.mp4");
        Assert.Equal(new object[] { "a", "0", site + "/Videos/Holidays/PreviewThumbs/a_1.jpg" }, new[] { a["Title"], a["Display_x0020_Order"], a["AlternateThumbnailUrl"] });
        Assert.StartsWith("0x0101009148F5A04DDD49CBA7127AADA5FB792B", a["ContentTypeId"].ToString());
        Assert.Null(Item("/Holidays", "PreviewThumbs")["AlternateThumbnailUrl"]);
    }

    /// <summary>
    /// Unload returns the text the page would show on leaving. It stays empty after a create-only
    /// catalog and after a dropped clip, and becomes the still-uploading question once files are
    /// selected. One Submits entry is expected after the create-only run's progress window is
    /// closed.
    /// </summary>
    [Fact]
    public void H10_LeavingWithUnsentWorkAsksAndClosingProgressReloadsPage()
    {
        Assert.Equal("", host.Unload());
        Catalog("Videos", "Holidays", true);
        Assert.Single(host.Submits);
        host.Drop("ClipContainer", Media("a.mp4"));
        Assert.Equal("", host.Unload());
        host.ChooseFiles(Media("b.mp4"));
        host.Click("txtSelect");
        Assert.Equal("Your work is still Uploading. Are you sure you want to close?", host.Unload());
    }

    /// <summary>
    /// An exception thrown on the dispatcher reaches the hosting page as a script that throws a
    /// JavaScript Error carrying the message.
    /// </summary>
    [Fact]
    public void H11_UnhandledErrorIsReportedToPage()
    {
        Page.Dispatcher.BeginInvoke(() => { throw new InvalidOperationException("The store went away."); });
        Until(() => host.Scripts.Any(s => s.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application The store went away.")));
    }

    /// <summary>
    /// Catalogs with A=2, B=0, C=1 and D unset list as C, A, B: ascending, 0 after the rest, and
    /// unset left out. Clips follow the same rule as y, x, z. The expected list also leaves out
    /// v.WMV (upper-case extension) and w.mp4 (Title cleared), though both have order 1.
    /// </summary>
    [Fact]
    public void CatalogsAndClipsAreListedByDisplayOrderWithZeroLastAndUnorderedLeftOut()
    {
        foreach (string c in new[] { "A", "B", "C", "D" }) Catalog("Videos", c, true);
        var order = new Dictionary<string, string> { { "A", "2" }, { "B", "0" }, { "C", "1" }, { "D", null }, { "x.mp4", "2" }, { "y.wmv", "1" }, { "z.mp4", "0" }, { "v.WMV", "1" }, { "w.mp4", "1" }, { "u.mp4", null } };
        Items("", i => i["Display_x0020_Order"] = order[(string)i["FileLeafRef"]]);
        foreach (string f in new[] { "x.mp4", "y.wmv", "z.mp4", "v.WMV", "w.mp4", "u.mp4" }) Put("A", Media(f));
        // GetValueOrDefault gives null for items missing from the table, such as the PreviewThumbs
        // folder.
        Items("/A", i => { i["Display_x0020_Order"] = order.GetValueOrDefault((string)i["FileLeafRef"]); i["Title"] = (string)i["FileLeafRef"] == "w.mp4" ? null : i["FileLeafRef"]; });
        host.Click("txtEditCatalog");
        Until(() => Listed("lstCatalogs").SequenceEqual(new[] { "C", "A", "B" }));
        host.Select("lstCatalogs", 1);
        Until(() => Listed("lstGallery").SequenceEqual(new[] { "y.wmv", "x.mp4", "z.mp4" }));
    }

    /// <summary>
    /// The trial limit is strict: 3145727 bytes pass, while 3145728 = 3 × 1048576 is refused.
    /// Clearing the private TrialEdition field through reflection then lets the same file in.
    /// </summary>
    [Fact]
    public void TrialEditionRefusesClipsOf3MegabytesAndFullEditionTakesThem()
    {
        Catalog("Videos", "Holidays");
        AddStorage(7);
        host.ChooseFiles(Media("under.mp4", 5, 3145727), Media("limit.mp4", 5, 3145728));
        host.Click("txtSelect");
        Assert.StartsWith("The file limit.mp4 is too large.", Warning());
        Assert.Equal(new[] { "under.mp4" }, Page.store.GetFileNames("Videos/Holidays/*.*"));
        typeof(MainPage).GetField("TrialEdition", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Page, false);
        host.ChooseFiles(Path.Combine(root, "limit.mp4"));
        host.Click("txtSelect");
        Assert.Empty(host.OpenWindows);
        Assert.Equal(2, Page.store.GetFileNames("Videos/Holidays/*.*").Length);
    }

    /// <summary>
    /// Covers upload outcomes: an empty editor list, No on the confirmation, the catalog folder
    /// deleted on the server, and the server stopped.
    /// </summary>
    [Fact]
    public void UploadStopsOnNoWarnsWithoutVideosAndMarksFailedFilesAndGoesOn()
    {
        Catalog("Videos", "Holidays");
        host.Click("txtUpload");
        Until(() => host.OpenWindows.OfType<YesNoWarning>().Any());
        host.Click("YesButton");
        Assert.Equal("Upload Videos:  There are no videos in the editor list.", Warning());
        host.Click("OKButton");
        host.Drop("ClipContainer", Media("a.mp4"));
        host.Drop("ClipContainer", Media("b.mp4"));
        host.Click("txtUpload");
        Until(() => host.OpenWindows.OfType<YesNoWarning>().Any());
        // No still runs the progress window to completion, yet no clip reaches the catalog folder
        // apart from PreviewThumbs.
        host.Click("NoButton");
        UntilMessage("Uploading completed.");
        host.Click("OKButton");
        Assert.Empty(Items("/Holidays").Where(i => (string)i["FileLeafRef"] != "PreviewThumbs"));
        host.Click("txtFileName");
        host.Click("ImageView1");
        host.Click("btnSnapShot");
        host.Click("txtUpload");
        Until(() => host.OpenWindows.OfType<YesNoWarning>().Any());
        // The folder is removed after the confirmation opens but before Yes. The message names
        // a_1.jpg as not found, both clips show Failed(1), and OK stays visible.
        Directory.Delete(Path.Combine(siteDir, "Videos", "Holidays"), true);
        host.Click("YesButton");
        UntilMessage("Uploading completed.\nFile Not Found.: Holidays/a_1.jpg");
        UpLoadProgress progress = host.OpenWindows.OfType<UpLoadProgress>().Single();
        Assert.Equal(new[] { "Failed(1)", "Failed(1)" }, ((StackPanel)progress.FindName("stackFiles")).Children.Cast<FileUploadIndicator>().Select(f => ((TextBlock)f.FindName("txtProgress")).Text));
        Assert.Equal(Visibility.Visible, host.Find("OKButton").Visibility);

        host.Click("OKButton");
        server.Stop();
        host.Click("txtUpload");
        Until(() => host.OpenWindows.OfType<YesNoWarning>().Any());
        host.Click("YesButton");
        UntilMessage("Uploading completed.");
        progress = host.OpenWindows.OfType<UpLoadProgress>().Single();
        Assert.Equal(new[] { "Failed(4)", "Failed(4)" }, ((StackPanel)progress.FindName("stackFiles")).Children.Cast<FileUploadIndicator>().Select(f => ((TextBlock)f.FindName("txtProgress")).Text));
    }

    /// <summary>
    /// The clip set to thumbnails only is reported as Skipped and never copied, while the other
    /// uploads. After one more second exactly one Warning is open, so the end is announced once.
    /// </summary>
    [Fact]
    public void ThumbnailsOnlyClipIsSkippedAndTheUploadEndsOnce()
    {
        Catalog("Videos", "Holidays");
        host.Drop("ClipContainer", Media("a.mp4"));
        host.Drop("ClipContainer", Media("b.mp4"));
        host.Click("btnProperties");
        host.Check("chkThumbsOnly", true);
        host.Click("OKButton");
        host.Click("txtUpload");
        Until(() => host.OpenWindows.OfType<YesNoWarning>().Any());
        host.Click("YesButton");
        UntilMessage("Uploading completed.");
        host.Run(TimeSpan.FromSeconds(1));
        Assert.Single(host.OpenWindows.OfType<Warning>());
        Assert.Equal(new[] { "a.mp4 Skipped.", "b.mp4 Done." }, host.Find<StackPanel>("stackFiles").Children.Cast<FileUploadIndicator>().Select(f => f.FileName + " " + ((TextBlock)f.FindName("txtProgress")).Text).OrderBy(t => t));
        // Ordinal order puts .items.xml first and upper case before lower case.
        Assert.Equal(new[] { ".items.xml", "PreviewThumbs", "b.mp4" }, Directory.GetFileSystemEntries(Path.Combine(siteDir, "Videos", "Holidays")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
    }

    /// <summary>
    /// ReadFully must ignore both the position left at 500 and the size hint (32768, 0 or the exact
    /// length) and return all 70000 bytes. Repeating it on the same stream shows that no rewind is
    /// needed between calls.
    /// </summary>
    [Fact]
    public void ReadFullyReturnsTheWholeStreamFromItsStartWhateverTheHint()
    {
        byte[] data = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
        using (var s = Page.store.CreateFile("data.bin")) s.Write(data, 0, data.Length);
        using var stream = Page.store.OpenFile("data.bin", FileMode.Open);
        stream.Position = 500;
        Assert.Equal(data, Page.ReadFully(stream, 32768));
        Assert.Equal(data, Page.ReadFully(stream, 0));
        Assert.Equal(data, Page.ReadFully(stream, 70000));
    }

    /// <summary>
    /// ProcessISOException is private, so reflection calls it. Any message other than free space
    /// gets the delete-isolated-storage advice after "operation: message - ".
    /// </summary>
    [Fact]
    public void IsolatedStorageErrorsOtherThanFreeSpaceGiveGeneralAdvice()
    {
        MethodInfo process = typeof(MainPage).GetMethod("ProcessISOException", BindingFlags.NonPublic | BindingFlags.Instance);
        host.Run(TimeSpan.FromSeconds(0.1));
        process.Invoke(Page, new object[] { new IsolatedStorageException("Unable to delete the file."), "Delete" });
        Assert.Equal("Delete: Unable to delete the file. - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.", Warning());
    }
}
