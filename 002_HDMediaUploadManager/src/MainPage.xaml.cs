/*
 * Drives a Silverlight page that copies chosen .wmv and .mp4 clips into isolated storage under a
 * Library/Catalog directory and lists them as ClipView items. It then builds the matching
 * SharePoint document library, catalog folder and PreviewThumbs folder, and sends clips over
 * HttpUpload and thumbnails through the client object model. Server work is a chain of
 * ExecuteQueryAsync calls whose success callbacks hop to the Dispatcher and start the next step.
 * Shared fields carry the chain's state: the names, ListItems, the upload lists and indexes, and
 * the CreateCatalog, CreateNewLibrary, SetAllFileBaseProperties and CreateOnlyStructure flags. An
 * edit panel reorders, renames and recycles catalogs and clips, and startup runs a license check.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.SharePoint.Client;
using Microsoft.Windows;
using System.IO.IsolatedStorage;
using System.IO;
using System.ServiceModel;
using System.Windows.Controls.Primitives;
using eldevia.silverlight.controls;
using eldevia.silverlight.controls.classes;
using HD_Media_Upload_Manager.Controls;

using HD_Media_Upload_Manager.SCServices;

namespace HD_Media_Upload_Manager
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Backing field for canUpload; reading the field has no side effects, unlike assigning the
        /// property.
        /// </summary>
        bool canupload = false;

         
        /// <summary>
        /// Assigning true opens the final YesNoWarning, whose Closed handler yesno_Closed_Upload
        /// either starts UploadVideos or cleans up. OnSearchFolderSucceeded and
        /// OnCreatePreviewFolderSucceeded assign it at the end of the structure chain, so the
        /// confirmation appears once the library and catalog exist. Assigning false only stores the
        /// value. Assigning true again opens a new dialog even if the field is already true.
        /// </summary>
        public bool canUpload
        {
           get
            {
                return canupload;
            }
            set
            {
                canupload = value;
                if (canupload)
                {
                    yesno = new YesNoWarning("You are about to complete the process of creating or adding to this HD Media Center Catalog.\n\nDo you wish to continue?");
                    yesno.Closed += new EventHandler(yesno_Closed_Upload);
                    yesno.Show();
                }
            }
        }
        /// <summary>
        /// Progress dialog created for a run by CreateLibraryCatalog. Many callbacks test it for
        /// null before touching it. Its Unloaded event submits the host page's form.
        /// </summary>
        public UpLoadProgress ShowProgress;

        /// <summary>
        /// Chooses the caption suffix, the per-file size limit in GetFiles (under 3 MB instead of
        /// under 250 MB) and the isTrial value sent with the license check.
        /// </summary>
        bool TrialEdition = true;
        /// <summary>
        /// Sent as the sku value in CheckCurrentLicense.
        /// </summary>
        string SKUKEY = "HDMCLTRIAL";
     
        /// <summary>
        /// Page URL with any trailing slash removed. It is the ClientContext site URL and the
        /// prefix of thumbnail and upload URLs.
        /// </summary>
        public string Domain;
        public string Server;
        /// <summary>
        /// Site path relative to the server, for example /sites/team. GetListItems prefixes it to
        /// the library name to build folder URLs.
        /// </summary>
        public string ServerRelativePath;
        /// <summary>
        /// Library and catalog names from the CreateCatalog dialog. They stay empty until that
        /// dialog is confirmed, and several handlers refuse to run while either one is empty.
        /// </summary>
        public string LibraryName = string.Empty;
        public string CatalogName = string.Empty;
        /// <summary>
        /// Description written to the folder's CatDesc column when a catalog is created or renamed.
        /// </summary>
        string CatalogDesc = string.Empty;
        public string FieldDefXml = string.Empty;
        
        public Site site;
        public Web web;
        string CurrentFileName = string.Empty;
        /// <summary>
        /// Uploaded file name without its extension. OnSetPropertiesSucceeded matches list items by
        /// DisplayName against it.
        /// </summary>
        string CurrentFileDisplayName = string.Empty;
        /// <summary>
        /// Name typed in a rename dialog. It is held here because the rename is applied later, in
        /// an async callback.
        /// </summary>
        string NewDisplayName = string.Empty;
        /// <summary>
        /// Catalog whose clips were last loaded by GetClipsForEditing. Clip rename, reorder and
        /// delete query this folder rather than CatalogName.
        /// </summary>
        string EditCatalogName = string.Empty;
        /// <summary>
        /// Display order of the clip being uploaded. It is copied from its ClipView and written to
        /// Display_x0020_Order.
        /// </summary>
        string DisplayOrder = string.Empty;
        /// <summary>
        /// Isolated storage directory LibraryName\CatalogName, built by Path.Combine in GetFiles
        /// and ClipContainer_Drop. The upload and delete code read clips and thumbnails from it.
        /// </summary>
        public string path;
        /// <summary>
        /// Names of the video and thumbnail in flight. Callbacks that receive no file argument use
        /// them to label progress indicators and messages.
        /// </summary>
        public string CurrentVideoFileUploading;
        public string CurrentImageFileUploading;
        public string CurrentFileSearch;
        List<string> CatalogList = new List<string>();
        /// <summary>
        /// File names waiting for upload. Index is the next entry to send and IndexMax is Length -
        /// 1, so the chain continues while Index &lt;= IndexMax. With three files Max is 2, and the
        /// last send happens at Index 2.
        /// </summary>
        public string[] VideoUploadList;
        public int VideoUploadListIndex;
        public int VideoUploadListIndexMax;
        /// <summary>
        /// Thumbnail counterpart of the video list. It is filled from *.jpg in path and walked the
        /// same way by UploadThumb and its callbacks.
        /// </summary>
        public string[] ImageUploadList;
        public int ImageUploadListIndex;
        public int ImageUploadListIndexMax;
        /// <summary>
        /// When true, OnGetVideoContentTypeSucceeded creates the library. SetContentType and the
        /// Set Library Properties path clear it. OnSetSucceeded and the SetAllFileProperties branch
        /// set it back to true.
        /// </summary>
        bool CreateNewLibrary = true;
        /// <summary>
        /// True for normal runs. btnSetLibraryProperties_Click clears it so that an existing
        /// library gets base properties stamped on its files instead of a new catalog.
        /// GetLibraryFields and OnGetLibraryFieldsSucceeded set it back to true on that path.
        /// </summary>
        bool CreateCatalog = true;
        /// <summary>
        /// Makes OnGetVideoContentTypeSucceeded choose SetAllFileProperties over SetFileProperties;
        /// that callback clears it once used.
        /// </summary>
        bool SetAllFileBaseProperties = false;
        /// <summary>
        /// Set when the catalog dialog asks to build the library and folders without uploading. The
        /// structure chain then ends in CleanupAfterUpload instead of asking to upload.
        /// </summary>
        bool CreateOnlyStructure = false;
        public MediaPlayerCS player;
        
        /// <summary>
        /// User isolated storage for this application; it holds copied clips and thumbnails under
        /// path.
        /// </summary>
        public IsolatedStorageFile store;
        /// <summary>
        /// Stream opened by GetIsolatedThumbNailImage and left open for the caller to read.
        /// </summary>
        public IsolatedStorageFileStream CurrentThumb;

        /// <summary>
        /// Wildcard patterns under path (*.*, *.wmv, *.jpg) passed to store.GetFileNames.
        /// </summary>
        string searchpath;
        string searchpathvideos;
        string searchpathimages;

        /// <summary>
        /// Result of the most recent GetListItems query. The callback passed to that call reads it,
        /// so a newer query replaces what an earlier callback will see.
        /// </summary>
        ListItemCollection ListItems = null;
        
        /// <summary>
        /// Ids of the web content types named Video and Folder, found by
        /// OnGetVideoContentTypeIDSucceeded. contentTypeID is also written to the ContentTypeId of
        /// uploaded items.
        /// </summary>
        ContentTypeId contentTypeID = null;
        ContentTypeId contentfolderTypeID = null;
        /// <summary>
        /// Loaded content types. CreateLibrary adds videoContentType to a new library.
        /// </summary>
        ContentType videoContentType = null;
        ContentType folderContentType = null;

        /// <summary>
        /// Message handed from AsyncError to the parameterless ShowAsyncError through the
        /// Dispatcher.
        /// </summary>
        string ErrorMessage;
        /// <summary>
        /// Parts of the assembly full name, split down to the version number in the constructor.
        /// </summary>
        string[] verparts;
        /// <summary>
        /// Metadata of the clip being uploaded. Upload copies it from the ClipView, and
        /// OnSetPropertiesSucceeded later writes it to the list item.
        /// </summary>
        string Title;
        string KeyWords;
        string Comments;
        Assembly asm;
        /// <summary>
        /// Mirrors the ClipView children of ClipStack. It is used to skip names already shown and
        /// to confirm a clip before deleting it.
        /// </summary>
        List<ClipView> ClipList;
        UpdateStorage upstore;
        CreateCatalog newcatalog;
        GetString getString;
        GetCatalogString getCatalogString;
        Warning warning;
        public YesNoWarning yesno;
        ClipView clip;
        ClipView currentcliploaded;
        Version ver;
        /// <summary>
        /// Shared context for most server calls. Upload sets it to null before an HTTP send, and
        /// SetContentType and UploadThumbs replace it with a new context before queuing further
        /// requests.
        /// </summary>
        ClientContext clientContext;
        public Uri ServerPath;

        /// <summary>
        /// Sender for clip bytes. Upload creates one per file, and it is cleared once the run moves
        /// past the video sends.
        /// </summary>
        Classes.HttpUpload httpUpload;

        /// <summary>
        /// True while an item is being dragged from either edit list; while it is set, the other
        /// list refuses drops.
        /// </summary>
        bool isDragging;
        /// <summary>
        /// Quick launch choice passed to CreateAssetLibrary and applied by CreateLibrary.
        /// </summary>
        bool OnQuickLaunch;
        /// <summary>
        /// Makes OnBeforeUnload return a warning text, so the browser asks before the page is left.
        /// It is set when clips are added or an upload starts, and cleared by CleanupAfterUpload.
        /// </summary>
        public bool IsDirty = false;

        /// <summary>
        /// Results loaded by SearchLibrary, GetVideoContentTypeID and GetExistingLibrary, and read
        /// by their success callbacks.
        /// </summary>
        ListCollection LibraryList;
        List BaseAssetList;
        ContentTypeCollection contentTypes;
        FieldCollection BaseAssetFields;
        /// <summary>
        /// Set when the page URL points at a SharePoint Online host. UploadVideos then skips the
        /// HTTP video send and goes straight to the thumbnails, and the second progress spinner is
        /// not started.
        /// </summary>
        public bool isSharePointOnline = false;
        /// <summary>
        /// Signed-in user loaded by GetUserName; its LoginName goes to the license check.
        /// </summary>
        User CurrentUser;

       

        public MainPage()
        {
           InitializeComponent();
          
            // Starts with an empty player; SetMediaElement replaces it when a clip is chosen.
            player = new MediaPlayerCS(MediaPlayerSkin.MediaplayerCSRaw, true, true, 720, 400, true);
            MediaPlayer.Children.Clear();
            this.MediaPlayer.Children.Add(this.player);
            store = IsolatedStorageFile.GetUserStoreForApplication();
            // Deletes the whole store so a session begins with no leftover clips. A removed store
            // object can no longer be used, so a fresh one is requested.
            store.Remove();
            store = null;
            store = IsolatedStorageFile.GetUserStoreForApplication();
            ClipList = new List<ClipView>();
           this.ClipStack.Children.Clear();
            asm = System.Reflection.Assembly.GetExecutingAssembly();
            verparts = asm.FullName.Split(',');
            verparts = verparts[1].Split('=');
            ver = new Version(verparts[1]);
            // Full editions show the assembly version after the caption; trial builds show Trial
            // Edition instead.
            if (!TrialEdition)
                this.txtCaption.Text = this.txtCaption.Text + "  " + ver.ToString();
            else
                this.txtCaption.Text = this.txtCaption.Text + "  Trial Edition";

            // These text blocks act as buttons through their mouse-down handlers.
            this.txtSelect.MouseLeftButtonDown += new MouseButtonEventHandler(txtSelect_MouseLeftButtonDown);
            this.txtUpdateStorage.MouseLeftButtonDown += new MouseButtonEventHandler(txtUpdateStorage_MouseLeftButtonDown);
            this.txtOpenCatalog.MouseLeftButtonDown += new MouseButtonEventHandler(txtOpenCatalog_MouseLeftButtonDown);
            this.txtUpload.MouseLeftButtonDown += new MouseButtonEventHandler(txtUpload_MouseLeftButtonDown);
            this.txtEditCatalog.MouseLeftButtonDown += new MouseButtonEventHandler(txtEditCatalog_MouseLeftButtonDown);

            this.ClipContainer.Drop += new System.Windows.DragEventHandler(ClipContainer_Drop);
            this.btnCancelEdit.Click += new RoutedEventHandler(btnCancelEdit_Click);
            this.btnSaveCurrentFolders.Click += new RoutedEventHandler(btnSaveCurrentFolders_Click);
            this.btnSaveCurrent.Click += new RoutedEventHandler(btnSaveCurrent_Click);
            this.btnDeleteClip.Click += new RoutedEventHandler(btnDeleteClip_Click);
            this.btnRenameClip.Click += new RoutedEventHandler(btnRenameClip_Click);
            this.btnDeleteCatalog.Click += new RoutedEventHandler(btnDeleteCatalog_Click);
            this.btnRenameCatalog.Click += new RoutedEventHandler(btnRenameCatalog_Click);
            this.btnRefresh.Click += new RoutedEventHandler(btnRefresh_Click);
            this.btnSetLibraryProperties.Click += new RoutedEventHandler(btnSetLibraryProperties_Click);

            // The drag handlers on the two edit lists keep one list from accepting drops while the
            // other one is the drag source.
            this.lstGalleryTarget.ItemDroppedOnSource += new Microsoft.Windows.DragEventHandler(lstGalleryTarget_ItemDroppedOnSource);
            this.lstGalleryTarget.ItemDragStarting += new EventHandler<ItemDragEventArgs>(lstGalleryTarget_ItemDragStarting);
            this.lstGalleryTarget.ItemDroppedOnTarget += new EventHandler<ItemDragEventArgs>(lstGalleryTarget_ItemDroppedOnTarget);

            this.lstCatalogTarget.ItemDroppedOnSource += new Microsoft.Windows.DragEventHandler(lstCatalogTarget_ItemDroppedOnSource);
            this.lstCatalogTarget.ItemDragStarting += new EventHandler<ItemDragEventArgs>(lstCatalogTarget_ItemDragStarting);
            this.lstCatalogTarget.ItemDroppedOnTarget += new EventHandler<ItemDragEventArgs>(lstCatalogTarget_ItemDroppedOnTarget);

            this.lstCatalogs.SelectionMode = SelectionMode.Single;
            this.lstCatalogs.SelectionChanged += new SelectionChangedEventHandler(lstCatalogs_SelectionChanged);

            Server = new Uri(ApplicationContext.Current.Url).Authority;

            if (ApplicationContext.Current.Url.Contains("http://"))
                this.Server = "http://" + this.Server;
            if (ApplicationContext.Current.Url.Contains("https://"))
                this.Server = "https://" + this.Server;

            // The trailing slash is removed so that later concatenations such as Domain + "/" +
            // LibraryName yield a single slash.
            Domain = ApplicationContext.Current.Url;
            Domain = Domain.TrimEnd('/');

            if (Domain.Contains("sharepoint.com"))
                isSharePointOnline = true;
          
            ServerRelativePath = Domain;
            ServerRelativePath = ServerRelativePath.Replace(Server, string.Empty);
            ServerRelativePath = ServerRelativePath.TrimEnd('/');
            // Context for the site at Domain, shared by the async chains below.
            clientContext = new ClientContext(Domain);


            // Starts the async chain GetUserName, then OnGetUserNameSucceeded, then
            // CheckCurrentLicense.
            GetUserName();
            // Hooks the browser's beforeunload event to OnBeforeUnload.
            this.RegisterOnBeforeUnload();
        }
    
       /// <summary>
       /// Does nothing while the edit panel is already visible. With a library chosen, it clears
       /// the clip list, asks the server for that library's catalogs (OnGetLibraryCatalogsSucceeded
       /// fills the list later) and plays the ShowEdit storyboard.
       /// </summary>
       private void txtEditCatalog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.EditArea.Visibility == Visibility.Visible)
                return;

           this.lstGallery.Items.Clear();
     
           if (!LibraryName.Equals(string.Empty))
           {
               
               GetCatalogsForEditing(LibraryName);
               this.ShowEdit.Begin();
           }
           else
           {
               ShowWarning("No Library is selected. Please use the Add Catalog button to indicate the Library you want to edit.");
               this.txtEditCatalog.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
           }
        }

       /// <summary>
       /// Shows the busy spinner and starts SetFolderDisplayOrder. OnSetFoldersSucceeded hides the
       /// spinner after the new orders are saved.
       /// </summary>
       private void btnSaveCurrentFolders_Click(object sender, RoutedEventArgs e)
        {
            this.Buffering2.Visibility = Visibility.Visible;
            this.Spin2.Begin();

            SetFolderDisplayOrder();
          
        }

       /// <summary>
       /// Same as the folder save, but for the clips of EditCatalogName; OnSetSingleSucceeded hides
       /// the spinner.
       /// </summary>
       private void btnSaveCurrent_Click(object sender, RoutedEventArgs e)
        {

            this.Buffering2.Visibility = Visibility.Visible;
            this.Spin2.Begin();

            SetFileDisplayOrder();
            
        }
   
       /// <summary>
       /// Closes the edit panel. A reordered list is written only by the save buttons, so closing
       /// writes nothing.
       /// </summary>
       private void btnCancelEdit_Click(object sender, RoutedEventArgs e)
        {
            this.HideEdit.Begin();
        }
     
       /// <summary>
       /// Lists catalog folders by Display_x0020_Order. It first finds the highest order, then for
       /// i from 1 to that maximum adds folders whose order equals i, then adds folders with order
       /// 0 at the end. Folders with no order or a negative order are not listed. Example: A=2,
       /// B=0, C=1 and D unset give C, A, B. Equal orders keep collection order. Convert.ToInt16
       /// throws on non-numeric text or on values above 32767.
       /// </summary>
       private void PopulateCatalogsList(ListItemCollection cataloglist)
       {
           this.lstCatalogs.Items.Clear();

           int result = 0;
           foreach (ListItem listItem in cataloglist)
           {
               // Skips an item named PreviewThumbs so the thumbnail folder is not offered as a
               // catalog.
               if (!listItem.DisplayName.Equals("PreviewThumbs"))
               {
                   if (listItem["Display_x0020_Order"] != null)
                       if (Convert.ToInt16(listItem["Display_x0020_Order"].ToString()) > result)
                           result = Convert.ToInt16(listItem["Display_x0020_Order"].ToString());
               }
           }


           // Scans the whole collection once per order value, so the work grows with the maximum
           // order times the item count.
           for (int i = 1; i <= result; i++)
           {
               foreach (ListItem listItem in cataloglist)
               {
                   if (!listItem.DisplayName.Equals("PreviewThumbs"))
                   {
                       if (listItem["Display_x0020_Order"] != null)
                           if (Convert.ToInt16(listItem["Display_x0020_Order"].ToString()) == i)
                               this.lstCatalogs.Items.Add(listItem.DisplayName.ToString());
                   }
               }

           }
           foreach (ListItem listItem in cataloglist)       //place any catalogs that are actually set to 0 last
           {
               if (!listItem.DisplayName.Equals("PreviewThumbs"))
               {
                   if (listItem["Display_x0020_Order"] != null)
                       if (Convert.ToInt16(listItem["Display_x0020_Order"].ToString()) == 0)
                           this.lstCatalogs.Items.Add(listItem.DisplayName.ToString());
               }
           }

       }

       /// <summary>
       /// When the list is cleared this fires with a null value, which is skipped; otherwise it
       /// loads the chosen catalog's clips into lstGallery.
       /// </summary>
       private void lstCatalogs_SelectionChanged(object sender, SelectionChangedEventArgs e)
       {
           if (this.lstCatalogs.SelectedValue!= null)
                    GetClipsForEditing(LibraryName, this.lstCatalogs.SelectedValue.ToString());
       }
       
       /// <summary>
       /// Same ordering as PopulateCatalogsList, restricted to items whose FileRef ends in .wmv or
       /// .mp4. The extension is compared case-sensitively, so .WMV is left out. It lists Title
       /// rather than DisplayName and skips items without a Title. Example: clips X=1, Y=0 and Z=1
       /// give X, Z, Y.
       /// </summary>
       private void PopulateGallerysList(ListItemCollection gallerylist)
       {
           this.lstGallery.Items.Clear();

           int result=0;
           foreach (ListItem listItem in gallerylist)
           {
               if (!listItem.DisplayName.Equals("PreviewThumbs"))
               {
                   if ((Path.GetExtension(listItem["FileRef"].ToString()).Equals(".wmv")) || (Path.GetExtension(listItem["FileRef"].ToString()).Equals(".mp4")))
                   {
                       if (listItem["Display_x0020_Order"] != null)
                           if (Convert.ToInt16(listItem["Display_x0020_Order"].ToString()) > result)
                               result = Convert.ToInt16(listItem["Display_x0020_Order"].ToString());
                   }
               }
           }


           for (int i = 1; i <= result; i++)
           {
               foreach (ListItem listItem in gallerylist)
               {
                   if (!listItem.DisplayName.Equals("PreviewThumbs"))
                   {
                       if ((Path.GetExtension(listItem["FileRef"].ToString()).Equals(".wmv")) || (Path.GetExtension(listItem["FileRef"].ToString()).Equals(".mp4")))
                       {
                           if (listItem["Display_x0020_Order"] != null)
                               if (Convert.ToInt16(listItem["Display_x0020_Order"].ToString()) == i)
                                   if (listItem["Title"] != null)
                                       this.lstGallery.Items.Add(listItem["Title"].ToString());
                       }
                   }
               }

           }


           foreach (ListItem listItem in gallerylist)       //place any Clips that are actually set to 0 last
           {
               if (!listItem.DisplayName.Equals("PreviewThumbs"))
               {
                   if ((Path.GetExtension(listItem["FileRef"].ToString()).Equals(".wmv")) || (Path.GetExtension(listItem["FileRef"].ToString()).Equals(".mp4")))
                   {
                       if (listItem["Display_x0020_Order"] != null)
                           if (Convert.ToInt16(listItem["Display_x0020_Order"].ToString()) == 0)
                               if (listItem["Title"] != null)
                                   this.lstGallery.Items.Add(listItem["Title"].ToString());
                   }
               }
           }

       }

       /// <summary>
       /// Rename needs a selected catalog; the dialog's Closed handler does the work.
       /// </summary>
       private void btnRenameCatalog_Click(object sender, RoutedEventArgs e)
       {
           if (this.lstCatalogs.SelectedValue != null)
           {
               getCatalogString = new GetCatalogString();
               getCatalogString.Closed += new EventHandler(getCatalogString_Closed_Folder);
               getCatalogString.Show();
           }
           else
           {
               ShowWarning("Please select a Catalog to rename.");
           }
      }

       /// <summary>
       /// Keeps the new name and description in fields, because the callback of
       /// SetFolderDisplayName reads them after the query returns. An empty name shows a warning
       /// and sends nothing; the description may be empty.
       /// </summary>
       private void getCatalogString_Closed_Folder(object sender, EventArgs e)
       {
           if (getCatalogString.DialogResult.Value)
           {
               NewDisplayName = getCatalogString.txtName.Text.ToString();
               CatalogDesc = getCatalogString.txtDesc.Text.Trim();

               if (!NewDisplayName.Equals(string.Empty))
               {
                   this.Buffering2.Visibility = Visibility.Visible;
                   this.Spin2.Begin();

                   SetFolderDisplayName();
               }
               else
                   ShowWarning("No new name was specified");
           }
       }

       /// <summary>
       /// Queries the library's folders; OnSetDeleteFolderSucceeded then recycles the first one
       /// whose DisplayName equals the selected catalog.
       /// </summary>
       private void btnDeleteCatalog_Click(object sender, RoutedEventArgs e)
       {
           if (this.lstCatalogs.SelectedValue != null)
           {
               this.Buffering2.Visibility = Visibility.Visible;
               this.Spin2.Begin();

               DeleteFolder();
           }
           else
           {
               ShowWarning("Please select a catalog to delete.");
           }
       }

       private void btnRenameClip_Click(object sender, RoutedEventArgs e)
       {
           if (this.lstGallery.SelectedValue != null)
           {
               getString = new GetString();
               getString.Closed += new EventHandler(getString_Closed_File);
               getString.Show();
           }
           else
           {
               ShowWarning("Please select a video clip to rename.");
           }
       }
      
       /// <summary>
       /// Stores the new clip title for OnSetFileDisplayNameSucceeded; an empty name is refused
       /// with a warning.
       /// </summary>
       private void getString_Closed_File(object sender, EventArgs e)
       {
           if (getString.DialogResult.Value)
           {
               NewDisplayName = getString.txtName.Text.ToString();
               if (!NewDisplayName.Equals(string.Empty))
               {
                   this.Buffering2.Visibility = Visibility.Visible;
                   this.Spin2.Begin();

                   SetFileDisplayName();
               }
               else
                   ShowWarning("No new name was specified");
           }
       }

       /// <summary>
       /// Queries the items of EditCatalogName; OnSetDeleteFileSucceeded then recycles the first
       /// one whose Title equals the selected clip.
       /// </summary>
       private void btnDeleteClip_Click(object sender, RoutedEventArgs e)
       {
           if (this.lstGallery.SelectedValue != null)
           {
               this.Buffering2.Visibility = Visibility.Visible;
               this.Spin2.Begin();

               DeleteFile();
           }
           else
           {
               ShowWarning("Please select a clip to delete.");
           }
       }
       /// <summary>
       /// Clears the clips because they belong to a catalog selection that the reload replaces.
       /// </summary>
       private void btnRefresh_Click(object sender, RoutedEventArgs e)
       {
           this.lstGallery.Items.Clear();
           GetCatalogsForEditing(LibraryName);
       }

       /// <summary>
       /// Reuses the library search chain with CreateCatalog false. The steps are SearchLibrary,
       /// GetExistingLibrary, GetLibraryFields (adding missing columns), then GetVideoContentTypeID
       /// with SetAllFileBaseProperties set. OnGetVideoContentTypeSucceeded then runs
       /// SetAllFileProperties, and OnSetAllSucceeded reports completion. If the library does not
       /// exist, OnSearchLibrarySucceeded shows a warning instead.
       /// </summary>
       private void btnSetLibraryProperties_Click(object sender, RoutedEventArgs e)
       {

           if ((!LibraryName.Equals(string.Empty)) && (!CatalogName.Equals(string.Empty)))
           {
               this.Buffering2.Visibility = Visibility.Visible;
               this.Spin2.Begin();

               CreateCatalog = false;
               SearchLibrary(LibraryName);
           }
           else
               ShowWarning("/Library/Catalog is not selected. Please use the Add Catalog button to indicate the Library and Catalog you want to edit.");
       }

       /// <summary>
       /// The first drag start wins: the gallery stops accepting drops, so a catalog cannot be
       /// dropped among the clips.
       /// </summary>
       private void lstCatalogTarget_ItemDragStarting(object sender, ItemDragEventArgs e)
       {
           if (!this.isDragging)
           {
               this.isDragging = true;
               this.lstGalleryTarget.AllowDrop = false;
           }
       }

       /// <summary>
       /// Either drop outcome ends the drag and lets the gallery accept drops again.
       /// </summary>
       private void lstCatalogTarget_ItemDroppedOnSource(object sender, Microsoft.Windows.DragEventArgs e)
       {
           this.isDragging = false;
           this.lstGalleryTarget.AllowDrop = true;
       }

       private void lstCatalogTarget_ItemDroppedOnTarget(object sender, ItemDragEventArgs e)
       {
           this.isDragging = false;
           this.lstGalleryTarget.AllowDrop = true;
       }

       private void lstGalleryTarget_ItemDroppedOnSource(object sender, Microsoft.Windows.DragEventArgs e)
       {
           this.isDragging = false;
           this.lstCatalogTarget.AllowDrop = true;
           
       }

       /// <summary>
       /// Mirror of the catalog handlers: while a clip is dragged, the catalog list refuses drops.
       /// </summary>
       private void lstGalleryTarget_ItemDragStarting(object sender, ItemDragEventArgs e)
       {
           if (!this.isDragging)
           {
               this.isDragging = true;
               this.lstCatalogTarget.AllowDrop = false;
           }
       }

       private void lstGalleryTarget_ItemDroppedOnTarget(object sender, ItemDragEventArgs e)
       {
           this.isDragging = false;
           this.lstCatalogTarget.AllowDrop= true;

       }
      
       /// <summary>
       /// Opens the library/catalog dialog; its Closed handler stores the names.
       /// </summary>
       private void txtOpenCatalog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
       {
           if (this.EditArea.Visibility == Visibility.Visible)
               return;

           this.txtGetStartedMessage.Visibility = Visibility.Collapsed;

           newcatalog = new CreateCatalog(this.isSharePointOnline);
           newcatalog.Closed += new EventHandler(newcatalog_Closed);
           newcatalog.Show();          
       }

       /// <summary>
       /// Accepting the dialog records LibraryName, CatalogName and CatalogDesc for later selects
       /// and uploads. CreateLibraryCatalog starts at once only when Create Only is checked and No
       /// Create is not. In that case CreateOnlyStructure is set, so the chain stops after the
       /// folders exist.
       /// </summary>
       void newcatalog_Closed(object sender, EventArgs e)
       {
           if (newcatalog.DialogResult.Value)
           {
               CatalogName = newcatalog.edtCatalogName.Text.Trim();
               CatalogDesc = newcatalog.edtCatalogDesc.Text.ToString();
               LibraryName = newcatalog.edtLibraryName.Text.Trim();

               // Shows the target path. A longer path keeps its last 50 characters behind a /...
               // prefix, so a 60-character path is shown as 54 characters.
               txtCatalog.Text = "/" + LibraryName + "/" + CatalogName;
               if (txtCatalog.Text.Length > 50)
                   txtCatalog.Text ="/..." + txtCatalog.Text.Substring(txtCatalog.Text.Length - 50, 50);
                  
               this.txtOpenCatalog.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));

               if ((!LibraryName.Equals(string.Empty)) && (!CatalogName.Equals(string.Empty)))
               {
                   if (newcatalog.chkCreateOnly.IsChecked.Value)
                   {
                       if (!newcatalog.chkNoCreate.IsChecked.Value)
                       {
                           CreateOnlyStructure = true;
                           CreateLibraryCatalog();
                       }
                   }
               }
               else
                   ShowWarning("/Library/Catalog is not selected. Please use the Add Catalog button to indicate the Library and Catalog you want to edit.");
           }
           
       }

       void upstore_Closed(object sender, EventArgs e)
       {
           this.txtUpdateStorage.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
       }
      
       /// <summary>
       /// Opens the storage dialog unless the edit panel is up.
       /// </summary>
       private void txtUpdateStorage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
       {
           if (this.EditArea.Visibility == Visibility.Visible)
               return;

           upstore = new UpdateStorage();
           upstore.Closed += new EventHandler(upstore_Closed);
           upstore.Show();
       
       }
       
       /// <summary>
       /// Both visibility changes are queued on the Dispatcher, so they run in order after this
       /// handler, including GetFiles, returns.
       /// </summary>
       private void txtSelect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.EditArea.Visibility == Visibility.Visible)
                return;

            Dispatcher.BeginInvoke(() =>
            {
                this.Buffering.Visibility = Visibility.Visible;
            });
            GetFiles();
            Dispatcher.BeginInvoke(() =>
            {
                this.Buffering.Visibility = Visibility.Collapsed;
            });
            this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
        }

       /// <summary>
       /// Starts the full chain. Once the library and catalog exist, canUpload is set, and the
       /// confirmation dialog decides whether UploadVideos runs.
       /// </summary>
       private void txtUpload_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
       {
           if (this.EditArea.Visibility == Visibility.Visible)
               return;

           CreateLibraryCatalog( );

       }

       /// <summary>
       /// Takes a clip's name: the ClipView with that name is marked selected, and every other one
       /// is deselected and has its image selection cleared.
       /// </summary>
       public void SetSelected(String clipname)
        {
            foreach (ClipView c in this.ClipList)
            {
                if (c.ClipViewName == clipname)
                    c.isSelected = true;
                else
                {
                    c.isSelected = false;
                    c.DeSelectImages();                
                }
            }

        }
        /// <summary>
        /// Builds a fresh player for the chosen clip instead of reusing the old one. The player is
        /// set to scrub and to pause while seeking, and it plays from the ClipView's isolated
        /// storage stream. The clip is remembered so DeleteFile can unload the player before
        /// removing it.
        /// </summary>
        public void SetMediaElement(ClipView view)
        {
            this.currentcliploaded = view;

            this.MediaPlayer.Children.Clear();
            player = null;
            player = new MediaPlayerCS(MediaPlayerSkin.MediaplayerCSRaw, true, true, 720, 400, true);
            player.PauseWhenSeeking = true;
            player.isScrubbable = true;
            player.SetPlayerType(PlayerTypes.StandardME);
            player.CaptionText = view.ClipViewName.ToString();
            player.VideoWindow.SetSource(view.isfCurrentVideo);
            this.MediaPlayer.Children.Add(this.player);
        }

        /// <summary>
        /// Writes stream to FileName at the store root in 4 KB blocks, then moves it into path. An
        /// existing copy in path is deleted first, because MoveFile cannot overwrite. The stream is
        /// rewound first, so a stream that was just written is copied from its start. Failures show
        /// a warning and reset the select link and spinners.
        /// </summary>
        public void CreateIsolatedThumbNailImage(string FileName, MemoryStream stream)
        {
            try
            {
                if (store.FileExists(Path.Combine(path, FileName)))
                {
                    store.DeleteFile(Path.Combine(path, FileName));
                }
                if (!store.FileExists(Path.Combine(path, FileName)))
                {
                    stream.Position = 0;
                    using (IsolatedStorageFileStream thumbStream = store.CreateFile(FileName))
                    {
                        while (true)
                        {
                            byte[] buffer = new byte[4096];
                            int bytesRead = stream.Read(buffer, 0, buffer.Length);
                            if (bytesRead > 0)
                            {
                                thumbStream.Write(buffer, 0, bytesRead);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    store.MoveFile(FileName, Path.Combine(path, FileName));
                }
            }
            catch (IsolatedStorageException ex)
            {
                ProcessISOException(ex, "CreateIsolatedThumbnailImage");
                this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                this.Buffering.Visibility = Visibility.Collapsed;
                this.Spin.Stop();
            }
            catch (Exception e)
            {
                warning = new Controls.Warning(e.Message);
                warning.Show();
                this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                this.Buffering.Visibility = Visibility.Collapsed;
                this.Spin.Stop();
            }

        }

        /// <summary>
        /// Opens the thumbnail from path and keeps the stream in CurrentThumb, leaving disposal to
        /// the caller. A failed open shows a warning, resets the select UI and returns false.
        /// </summary>
        public bool GetIsolatedThumbNailImage(String FileName)
        {
            try
            {
                CurrentThumb = store.OpenFile(Path.Combine(path, FileName), FileMode.Open);
            }
            catch (IsolatedStorageException ex)
            {
                ProcessISOException(ex, "GetIsolatedThumbnailImage");

                this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
               this.Buffering.Visibility = Visibility.Collapsed;
               this.Spin.Stop();

               return false;
           }
            catch (Exception e)
            {
                warning = new Controls.Warning(e.Message);
                warning.Show();
                this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                this.Buffering.Visibility = Visibility.Collapsed;
                this.Spin.Stop();

                return false;
            }

            return (CurrentThumb != null);

        }
        
        /// <summary>
        /// Picks the advice by matching the exact exception message text. Only the free-space
        /// message gets storage advice; any other text, including localized messages, falls to the
        /// default. The warning is shown in every case.
        /// </summary>
        private void ProcessISOException(IsolatedStorageException ex, string sender)
        {
            switch (ex.Message)
            {
                case "Unable to delete the file.":
                    warning = new Controls.Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "The store has been removed.":
                    warning = new Controls.Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "Isolated storage is disabled.":
                    warning = new Controls.Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "Store must be open for this operation.":
                    warning = new Controls.Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "Operation not permitted on IsolatedStorageFileStream.":
                    warning = new Controls.Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "There is not enough free space to perform the operation.":
                    warning = new Controls.Warning(sender + ": " + ex.Message + " - You may not have enough storage allocated for this operation. Please use the Add Storage button to make sure you have enough allocated disk space to edit these videos.");
                    break;
                default:
                    warning = new Controls.Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
            }

            warning.Show();
        }
        /// <summary>
        /// Needs both names, and otherwise warns and returns. A picked file not already in path is
        /// copied to the store root and moved into path if it is under the size limit. Then every
        /// non-.jpg file in path not yet in ClipList becomes a ClipView. Files already in path are
        /// not copied again.
        /// </summary>
        private void GetFiles()
        {
            // TooBig stays true when the copy was written and the file should be moved into path;
            // the over-limit branches set it to false.
            bool TooBig = true;

            if ((this.CatalogName == string.Empty) || (this.LibraryName == string.Empty))
            {
                warning = new Controls.Warning("You must name a library and catalog destination. Please use the create catalog button first.");
                warning.Show();
                this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
            }
            else
            {
                // path is Library\Catalog; the patterns below search it for all files, for
                // thumbnails and for .wmv clips.
                path = Path.Combine(this.LibraryName, this.CatalogName);
                searchpath = Path.Combine(path, "*.*");
                searchpathimages = Path.Combine(path, "*.jpg");
                searchpathvideos = Path.Combine(path, "*.wmv");

                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.Filter = "Windows Media Files (*.wmv)|*.wmv |HD Media Files (*.mp4)|*.mp4";
                openDialog.Multiselect = true;

                bool? dialogResult = openDialog.ShowDialog();
                if (dialogResult != null && dialogResult.Value)
                {

                    try
                    {
                        // Creates the library directory before the nested catalog directory inside
                        // it.
                        if (!store.DirectoryExists(LibraryName))
                                store.CreateDirectory(LibraryName);
                        if (!store.DirectoryExists(path))
                            store.CreateDirectory(path);

                        foreach (FileInfo fileInfo in openDialog.Files)
                        {
                            if (!store.FileExists(Path.Combine(path, fileInfo.Name)))
                            {
                                TooBig = true;
                                using (Stream fileStream = fileInfo.OpenRead())
                                {
                                    if (!TrialEdition)
                                    {
                                        // Full limit: 262144000 bytes is 250 × 1024 × 1024. The
                                        // test is strict, so a file of exactly that size is
                                        // rejected.
                                        if (fileStream.Length < 262144000)
                                        {
                                            using (IsolatedStorageFileStream stream = store.CreateFile(fileInfo.Name))
                                            {
                                                while (true)
                                                {
                                                    // Copies in 100001-byte chunks until Read returns 0.
                                                    byte[] buffer = new byte[100000 + 1];
                                                    int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                                                    if (bytesRead > 0)
                                                        stream.Write(buffer, 0, bytesRead);
                                                    else
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            TooBig = false;
                                            warning = new Controls.Warning("The file " + fileInfo.Name.ToString() + " is too large. Files for editing must be 250 Megabytes or less.");
                                            warning.Show();
                                        }
                                    }
                                    else
                                    {
                                        if (TrialEdition == true)
                                        {
                                            // Trial limit: 3145728 bytes is 3 × 1024 × 1024, again
                                            // with a strict test.
                                            if (fileStream.Length < 3145728)
                                            {
                                                using (IsolatedStorageFileStream stream = store.CreateFile(fileInfo.Name))
                                                {
                                                    while (true)
                                                    {
                                                        byte[] buffer = new byte[100000 + 1];
                                                        int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                                                        if (bytesRead > 0)
                                                            stream.Write(buffer, 0, bytesRead);
                                                        else
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                TooBig = false;
                                                warning = new Controls.Warning("The file " + fileInfo.Name.ToString() + " is too large. Trial Edition clips must be less than 3 Megabytes. Go to vendor.example to purchase the full version with 250 Megabyte support.");
                                                warning.Show();
                                            }
                                        }
                                    }
                                }
                                // Only files that were written are moved from the store root into
                                // path.
                                if (TooBig)
                                    store.MoveFile(fileInfo.Name, Path.Combine(path, fileInfo.Name));
                            }
                        }
                        // Lists everything in path, including files added by earlier selections or
                        // drops in this session.
                        string[] fileNames = store.GetFileNames(searchpath);

                        foreach (string name in fileNames)
                        {
                            bool NotPresent = true;
                            foreach (ClipView c in ClipList)
                            {
                                if (c.ClipViewName.Equals(name))
                                    NotPresent = false;
                            }
                            if (NotPresent)
                            {
                                // Thumbnails share the directory with clips, so .jpg files are
                                // left out of the clip list.
                                if (!Path.GetExtension(name).Equals(".jpg"))
                                {
                                    // The ClipView receives an open stream on the clip file, and
                                    // the stack grows by 100 units per clip to fit it.
                                    clip = new ClipView(this, name, store.OpenFile(Path.Combine(path, name), FileMode.Open));
                                    this.ClipStack.Children.Add(clip);
                                    ClipList.Add(clip);
                                    this.ClipStack.Height = this.ClipStack.Height + 100;
                                }
                            }
                        }
                        // Marks unsaved work so that closing the browser prompts.
                        this.IsDirty = true;
                    }
                    catch (IsolatedStorageException ex)
                    {
                        ProcessISOException(ex, "Select Files");
                        this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                        this.Buffering.Visibility = Visibility.Collapsed;
                        this.Spin.Stop();
                    }
                    catch (Exception ex)
                    {
                        warning = new Controls.Warning(ex.Message);
                        warning.Show();
                        this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                        this.Buffering.Visibility = Visibility.Collapsed;
                        this.Spin.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// If this clip is playing, a new empty player replaces the current one first. The clip is
        /// removed from the stack and the list, and its file is deleted, only when a ClipView with
        /// the same name is in ClipList. The stack then shrinks by the same 100 units added on
        /// insert.
        /// </summary>
        public void DeleteFile(ClipView view)
        {
            if (view.Equals(currentcliploaded))
            {
                this.MediaPlayer.Children.Clear();
                player = null;
                player = new MediaPlayerCS(MediaPlayerSkin.MediaplayerCSRaw, true, true, 720, 400, true);
                this.MediaPlayer.Children.Add(this.player);
                currentcliploaded = null;
            }
         
            Boolean isPresent = true;
            string[] fileNames = store.GetFileNames(searchpath);
            isPresent = false;
            foreach (ClipView c in ClipList)
            {
                if (c.ClipViewName.Equals(view.ClipViewName))
                    isPresent = true;
            }
            if (isPresent)
            {
                this.ClipStack.Children.Remove(view);
                ClipList.Remove(view);
                this.ClipStack.Height = this.ClipStack.Height - 100;
                 store.DeleteFile(Path.Combine(path, view.ClipViewName));
            }
       }

        /// <summary>
        /// Handles files dropped on the clip area with the same copy-to-root, move-into-path and
        /// listing steps as GetFiles; no size test is applied here.
        /// </summary>
        private void ClipContainer_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data != null)
            {
                FileInfo[] files = e.Data.GetData(DataFormats.FileDrop) as FileInfo[];
                // Rebuilds path from the current names, because a drop may come before the file
                // dialog is ever used.
                path = Path.Combine(this.LibraryName, this.CatalogName);
                searchpath = Path.Combine(path, "*.*");
                try
                {
                   if (!store.DirectoryExists(LibraryName))
                        store.CreateDirectory(LibraryName);
                    if (!store.DirectoryExists(path))
                        store.CreateDirectory(path);

                    foreach (FileInfo fileInfo in files)
                    {
                        if (!store.FileExists(Path.Combine(path, fileInfo.Name)))
                        {
                            using (Stream fileStream = fileInfo.OpenRead())
                            {
                                using (IsolatedStorageFileStream stream = store.CreateFile(fileInfo.Name))
                                {
                                    while (true)
                                    {
                                        byte[] buffer = new byte[100000 + 1];
                                        int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                                        if (bytesRead > 0)
                                        {
                                            stream.Write(buffer, 0, bytesRead);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            store.MoveFile(fileInfo.Name, Path.Combine(path, fileInfo.Name));
                        }
                    }
                    string[] fileNames = store.GetFileNames(searchpath);

                    foreach (string name in fileNames)
                    {
                        bool NotPresent = true;
                        foreach (ClipView c in ClipList)
                        {
                            if (c.ClipViewName.Equals(name))
                                NotPresent = false;
                        }
                        if (NotPresent)
                        {
                            if (!Path.GetExtension(name).Equals(".jpg"))
                            {
                                clip = new ClipView(this, name, store.OpenFile(Path.Combine(path, name), FileMode.Open));
                                this.ClipStack.Children.Add(clip);
                                ClipList.Add(clip);
                                this.ClipStack.Height = this.ClipStack.Height + 100;
                            }
                        }
                    }
                }
                catch (IsolatedStorageException ex)
                {
                    ProcessISOException(ex, "Select Files");
                    this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    this.Buffering.Visibility = Visibility.Collapsed;
                    this.Spin.Stop();
                }
                catch (Exception ex)
                {
                    warning = new Controls.Warning(ex.Message);
                    warning.Show();
                    this.txtSelect.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    this.Buffering.Visibility = Visibility.Collapsed;
                    this.Spin.Stop();
                }
            }
        }
       
        /// <summary>
        /// Opens the progress dialog, starting the second spinner only for sites that are not
        /// SharePoint Online, then begins the library lookup. The chain ends by setting canUpload
        /// or, for structure-only runs, in CleanupAfterUpload.
        /// </summary>
        private void CreateLibraryCatalog()
        {
           // Create files in the following order: 1) library 2) folder (catalog) 3)each clip 4)each thumbnail 
            ShowProgress = new UpLoadProgress();
            ShowProgress.Unloaded += new RoutedEventHandler(ShowProgress_Unloaded);
            if (!isSharePointOnline)
                ShowProgress.TurnOnSpinner2();
            ShowProgress.Show();
            CreateAssetLibrary(LibraryName, CatalogName);
        }

        /// <summary>
        /// When the progress dialog is unloaded, the host page's form is submitted.
        /// </summary>
        void ShowProgress_Unloaded(object sender, RoutedEventArgs e)
        {
            HtmlPage.Document.Submit();
        }

       /// <summary>
       /// Variant with its own context that runs its queries synchronously. It finds folders
       /// anywhere below /lists/listName, or below its relativePath subfolder, whose Title equals
       /// folderName. It deletes the item only when exactly one folder matches; zero or several
       /// matches delete nothing. The name is HTML-encoded before it enters the CAML text, so
       /// characters such as &lt; or &amp; stay inside the Value element. Errors show a warning.
       /// </summary>
       public void DeleteFolder(string siteUrl, string listName, string relativePath, string folderName)
        {
           try 
           {
               using (ClientContext clientContext = new ClientContext(siteUrl))
               {
                   Web web = clientContext.Web;
                   List myList = web.Lists.GetByTitle(listName);

                   string safeFolderName = (folderName == null) ? string.Empty : HttpUtility.HtmlEncode(folderName);
                   CamlQuery camlQuery = new CamlQuery();
                   camlQuery.ViewXml = "<View Scope=\"RecursiveAll\"> <Query><Where><And><Eq><FieldRef Name=\"FSObjType\" /><Value Type=\"Integer\">1</Value></Eq><Eq><FieldRef Name=\"Title\"/><Value Type=\"Text\">" + safeFolderName + "</Value></Eq></And>" + "</Where></Query></View>";

                   if (relativePath.Equals(string.Empty))
                   {
                       camlQuery.FolderServerRelativeUrl = "/lists/" + listName;
                   }
                   else
                   {
                       camlQuery.FolderServerRelativeUrl = "/lists/" + listName + "/" + relativePath;
                   }

                   ListItemCollection foldersInLibrary = myList.GetItems(camlQuery);
                   clientContext.Load(myList);
                   clientContext.Load(foldersInLibrary);
                   clientContext.ExecuteQuery();

                   if (foldersInLibrary.Count == 1)
                   {
                       foldersInLibrary[0].DeleteObject();
                       clientContext.ExecuteQuery();
                   }
               }
               }
            catch (Exception e)
           {
               warning = new Controls.Warning("Delete Folder:  " + e.Message);
               warning.Show();
           }
       }
      
       /// <summary>
       /// Upload entry after confirmation. With no ClipView in the stack it only cleans up and
       /// warns. Otherwise it gathers .wmv and then .mp4 names from path and resets the index to 0
       /// and Max to Length - 1. It then either starts the per-file HTTP chain or, on SharePoint
       /// Online, goes straight to UploadThumbs.
       /// </summary>
       private void UploadVideos()
       {
           if (this.ClipStack.Children.Count < 1)
           {
               CleanupAfterUpload();
               this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
               warning = new Controls.Warning("Upload Videos:  There are no videos in the editor list.");
               warning.Show();
           }
           else
           {
               try
               {
                   this.IsDirty = true;
                   List<string> tmpvideouploadlist = new List<string>();

                   if (store.DirectoryExists(path))
                   {
                       searchpathvideos = Path.Combine(path, "*.wmv");
                       VideoUploadList = store.GetFileNames(searchpathvideos);

                       foreach (string filename in VideoUploadList)
                       {
                           tmpvideouploadlist.Add(filename);
                       }

                       searchpathvideos = Path.Combine(path, "*.mp4");
                       VideoUploadList = store.GetFileNames(searchpathvideos);

                       foreach (string filename in VideoUploadList)
                       {
                           tmpvideouploadlist.Add(filename);
                       }

                       // Example: two .wmv files and one .mp4 give a three-entry list, with Index
                       // 0 and Max 2.
                       VideoUploadList = tmpvideouploadlist.ToArray();

                       VideoUploadListIndex = 0;
                       VideoUploadListIndexMax = VideoUploadList.Length - 1;

                       // With no videos the run ends early, and no thumbnails are sent.
                       if (VideoUploadList.Length == 0)
                       {
                           warning = new Controls.Warning("Upload Videos:  There are no videos to upload.");
                           warning.Show();
                           if (ShowProgress != null)
                               ShowProgress.ShowClose();
                           return;
                       }
                   }
                   ShowProgress.TurnOffSpinner2(false);

                  if (!isSharePointOnline)
                  {
                      // One progress indicator per file, so that Upload and its callbacks can mark
                      // it Done, Skipped or Failed.
                      foreach (string filename in VideoUploadList)
                      {
                          if (ShowProgress != null)
                              ShowProgress.AddIndicator(filename);
                      }

                      Upload(VideoUploadListIndex);
                  }
                  else
                  {
                      if (ShowProgress != null)
                          ShowProgress.txtUploadMessage.Visibility = Visibility.Visible;
                          UploadThumbs();
                  }
               }
               catch (Exception ex)
               {
                   Dispatcher.BeginInvoke(delegate()
                   {
                       this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                       warning = new Controls.Warning("Upload Videos:  " + ex.Message);
                       warning.Show();
                   });
               }
           }
       }
       
       /// <summary>
       /// Sends the file at VideoUploadListIndex; callers pass that same value as index. It finds
       /// the matching ClipView, copies its metadata into the shared fields, reads the whole clip
       /// into memory and hands it to HttpUpload. A ClipView marked ThumbnailsOnly is marked
       /// Skipped and the next file starts at once. After the last file, UploadThumbs runs on a new
       /// context.
       /// </summary>
       public void Upload(int index)
       {
           try
           {
               string filename = VideoUploadList[VideoUploadListIndex].ToString();
               if (Path.GetExtension(filename).Equals(".mp4") || Path.GetExtension(filename).Equals(".wmv"))
               {
                   CurrentVideoFileUploading = filename;
                   if (ShowProgress != null)
                       ShowProgress.TurnOnSpinner(filename);

                   // ClipStack holds the ClipView items added by GetFiles and ClipContainer_Drop,
                   // which the foreach cast relies on.
                   foreach (ClipView c in this.ClipStack.Children)
                   {
                       if (!c.ThumbnailsOnly)
                       {
                           if (c.ClipViewName.Equals(filename))
                           {
                               CurrentVideoFileUploading = filename;
                               Title = c.Title.ToString();
                               KeyWords = c.KeyWords.ToString();
                               Comments = c.Comments.ToString();
                               DisplayOrder = c.DisplayOrder.ToString();
                               // The whole clip is buffered in a byte array, which is why memory
                               // errors are caught separately below.
                               byte[] data = ReadFully(c.isfCurrentVideo, c.isfCurrentVideo.Length);
                               // The shared context is dropped during the HTTP send;
                               // SetContentType and UploadThumbs create new ones when server calls
                               // resume.
                               clientContext = null;
                               httpUpload = new Classes.HttpUpload(this);
                               httpUpload.UploadHTTP(Domain, LibraryName, CatalogName, filename, data);   //sends the properties and content type as well as the file. 
                           }
                       }
                       else if (c.ClipViewName.Equals(filename))
                       {
                           if (ShowProgress != null)
                           {
                               ShowProgress.SetIndicatorMessage(CurrentVideoFileUploading, "Skipped.");
                               ShowProgress.TurnOffSpinner(CurrentVideoFileUploading);
                           }
                           VideoUploadListIndex++;
                           if (VideoUploadListIndex <= VideoUploadListIndexMax)
                               Upload(VideoUploadListIndex);
                           else
                           {
                               httpUpload = null;
                               clientContext = new ClientContext(Domain);
                               UploadThumbs();
                           }
                       }
                   }
               }
           }
           catch (OutOfMemoryException)
           {
               // An out-of-memory failure warns the user and marks the file Done, since the send
               // may have got through. It then moves on to the next file or, after the last one,
               // to the thumbnails.
               Dispatcher.BeginInvoke(delegate()
               {
                   this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                   warning = new Controls.Warning("The file " + VideoUploadList[VideoUploadListIndex].ToString() + " appears to be too large for SharePoint or your local computer available memory. Please check that the file was actually uploaded");
                   warning.Show();
                   if (ShowProgress != null)
                   {
                       ShowProgress.SetIndicatorMessage(CurrentVideoFileUploading, "Done.");
                       ShowProgress.TurnOffSpinner(CurrentVideoFileUploading);
                       ShowProgress.SetMessage("Uploaded File: " + CatalogName + "/" + CurrentVideoFileUploading);
                   }
                   VideoUploadListIndex++;
                   if (VideoUploadListIndex <= VideoUploadListIndexMax)
                       Upload(VideoUploadListIndex);
                   else
                       UploadThumbs();
               });
           }
           catch (Exception ex)
           {
               // Other errors only show a warning. The index is not advanced, so the run does not
               // continue from here.
               Dispatcher.BeginInvoke(delegate()
               {
                   this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                   warning = new Controls.Warning("Upload Video:  " + ex.Message);
                   warning.Show();
               });
           }
       }

       public void UploadThumbs()
       {
           try
           {
               // A failed last video leaves clientContext null, so the thumbnails get a fresh one.
               clientContext = new ClientContext(Domain);
               // Thumbnails come from *.jpg in path. If there are none, the run ends in
               // CleanupAfterUpload with a warning.
               searchpathimages = Path.Combine(path, "*.jpg");
               ImageUploadList = store.GetFileNames(searchpathimages);
               ImageUploadListIndex = 0;
               ImageUploadListIndexMax = ImageUploadList.Length - 1;

               if (ImageUploadList.Length == 0)
               {
                   warning = new Controls.Warning("Upload Thumbs:  There are no thumbnails selected to upload.");
                   warning.Show();
                   CleanupAfterUpload();
                   return;
               }

               UploadThumb(ImageUploadListIndex);
           }
           catch (Exception ex)
           {
               Dispatcher.BeginInvoke(delegate()
               {
                   this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                   warning = new Controls.Warning("Upload Thumbs:  " + ex.Message);
                   warning.Show();
               });
           }
       }

       /// <summary>
       /// Sends the thumbnail at ImageUploadListIndex to Library/Catalog/PreviewThumbs, the folder
       /// made by CreatePreviewFolder, replacing a file of the same name. The result comes back in
       /// OnUpLoadThumbSucceeded or AsyncUploadThumbsError, and each of them moves on to the next
       /// file.
       /// </summary>
       void UploadThumb(int index)
       {
           try
           {
               string filename = ImageUploadList[ImageUploadListIndex].ToString();
               if (Path.GetExtension(filename).Equals(".jpg"))
               {
                   CurrentImageFileUploading = filename;
                   Web web = clientContext.Web;
                   List docs = clientContext.Web.Lists.GetByTitle(LibraryName);
                   FileCreationInformation newFile = new FileCreationInformation();
                   newFile.Overwrite = true;
                   using (IsolatedStorageFileStream fileStream = store.OpenFile(Path.Combine(path, filename), FileMode.Open))
                   {
                       newFile.Content = ReadFully(fileStream, fileStream.Length);
                   }
                   newFile.Url = Domain + "/" + LibraryName + "/" + CatalogName + "/PreviewThumbs/" + filename;
                   List documentsList = web.Lists.GetByTitle(LibraryName);
                   Microsoft.SharePoint.Client.File uploadFile = documentsList.RootFolder.Files.Add(newFile);
                   clientContext.Load(uploadFile);
                   documentsList.Update();
                   clientContext.ExecuteQueryAsync(OnUpLoadThumbSucceeded, AsyncUploadThumbsError);
               }
           }
           catch (Exception ex) 
           {
               Dispatcher.BeginInvoke(delegate()
               {
                   this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                   warning = new Controls.Warning("Upload Thumb:  " + ex.Message);
                   warning.Show();
               });
          
           }
       }

       /// <summary>
       /// Advances on the UI thread. Once Index passes Max after the last thumbnail, the run
       /// finishes in CleanupAfterUpload.
       /// </summary>
       void OnUpLoadThumbSucceeded(object sender, ClientRequestSucceededEventArgs args)
       {
           try
           {
               Dispatcher.BeginInvoke(() =>
               {
                 
                   if (ShowProgress != null)
                       ShowProgress.SetMessage("Uploaded ThumbNail File: " + CurrentImageFileUploading);
                   ImageUploadListIndex++;
                   if (ImageUploadListIndex <= ImageUploadListIndexMax)
                   {
                       UploadThumb(ImageUploadListIndex);
                   }
                   else
                   {
                       CleanupAfterUpload();
                   }

               });
           }
           catch (Exception ex)
           {
               Dispatcher.BeginInvoke(delegate()
               {
                   this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                   warning = new Controls.Warning("Upload Thumb Succeded:  " + ex.Message);
                   warning.Show();
               });
           }
       }

       /// <summary>
       /// Ends a run. It stops the second spinner and shows Finished! for structure-only runs or
       /// Uploading completed. otherwise. It then shows the Close button and clears IsDirty, so
       /// leaving the page no longer prompts.
       /// </summary>
       private void CleanupAfterUpload()
       {
           try
           {
               if (ShowProgress != null)
               {
                   ShowProgress.TurnOffSpinner2(isSharePointOnline);
                   if (CreateOnlyStructure)
                       ShowProgress.SetMessage("Finished!");
                   else
                       ShowProgress.SetMessage("Uploading completed.");
                   ShowProgress.ShowClose();
               }
                IsDirty = false;
           }
           catch (Exception ex)
           {
               Dispatcher.BeginInvoke(delegate()
               {
                   this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                   warning = new Controls.Warning("Cleanup After Upload:  " + ex.Message);
                   warning.Show();
               });
           }
       }

       /// <summary>
       /// DialogResult is nullable. Comparing it with true sends a null result, from a dialog
       /// closed without a choice, to the cleanup branch.
       /// </summary>
       void yesno_Closed_Upload(object sender, EventArgs e)
       {
           //if yes uploadvideos else cleanup after upload & set upload destination back to default. 
           if (yesno.DialogResult == true)
           {
               UploadVideos();
           }
           else
           {
               this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
               CleanupAfterUpload(); 
           }
          
       }

       /// <summary>
       /// Reads an isolated storage stream from its start into an array of exactly the stream's
       /// length, growing the buffer by doubling when the initial length is too small.
       /// </summary>
       public byte[] ReadFully(IsolatedStorageFileStream stream, long initialLength)
       {
           // If we've been passed an unhelpful initial length, just
           // use 32K.
           if (initialLength < 1)
           {
               initialLength = 32768;
           }

           byte[] buffer = new byte[initialLength];
           int read = 0;

           // Rewinds first, so a stream that was already read, or is in use for playback, is
           // copied from byte 0.
           stream.Position = 0;
           int chunk;
           // Example: initialLength 4 on a 6-byte stream fills 4 bytes, and ReadByte returns the
           // fifth. The buffer doubles to 8 with read at 5, the next Read adds 1 and the following
           // Read returns 0. The result is trimmed to 6 bytes. When the length matches exactly,
           // the first full buffer is returned as it is.
           while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
           {
               read += chunk;

               // If we've reached the end of our buffer, check to see if there's
               // any more information
               if (read == buffer.Length)
               {
                   int nextByte = stream.ReadByte();

                   // End of stream? If so, we're done
                   if (nextByte == -1)
                   {
                       return buffer;
                   }

                   // Nope. Resize the buffer, put in the byte we've just
                   // read, and continue
                   byte[] newBuffer = new byte[buffer.Length * 2];
                   Array.Copy(buffer, newBuffer, buffer.Length);
                   newBuffer[read] = (byte)nextByte;
                   buffer = newBuffer;
                   read++;
               }
           }
           // Buffer is now too big. Shrink it.
           byte[] ret = new byte[read];
           Array.Copy(buffer, ret, read);
           return ret;
       }

       /// <summary>
       /// Starts the metadata step for the current upload from the fields Upload filled. The chain
       /// sets content type, title, comments, keywords, display order and thumbnail URL, and ends
       /// in OnSetSucceeded, which advances to the next file.
       /// </summary>
       public void SetProperties()
       {
           SetContentType(LibraryName, CurrentVideoFileUploading, Title, DisplayOrder, Comments, KeyWords);
       }

       /// <summary>
       /// Default failure handler for the async chains. It keeps the message in ErrorMessage and
       /// shows it on the UI thread; the chain that failed does not continue.
       /// </summary>
       private void AsyncError(object sender, ClientRequestFailedEventArgs args)
       {
           ErrorMessage = args.Message.ToString();
           Dispatcher.BeginInvoke(new Action(ShowAsyncError));
       }

       /// <summary>
       /// Failure handler for the per-file metadata lookup. It marks the current video Failed and
       /// moves on to the next one. After the last video it reports completion without calling
       /// UploadThumbs.
       /// </summary>
       private void AsyncUploadError(object sender, ClientRequestFailedEventArgs args)
       {
           Dispatcher.BeginInvoke(delegate()
           {
               if (ShowProgress != null)
               {
                   ShowProgress.SetIndicatorMessage(CurrentVideoFileUploading, "Failed.");
                   ShowProgress.TurnOffSpinner(CurrentVideoFileUploading);
                   ShowProgress.SetMessage(args.Message.ToString() + ": " + CatalogName + "/" + CurrentVideoFileUploading);
               }
               VideoUploadListIndex++;
               if (VideoUploadListIndex <= VideoUploadListIndexMax)
                   Upload(VideoUploadListIndex);
               else
                   if (ShowProgress != null)
                   {
                       ShowProgress.SetMessage("Uploading completed.");
                       ShowProgress.TurnOffSpinner2(isSharePointOnline);
                   }
           });
       }

       /// <summary>
       /// A failed thumbnail is reported and skipped. After the last one the run reports completion
       /// and shows Close.
       /// </summary>
       private void AsyncUploadThumbsError(object sender, ClientRequestFailedEventArgs args)
       {
           Dispatcher.BeginInvoke(delegate()
           {
               if (ShowProgress != null)
               {
                   ShowProgress.SetMessage(args.Message.ToString() + ": " + CatalogName + "/" + CurrentImageFileUploading);
               }
               ImageUploadListIndex++;
               if (ImageUploadListIndex <= ImageUploadListIndexMax)
                   UploadThumb(ImageUploadListIndex);
               else
                   if (ShowProgress != null)
                   {
                       ShowProgress.SetMessage("Uploading completed.");
                       ShowProgress.TurnOffSpinner2(isSharePointOnline);
                       ShowProgress.ShowClose();
                   }
           });
       }
       
       private void ShowAsyncError()
       {
           warning = new Controls.Warning(ErrorMessage.ToString());
           warning.Show();
       }
       
       public void ShowAsyncError(string message)
       {
           warning = new Controls.Warning(message.ToString());
           warning.Show();
       }

       /// <summary>
       /// Queues the dialog on the Dispatcher, so callers running on callback threads can use it.
       /// </summary>
       public void ShowWarning(string message)
       {
           Dispatcher.BeginInvoke(delegate()
           {
               warning = new Controls.Warning(message);
               warning.Show();
           });
       }
        
       /// <summary>
       /// Registers this page as the scriptable object Bridge, then installs a JavaScript
       /// beforeunload handler. That handler finds the plug-in element by id and calls
       /// Bridge.OnBeforeUnload, and a non-empty result is returned to the browser, which asks the
       /// user before leaving.
       /// </summary>
       public void RegisterOnBeforeUnload()
       {
           // Make a .NET function available to Javascript
           HtmlPage.RegisterScriptableObject("Bridge", this);

           // Call a Javascript function to register function handlers
           string id = HtmlPage.Plugin.Id;
           HtmlPage.Window.Eval("window.onbeforeunload = function () { " +
                                "  { var slApp = document.getElementById('" + id + "'); " +
                                "    var result = slApp.Content." +
                                "Bridge" + ".OnBeforeUnload(); " +
                                "    if(result.length > 0) return result; } }");
       }

       /// <summary>
       /// Called from JavaScript; an empty string lets the page close without a prompt.
       /// </summary>
       [ScriptableMember]
       public string OnBeforeUnload()
       {
           if (IsDirty)
               return
                   "Your work is still Uploading. Are you sure you want to close?";
           else
               return string.Empty;
       }
       
        /// <summary>
        /// Stores the target names and the quick launch choice in fields, because the async steps
        /// after SearchLibrary read them from there. Then it starts the lookup.
        /// </summary>
        public void CreateAssetLibrary(string libraryname, string catalogname, bool onquicklaunch = true)
        {
            LibraryName = libraryname;
            CatalogName = catalogname;
            OnQuickLaunch = onquicklaunch;

            SearchLibrary(LibraryName);
           
        }
        /// <summary>
        /// This procedure is used to create or add to an existing catalog within a library. 
        /// </summary>
        public void CreateAssetLibraryCatalog(string libraryname, string catalogname, bool onquicklaunch = true)
        {
            // Looks for the catalog folder through SearchFolder. OnSearchFolderSucceeded then
            // creates the folder or reports that it was found.
            LibraryName = libraryname;
            CatalogName = catalogname;
            //don't supply onquicklaunch. 
            SearchFolder(LibraryName, CatalogName);
        }

        /// <summary>
        /// Loads every list of the web; OnSearchLibrarySucceeded then looks for LibraryName among
        /// their titles.
        /// </summary>
        private void SearchLibrary(string libraryName)
        {
            try
            {
                Web web = clientContext.Web;
                clientContext.Load(web);
                LibraryList = web.Lists;
                clientContext.Load(LibraryList);
                clientContext.ExecuteQueryAsync(OnSearchLibrarySucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    if (ShowProgress != null)
                        ShowProgress.Close();
                    this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    ShowWarning("Search Library:  " +  ex.Message);
                });
            }

        }

        /// <summary>
        /// Titles must match exactly. A missing library is created only when CreateCatalog is true,
        /// after first fetching the Video content type it needs; otherwise the user is warned. An
        /// existing library goes on to GetExistingLibrary and the field check.
        /// </summary>
        void OnSearchLibrarySucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                bool Found = false;
                foreach (List list in LibraryList)
                {
                    if (list.Title == LibraryName)
                        Found = true;
                }
                if (!Found)
                {
                    if ( CreateCatalog)
                        GetVideoContentTypeID();
                    else
                        ShowWarning("This function is for existing Libraries you have created using the Add Catalog button.");
                }
                else
                {
                    if (ShowProgress != null)
                        ShowProgress.SetMessage("Found Asset Library: " + LibraryName);
                    GetExistingLibrary();
                }
            });
        }

        /// <summary>
        /// Creates a document library with the Video content type and two text columns,
        /// DisplayOrder and CatDesc, in one request. videoContentType must already be loaded; the
        /// GetVideoContentTypeID and GetVideoContentType steps do that before
        /// OnGetVideoContentTypeSucceeded calls this.
        /// </summary>
        public void CreateLibrary(string listName)
        {
            try
            {
                Web web = clientContext.Web;
                ListCreationInformation newList = new ListCreationInformation();
                newList.Description = "HD Media Center Asset Library";
                if (OnQuickLaunch)
                    newList.QuickLaunchOption = QuickLaunchOptions.On;
                else
                    newList.QuickLaunchOption = QuickLaunchOptions.Off;
                newList.TemplateType = 101;  //document library
                newList.DocumentTemplateType = 851;
                newList.Title = listName;
                List mediaCollectionList = web.Lists.Add(newList);
                //Add Content Types
                mediaCollectionList.ContentTypesEnabled = true;
                mediaCollectionList.ContentTypes.AddExistingContentType(videoContentType);
                //Add Custom Fields
                string fieldDefXml = "<Field  Name=\"DisplayOrder\" StaticName=\"DisplayOrder\" Type=\"Text\" DisplayName=\"Display Order\"  Group=\"Digital Asset Content Types\" DisplaceOnUpgrade=\"TRUE\" />";
                // Other code addresses this column as Display_x0020_Order, the encoded form of its
                // display name, whose space becomes _x0020_.
                mediaCollectionList.Fields.AddFieldAsXml(fieldDefXml, true, AddFieldOptions.AddToAllContentTypes);
                fieldDefXml = "<Field  Name=\"CatDesc\" StaticName=\"CatDesc\" Type=\"Text\" DisplayName=\"CatDesc\" Group=\"Digital Asset Content Types\" DisplaceOnUpgrade=\"TRUE\" />";
                mediaCollectionList.Fields.AddFieldAsXml(fieldDefXml, true, AddFieldOptions.AddToAllContentTypes);
                // Execute Query only here
                mediaCollectionList.Update();
                clientContext.Load(mediaCollectionList);
                clientContext.ExecuteQueryAsync(OnCreateLibrarySucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    if (ShowProgress != null)
                        ShowProgress.Close();
                    this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    ShowWarning("Create Library:  " + ex.Message);
                });
        }
        }

        /// <summary>
        /// With the library made, the chain continues to the catalog folder search.
        /// </summary>
        void OnCreateLibrarySucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (ShowProgress != null)
                    ShowProgress.SetMessage("Created Library: " + LibraryName);
                CreateAssetLibraryCatalog(LibraryName, CatalogName, OnQuickLaunch);
            });
        }
       
        /// <summary>
        /// Loads the library and its fields so that GetLibraryFields can check for the two custom
        /// columns.
        /// </summary>
        private void GetExistingLibrary()
        {

            try
            {
                Web web = clientContext.Web;
                BaseAssetList = web.Lists.GetByTitle(LibraryName);
                BaseAssetList.Retrieve();
                BaseAssetFields = BaseAssetList.Fields;
                clientContext.Load(BaseAssetList);
                clientContext.Load(BaseAssetFields);
                clientContext.ExecuteQueryAsync(OnGetExistingLibrarySucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    if (ShowProgress != null)
                        ShowProgress.Close();
                    this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    ShowWarning("Get Existing Library:  " + ex.Message);
                });
        }
        }

        void OnGetExistingLibrarySucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                GetLibraryFields();
            });
        }

        /// <summary>
        /// Adds DisplayOrder and/or CatDesc when they are missing, matched by StaticName, and waits
        /// for OnGetLibraryFieldsSucceeded. With both present it goes on at once. Either way, the
        /// next step is the catalog search when CreateCatalog is true. When it is false, the
        /// stamp-all-properties path runs instead and also resets CreateCatalog.
        /// </summary>
        private void GetLibraryFields()
        {
            bool Found = false;
            bool CatDescFound = false;
            string fieldDefXml = string.Empty;

            try
            {
            

                foreach (Field field in BaseAssetFields)
                {
                    if (field.StaticName == "DisplayOrder")
                        Found = true;
                }
                foreach (Field field in BaseAssetFields)
                {
                    if (field.StaticName == "CatDesc")
                        CatDescFound = true;
                }
                if ((!Found) || (!CatDescFound))
                {
                        if (!Found)
                        {
                            //add the missing field
                            
                            fieldDefXml = "<Field  Name=\"DisplayOrder\" StaticName=\"DisplayOrder\" Type=\"Text\" DisplayName=\"Display Order\" Group=\"Digital Asset Content Types\" DisplaceOnUpgrade=\"TRUE\" />";
                            BaseAssetList.Fields.AddFieldAsXml(fieldDefXml, true, AddFieldOptions.AddToAllContentTypes);
                        }
                        if (!CatDescFound)
                        {

                            fieldDefXml = "<Field  Name=\"CatDesc\" StaticName=\"CatDesc\" Type=\"Text\" DisplayName=\"CatDesc\" Group=\"Digital Asset Content Types\" DisplaceOnUpgrade=\"TRUE\" />";
                            BaseAssetList.Fields.AddFieldAsXml(fieldDefXml, true, AddFieldOptions.AddToAllContentTypes);
                        }
                        clientContext.Load(BaseAssetList);
                        clientContext.ExecuteQueryAsync(OnGetLibraryFieldsSucceeded, AsyncError);
                }
                else
                {
                    //no missing fields
                    if (CreateCatalog)
                        CreateAssetLibraryCatalog(LibraryName, CatalogName, OnQuickLaunch);
                    else
                    {
                        // Set Library Properties path: CreateCatalog is restored for later runs,
                        // library creation is skipped, and OnGetVideoContentTypeSucceeded is
                        // steered to SetAllFileProperties.
                        CreateCatalog = true;
                        CreateNewLibrary = false;
                        SetAllFileBaseProperties = true;
                        GetVideoContentTypeID();
                    }
                }
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    if (ShowProgress != null)
                        ShowProgress.Close();
                    this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    ShowWarning("Get Library Fields:  " + ex.Message);
                });
       }
        }
       
        void OnGetLibraryFieldsSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (CreateCatalog)
                    CreateAssetLibraryCatalog(LibraryName, CatalogName, OnQuickLaunch);
                else
                {
                    CreateCatalog = true;
                    CreateNewLibrary = false;
                    SetAllFileBaseProperties = true;
                    GetVideoContentTypeID();
                }

            });
        }

        /// <summary>
        /// Runs on the callback thread. It looks for a top-level folder whose DisplayName equals
        /// CatalogName. If none is found, CreateFolder queues the create request from here.
        /// Otherwise the run either ends (structure only) or sets canUpload to ask about the
        /// upload.
        /// </summary>
        private void OnSearchFolderSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            bool Found = false;
            foreach (ListItem listItem in ListItems)
            {
                if (listItem.DisplayName.Equals(CatalogName))
                    Found = true;
            }
            if (!Found)
            {
                CreateFolder(LibraryName, CatalogName);
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    if (ShowProgress != null)
                        ShowProgress.SetMessage("Found Catalog: " + CatalogName);
                    if (CreateOnlyStructure)
                    {
                        CleanupAfterUpload();
                    }
                    else
                        canUpload = true;
                });
            }
        }

        /// <summary>
        /// Adds the catalog as a folder item with Title, CatDesc and Display_x0020_Order 0.
        /// PopulateCatalogsList therefore places new catalogs after the numbered ones until an
        /// order is saved.
        /// </summary>
        public void CreateFolder(string listName, string folderName)
        {
            

            try
            {
                Web web = clientContext.Web;
                var docs = clientContext.Web.Lists.GetByTitle(listName);
                ListItemCreationInformation newItem = new ListItemCreationInformation();
                newItem.UnderlyingObjectType = FileSystemObjectType.Folder;
                newItem.LeafName = folderName;
                ListItem item = docs.AddItem(newItem);
                item["Title"] = folderName;
                item["Display_x0020_Order"] = 0;
                item["CatDesc"] = CatalogDesc.Trim();
                item.Update();
                clientContext.Load(docs);
                clientContext.ExecuteQueryAsync(OnCreateFolderSucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    if (ShowProgress != null)
                        ShowProgress.Close();
                    this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    ShowWarning("Create Folder:  " + ex.Message);
                });
            }
        }

        void OnCreateFolderSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (ShowProgress != null)
                    ShowProgress.SetMessage("Created Catalog: " + CatalogName);
                // UploadThumb and the AlternateThumbnailUrl values point into this PreviewThumbs
                // subfolder.
                CreatePreviewFolder(LibraryName, CatalogName + "/PreviewThumbs");
            });
        }
       
        /// <summary>
        /// Creates Catalog/PreviewThumbs by passing the nested path as the leaf name.
        /// </summary>
        private void CreatePreviewFolder(string listName, string folderName)
        {
            try
            {
                Web web = clientContext.Web;
                var docs = clientContext.Web.Lists.GetByTitle(listName);
                ListItemCreationInformation newItem = new ListItemCreationInformation();
                newItem.UnderlyingObjectType = FileSystemObjectType.Folder;
                newItem.LeafName = folderName;
                ListItem item = docs.AddItem(newItem);
                item["Title"] = folderName;
                item.Update();
                clientContext.Load(docs);
                clientContext.ExecuteQueryAsync(OnCreatePreviewFolderSucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    if (ShowProgress != null)
                        ShowProgress.Close();
                    this.txtUpload.Foreground = new SolidColorBrush(Color.FromArgb(255, 163, 234, 247));
                    ShowWarning("Create Preview Folder:  " + ex.Message);
                });
        }
        }

        /// <summary>
        /// For new catalogs the structure chain ends here, the same way as the found-catalog branch
        /// of OnSearchFolderSucceeded.
        /// </summary>
        void OnCreatePreviewFolderSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (ShowProgress != null)
                    ShowProgress.SetMessage("Created Folder: " + CatalogName + "/PreviewThumbs");
                ShowProgress.TurnOffSpinner2(isSharePointOnline);
                if (CreateOnlyStructure)
                    CleanupAfterUpload();
                else
                    canUpload = true;
            });
        }
           
        /// <summary>
        /// Loads the web's content types; OnGetVideoContentTypeIDSucceeded picks the ones named
        /// Video and Folder.
        /// </summary>
        private void GetVideoContentTypeID()
        {
            try
            {
                contentTypes = clientContext.Web.ContentTypes;
                clientContext.Load(contentTypes);
                clientContext.ExecuteQueryAsync(OnGetVideoContentTypeIDSucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    warning = new Controls.Warning("Get Video Content Type:  " + ex.Message);
                    warning.Show();
                });
            }
        }

        /// <summary>
        /// Names are compared exactly, and a later match replaces an earlier one. Without a Video
        /// content type the chain stops with a warning.
        /// </summary>
        void OnGetVideoContentTypeIDSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                foreach (ContentType contentType in contentTypes)
                {
                    if (contentType.Name == "Video")
                    {
                        contentTypeID = contentType.Id;
                    }
                    if (contentType.Name == "Folder")
                    {
                        contentfolderTypeID = contentType.Id;
                    }

                }
                if (contentTypeID != null)
                    GetVideoContentType();
                else
                {
                    warning = new Controls.Warning("Get Video Content Type Succeded:  contentTypeID is null.");
                    warning.Show();
                }
            });
        }

        /// <summary>
        /// Loads both content types by id in one request. contentfolderTypeID must be set as well,
        /// since ToString on a null id throws into the catch.
        /// </summary>
        private void GetVideoContentType()
        {
            try
            {
                 videoContentType = clientContext.Web.ContentTypes.GetById(contentTypeID.ToString());
                clientContext.Load(videoContentType);
                clientContext.Web.Update();

                folderContentType = clientContext.Web.ContentTypes.GetById(contentfolderTypeID.ToString());
                clientContext.Load(folderContentType);
                clientContext.Web.Update();

                clientContext.ExecuteQueryAsync(OnGetVideoContentTypeSucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()

                {
                    warning = new Controls.Warning("Get Video Content Type:  " + ex.Message);
                    warning.Show();
                });
        }
        }
 
        /// <summary>
        /// Branches on the flags. CreateNewLibrary true creates the library. Otherwise
        /// SetAllFileBaseProperties chooses between stamping every file in the catalog (Set Library
        /// Properties) and setting the current upload's metadata. The stamp-all branch resets both
        /// flags first.
        /// </summary>
        void OnGetVideoContentTypeSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (CreateNewLibrary)
                    CreateLibrary(LibraryName);
                else
                {
                    if (!SetAllFileBaseProperties)
                        SetFileProperties();
                    else
                    {
                        SetAllFileBaseProperties = false;
                        CreateNewLibrary = true;
                        SetAllFileProperties();
                    }
                }
            });
        }

        /// <summary>
        /// For each non-folder item in the catalog, this sets the Video content type, display order
        /// 0, a Title from DisplayName and the thumbnail URL PreviewThumbs/DisplayName_1.jpg; one
        /// batch request then saves them. count tracks the foreach position, so ListItems[count] is
        /// the item being visited. Example: an item intro gets
        /// .../Catalog/PreviewThumbs/intro_1.jpg.
        /// </summary>
        void OnSetAllPropertiesSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int count = 0;
            foreach (ListItem listItem in ListItems)
            {
                    if (listItem.FileSystemObjectType != FileSystemObjectType.Folder)
                        {
                        ListItems[count]["ContentTypeId"] = contentTypeID;
                        ListItems[count]["Display_x0020_Order"] = "0";
                        ListItems[count]["Title"] = listItem.DisplayName;
                        string thumburl = Domain + "/" + LibraryName + "/" + CatalogName + "/PreviewThumbs/" + listItem.DisplayName + "_1.jpg";
                        ListItems[count]["AlternateThumbnailUrl"] = thumburl;
                        ListItems[count].Update();
                      }
                    count++;
            }
            clientContext.Load(ListItems);
            clientContext.ExecuteQueryAsync(OnSetAllSucceeded, AsyncError);
            });
        }

        /// <summary>
        /// Hides the edit spinner and reports which library and catalog were stamped.
        /// </summary>
        void OnSetAllSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.Buffering2.Visibility = Visibility.Collapsed;
                this.Spin2.Stop();

                ShowWarning("Basic HD Media Center properties have been set for user asset library: " + LibraryName + "/" + CatalogName);
            });
        }

        /// <summary>
        /// Prepares the metadata step for one uploaded file. CurrentFileDisplayName drops the
        /// extension (intro.wmv becomes intro) so it can be matched against the list item's
        /// DisplayName later. Clearing CreateNewLibrary sends the content type callback to
        /// SetFileProperties.
        /// </summary>
        public void SetContentType(string listname, string filename, string title, string displayorder, string comments, string keywords)
        {
            try
            {
                this.httpUpload = null; //we're done uploading content...now finishing up set content types .... set this in case another operation is occurring such as an update/rename/delete after the upload is finished. 
                
                clientContext = new ClientContext(Domain);  //in case we re-used this client context after an upload - it has already been exceuted so you'll get a null error on the clientcontext.load. 
                LibraryName = listname;
                CurrentFileDisplayName = Path.GetFileNameWithoutExtension(filename);
                Title = title;
                DisplayOrder = displayorder;
                Comments = comments;
                KeyWords = keywords;
                CreateNewLibrary = false;

                // we need the contentTypeId of the content type required
                GetVideoContentTypeID();
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    warning = new Controls.Warning("Get Video Content Type:  " + ex.Message);
                    warning.Show();
                });
        }
        }

        /// <summary>
        /// Finds the item whose DisplayName equals the uploaded file's name. It writes content
        /// type, Title, _Comments, Keywords, Display_x0020_Order and AlternateThumbnailUrl. Each
        /// match sends its own request, so two matches would advance the upload twice. With no
        /// match nothing is sent, and the chain does not continue from here.
        /// </summary>
        void OnSetPropertiesSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int count = 0;
                foreach (ListItem listItem in ListItems)
                {
                    if (listItem.DisplayName == CurrentFileDisplayName)
                   {
                        ListItems[count]["ContentTypeId"] = contentTypeID;
                        ListItems[count]["Title"] = Title.ToString();
                        ListItems[count]["_Comments"] = Comments.ToString();
                        ListItems[count]["Keywords"] = KeyWords.ToString();
                        ListItems[count]["Display_x0020_Order"] = DisplayOrder.ToString();
                        string thumburl = Domain + "/" + LibraryName + "/" + CatalogName + "/PreviewThumbs/" + CurrentFileDisplayName + "_1.jpg";
                        ListItems[count]["AlternateThumbnailUrl"] = thumburl;
                        ListItems[count].Update();
                        clientContext.Load(ListItems[count]);
                        clientContext.ExecuteQueryAsync(OnSetSucceeded, AsyncError);
                    }
                    count++;
              }
            });
        }

       /// <summary>
       /// Restores CreateNewLibrary before the next file, then marks this file Done. It advances to
       /// the next video or, after the last one, to UploadThumbs.
       /// </summary>
       void OnSetSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            CreateNewLibrary = true;
            Dispatcher.BeginInvoke(() =>
            {

                if (ShowProgress != null)
                {
                    ShowProgress.SetIndicatorMessage(CurrentVideoFileUploading, "Done.");
                    ShowProgress.TurnOffSpinner(CurrentVideoFileUploading);
                    ShowProgress.SetMessage("Uploaded File: " + CatalogName + "/" + CurrentVideoFileUploading);
                }
                VideoUploadListIndex++;
                if (VideoUploadListIndex <= VideoUploadListIndexMax)
                    Upload(VideoUploadListIndex);
                else
                    UploadThumbs();
            });
        }
        #region EditPropertyFunctions
        /// <summary>
        /// Fills the catalog list from the folder query.
        /// </summary>
        void OnGetLibraryCatalogsSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
               PopulateCatalogsList(this.ListItems);
            });
        }

        void OnGetLibraryCatalogsClipsSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
           PopulateGallerysList(this.ListItems);
            });
        }

        /// <summary>
        /// Writes each clip's new order as its 1-based position in lstGallery, matched by Title;
        /// the list [B, A] stores B=1 and A=2. Items with equal titles get the same order, and
        /// items missing from the list keep theirs. Starting at 1 keeps 0 free for clips that
        /// PopulateGallerysList places last.
        /// </summary>
        void OnSetFileDisplayOrderSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {

                //do set properties
                for (int i = 0; i <= this.lstGallery.Items.Count - 1; i++)
                {
                    int count = 0;
                    foreach (ListItem listItem in ListItems)
                    {
                        if (listItem["Title"] != null)
                        {
                            if ((listItem["Title"]).Equals(this.lstGallery.Items[i].ToString()))
                            {
                                ListItems[count]["Display_x0020_Order"] = (i + 1).ToString();
                                ListItems[count].Update();
                            }
                        }
                        count++;
                    }
                }

                clientContext.Load(ListItems);
                clientContext.ExecuteQueryAsync(OnSetSingleSucceeded, AsyncError);
            });
        }

        void OnSetSingleSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.Buffering2.Visibility = Visibility.Collapsed;
                this.Spin2.Stop();
            });
        }
        
        /// <summary>
        /// Same as the clip save, but for catalogs, matched by DisplayName.
        /// </summary>
        void OnSetFolderDisplayOrderSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                for (int i = 0; i <= this.lstCatalogs.Items.Count - 1; i++)
                {
                    int count = 0;
                    foreach (ListItem listItem in ListItems)
                    {
                        if (listItem.DisplayName == (this.lstCatalogs.Items[i].ToString()))
                        {
                            ListItems[count]["Display_x0020_Order"] = (i + 1).ToString();
                            ListItems[count].Update();
                        }
                        count++;
                    }
                }
                clientContext.Load(ListItems);
                clientContext.ExecuteQueryAsync(OnSetFoldersSucceeded, AsyncError);
            });
  
        }

        void OnSetFoldersSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.Buffering2.Visibility = Visibility.Collapsed;
                this.Spin2.Stop();
            });
        }

        /// <summary>
        /// Changes only the Title of items whose Title equals the selected clip; the file name
        /// stays as it is. The gallery is not reloaded.
        /// </summary>
        void OnSetFileDisplayNameSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int count = 0;
                foreach (ListItem listItem in ListItems)
                {
                    if (listItem["Title"] != null)
                    {
                        if ((listItem["Title"]).Equals(this.lstGallery.SelectedItem.ToString()))
                        {
                            ListItems[count]["Title"] = NewDisplayName;
                            ListItems[count].Update();
                        }
                    }
                    count++;
                }
                clientContext.Load(ListItems);
                clientContext.ExecuteQueryAsync(OnSetNameSucceeded, AsyncError); 
            });
        }

        void OnSetNameSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.Buffering2.Visibility = Visibility.Collapsed;
                this.Spin2.Stop();
            });
        }

        /// <summary>
        /// Renames the selected catalog's folder through FileLeafRef and stores the new CatDesc.
        /// OnSetFolderSucceeded then reloads the catalog list.
        /// </summary>
        void OnSetFolderDisplayNameSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int count = 0;
                foreach (ListItem listItem in ListItems)
                {
                    if (listItem.DisplayName == this.lstCatalogs.SelectedItem.ToString())
                    {
                        ListItems[count]["FileLeafRef"] = NewDisplayName;
                        ListItems[count]["CatDesc"] = CatalogDesc;
                        ListItems[count].Update();
                    }
                    count++;
                }
                clientContext.Load(ListItems);
                clientContext.ExecuteQueryAsync(OnSetFolderSucceeded, AsyncError); 
            });
        }

        void OnSetFolderSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.Buffering2.Visibility = Visibility.Collapsed;
                this.Spin2.Stop();
                GetCatalogsForEditing(LibraryName);
            });
        }

        /// <summary>
        /// Recycles the first item whose Title equals the selected clip. Convert.ToString turns a
        /// missing Title into an empty string instead of throwing. The request ends in
        /// OnSetNameSucceeded, which only hides the spinner.
        /// </summary>
        void OnSetDeleteFileSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int count = 0;
                foreach (ListItem listItem in ListItems)
                {
                    if (Convert.ToString(listItem["Title"]) == this.lstGallery.SelectedItem.ToString())
                    {
                        ListItems[count].Recycle();
                        break;
                    }
                    count++;
                }
                clientContext.Load(ListItems);
                clientContext.ExecuteQueryAsync(OnSetNameSucceeded, AsyncError);
            });
        }

        /// <summary>
        /// Recycles the first folder whose DisplayName equals the selected catalog.
        /// </summary>
        void OnSetDeleteFolderSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int count = 0;
                foreach (ListItem listItem in ListItems)
                {
                    if (listItem.DisplayName == this.lstCatalogs.SelectedItem.ToString())
                    {
                        ListItems[count].Recycle();
                        break;
                    }
                    count++;
                }
                clientContext.Load(ListItems);
                clientContext.ExecuteQueryAsync(OnSetNameSucceeded, AsyncError);
            });
        }

        /// <summary>
        /// Queries the catalog folders of a library, or the items of one catalog, into ListItems
        /// with the fields the callback reads.
        /// </summary>
        private void GetListItems(string libraryName, string catalogName, ClientRequestSucceededEventHandler succeeded, ClientRequestFailedEventHandler failed, Expression<Func<ListItemCollection, object>> retrieval)
        {
            try
            {
                // Example: ServerRelativePath /sites/a and library Media give /sites/a/Media. With
                // no catalog the query returns the folder items there; with catalog Trips it
                // returns the default view of /sites/a/Media/Trips.
                CamlQuery camlQuery = new CamlQuery();
                camlQuery.FolderServerRelativeUrl = ServerRelativePath + "/" + libraryName;
                if (catalogName == null)
                    camlQuery.ViewXml = "<View><Query><Where><Eq><FieldRef Name=\"FSObjType\" /><Value Type=\"Integer\">1</Value></Eq></Where></Query></View>";
                else
                {
                    camlQuery.FolderServerRelativeUrl = camlQuery.FolderServerRelativeUrl + "/" + catalogName;
                    camlQuery.ViewXml = "<View />";
                }
                ListItems = clientContext.Web.Lists.GetByTitle(libraryName).GetItems(camlQuery);
                // ListItems is replaced, and only the fields named in retrieval are loaded. A
                // callback that reads a field outside that list gets a not-initialized error from
                // the client library.
                clientContext.Load(ListItems, retrieval);
                clientContext.ExecuteQueryAsync(succeeded, failed);
            }
            catch (Exception ex)
            {
                ShowWarning("Get List Items:  " + ex.Message);
            }
        }

        /// <summary>
        /// Folder query for the catalog lookup; only DisplayName is loaded.
        /// </summary>
        private void SearchFolder(string libraryName, string catalogName)
        {
            GetListItems(libraryName, null, OnSearchFolderSucceeded, AsyncError, items => items.Include(i => i.DisplayName));
        }

        private void SetFileProperties()
        {
            // Uses AsyncUploadError, so a failed lookup marks the current video Failed and moves
            // on.
            GetListItems(LibraryName, CatalogName, OnSetPropertiesSucceeded, AsyncUploadError, items => items.Include(i => i.DisplayName));
        }

        private void SetAllFileProperties()
        {
            // Also loads FileSystemObjectType so that folders can be skipped.
            GetListItems(LibraryName, CatalogName, OnSetAllPropertiesSucceeded, AsyncError, items => items.Include(i => i.DisplayName, i => i.FileSystemObjectType));
        }

        private void GetCatalogsForEditing(string libraryName)
        {
            GetListItems(libraryName, null, OnGetLibraryCatalogsSucceeded, AsyncError, items => items.Include(i => i.DisplayName, i => i["Display_x0020_Order"]));
        }

        private void GetClipsForEditing(string libraryName, string catalogName)
        {
            EditCatalogName = catalogName;
            // Remembers the catalog so that later clip edits query the same folder.
            GetListItems(libraryName, catalogName, OnGetLibraryCatalogsClipsSucceeded, AsyncError, items => items.Include(i => i.DisplayName, i => i["FileRef"], i => i["Display_x0020_Order"], i => i["Title"]));
        }

        private void SetFolderDisplayOrder()
        {
            GetListItems(LibraryName, null, OnSetFolderDisplayOrderSucceeded, AsyncError, items => items.Include(i => i.DisplayName));
        }

        private void SetFileDisplayOrder()
        {
            GetListItems(LibraryName, EditCatalogName, OnSetFileDisplayOrderSucceeded, AsyncError, items => items.Include(i => i["Title"]));
        }

        private void SetFolderDisplayName()
        {
            GetListItems(LibraryName, null, OnSetFolderDisplayNameSucceeded, AsyncError, items => items.Include(i => i.DisplayName));
        }

        private void SetFileDisplayName()
        {
            GetListItems(LibraryName, EditCatalogName, OnSetFileDisplayNameSucceeded, AsyncError, items => items.Include(i => i["Title"]));
        }

        private void DeleteFolder()
        {
            GetListItems(LibraryName, null, OnSetDeleteFolderSucceeded, AsyncError, items => items.Include(i => i.DisplayName));
        }

        private void DeleteFile()
        {
            GetListItems(LibraryName, EditCatalogName, OnSetDeleteFileSucceeded, AsyncError, items => items.Include(i => i["Title"]));
        }
        #endregion
        /// <summary>
        /// Loads the signed-in user; OnGetUserNameSucceeded then runs the license check on the UI
        /// thread.
        /// </summary>
        void GetUserName()
        {
            try
            {
                CurrentUser = clientContext.Web.CurrentUser;
                clientContext.Web.Update();
                clientContext.Load(CurrentUser);
                clientContext.ExecuteQueryAsync(OnGetUserNameSucceeded, AsyncError);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    warning = new Controls.Warning("GetUserName:  " + ex.Message);
                    warning.Show();
                });

            }
        }

        void OnGetUserNameSucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(delegate()
            {
                CheckCurrentLicense();
            }));
        }

        /// <summary>
        /// Sends the user login, host names, site path, server, trial flag, sku and URL to the
        /// license service asynchronously. A CommunicationException raised while starting the call
        /// is ignored, and the page stays usable.
        /// </summary>
        void CheckCurrentLicense()
        {
            LicenseInfo lic = new LicenseInfo();

            LicenseResult result = new LicenseResult();

            IhdmclicenseClient scservices = new IhdmclicenseClient();

            lic.UserName = this.CurrentUser.LoginName.Trim();
            lic.MachineName = System.Windows.Application.Current.Host.Source.Host;
            lic.Domain = new Uri(ApplicationContext.Current.Url).Host;
            lic.RelativePath = ServerRelativePath;
            lic.Server = Server;
            lic.isTrial = TrialEdition;
            lic.sku = SKUKEY;
            lic.Url = ApplicationContext.Current.Url;


            try
            {
                  scservices.CheckLicenseCompleted +=new EventHandler<CheckLicenseCompletedEventArgs>(client_CheckLicenseCompleted);
                   scservices.CheckLicenseAsync(lic);
            }
            catch (CommunicationException)
            {
            }

        }

        /// <summary>
        /// Nothing is done when e.Error is set. Blocked shows the reason and hides LayoutRoot, and
        /// ShowWarning shows the reason. Exceptions while reading the result are swallowed.
        /// </summary>
        void client_CheckLicenseCompleted(object sender, CheckLicenseCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    if (e.Result.Blocked)
                    {
                        ShowWarning(e.Result.Reason);
                        this.LayoutRoot.Visibility = Visibility.Collapsed;
                    }
                    if (e.Result.ShowWarning)
                    {
                        ShowWarning(e.Result.Reason);
                    }
                 
                }
            }
            catch (System.Exception)
            {
            }
        }

      

    }
}
