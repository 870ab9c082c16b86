using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Web.Media.SmoothStreaming;
using System.Collections.Generic;

namespace eldevia.silverlight.controls
{
    public partial class SmoothStreamingGraph : UserControl
    {
        #region locals
        MediaPlayerCS player;
        Line linegraph = new Line();
        SolidColorBrush graphbrush = new SolidColorBrush();
        double Yaxis;
        readonly double xStart;
        double CurrentX;
        TrackInfo track;
        StreamInfo stream;
        IList<TrackInfo> tracklist;
        #endregion

        #region constructors/initializers
        public SmoothStreamingGraph()
        {
            InitializeComponent();
        }

        public SmoothStreamingGraph(MediaPlayerCS Player)
        {
            InitializeComponent();
            
            //Set locals
            player = Player;
            track = player.VideoWindow.VideoDownloadTrack;
            stream = track.Stream;
            tracklist = stream.SelectedTracks;
            
            //Get Y-Axis coordinate
            SetGraphText();
            GetYAxis();
            // The graph starts at the gridlines' left edge so the line stays aligned with the
            // rows.
            xStart = Canvas.GetLeft(linerate1);
            
            //Set the line properties
            graphbrush.Color = Colors.Red;
            linegraph.Stroke = graphbrush;
            linegraph.StrokeThickness = 4;
            linegraph.Y1 = Yaxis;
            linegraph.Y2 = Yaxis;
            linegraph.X1 = xStart;
            linegraph.X2 = xStart;

            //Add new line to display on first load
            LayoutRoot.Children.Add(linegraph);
        
            //assign event handlers
            player.TimeUpdater.Tick += new EventHandler(TimeUpdater_Tick);
            // Each switch adds a connector and a new segment to the canvas. Ticks only extend the
            // current segment.
            player.VideoWindow.DownloadTrackChanged += new EventHandler<TrackChangedEventArgs>(VideoWindow_DownloadTrackChanged);
        }
        #endregion

