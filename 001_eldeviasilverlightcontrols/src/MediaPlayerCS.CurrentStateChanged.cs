/*
 * Keeps the player's overlay in step with the video element's playback state. Each state change
 * hides or shows the buffering area, its text and its animation, fills in the total running time
 * once playback starts, and starts or stops the timer that refreshes the position display. The
 * handler reads CurrentState afresh in each check, so one call can hide the overlay and then show
 * it again. The same steps run for a plain MediaElement and for the smooth-streaming element, each
 * using its own state enumeration. Any exception is reported through a browser alert rather than
 * thrown back to the caller.
 */
namespace eldevia.silverlight.controls
{
    public partial class MediaPlayerCS : System.Windows.Controls.Canvas
    {
        /// <summary>
        /// Runs on each state change of VideoWindow; it reacts only to the state now current and
        /// keeps no record of the previous one.
        /// </summary>
        private void VideoWindow_CurrentStateChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The type test picks which state enumeration the comparisons below use; anything
                // that is not a MediaElement takes the smooth-streaming branch.
                if (VideoWindow is System.Windows.Controls.MediaElement)
                {
                    // Hiding comes first for every state other than Buffering, so the later checks
                    // can show the overlay again; for Opening the overlay is hidden here and shown
                    // again a few lines below, so it ends visible.
                    if (VideoWindow.CurrentState != System.Windows.Media.MediaElementState.Buffering)
                    {
                        if (BufferingArea != null)
                        {
                            BufferingArea.Visibility = System.Windows.Visibility.Collapsed;
                            BufferingText.Visibility = System.Windows.Visibility.Collapsed;
                            if (BufferingArea_Buffer != null) BufferingArea_Buffer.Stop();
                        }
                    }
                    if (VideoWindow.CurrentState == System.Windows.Media.MediaElementState.Playing)
                    {
                        // A live stream's duration has no time span, so it shows no total time.
                        if (TotalTimeText != null && VideoWindow.NaturalDuration.HasTimeSpan)
                        {
                            // Each field is two digits, taken from the hour, minute and second
                            // parts, so a duration of 1 h 5 min 7 s shows 01:05:07.
                            TotalTimeText.Text = string.Format("{0:00}:{1:00}:{2:00}", VideoWindow.NaturalDuration.TimeSpan.Hours, VideoWindow.NaturalDuration.TimeSpan.Minutes, VideoWindow.NaturalDuration.TimeSpan.Seconds);
                        }
                        // The timer is started only when it is not already running, so repeated
                        // Playing events do not call Start again.
                        if (!TimeUpdater.IsEnabled) TimeUpdater.Start();
                    }
                    if (VideoWindow.CurrentState == System.Windows.Media.MediaElementState.Buffering)
                    {
                        BufferingArea.Visibility = System.Windows.Visibility.Visible;
                        BufferingText.Visibility = System.Windows.Visibility.Visible;
                        if (BufferingArea_Buffer != null) BufferingArea_Buffer.Begin();
                    }
                    // States before playback can begin also show the buffering overlay, so the
                    // user sees activity while the media opens or a license is handled.
                    if ((VideoWindow.CurrentState == System.Windows.Media.MediaElementState.Opening) || (VideoWindow.CurrentState == System.Windows.Media.MediaElementState.AcquiringLicense) || (VideoWindow.CurrentState == System.Windows.Media.MediaElementState.Individualizing))
                    {
                        BufferingArea.Visibility = System.Windows.Visibility.Visible;
                        BufferingText.Visibility = System.Windows.Visibility.Visible;
                        if (BufferingArea_Buffer != null) BufferingArea_Buffer.Begin();
                    }
                    // Only these three states stop the position timer; Buffering and the opening
                    // states leave it as it was.
                    if ((VideoWindow.CurrentState == System.Windows.Media.MediaElementState.Paused) || (VideoWindow.CurrentState == System.Windows.Media.MediaElementState.Stopped) || (VideoWindow.CurrentState == System.Windows.Media.MediaElementState.Closed))
                    {
                        TimeUpdater.Stop();
                    }
                }
                else //Assume SSP here since it is the only two players allowed by the code . //
                {
                    // Same steps as the MediaElement branch, compared against the smooth-streaming
                    // state values.
                    if (VideoWindow.CurrentState != Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Buffering)
                    {
                        if (BufferingArea != null)
                        {
                            BufferingArea.Visibility = System.Windows.Visibility.Collapsed;
                            BufferingText.Visibility = System.Windows.Visibility.Collapsed;
                            if (BufferingArea_Buffer != null) BufferingArea_Buffer.Stop();
                        }
                    }
                    if (VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
                    {
                        // A live stream's duration has no time span, so it shows no total time.
                        if (TotalTimeText != null && VideoWindow.NaturalDuration.HasTimeSpan)
                        {
                            TotalTimeText.Text = string.Format("{0:00}:{1:00}:{2:00}", VideoWindow.NaturalDuration.TimeSpan.Hours, VideoWindow.NaturalDuration.TimeSpan.Minutes, VideoWindow.NaturalDuration.TimeSpan.Seconds);
                        }
                        if (!TimeUpdater.IsEnabled) TimeUpdater.Start();
                    }
                    if (VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Buffering)
                    {
                        BufferingArea.Visibility = System.Windows.Visibility.Visible;
                        BufferingText.Visibility = System.Windows.Visibility.Visible;
                        if (BufferingArea_Buffer != null) BufferingArea_Buffer.Begin();
                    }
                    if ((VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Opening) || (VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.AcquiringLicense) || (VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Individualizing))
                    {
                        BufferingArea.Visibility = System.Windows.Visibility.Visible;
                        BufferingText.Visibility = System.Windows.Visibility.Visible;
                        if (BufferingArea_Buffer != null) BufferingArea_Buffer.Begin();
                    }
                    if ((VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Paused) || (VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Stopped) || (VideoWindow.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Closed))
                    {
                        TimeUpdater.Stop();
                    }
                }
            }
            catch (System.Exception Err)
            {
                // The message includes the exception text so the failing step can be found; the
                // handler then returns with the overlay and timer in whatever state they had
                // reached.
                System.Windows.Browser.HtmlPage.Window.Alert("Problem in Current State Chenged Event: " + Err.Message);
            }
        }
    }
}
