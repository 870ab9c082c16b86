using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using System.Windows.Browser;
using Microsoft.Web.Media.SmoothStreaming;

namespace eldevia.silverlight.controls
{
    public partial class MediaPlayerCS : Canvas
    {
    }
}
