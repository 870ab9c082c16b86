/*
 * Contract for one gallery item: references to a media player and image viewer, its Image and
 * caption, media and placeholder strings, and flags for streaming, closed captions and pausing
 * while seeking.
 */
using System.Windows.Controls;
using System.Windows;
using eldevia.silverlight.controls;

namespace eldevia.silverlight.controls.interfaces
{
     public interface IGalleryItemControl
     {

         MediaPlayerCS player { get; set; }
         ImageViewerCS viewer { get; set; }


         Canvas MainCanvas { get; set; }
        Image ClipImage { get; set; }
        TextBlock Caption { get; set; }
        string VideoUri {get;set;}
         string PlaceHolder { get; set; }
         string CaptionText { get; set; }
         bool isStream { get; set; }
         bool isClosedCaption { get; set; }

         bool PauseWhenSeeking { get; set; }
        void GetSkin(string skinpath);

        void GetXamlElements();

    }
}
