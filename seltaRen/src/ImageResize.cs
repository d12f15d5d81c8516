using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace seltaRen
{
    /// <summary>
    /// Picture helpers for the picture upload: which files are pictures, their format, and
    /// shrinking them to the partner's maximum size.
    /// </summary>
    public static class ImageResize
    {
        public enum Dimensions
        {
            Height,
            Width
        }

        private static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" };

        public static bool isImage(string path)
        {
            return Array.IndexOf(imageExtensions, Path.GetExtension(path).ToLower()) >= 0;
        }

        /// <summary>
        /// The format read from the file's first bytes; MemoryBmp when it is none of the known ones.
        /// </summary>
        public static ImageFormat getFormatOfImage(string path)
        {
            byte[] head = new byte[4];
            try
            {
                using (FileStream fs = File.OpenRead(path))
                    fs.Read(head, 0, head.Length);
            }
            catch (IOException)
            {
                return ImageFormat.MemoryBmp;
            }
            if (head[0] == 0xFF && head[1] == 0xD8) return ImageFormat.Jpeg;
            if (head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G') return ImageFormat.Png;
            if (head[0] == 'G' && head[1] == 'I' && head[2] == 'F') return ImageFormat.Gif;
            if (head[0] == 'B' && head[1] == 'M') return ImageFormat.Bmp;
            if ((head[0] == 'I' && head[1] == 'I' && head[2] == 42) || (head[0] == 'M' && head[1] == 'M' && head[3] == 42)) return ImageFormat.Tiff;
            return ImageFormat.MemoryBmp;
        }

        /// <summary>
        /// Scales the image so that the given side is at most size pixels, keeping the aspect
        /// ratio; an image that is small enough keeps its size. A JPEG is encoded again with the
        /// quality level (1-100).
        /// </summary>
        public static Image ConstrainProportions(Image image, int size, Dimensions dimension, int quality)
        {
            double factor = (dimension == Dimensions.Height) ? (double)size / image.Height : (double)size / image.Width;
            if (factor > 1)
                factor = 1;
            int width = Math.Max(1, (int)Math.Round(image.Width * factor));
            int height = Math.Max(1, (int)Math.Round(image.Height * factor));

            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, width, height);
            }
            if (!image.RawFormat.Equals(ImageFormat.Jpeg) || quality < 1 || quality > 100)
                return bmp;

            ImageCodecInfo jpegCodec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, jpegCodec, parameters);
            bmp.Dispose();
            ms.Position = 0;
            return Image.FromStream(ms);
        }
    }
}
