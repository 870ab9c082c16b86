// Stand-in for Microsoft.Expression.Drawing's BlockArrow shape (headless, no geometry).
using System.Windows.Markup;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Media
{
    public enum ArrowOrientation { Left, Right, Up, Down }
}

namespace Microsoft.Expression.Shapes
{
    public sealed class BlockArrow : Shape
    {
        /// <summary>
        /// A plain property here; the library's Orientation is a dependency property.
        /// </summary>
        public ArrowOrientation Orientation { get; set; }
    }
}
