/*
 * Loads and lays out the media catalog and reads the player's start-up settings. GetCatalogXML or
 * GetCustomLibrary picks a per-member or default catalog.xml and downloads it asynchronously. The
 * completion handler parses it and queues BuildCatalog, or the custom library's own builder, on
 * the Dispatcher. BuildCatalog turns each Catalog element into a CatalogItemControl holding
 * GalleryItemControls for its clips, and can preload the clip whose id matches
 * CurrentMember.CurrentVideoID. ProcessParameters fills skin, scale, member, video and boolean
 * settings from MediaParams and the page query string, and further helpers size the skin, toggle
 * full screen and build share links and embed markup.
 */
using System;
using System.IO;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Resources;
using System.Windows.Browser;
using System.Windows.Interop;
using System.Windows.Threading;

using eldevia.silverlight.controls.controls;
using eldevia.silverlight.controls.classes;

namespace eldevia.silverlight.controls
{
    public partial class MediaPlayerCS : Canvas
    {
        #region Properties

        // Dynamic Object Width and Height
        #region Dynamic Width and Height

        private void FullScreenVideo()
        {
            // Saves the current scale so RestoreFullScreenVideo can put it back, so call this
            // before any restore. A second call before a restore overwrites the saved values with
            // the full-screen size.
            BeforeFullScreenWidth = ScaleWidth;
            BeforeFullScreenHeight = ScaleHeight;

            Tuple<int, int> GetDimensions;

            double screenWidth;
            double screenHeight;

            // GetMonitorResolution briefly enters full screen to read its size, and returns (0, 0)
            // if it cannot.
            GetDimensions = GetMonitorResolution();

            screenWidth = GetDimensions.Item1;
            screenHeight = GetDimensions.Item2;

            ScaleWidth = screenWidth;
            // Four pixels are added to the height. For example, 1920x1080 gives ScaleWidth 1920
            // and ScaleHeight 1084, and a (0, 0) result gives 0 and 4.
            ScaleHeight = screenHeight + 4.0;
        }

        /// <summary>
        /// Reverts to the scale saved by FullScreenVideo. If that method never ran, the values are
        /// whatever BeforeFullScreenWidth and BeforeFullScreenHeight already hold.
        /// </summary>
        private void RestoreFullScreenVideo()
        {
            ScaleWidth = BeforeFullScreenWidth;
            ScaleHeight = BeforeFullScreenHeight;
        }

        /// <summary>
        /// Turns ScaleWidth and ScaleHeight into the ScaleX and ScaleY of the skin's transform,
        /// using a pair of factors per skin.
        /// </summary>
        private void SetScale()
        {
            string skinName;

            // The lower-cased skinSource is used only for a user-defined local skin, and every
            // other setting uses the factors of mediaplayercs.xaml.
            if (UserDefinedSkin == "userdefinedlocal")
                skinName = skinSource.ToLower();
            else
                skinName = "mediaplayercs.xaml";

            // A skin name not listed here leaves ScaleXFactor and ScaleYFactor at their previous
            // values.
            switch (skinName)
            {
                case "mediaplayercs.xaml":
                    ScaleXFactor = 0.00125;
                    ScaleYFactor = 0.00166;
                    break;

                case "seagreencs.xaml":
                    ScaleXFactor = 0.00125;
                    ScaleYFactor = 0.00166;
                    break;

                case "professional.xaml":
                    ScaleXFactor = 0.00125;
                    ScaleYFactor = 0.00166;
                    break;

                case "expression.xaml":
                    ScaleXFactor = 0.00157;
                    ScaleYFactor = 0.00209;
                    break;

                case "quicksilver.xaml":
                    ScaleXFactor = 0.0018;
                    ScaleYFactor = 0.00319;
                    break;
            }

            if (SkinScale != null)
            {
                // Example: ScaleWidth 1000 with the 0.00125 factor gives ScaleX 1.25, and
                // ScaleHeight 600 with 0.00166 gives ScaleY 0.996.
                SkinScale.ScaleX = ScaleWidth * ScaleXFactor;
                SkinScale.ScaleY = ScaleHeight * ScaleYFactor;
            }
        }
        #endregion

