// Stand-in for FluxJpeg.Core.Decoder.JpegDecoder, reading through StbImageSharp.
using System.IO;
using StbImageSharp;

namespace FluxJpeg.Core.Decoder
{
    public class JpegDecoder
    {
        readonly Stream input;

        public JpegDecoder(Stream input)
        {
            this.input = input;
        }

        public DecodedJpeg Decode()
        {
            // Accepts any format StbImageSharp reads, such as PNG or BMP, whereas FluxJpeg's
            // decoder parses only JPEG.
            ImageResult result = ImageResult.FromStream(input);
            int planes = result.Comp == StbImageSharp.ColorComponents.Grey ? 1 : 3;
            int stride = (int)result.Comp;
            var raster = new byte[planes][,];
            for (int c = 0; c < planes; c++)
                raster[c] = new byte[result.Width, result.Height];
            int i = 0;
            for (int y = 0; y < result.Height; y++)
                for (int x = 0; x < result.Width; x++, i += stride)
                    for (int c = 0; c < planes; c++)
                        raster[c][x, y] = result.Data[i + c];
            var model = new ColorModel { colorspace = planes == 1 ? ColorSpace.Gray : ColorSpace.RGB };
            return new DecodedJpeg(new Image(model, raster));
        }
    }
}
