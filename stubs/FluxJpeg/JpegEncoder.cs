// Stand-in for FluxJpeg.Core.Encoder.JpegEncoder, writing through StbImageWriteSharp.
using System.IO;
using StbImageWriteSharp;

namespace FluxJpeg.Core.Encoder
{
    public class JpegEncoder
    {
        readonly Image image;
        readonly int quality;
        readonly Stream outStream;

        public JpegEncoder(Image image, int quality, Stream outStream)
        {
            this.image = image;
            this.quality = quality;
            this.outStream = outStream;
        }

        public void Encode()
        {
            int width = image.Width, height = image.Height;
            byte[] data = new byte[width * height * 3];
            int i = 0;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    for (int c = 0; c < 3; c++)
                        data[i++] = image.Raster[c][x, y];
            new ImageWriter().WriteJpg(data, width, height, ColorComponents.RedGreenBlue, outStream, quality);
        }
    }
}