        /// <summary>
        /// Points both placeholder elements at placeholderSource and makes them visible. Any
        /// element the skin does not supply is skipped.
        /// </summary>
        private void SetPlaceHolder()
        {
            Uri uri;
            ImageSource source;

            if (PlaceholderImage != null)
            {
                // UriKind.Relative rejects an absolute string, so this element needs a relative
                // placeholderSource, while the second element accepts either kind.
                uri = new Uri(placeholderSource, UriKind.Relative);
                source = new BitmapImage(uri);
                PlaceholderImage.Source = source;
                PlaceholderImage.Opacity = 1.0;
            }

            if (PlaceHolder != null)
            {
                uri = new Uri(placeholderSource, UriKind.RelativeOrAbsolute);
                source = new BitmapImage(uri);
                PlaceHolder.ImageSource = source;
                if (PlaceHolder != null) PlaceHolder.Opacity = 1.0;
            }
        }

        /// <summary>
        /// Shows captionText in the caption block. The caption area is made opaque only when the
        /// text block exists.
        /// </summary>
        private void SetCaption()
        {
            if (CaptionTextBlock != null)
            {
                CaptionTextBlock.Text = captionText.ToString();
                if (CaptionArea != null) CaptionArea.Opacity = 1.0;
            }
        }

        private void SetAutoPlay()
        {
            if (VideoWindow != null)
            {
                VideoWindow.AutoPlay = autoPlay;
            }
        }

        /// <summary>
        /// Starts the leave animation of each of the five menu areas (social, record, embed,
        /// attach, HD) that the skin provides, so that all of them end up closed.
        /// </summary>
        private void SetMenuAreas()
        {
            if (SocialArea_Leave != null)
            {
                SocialArea_Leave.Begin();
            }

            //Collapse the record area
            if (RecordArea_Leave != null)
            {
                RecordArea_Leave.Begin();
            }

            //Collapse the Embed Area
            if (EmbedArea_Leave != null)
            {
                EmbedArea_Leave.Begin();
            }

            //Close the attach command area
            if (Attach_Leave != null)
            {
                Attach_Leave.Begin();
            }
            //Close any open area by simply sliding down the HD area control area
            if (HDArea_Leave != null)
            {
                HDArea_Leave.Begin();
            }
        }

        /// <summary>
        /// Clears the catalog display, then starts downloading the catalog. wc_OpenReadCompleted
        /// receives the result on completion, and the catalog is filled in later.
        /// </summary>
        public void GetCatalogXML()
        {

            if (CatalogItemContainer != null)
            {
                CatalogItemContainer.Children.Clear();
                Canvas.SetTop(CatalogItemContainer, 0);
            }

            string uri = string.Empty;

            // A member id selects that member's folder next to the application package, and
            // otherwise the catalog.xml relative to the host is used.
            if (CurrentMember.MemberID != null && CurrentMember.MemberID != string.Empty )
            {
               uri = GetMemberCatalogUri((CurrentMember.MemberID).ToString());
            }
            else
            {
                uri = "catalog.xml";
            }
            
            // Each call makes a new WebClient with its own handler, so overlapping calls each
            // trigger a separate build.
            WebClient wc = new WebClient( );
            wc.OpenReadCompleted += wc_OpenReadCompleted;
            wc.OpenReadAsync( new Uri( uri, UriKind.RelativeOrAbsolute ) );
        }

        /// <summary>
        /// Resolves memberID + "/catalog.xml" against the folder that holds the application
        /// package. The result is used only if it stays under that folder. For example, "m1" gives
        /// &lt;base&gt;/m1/catalog.xml, while "../x" or an absolute address resolves outside
        /// &lt;base&gt; and falls back to "catalog.xml".
        /// </summary>
        private static string GetMemberCatalogUri(string memberID)
        {
            Uri baseUri = new Uri(Application.Current.Host.Source, "./");
            Uri catalogUri = new Uri(baseUri, memberID + "/catalog.xml");

            if (catalogUri.AbsoluteUri.StartsWith(baseUri.AbsoluteUri, StringComparison.Ordinal))
                return catalogUri.AbsoluteUri;

            return "catalog.xml";
        }