        #region graph stuff
        /// <summary>
        /// Update the position of the graph line relative to the player's time 
        /// reported by the slider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeUpdater_Tick(object sender, EventArgs e)
        {
            //bitrate graph
            if (player.VideoWindow is SmoothStreamingMediaElement)
            {
                try
                {
                    //Update the ending point of the line to match the 
                    //current side of the line
                    CurrentX = xStart + (((player.VideoWindow.Position.TotalMilliseconds / player.VideoWindow.NaturalDuration.TimeSpan.TotalMilliseconds) * 500));
                    linegraph.X2 = CurrentX;
                    // Segments added after a track change start with thickness 0, so the first
                    // tick that extends one also makes it visible.
                    linegraph.StrokeThickness = 4;

                    //Remove any lines that reach past the line's current x-coordinate
                    for (int x = 0; x <= LayoutRoot.Children.Count - 1; x++)
                    {
                        //Make sure the item is a line, and check its coordinates
                        //against the current position
                        if (LayoutRoot.Children[x].GetType() == typeof(Line))
                        {
                            Line tmp = (Line)LayoutRoot.Children[x];
                            bool remove = false;
                            // These checks keep only lines at or before the current position, so
                            // after a backward seek the segments drawn past the new position are
                            // dropped. Casting to int ignores sub-pixel differences.
                            if ((int)tmp.X2 > (int)CurrentX)
                            {
                                //Remove any line that ends past the current position
                                if (tmp.X2 > xStart)
                                {
                                    remove = true;
                                }
                            }

                            //Remove any reversed line
                            if ((int)tmp.X1 > (int)tmp.X2)
                            {
                                remove = true;
                            }

                            //Remove any horizontal line that lies entirely past the current x-coordinate
                            if ((int)tmp.X1 > (int)CurrentX) 
                            {
                                if ((int)tmp.X2 > (int)CurrentX) 
                                {
                                    if ((int)tmp.Y1 == (int)tmp.Y2)
                                    {
                                        remove = true;
                                    }
                                }
                            }

                            if (remove)
                            {
                                LayoutRoot.Children.RemoveAt(x);
                                // RemoveAt shifts the later children down by one, so the same
                                // index must be checked again.
                                x--;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string ex2 = ex.Message;
                }
            }
        }

        private void VideoWindow_DownloadTrackChanged(object sender, TrackChangedEventArgs e)
        {
            //This is to prevent the line from drawing with the initial track change
            if (player.VideoWindow.CurrentState == SmoothStreamingMediaElementState.Playing)
            {
                //A track has changed, so create a new line
                linegraph.X2 = xStart + (((player.VideoWindow.Position.TotalMilliseconds / player.VideoWindow.NaturalDuration.TimeSpan.TotalMilliseconds) * 500));

                // The old row's Y must be read before GetYAxis overwrites Yaxis with the new
                // track's row.
                double tmpY = linegraph.Y1;

                // This vertical connector runs from the old row to the new row at the current X.
                linegraph = new Line();
                linegraph.StrokeThickness = 2;
                linegraph.Stroke = graphbrush;
                linegraph.X1 = xStart + (((player.VideoWindow.Position.TotalMilliseconds / player.VideoWindow.NaturalDuration.TimeSpan.TotalMilliseconds) * 500));
                linegraph.X2 = linegraph.X1;
                linegraph.Y1 = tmpY;
                GetYAxis();
                linegraph.Y2 = Yaxis;
                LayoutRoot.Children.Add(linegraph);

                //Create a second line, invisible, to make it look like
                //you just moved the line down
                linegraph = new Line();
                linegraph.StrokeThickness = 0;
                linegraph.Stroke = graphbrush;
                linegraph.Y1 = Yaxis;
                linegraph.Y2 = Yaxis;
                linegraph.X1 = xStart + (((player.VideoWindow.Position.TotalMilliseconds / player.VideoWindow.NaturalDuration.TimeSpan.TotalMilliseconds) * 500));
                LayoutRoot.Children.Add(linegraph);
            }
        }

        /// <summary>
        /// Get the correct Y-axis coordinate for the current bitrate
        /// </summary>
        private void GetYAxis()
        {
            foreach (TrackInfo tmp2 in tracklist)
            {
                // The row is chosen by bitrate match, so a track that is not in tracklist leaves
                // Yaxis unchanged.
                if (player.VideoWindow.VideoDownloadTrack.Bitrate == tmp2.Bitrate)
                {
                    // The track's place in the list picks its row, as it does its label: the first
                    // maps to the bottom row and the eighth to the top. Later ones have no row and
                    // keep the previous Yaxis.
                    switch (tracklist.IndexOf(tmp2))
                    {
                        case 0:
                            Yaxis = Canvas.GetTop(linerate1);
                            break;
                        case 1:
                            Yaxis = Canvas.GetTop(linerate2);
                            break;
                        case 2:
                            Yaxis = Canvas.GetTop(linerate3);
                            break;
                        case 3:
                            Yaxis = Canvas.GetTop(linerate4);
                            break;
                        case 4:
                            Yaxis = Canvas.GetTop(linerate5);
                            break;
                        case 5:
                            Yaxis = Canvas.GetTop(linerate6);
                            break;
                        case 6:
                            Yaxis = Canvas.GetTop(linerate7);
                            break;
                        case 7:
                            Yaxis = Canvas.GetTop(linerate8);
                            break;
                    }
                }
            }
        }

        public void SetGraphText()
        {
            int index = 1;

            // Labels are filled in list order, up to the eight text blocks. For later tracks,
            // FindName finds no text block and they are skipped.
            foreach (TrackInfo track in tracklist)
            {
               string textblockname = "txtrate" + index.ToString();

               // Names run txtrate1 to txtrate8, matching the bottom-to-top rows.
               TextBlock tmp = (TextBlock)FindName(textblockname.ToString());
               if (tmp != null)
               {
                   tmp.Text = track.Bitrate.ToString();
               }
               index++;
            }
        }
        #endregion
    }
}
