// Stand-in for the IIS Smooth Streaming client's track, stream and state types.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.Media.SmoothStreaming
{
    public enum SmoothStreamingMediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped, Individualizing, AcquiringLicense, ClipPlaying }

    public class StreamInfo
    {
        readonly List<TrackInfo> selectedTracks = new List<TrackInfo>();

        public IList<TrackInfo> SelectedTracks { get { return selectedTracks; } }
    }

    public class TrackInfo
    {
        internal TrackInfo(uint index, ulong bitrate, StreamInfo stream)
        {
            Index = index;
            Bitrate = bitrate;
            Stream = stream;
        }

        public uint Index { get; protected set; }
        public ulong Bitrate { get; protected set; }
        public StreamInfo Stream { get; private set; }
    }

    public class TrackChangedEventArgs : EventArgs
    {
    }
}