        /// <summary>
        /// On a download error, an alert is shown outside SharePoint and nothing is built.
        /// </summary>
        void wc_OpenReadCompleted( object sender, OpenReadCompletedEventArgs e )
        {
            if (e.Error != null)
            {
                if (!isSharePoint) HtmlPage.Window.Alert("The config file was not found.\n\rPlease check the catalog config file or alert your site administrator.");
            }
            else
            {
                using (System.IO.Stream s = e.Result)
                {
                    // The document is fully parsed before the using block disposes the stream, so
                    // the queued lambda captures only the XDocument. BuildCatalog then runs
                    // through the Dispatcher.
                    XDocument catalogXML = XDocument.Load(s);
                    if (catalogXML != null) this.Dispatcher.BeginInvoke(() => BuildCatalog(catalogXML));
                }
            }
        }

        // This method uses the result of the catalog file to build the MediaCatalog
        private void BuildCatalog(XDocument CatalogXML)
        {
            // Expects Catalogs/Catalog elements, each with ID, Caption, Text, Thumb and Clips/Clip
            // children. A missing element makes .Value throw, which shows an alert and stops the
            // build, and the catalogs already added stay on screen.
            if (CatalogXML != null)
            {
                // Catalogs go in two columns: toggle true places an item at left 10, false at left
                // 375, and the row top grows by 118 after each right-hand item.
                bool toggle = true;
                double catalogItemTop = 8;
                int catalogNumber;
                string CatalogID;
                string firstMediaURI;

                CatalogID = string.Empty;
                catalogNumber = 1;
                firstMediaURI = string.Empty;

                // Clear out any items in the catalog canvas if they exists
                if (CatalogItemContainer != null)
                {

                    CatalogItemContainer.Children.Clear();
                    Canvas.SetTop(CatalogItemContainer, 0);

                    //Adding the instance of Catalog Item Controls
                    var catalog = from xml in CatalogXML.Elements("Catalogs").Elements("Catalog") select xml;

                    foreach (var item in catalog)
                    {
                        CatalogID = (item.Element("ID").Value).ToString();

                        // Clips are found by matching the ID again across all catalogs, so
                        // catalogs that share an ID each receive the clips of all of them.
                        var clips = (from xml2 in CatalogXML.Elements("Catalogs").Elements("Catalog")
                                     where (xml2.Element("ID").Value.ToString() == CatalogID)
                                     select xml2)
                                    .Elements("Clips")
                                    .Elements("Clip")
                                    .Select(xml2 => xml2);

                        // The array starts with one slot and is resized as clips are kept. If no
                        // clip is kept, it stays a one-element array with a null slot.
                        Canvas[] myClips = new Canvas[1];

                        // Set the index just so we can plop the items in the catalog properly based on their locations in the array
                        int index = 0;

                        //Run through the items found in the specific catalog id's clip elements and
                        //Build the Gallery Items that will be added to each Catalog!
                        foreach (var clip in clips)
                        {
                            // A clip is skipped only when the member is logged in, the clip is
                            // marked Private "TRUE" and ShowPrivate is false. Visitors who are not
                            // logged in see private clips.
                            if ((CurrentMember.isLoggedIn) && ((clip.Element("Private").Value).ToString() == "TRUE" && !CurrentMember.ShowPrivate))
                            {
                                //Nothing for this particular item
                            }
                            else
                            {
                                GalleryItemControl mediaClip;
                                try
                                {
                                    mediaClip = new GalleryItemControl(this);

                                    // Here we determine if the clip has an ID, if so we use that
                                    if (clip.HasAttributes)
                                    {
                                        // The id attribute is read whenever the clip has any
                                        // attribute. If the clip has other attributes but no id,
                                        // Attribute returns null and the catch below reports it.
                                        var attribute = clip.Attribute("id");
                                        mediaClip.VideoID = (attribute.Value).ToString();
                                    }

                                    mediaClip.Caption.Text = (clip.Element("Caption").Value).ToString();
                                    mediaClip.VideoUri = (clip.Element("Uri").Value).ToString();
                                    mediaClip.PlaceHolder = (clip.Element("PlaceHolder").Value).ToString();
                                    //Determine the caption that goes under the playback media
                                    mediaClip.CaptionText = (clip.Element("PlayerCaption").Value).ToString();
                                    // Thumb must be present but may be empty, and an empty value
                                    // leaves the default clip image.
                                    if ((clip.Element("Thumb").Value).ToString() != string.Empty)
                                    {
                                        var uri = new Uri((clip.Element("Thumb").Value).ToString(), UriKind.RelativeOrAbsolute);
                                        var source = new BitmapImage(uri);
                                        mediaClip.ClipImage.Source = source;
                                    }
                                    // Only MediaType "HTTP" marks a clip as not a stream, and a
                                    // missing element or any other value counts as a stream.
                                    if (clip.Element("MediaType") != null)
                                        mediaClip.isStream = ((clip.Element("MediaType").Value).ToString() == "HTTP") ? false : true;
                                    else
                                        mediaClip.isStream = true;

                                    // ClosedCaption and PauseWhenSeeking are optional and true
                                    // only for the exact text "TRUE".
                                    if (clip.Element("ClosedCaption") != null)
                                        mediaClip.isClosedCaption = ((clip.Element("ClosedCaption").Value).ToString() == "TRUE") ? true : false;
                                    else
                                        mediaClip.isClosedCaption = false;

                                    if (clip.Element("PauseWhenSeeking") != null)
                                        mediaClip.PauseWhenSeeking = ((clip.Element("PauseWhenSeeking").Value).ToString() == "TRUE") ? true : false;
                                    else
                                        mediaClip.PauseWhenSeeking = false;
                                } catch ( Exception e ) {
                                    HtmlPage.Window.Alert("There is a problem with your catalog config file clip items.\rPlease refer to the documentation for proper catalog setup.\r" + e.Message);
                                    return;
                                }
                                // Use an index to make sure the items go in the correct spot in the array of CatalogItemControls

                                Array.Resize(ref myClips, index + 1);
                                myClips[index] = mediaClip;
                                index++;

                                //Determine if we should pre-load a Catalog Item with the chosen video so the
                                //the member can get right to the clip they want from the gallery
                                //and then start browsing along this catalog member member
                                try
                                {
                                    // When the page asked for a particular video, the clip with
                                    // that id is copied into the player's current source,
                                    // placeholder, caption and flags. That clip then plays at
                                    // start-up and is not just listed.
                                    if (CurrentMember.CurrentVideoID != string.Empty)
                                    {
                                        //See If A Video ID Was Found, Check with the Qs Value
                                        if (clip.HasAttributes)
                                        {
                                            var attribute = clip.Attribute("id");

                                            if (CurrentMember.CurrentVideoID == (attribute.Value).ToString())
                                            {
                                                //This is the current item so we turn it's chosen State to True
                                                VideoSource = (mediaClip.VideoUri).ToString();
                                                PlaceHolderSource = mediaClip.PlaceHolder;
                                                CaptionText = mediaClip.CaptionText;
                                                isStream = mediaClip.isStream;
                                                isClosedCaption = mediaClip.isClosedCaption;
                                                PauseWhenSeeking = mediaClip.PauseWhenSeeking;
                                            }
                                        }
                                    }
                                }
                                catch ( Exception e )
                                {
                                    HtmlPage.Window.Alert("There is a problem Loading the selected clip.\rPlease refer to the documentation for proper catalog setup.\r" + e.Message);
                                    return;
                                }

                                // The first kept clip of a catalog supplies the URI from which
                                // that catalog's thumbnail image is taken.
                                if (index == 1)
                                {
                                    firstMediaURI = (mediaClip.VideoUri).ToString();
                                }
                                mediaClip.GetImageFromVideo();
                            }
                        }

                        // Build a catalog item and pass the canvas array for its clips so we can call the custom's
                        // BuildGallery event()
                        CatalogItemControl catalogItem;
                        try
                        {
                            // The catalog control receives the clip array and builds its gallery
                            // from it.
                            catalogItem = new CatalogItemControl(this, myClips);
                            catalogItem.CatalogItemCaption.Text = (item.Element("Caption").Value).ToString();
                            catalogItem.CatalogItemText.Text = (item.Element("Text").Value).ToString();
                            if ((item.Element("Thumb").Value).ToString() != string.Empty)
                            {
                                var uri = new Uri((item.Element("Thumb").Value).ToString(), UriKind.RelativeOrAbsolute);
                                var source = new BitmapImage(uri);
                                catalogItem.CatalogItemImage.Source = source;
                            }
                        }
                        catch (Exception e)
                        {
                            HtmlPage.Window.Alert("There is a problem with your catalog config file catalog items.\rPlease refer to the documentation for proper catalog setup.\r" + e.Message);
                            return;
                        }
                        if (firstMediaURI != string.Empty) catalogItem.GetImageFromVideo(firstMediaURI);

                        if (CatalogItemContainer != null)
                        {
                            //Set the canvas properties
                            if (catalogNumber == 1) catalogItem.BuildGallery();

                            CatalogItemContainer.Children.Add(catalogItem);

                            //Toggle the left/top location of the catalog items
                            if (!toggle)
                            {
                                // A right-hand item closes the row. The next row starts 118 lower,
                                // and the container height is set one row beyond that. For
                                // example, with four catalogs the tops are 8, 8, 126, 126 and the
                                // height reaches 362 before the final adjustment.
                                Canvas.SetLeft(catalogItem, 375);
                                Canvas.SetTop(catalogItem, catalogItemTop);
                                catalogItemTop = catalogItemTop + 118;
                                CatalogItemContainer.Height = catalogItemTop + 118;
                            }
                            else
                            {
                                Canvas.SetLeft(catalogItem, 10);
                                Canvas.SetTop(catalogItem, catalogItemTop);
                            }

                            //Increase the catalog counter
                            catalogNumber++;
                        }

                        //Toggle Flag
                        toggle = !toggle;
                    }
                    // Removes the extra row reserved by the last right-hand item. With four
                    // catalogs, 362 becomes 244.
                    CatalogItemContainer.Height = CatalogItemContainer.Height - 118;
                }
            }
        }

