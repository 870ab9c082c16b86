// Stand-in for FluxJpeg.Core's image model (ColorModel, ColorSpace, Image, DecodedJpeg).
namespace FluxJpeg.Core
{
    public enum ColorSpace { Gray, RGB }

    public struct ColorModel
    {
        public ColorSpace colorspace;
    }

    public class Image
    {
        ColorModel colorModel;

        public Image(ColorModel cm, byte[][,] raster)
        {
            colorModel = cm;
            Raster = raster;
        }

        public byte[][,] Raster { get; private set; }
        public int Width { get { return Raster[0].GetLength(0); } }
        public int Height { get { return Raster[0].GetLength(1); } }

        public void ChangeColorSpace(ColorSpace cs)
        {
            if (colorModel.colorspace == cs)
                return;
            if (cs != ColorSpace.RGB)
                throw new System.NotSupportedException();
            Raster = new[] { Raster[0], (byte[,])Raster[0].Clone(), (byte[,])Raster[0].Clone() };
            colorModel.colorspace = cs;
        }
    }

    public class DecodedJpeg
    {
        internal DecodedJpeg(Image image) { Image = image; }
        public Image Image { get; private set; }
    }
}
