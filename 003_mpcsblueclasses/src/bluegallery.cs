/*
 * Shows a horizontal strip of gallery items and pages it left or right when its arrow paths are
 * clicked. GetXamlElements finds the strip container, the two arrow paths and their hover and
 * press storyboards in MainCanvas, and hooks arrow events only for arrows that exist. Each arrow
 * press plays its press storyboard. It then builds a one-second storyboard that animates the
 * container's Canvas.Left from its current value to the next or previous multiple of 702, using an
 * elastic ease. bluecatalogitem fills the container and sets its Width, and that width is what
 * limits how far the right arrow may page.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Browser;
using eldevia.silverlight.controls.classes;

namespace mpcsblue.classes
{
    public class bluegallery : Gallery
    {
        private Canvas m_galleryMain;
        private Canvas m_galleryItemContainer;
        private Path m_galleryLeft;
        private Path m_galleryRight;
        private Storyboard m_galleryLeft_Enter;
        private Storyboard m_galleryLeft_Leave;
        private Storyboard m_galleryRight_Enter;
        private Storyboard m_galleryRight_Leave;
        private Storyboard m_galleryLeft_Down;
        private Storyboard m_galleryLeft_Up;
        private Storyboard m_galleryRight_Down;
        private Storyboard m_galleryRight_Up;

        public bluegallery(string SkinPath) : base(SkinPath)
        {
            GetXamlElements();
        }

        /// <summary>
        /// Every lookup goes through as, so an element missing from the skin yields null. The arrow
        /// hookups and the storyboard handlers test for that before use.
        /// </summary>
        public override void GetXamlElements()
        {
            GalleryLeft_Enter = MainCanvas.FindName("GalleryLeft_MouseEnter") as Storyboard;
            GalleryLeft_Leave = MainCanvas.FindName("GalleryLeft_MouseLeave") as Storyboard;

            GalleryRight_Enter = MainCanvas.FindName("GalleryRight_MouseEnter") as Storyboard;
            GalleryRight_Leave = MainCanvas.FindName("GalleryRight_MouseLeave") as Storyboard;

            GalleryLeft_Up = MainCanvas.FindName("GalleryLeft_MouseUp") as Storyboard;
            GalleryLeft_Down = MainCanvas.FindName("GalleryLeft_MouseDown") as Storyboard;

            GalleryRight_Up = MainCanvas.FindName("GalleryRight_MouseUp") as Storyboard;
            GalleryRight_Down = MainCanvas.FindName("GalleryRight_MouseDown") as Storyboard;

            GalleryMain = MainCanvas.FindName("GalleryMain") as Canvas;
            GalleryItemContainer = MainCanvas.FindName("GalleryItemContainer") as Canvas;
            GalleryLeft = MainCanvas.FindName("GalleryLeft") as Path;
            GalleryRight = MainCanvas.FindName("GalleryRight") as Path;

            if (GalleryLeft != null)
            {
                GalleryLeft.MouseEnter += new System.Windows.Input.MouseEventHandler(GalleryLeft_MouseEnter);
                GalleryLeft.MouseLeave += new System.Windows.Input.MouseEventHandler(GalleryLeft_MouseLeave);
                GalleryLeft.MouseLeftButtonDown += new MouseButtonEventHandler(GalleryLeft_MouseLeftButtonDown);
                GalleryLeft.MouseLeftButtonUp += new MouseButtonEventHandler(GalleryLeft_MouseLeftButtonUp);
            }
            if (GalleryRight != null)
            {
                GalleryRight.MouseEnter += new System.Windows.Input.MouseEventHandler(GalleryRight_MouseEnter);
                GalleryRight.MouseLeave += new System.Windows.Input.MouseEventHandler(GalleryRight_MouseLeave);
                GalleryRight.MouseLeftButtonDown += new MouseButtonEventHandler(GalleryRight_MouseLeftButtonDown);
                GalleryRight.MouseLeftButtonUp += new MouseButtonEventHandler(GalleryRight_MouseLeftButtonUp);
            }
        }

        /// <summary>
        /// Both overrides are empty, so showing or hiding through them does nothing.
        /// bluecatalogitem makes the gallery visible by setting Visibility directly.
        /// </summary>
        public override void Show()
        {
        }

        public override void Hide()
        {
        }


        private Canvas GalleryMain
        {
            get { return m_galleryMain; }
            set { m_galleryMain = value; }
        }


        /// <summary>
        /// Public so that bluecatalogitem can clear, fill and resize the strip. Both paging
        /// handlers read its Left and Width.
        /// </summary>
        public override Canvas GalleryItemContainer
        {
            get { return m_galleryItemContainer; }
            set { m_galleryItemContainer = value; }
        }


        private Path GalleryLeft
        {
            get { return m_galleryLeft; }
            set { m_galleryLeft = value; }
        }

        private Path GalleryRight
        {
            get { return m_galleryRight; }
            set { m_galleryRight = value; }
        }


        private Storyboard GalleryLeft_Enter
        {
            get { return m_galleryLeft_Enter; }
            set { m_galleryLeft_Enter = value; }
        }

        private Storyboard GalleryLeft_Leave
        {
            get { return m_galleryLeft_Leave; }
            set { m_galleryLeft_Leave = value; }
        }

        private Storyboard GalleryRight_Enter
        {
            get { return m_galleryRight_Enter; }
            set { m_galleryRight_Enter = value; }
        }

        private Storyboard GalleryRight_Leave
        {
            get { return m_galleryRight_Leave; }
            set { m_galleryRight_Leave = value; }
        }

        private Storyboard GalleryLeft_Down
        {
            get { return m_galleryLeft_Down; }
            set { m_galleryLeft_Down = value; }
        }

        private Storyboard GalleryLeft_Up
        {
            get { return m_galleryLeft_Up; }
            set { m_galleryLeft_Up = value; }
        }

        private Storyboard GalleryRight_Down
        {
            get { return m_galleryRight_Down; }
            set { m_galleryRight_Down = value; }
        }

        private Storyboard GalleryRight_Up
        {
            get { return m_galleryRight_Up; }
            set { m_galleryRight_Up = value; }
        }


        /// <summary>
        /// Each hover and release handler plays its matching storyboard only when the skin defined
        /// it.
        /// </summary>
        void GalleryRight_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (GalleryRight_Leave != null) GalleryRight_Leave.Begin();
        }

        void GalleryRight_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (GalleryRight_Enter != null) GalleryRight_Enter.Begin();
        }

        void GalleryLeft_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (GalleryLeft_Leave != null) GalleryLeft_Leave.Begin();
        }

        void GalleryLeft_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (GalleryLeft_Enter != null) GalleryLeft_Enter.Begin();
        }

        void GalleryRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GalleryRight_Up != null) GalleryRight_Up.Begin();
        }

        void GalleryRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press storyboard plays even when no page move follows.
            if (GalleryRight_Down != null) GalleryRight_Down.Begin();

            if (GalleryItemContainer != null)
            {
                // Left is zero or negative while the strip is scrolled, so negating it gives the
                // scrolled distance. For example, Left -702 gives oldLeft 702.
                double oldLeft = Canvas.GetLeft(GalleryItemContainer) * -1;
                // A click during a slide reads Left between two pages, so the move is counted
                // from the nearest page: oldLeft 300 gives page 0, 400 gives page 702.
                double page = Math.Round(oldLeft / 702) * 702;

                // A strip no wider than 702 fits on one page and never moves.
                if (GalleryItemContainer.Width > 702)
                {
                    // Moves only while content remains past the current page; e.g. width 1404 and
                    // page 702 stops, since 1404 is not greater than 1404.
                    if (GalleryItemContainer.Width > (page + 702))
                    {
                        // A fresh storyboard is built on every click, so rapid clicks start
                        // overlapping slides, each starting from Left as it is at that moment.
                        Duration theDuration = new Duration(TimeSpan.FromSeconds(1));
                        Storyboard tmpSB = new Storyboard();
                        tmpSB.Duration = theDuration;

                        DoubleAnimationUsingKeyFrames moveA = new DoubleAnimationUsingKeyFrames();
                        moveA.BeginTime = TimeSpan.FromSeconds(0);
                        Storyboard.SetTarget(moveA, GalleryItemContainer);
                        // Canvas.Left is an attached property, so the path needs the parenthesised
                        // form to target it on the container.
                        Storyboard.SetTargetProperty(moveA, new PropertyPath("(Canvas.L" +
                            "eft)"));
                        
                        EasingDoubleKeyFrame moveFrame1 = new EasingDoubleKeyFrame();
                        moveFrame1.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
                        // The first key frame pins the start to Left as it reads now. A slide
                        // already under way therefore continues from where it is instead of
                        // jumping to a page boundary.
                        moveFrame1.Value = oldLeft * -1;
                        
                        EasingDoubleKeyFrame moveFrame2 = new EasingDoubleKeyFrame();
                        moveFrame2.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(new TimeSpan(0, 0, 1));
                        // Example: page 0 ends at Left -702; page 702 ends at -1404.
                        moveFrame2.Value = (page + 702) * -1;

                        // EaseOut with one oscillation makes the strip overshoot the target and
                        // spring back, settling at the one-second key time.
                        ElasticEase moveEase = new ElasticEase();
                        moveEase.EasingMode = EasingMode.EaseOut;
                        moveEase.Oscillations = 1;
                        moveEase.Springiness = 2;
                        moveFrame2.EasingFunction = moveEase;
                        moveA.KeyFrames.Add(moveFrame1);
                        moveA.KeyFrames.Add(moveFrame2);
                        tmpSB.Children.Add(moveA);

                        // The storyboard is kept only in this local variable and is started
                        // without being stored.
                        tmpSB.Begin();
                    }
                }
     
            }
        }

        void GalleryLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GalleryLeft_Up != null) GalleryLeft_Up.Begin();
        }

        void GalleryLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This mirrors the right arrow, except that the stop test looks at how far the strip
            // is scrolled rather than at its width.
            if (GalleryLeft_Down != null) GalleryLeft_Down.Begin();

            if (GalleryItemContainer != null)
            {
                double oldLeft = Canvas.GetLeft(GalleryItemContainer) * -1;
                // As for the right arrow, the move is counted from the nearest page.
                double page = Math.Round(oldLeft / 702) * 702;

                // As on the right, a strip that fits within 702 is never moved.
                if (GalleryItemContainer.Width > 702)
                {
                    // A scrolled distance of 100 or less counts as already at the start. For
                    // example, oldLeft 80 does nothing, while oldLeft 300 rounds to page 0 and
                    // slides back to Left 0.
                    if (oldLeft > 100)
                    {
                        Duration theDuration = new Duration(TimeSpan.FromSeconds(1));
                        Storyboard tmpSB = new Storyboard();
                        tmpSB.Duration = theDuration;

                        DoubleAnimationUsingKeyFrames moveA = new DoubleAnimationUsingKeyFrames();
                        moveA.BeginTime = TimeSpan.FromSeconds(0);
                        Storyboard.SetTarget(moveA, GalleryItemContainer);
                        Storyboard.SetTargetProperty(moveA, new PropertyPath("(Canvas.L" +
                            "eft)"));

                        EasingDoubleKeyFrame moveFrame1 = new EasingDoubleKeyFrame();
                        moveFrame1.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
                        moveFrame1.Value = oldLeft * -1;

                        EasingDoubleKeyFrame moveFrame2 = new EasingDoubleKeyFrame();
                        moveFrame2.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(new TimeSpan(0, 0, 1));
                        // Example: page 1404 ends at Left -702. Page 0, a click during a slide
                        // back to the start, ends at Left 0 rather than past it.
                        moveFrame2.Value = Math.Max(0, page - 702) * -1;

                        ElasticEase moveEase = new ElasticEase();
                        moveEase.EasingMode = EasingMode.EaseOut;
                        moveEase.Oscillations = 1;
                        moveEase.Springiness = 2;
                        moveFrame2.EasingFunction = moveEase;
                        moveA.KeyFrames.Add(moveFrame1);
                        moveA.KeyFrames.Add(moveFrame2);
                        tmpSB.Children.Add(moveA);

                        tmpSB.Begin();
                    }
                }
            }
        }
    }
}