        /// <summary>
        /// Swaps in a caller-supplied MediaLibrary and downloads the same catalog that
        /// GetCatalogXML would choose. wc_OpenReadCompletedCustom decides how it is built.
        /// </summary>
        public void GetCustomLibrary(MediaLibrary customLibrary)
        {
            CustomLibrary = customLibrary;
            HasCustomLibrary = true;

            string uri = string.Empty;

            // When CurrentMember is null, neither branch runs and uri keeps its initial empty
            // value.
            if (CurrentMember != null)
                if (CurrentMember.MemberID != null && CurrentMember.MemberID != string.Empty)
                {
                    uri = GetMemberCatalogUri((CurrentMember.MemberID).ToString());
                }
                else
                {
                    uri = "catalog.xml";
                }

            WebClient wc = new WebClient();
            wc.OpenReadCompleted += wc_OpenReadCompletedCustom;
            wc.OpenReadAsync(new Uri(uri, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// A SharePoint-backed custom library ignores the download result and builds its own
        /// catalog. Otherwise the downloaded XML goes to BuildCatalogCustom.
        /// </summary>
        void wc_OpenReadCompletedCustom(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null && !CustomLibrary.isSharepoint)
            {
                if (!isSharePoint)
                {
                    // The custom library is dropped after a failed download, so the null check
                    // below skips installing it.
                    HtmlPage.Window.Alert("The config file was not found.\n\rPlease check the catalog config file or alert your site administrator.");
                    CustomLibrary = null;
                }
            }
            else
            {
                if (CustomLibrary != null)
                {
                    if (CustomLibrary.isSharepoint)
                    {
                        this.Dispatcher.BeginInvoke(() => CustomLibrary.BuildCatalog());
                    }
                    else
                    {
                        using (System.IO.Stream s = e.Result)
                        {
                            // The XML is parsed before the stream is disposed, and only the
                            // document is handed to the Dispatcher.
                            XDocument catalogXML = XDocument.Load(s);

                            this.Dispatcher.BeginInvoke(() => BuildCatalogCustom(catalogXML));
                        }
                    }

                    // Replaces anything already shown in the media library area with the custom
                    // library control.
                    MediaLibraryContainer.Children.Clear();
                    MediaLibraryContainer.Children.Add(CustomLibrary);
                }
            }
        }
        #endregion

        #region Media Parameters

        /// <summary>
        /// Returns the init parameter's value, or an empty string when the key is absent. Callers
        /// therefore test against string.Empty and never against null.
        /// </summary>
        private string GetParam(string p)
        {
            string s = null;
            MediaParams.TryGetValue(p, out s);

            if (s != null) return s;
            else return string.Empty;
        }

        /// <summary>
        /// Reads start-up settings from the init parameters and the page query string. With
        /// CheckSkin, a missing MediaSkin or a ScaleWidth or ScaleHeight that will not parse shows
        /// an alert and returns early, and the member, video and boolean settings are then left
        /// unset.
        /// </summary>
        private void ProcessParameters(bool CheckSkin)
        {
            string SkinSourceExternal = string.Empty;

            //Determine Construction Parameters
            if (CheckSkin)
                if (GetParam("MediaSkin") != string.Empty)
                {
                    SkinSourceExternal = GetParam("MediaSkin");

                    // The three short names map to skins packaged in the assembly, and any other
                    // value is taken as the skin path as given.
                    switch (SkinSourceExternal)
                    {
                        case "mediaplayercs":
                            SkinSource = "eldevia.silverlight.controls;component/skins/mediaplayercs.xaml";
                            break;

                        case "mediaplayerblue":
                            SkinSource = "eldevia.silverlight.controls;component/skins/mediaplayerblue.xaml";
                            break;

                        case "mediaplayerblog":
                            SkinSource = "eldevia.silverlight.controls;component/skins/mediaplayerblog.xaml";
                            break;

                        default:
                            SkinSource = GetParam("MediaSkin");
                            break;
                    }

                    try
                    {
                        // Double.Parse throws when a parameter is missing (empty string) or not
                        // numeric, and both cases lead to the alert below.
                        ScaleWidth = Double.Parse(GetParam("ScaleWidth"));
                        ScaleHeight = Double.Parse(GetParam("ScaleHeight"));
                    }
                    catch ( Exception e )
                    {
                        HtmlPage.Window.Alert("ScaleWidth or ScaleHeight is not set in the Object Tag! : " + e.Message);
                        return;
                    }
                }
                else
                {
                    HtmlPage.Window.Alert("MediaSkin is not set in the Object Tag!");
                    return;
                }

            var usrPath = string.Empty;
            
            // The page query string wins over the init parameter for UsrPath, so a shared link can
            // override the embedded value.
            if (HtmlPage.Document.QueryString.ContainsKey("UsrPath"))
                usrPath = HtmlPage.Document.QueryString["UsrPath"].ToString();

            //Determine if the usr is coming by email as a special video
            if (usrPath == string.Empty) usrPath = GetParam("UsrPath");

            if (usrPath != string.Empty)
            {
                // A member path taken from the URL or parameters means a visitor who is not logged
                // in, so the private-clip filter in BuildCatalog does not apply.
                CurrentMember.MemberID = usrPath;
                CurrentMember.isLoggedIn = false;
            }
            else
                CurrentMember.MemberID = string.Empty;

            var qsValue = string.Empty;

            // VideoID is resolved the same way: query string first, then the init parameter. The
            // result feeds the preload match in BuildCatalog.
            if (HtmlPage.Document.QueryString.ContainsKey("VideoID"))
                qsValue = HtmlPage.Document.QueryString["VideoID"].ToString();

            if (qsValue == string.Empty)
                qsValue = GetParam("VideoID");

            if (qsValue != string.Empty)
                CurrentMember.CurrentVideoID = qsValue;
            else
                CurrentMember.CurrentVideoID = GetParam("VideoID");

            SetBooleanFromParameters("AutoPlay");
            SetBooleanFromParameters("isClosedCaption");
        }

        /// <summary>
        /// Sets a public property whose name equals the parameter name, found through reflection
        /// and case-sensitive. A missing parameter leaves the property unchanged. bool.Parse
        /// accepts only "true" or "false", ignoring case, and any other value lands in the catch
        /// and shows an alert.
        /// </summary>
        private void SetBooleanFromParameters(string param)
        {
            try
            {
                if (GetParam(param) != string.Empty)
                {
                    Type thisType = this.GetType();
                    // GetProperty returns null if no such public property exists, and the
                    // resulting exception is reported by the same alert.
                    System.Reflection.PropertyInfo theProp = thisType.GetProperty(param);
                    theProp.SetValue(this, bool.Parse(GetParam(param)), null);
                }
            }
            catch (Exception e)
            {
                HtmlPage.Window.Alert(param + " is not set correctly in the Object Tag! It must be 'true' or 'false': " + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Builds HTML for embedding this player elsewhere, or an empty string in trial mode. The
        /// requested width and height set both the plugin size and the ScaleWidth and ScaleHeight
        /// init parameters, so the embedded skin is scaled to the plugin box.
        /// </summary>
        string GetEmbeddedCode( string width, string height )
        {
            //Share embed link, develop method to render a link (chromeless and the like) to share this video
            if (!isTrial)
            {
                string strOutput = string.Empty;
                EmbedParameters emb = new EmbedParameters();

                emb.caption = CaptionText;
                emb.closedcaption = isClosedCaption.ToString();
                if (PlaceHolderSource != null) emb.phsource = (PlaceHolderSource).ToString();
                emb.pluginheight = height;
                emb.pluginwidth = width;
                emb.scaleh = height;
                emb.scalew = width;
                emb.skin = (SkinSource).ToString();
                emb.vidsource = (VideoSource).ToString();
                // The embed points back at the same application package that is running now.
                emb.xapsource = (Application.Current.Host.Source).ToString();
                emb.videoid = CurrentMember.CurrentVideoID;

                // The InitParams value is a comma-separated list of Name=Value pairs in the format
                // ProcessParameters reads back through GetParam, with AutoPlay fixed to false.
                strOutput = "<div id='MediaPlayerCSHost'>" +
                "<object id='ShellHost' data='data:application/x-silverlight-2,' type='application/x-silverlight-2' width='" +
                emb.pluginwidth +
                "' height='" +
                emb.pluginheight + "'>" +
                "<param name='source' value='" + emb.xapsource + "'/>" +
                "<param name='background' value='white' />" +
                "<param name='minRuntimeVersion' value='4.0.50401.0' />" +
                "<param value='true' name='windowless'/>" +
                "<param name='autoUpgrade' value='true' />" +
                "<param name='enablehtmlaccess' value='true' />" +
                "<param name='InitParams' value='MediaSkin=" +
                emb.skin + "," +
                "UsrPath=eldevia," +
                "VideoID=" + emb.videoid + "," +
                "ShowCatalogs=true," +
                "ScaleWidth=" +
                emb.scalew + "," +
                "ScaleHeight=" +
                emb.scaleh + "," +
                "AutoPlay=false," +
                "PauseWhenSeeking=false' />" +
                " <a href='http://go.microsoft.com/fwlink/?LinkID=149156&v=4.0.50401.0' style='text-decoration:none'>" +
                "<img src='http://go.microsoft.com/fwlink/?LinkId=108181' alt='Get Microsoft Silverlight'/>" +
                "</a>" +
                "</object></div>"
                ;

                return strOutput;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the current page address with VideoID and UsrPath set to the current video and
        /// member, for sharing. In trial mode it shows the reminder and returns an empty string.
        /// </summary>
        string GetLinkURI()
        {
            if (!isTrial)
            {
                string newURI = HtmlPage.Document.DocumentUri.ToString();
                int s = newURI.IndexOf("?");
                string uriClean = string.Empty;

                var paramQuery = HtmlPage.Document.QueryString;

                if (s > 0)
                {
                    // The query is rebuilt from the page's query-string dictionary rather than
                    // from the text, so existing parameters are kept and the two keys are replaced
                    // rather than duplicated.
                    uriClean = newURI.Remove(s);

                    if (!paramQuery.ContainsKey("VideoID"))
                    {
                        paramQuery.Add("VideoID", CurrentMember.CurrentVideoID);
                    }
                    else
                    {
                        // Removing before adding replaces an existing value, since Add would not
                        // accept a key that is already present.
                        paramQuery.Remove("VideoID");
                        paramQuery.Add("VideoID", CurrentMember.CurrentVideoID);
                    }

                    if (!paramQuery.ContainsKey("UsrPath"))
                    {
                        paramQuery.Add("UsrPath", CurrentMember.MemberID);
                    }
                    else
                    {
                        paramQuery.Remove("UsrPath");
                        paramQuery.Add("UsrPath", CurrentMember.MemberID);
                    }

                    newURI = uriClean + "?";

                    foreach (var item in paramQuery)
                    {
                        newURI = newURI + item.Key + "=" + item.Value + "&";
                    }

                    // Drops the trailing "&". For example, page "p.html?a=1", video "v7" and
                    // member "m1" give a query holding a=1, VideoID=v7 and UsrPath=m1, in the
                    // dictionary's enumeration order.
                    newURI = newURI.Remove(newURI.Length - 1);
                }
                else
                {
                    // Without a query string the two parameters are simply appended, so "p.html"
                    // becomes "p.html?VideoID=v7&UsrPath=m1".
                    newURI = newURI + "?VideoID=" + CurrentMember.CurrentVideoID + "&UsrPath=" + CurrentMember.MemberID;
                }

                return newURI;
            }
            else
            {
                ShowReminder();
                return string.Empty;
            }
        }

        /// <summary>
        /// Measures the screen by switching to full screen, reading the content size and switching
        /// back. The finally block restores the original state on every path, including the early
        /// (0, 0) return.
        /// </summary>
        private Tuple<int,int> GetMonitorResolution()
        {
            Content content = Application.Current.Host.Content;

            bool fullScreenState = content.IsFullScreen;

            try
            {
                if (!fullScreenState)
                {
                    // Silverlight only lets IsFullScreen turn on during a user-initiated event.
                    // Otherwise the setting does not take effect and the check below returns (0,
                    // 0).
                    content.IsFullScreen = true;
                }

                if (!content.IsFullScreen)
                {
                    // OK, not in fullscreen and cannot enter fullscreen, so there must 
                    // not be any display attached, because of UAC prompt or whatever.
                    return new Tuple<int,int>(0, 0);
                }
                else
                {
                    // Round up to the nearest pixel.
                    int ActualWidth = (int)Math.Round(content.ActualWidth);
                    // Math.Round rounds to the nearest integer, with midpoints going to the even
                    // neighbour, so 1365.5 gives 1366 and 1366.5 also gives 1366.
                    int ActualHeight = (int)Math.Round(content.ActualHeight);

                    return new Tuple<int,int>(ActualWidth, ActualHeight);
                }
            }
            finally
            {
                // The state is changed back only if it differs from the original, so a caller
                // already in full screen stays there.
                if (content.IsFullScreen != fullScreenState)
                {
                    content.IsFullScreen = fullScreenState;
                }
            }
        }
    }
}
