/*
 * A plain data holder for the member and the current video, placeholder and caption; MediaPlayerCS
 * creates one per player as CurrentMember. Each property only reads and writes its own backing
 * field, with no checks and no change notification, so setting a value updates nothing on screen
 * by itself.
 */
using System;

namespace eldevia.silverlight.controls.classes
{
    public class Members
    {
        private string _memberid;
        public string MemberID
        {
            get { return _memberid; }
            set { _memberid = value; }
        }

        private bool _isloggedin;
        public bool isLoggedIn
        {
            get { return _isloggedin; }
            set { _isloggedin = value; }
        }

        private string _alternatepath;
        public string AlternatePath
        {
            get { return _alternatepath; }
            set { _alternatepath = value; }
        }

        private string _currentvideoid;
        public string CurrentVideoID
        {
            get { return _currentvideoid; }
            set { _currentvideoid = value; }
        }

        /// <summary>
        /// Holds the video as a Uri, while CurrentVideoID is a string; both stay null until set,
        /// and the two flags start false.
        /// </summary>
        private Uri _currentvideo;
        public Uri CurrentVideo
        {
            get { return _currentvideo; }
            set { _currentvideo = value; }
        }

        private string _currentPlaceHolder;
        public string CurrentPlaceHolder
        {
            get { return _currentPlaceHolder; }
            set { _currentPlaceHolder = value; }
        }

        private string _currentCaption;
        public string CurrentCaption
        {
            get { return _currentCaption; }
            set { _currentCaption = value; }
        }

        private bool _showprivate;
        public bool ShowPrivate
        {
            get { return _showprivate; }
            set { _showprivate = value; }
        }
    }
}
