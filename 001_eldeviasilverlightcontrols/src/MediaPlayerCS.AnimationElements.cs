/*
 * Binds fields of the partial MediaPlayerCS class to storyboards and one ScaleTransform, each
 * found by name with MainCanvas.FindName. Each lookup uses an as cast, so a name that is absent
 * from the markup, or an element of another type, leaves the field null instead of throwing.
 * MainCanvas must already be set before the method runs, because every line dereferences it.
 * Buttons are mostly given enter, leave, down and up storyboards, and symbols are given show and
 * hide pairs. Several field names differ from the markup names they read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Web.Media.SmoothStreaming;
using System.Windows.Threading;
using System.Windows.Browser;
using System.Windows.Resources;
using System.Net.NetworkInformation;

namespace eldevia.silverlight.controls
{
    public partial class MediaPlayerCS : Canvas
    {
        #region Many Variables

        /// <summary>
        /// Runs every lookup in sequence and assigns the result straight to a field. Calling it
        /// again repeats the lookups and overwrites each field with whatever FindName returns at
        /// that moment.
        /// </summary>
        private void InitializeAnimationElements()
        {
            #region clean and good
            // The quoted strings must match x:Name values in the markup exactly. A typo is not
            // reported here; it only shows up later as a null field.
            PlayerControls_Enter = MainCanvas.FindName("PlayerControls_MouseEnter") as Storyboard;
            PlayerControls_Leave = MainCanvas.FindName("PlayerControls_MouseLeave") as Storyboard;

            // Play/pause gets the full set of four pointer storyboards, plus separate show and
            // hide storyboards for its play symbol and its pause symbol.
            PlayPauseButton_Enter = MainCanvas.FindName("PlayPauseButton_MouseEnter") as Storyboard;
            PlayPauseButton_Leave = MainCanvas.FindName("PlayPauseButton_MouseLeave") as Storyboard;
            PlayPauseButton_Down = MainCanvas.FindName("PlayPauseButton_MouseDown") as Storyboard;
            PlayPauseButton_Up = MainCanvas.FindName("PlayPauseButton_MouseUp") as Storyboard;
            PlaySymbol_Show = MainCanvas.FindName("PlaySymbol_Show") as Storyboard;
            PlaySymbol_Hide = MainCanvas.FindName("PlaySymbol_Hide") as Storyboard;
            PauseSymbol_Show = MainCanvas.FindName("PauseSymbol_Show") as Storyboard;
            PauseSymbol_Hide = MainCanvas.FindName("PauseSymbol_Hide") as Storyboard;

            // Stop, full screen, previous and next follow the same four-part pattern: MouseEnter,
            // MouseLeave, MouseDown and MouseUp. The field shortens each suffix to _Enter, _Leave,
            // _Down or _Up.
            StopButton_Enter = MainCanvas.FindName("StopButton_MouseEnter") as Storyboard;
            StopButton_Leave = MainCanvas.FindName("StopButton_MouseLeave") as Storyboard;
            StopButton_Down = MainCanvas.FindName("StopButton_MouseDown") as Storyboard;
            StopButton_Up = MainCanvas.FindName("StopButton_MouseUp") as Storyboard;

            MuteButton_Enter = MainCanvas.FindName("MuteButton_MouseEnter") as Storyboard;
            MuteButton_Leave = MainCanvas.FindName("MuteButton_MouseLeave") as Storyboard;
            MuteButton_Down = MainCanvas.FindName("MuteButton_MouseDown") as Storyboard;
            MuteButton_Up = MainCanvas.FindName("MuteButton_MouseUp") as Storyboard;
            // The mute fields drop the word Symbol that the markup names carry. For example,
            // MuteOff_Show reads "MuteOffSymbol_Show". When renaming in XAML, search for the
            // quoted string, not the field name.
            MuteOff_Show = MainCanvas.FindName("MuteOffSymbol_Show") as Storyboard;
            MuteOff_Hide = MainCanvas.FindName("MuteOffSymbol_Hide") as Storyboard;
            MuteOn_Show = MainCanvas.FindName("MuteOnSymbol_Show") as Storyboard;
            MuteOn_Hide = MainCanvas.FindName("MuteOnSymbol_Hide") as Storyboard;

            FullScreenButton_Enter = MainCanvas.FindName("FullScreenButton_MouseEnter") as Storyboard;
            FullScreenButton_Leave = MainCanvas.FindName("FullScreenButton_MouseLeave") as Storyboard;
            FullScreenButton_Down = MainCanvas.FindName("FullScreenButton_MouseDown") as Storyboard;
            FullScreenButton_Up = MainCanvas.FindName("FullScreenButton_MouseUp") as Storyboard;

            PreviousButton_Enter = MainCanvas.FindName("PreviousButton_MouseEnter") as Storyboard;
            PreviousButton_Leave = MainCanvas.FindName("PreviousButton_MouseLeave") as Storyboard;
            PreviousButton_Down = MainCanvas.FindName("PreviousButton_MouseDown") as Storyboard;
            PreviousButton_Up = MainCanvas.FindName("PreviousButton_MouseUp") as Storyboard;

            NextButton_Enter = MainCanvas.FindName("NextButton_MouseEnter") as Storyboard;
            NextButton_Leave = MainCanvas.FindName("NextButton_MouseLeave") as Storyboard;
            NextButton_Down = MainCanvas.FindName("NextButton_MouseDown") as Storyboard;
            NextButton_Up = MainCanvas.FindName("NextButton_MouseUp") as Storyboard;

            // The volume up and down buttons take enter, leave, up and down storyboards, but in a
            // different order from the other buttons. The order has no effect, because the
            // assignments are independent.
            VolumeUpButton_Enter = MainCanvas.FindName("VolumeUpButton_MouseEnter") as Storyboard;
            VolumeUpButton_Leave = MainCanvas.FindName("VolumeUpButton_MouseLeave") as Storyboard;
            VolumeDownButton_Enter = MainCanvas.FindName("VolumeDownButton_MouseEnter") as Storyboard;
            VolumeDownButton_Leave = MainCanvas.FindName("VolumeDownButton_MouseLeave") as Storyboard;
            VolumeUpButton_Up = MainCanvas.FindName("VolumeUpButton_MouseUp") as Storyboard;
            VolumeUpButton_Down = MainCanvas.FindName("VolumeUpButton_MouseDown") as Storyboard;
            VolumeDownButton_Up = MainCanvas.FindName("VolumeDownButton_MouseUp") as Storyboard;
            VolumeDownButton_Down = MainCanvas.FindName("VolumeDownButton_MouseDown") as Storyboard;
            // Only down and up storyboards are fetched for the volume thumb. No enter or leave
            // lookups exist for it, and the same holds for the time thumb further down.
            VolumeThumb_Up = MainCanvas.FindName("VolumeThumb_MouseUp") as Storyboard;
            VolumeThumb_Down = MainCanvas.FindName("VolumeThumb_MouseDown") as Storyboard;

            CatalogButton_Enter = MainCanvas.FindName("CatalogButton_MouseEnter") as Storyboard;
            CatalogButton_Leave = MainCanvas.FindName("CatalogButton_MouseLeave") as Storyboard;
            CatalogButton_Up = MainCanvas.FindName("CatalogButton_MouseUp") as Storyboard;
            CatalogButton_Down = MainCanvas.FindName("CatalogButton_MouseDown") as Storyboard;

            // The catalog scroll buttons mirror the volume buttons: four storyboards each, with up
            // and down looked up before enter and leave.
            CatalogUpButton_Up = MainCanvas.FindName("CatalogUpButton_MouseUp") as Storyboard;
            CatalogUpButton_Down = MainCanvas.FindName("CatalogUpButton_MouseDown") as Storyboard;
            CatalogDownButton_Up = MainCanvas.FindName("CatalogDownButton_MouseUp") as Storyboard;
            CatalogDownButton_Down = MainCanvas.FindName("CatalogDownButton_MouseDown") as Storyboard;
            CatalogUpButton_Enter = MainCanvas.FindName("CatalogUpButton_MouseEnter") as Storyboard;
            CatalogUpButton_Leave = MainCanvas.FindName("CatalogUpButton_MouseLeave") as Storyboard;
            CatalogDownButton_Enter = MainCanvas.FindName("CatalogDownButton_MouseEnter") as Storyboard;
            CatalogDownButton_Leave = MainCanvas.FindName("CatalogDownButton_MouseLeave") as Storyboard;

            GalleryButton_Enter = MainCanvas.FindName("GalleryButton_MouseEnter") as Storyboard;
            GalleryButton_Leave = MainCanvas.FindName("GalleryButton_MouseLeave") as Storyboard;
            GalleryButton_Up = MainCanvas.FindName("GalleryButton_MouseUp") as Storyboard;
            GalleryButton_Down = MainCanvas.FindName("GalleryButton_MouseDown") as Storyboard;

            // The gallery left and right arrows each get enter, leave, up and down storyboards.
            // Their field names, like their markup names, carry no Button suffix.
            GalleryLeft_Enter = MainCanvas.FindName("GalleryLeft_MouseEnter") as Storyboard;
            GalleryLeft_Leave = MainCanvas.FindName("GalleryLeft_MouseLeave") as Storyboard;
            GalleryRight_Enter = MainCanvas.FindName("GalleryRight_MouseEnter") as Storyboard;
            GalleryRight_Leave = MainCanvas.FindName("GalleryRight_MouseLeave") as Storyboard;
            GalleryLeft_Up = MainCanvas.FindName("GalleryLeft_MouseUp") as Storyboard;
            GalleryLeft_Down = MainCanvas.FindName("GalleryLeft_MouseDown") as Storyboard;
            GalleryRight_Up = MainCanvas.FindName("GalleryRight_MouseUp") as Storyboard;
            GalleryRight_Down = MainCanvas.FindName("GalleryRight_MouseDown") as Storyboard;

            TimeThumb_Up = MainCanvas.FindName("TimeThumb_MouseUp") as Storyboard;
            TimeThumb_Down = MainCanvas.FindName("TimeThumb_MouseDown") as Storyboard;

            // The field BufferingArea_Buffer reads the markup name "BufferingArea_Buffering", so
            // the two names cannot be derived from each other.
            BufferingArea_Buffer = MainCanvas.FindName("BufferingArea_Buffering") as Storyboard;

            // In the markup names MenuFadeIn and MenuFadeOut there is no underscore, unlike in the
            // field names.
            MenuFade_In = MainCanvas.FindName("MenuFadeIn") as Storyboard;
            MenuFade_Out = MainCanvas.FindName("MenuFadeOut") as Storyboard;

            // These pointer storyboards keep identical field and markup names, so each field name
            // can be used directly to find its XAML element.
            NewCatMouse_Enter = MainCanvas.FindName("NewCatMouse_Enter") as Storyboard;
            NewCatMouse_Leave = MainCanvas.FindName("NewCatMouse_Leave") as Storyboard;
            NewItemMouse_Enter = MainCanvas.FindName("NewItemMouse_Enter") as Storyboard;
            NewItemMouse_Leave = MainCanvas.FindName("NewItemMouse_Leave") as Storyboard;
            AttachMouse_Enter = MainCanvas.FindName("AttachMouse_Enter") as Storyboard;
            AttachMouse_Leave = MainCanvas.FindName("AttachMouse_Leave") as Storyboard;
            EmbedMouse_Enter = MainCanvas.FindName("EmbedMouse_Enter") as Storyboard;
            EmbedMouse_Leave = MainCanvas.FindName("EmbedMouse_Leave") as Storyboard;
            RecordMouse_Enter = MainCanvas.FindName("RecordMouse_Enter") as Storyboard;
            RecordMouse_Leave = MainCanvas.FindName("RecordMouse_Leave") as Storyboard;
            SocialMouse_Enter = MainCanvas.FindName("SocialMouse_Enter") as Storyboard;
            SocialMouse_Leave = MainCanvas.FindName("SocialMouse_Leave") as Storyboard;
            HDMouse_Enter = MainCanvas.FindName("HDMouse_Enter") as Storyboard;
            HDMouse_Leave = MainCanvas.FindName("HDMouse_Leave") as Storyboard;
            // In this run some fields drop the word Area: NewMedia_Enter reads
            // "NewMediaArea_Enter", NewCatalog_Enter reads "NewCatalogArea_Enter" and Attach_Enter
            // reads "AttachArea_Enter". EmbedArea, RecordArea, SocialArea and HDArea keep it.
            NewMedia_Enter = MainCanvas.FindName("NewMediaArea_Enter") as Storyboard;
            NewMedia_Leave = MainCanvas.FindName("NewMediaArea_Leave") as Storyboard;
            NewCatalog_Enter = MainCanvas.FindName("NewCatalogArea_Enter") as Storyboard;
            NewCatalog_Leave = MainCanvas.FindName("NewCatalogArea_Leave") as Storyboard;
            Attach_Enter = MainCanvas.FindName("AttachArea_Enter") as Storyboard;
            Attach_Leave = MainCanvas.FindName("AttachArea_Leave") as Storyboard;
            EmbedArea_Enter = MainCanvas.FindName("EmbedArea_Enter") as Storyboard;
            EmbedArea_Leave = MainCanvas.FindName("EmbedArea_Leave") as Storyboard;
            RecordArea_Enter = MainCanvas.FindName("RecordArea_Enter") as Storyboard;
            RecordArea_Leave = MainCanvas.FindName("RecordArea_Leave") as Storyboard;
            SocialArea_Enter = MainCanvas.FindName("SocialArea_Enter") as Storyboard;
            SocialArea_Leave = MainCanvas.FindName("SocialArea_Leave") as Storyboard;
            HDArea_Enter = MainCanvas.FindName("HDArea_Enter") as Storyboard;
            HDArea_Leave = MainCanvas.FindName("HDArea_Leave") as Storyboard;

            // The markup name reverses the word order, so NotLoggedIn_Show comes from
            // "ShowNotLoggedIn". Only a show storyboard is fetched here; no hide counterpart is
            // looked up.
            NotLoggedIn_Show = MainCanvas.FindName("ShowNotLoggedIn") as Storyboard;
            CopyLinkMouse_Enter = MainCanvas.FindName("CopyLinkMouse_Enter") as Storyboard;
            CopyLinkMouse_Leave = MainCanvas.FindName("CopyLinkMouse_Leave") as Storyboard;
            CopyEMBMouse_Enter = MainCanvas.FindName("CopyEMBMouse_Enter") as Storyboard;
            CopyEMBMouse_Leave = MainCanvas.FindName("CopyEMBMouse_Leave") as Storyboard;
            // The copy link and copy embed storyboards keep the full MouseUp and MouseDown
            // suffixes in their field names. Other button fields shorten these to _Up and _Down.
            CopyLink_MouseUp = MainCanvas.FindName("CopyLink_MouseUp") as Storyboard;
            CopyLink_MouseDown = MainCanvas.FindName("CopyLink_MouseDown") as Storyboard;
            CopyEMB_MouseUp = MainCanvas.FindName("CopyEMB_MouseUp") as Storyboard;
            CopyEMB_MouseDown = MainCanvas.FindName("CopyEMB_MouseDown") as Storyboard;

            // Only enter storyboards are looked up for the capture start and capture close
            // elements.
            CaptureStart_Enter = MainCanvas.FindName("CaptureStart_Enter") as Storyboard;
            CaptureClose_Enter = MainCanvas.FindName("CaptureClose_Enter") as Storyboard;
            #endregion

            // This is the only lookup that is not a Storyboard. It fetches the element named
            // RootTransform as a ScaleTransform, so if that element is a different transform type,
            // SkinScale is null.
            SkinScale = MainCanvas.FindName("RootTransform") as ScaleTransform;

            // ExpandPlayer and ShrinkPlayer use the same string for both the field and the markup
            // name.
            ExpandPlayer = MainCanvas.FindName("ExpandPlayer") as Storyboard;
            ShrinkPlayer = MainCanvas.FindName("ShrinkPlayer") as Storyboard;

            // These field names drop both the underscore and the word Mouse. For example,
            // PlayButtonCenterEnter reads "PlayButtonCenter_MouseEnter".
            PlayButtonCenterEnter = MainCanvas.FindName("PlayButtonCenter_MouseEnter") as Storyboard;
            PlayButtonCenterLeave = MainCanvas.FindName("PlayButtonCenter_MouseLeave") as Storyboard;
        }

        #endregion
    }
}
