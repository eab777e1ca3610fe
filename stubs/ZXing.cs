// Stand-in for the BarcodeWriter of ZXing.Net's engine build, which NuGet does not serve: a
// BarcodeWriter<Color32[]> whose renderer turns the BitMatrix into black and white pixels.
// ZXing.Net (the NuGet package) does the encoding.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter() { Renderer = new Color32Renderer(); }
    }

    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    byte shade = matrix[x, y] ? (byte)0 : (byte)255;
                    pixels[y * matrix.Width + x] = new Color32(shade, shade, shade, 255);
                }
            }
            return pixels;
        }
    }
}
