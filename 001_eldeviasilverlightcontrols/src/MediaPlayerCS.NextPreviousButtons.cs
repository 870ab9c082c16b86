/*
 * Mouse handlers for the player's next and previous buttons, each starting its matching
 * storyboard: enter and leave animations for next, a release animation for previous.
 */
namespace eldevia.silverlight.controls
{
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using Microsoft.Web.Media.SmoothStreaming;

    using System.Windows;
    using System.Windows.Input;

    public partial class MediaPlayerCS : Canvas
    {
        void NextButton_MouseLeave(object sender, MouseEventArgs e)
        {
            // The null check makes the event do nothing when no storyboard is assigned.
            if (NextButton_Leave != null) NextButton_Leave.Begin();
        }

        void NextButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (NextButton_Enter != null) NextButton_Enter.Begin();
        }

        /// <summary>
        /// Only the button release is animated here, not the press.
        /// </summary>
        void PreviousButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PreviousButton_Up != null) PreviousButton_Up.Begin();
        }
    }
}
