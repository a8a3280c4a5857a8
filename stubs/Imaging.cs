// Stand-in for the vendor's image type and image file library, which cannot be had here: an image
// holds a bitmap; ImageIO writes it as TIFF or JPEG by the file's extension and reads it back.
// A file that can't be written gives false rather than an exception, as the caller expects.
// Files are opened through FileStream, so MONO_IOMAP maps backslashes in paths.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Rendario.Imaging
{
    public class AdornedImage
    {
        public AdornedImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}

namespace Common.SimpleImageProcessing
{
    using System;
    using Rendario.Imaging;

    public static class ImageIO
    {
        public static bool Save(AdornedImage image, string path)
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            var format = extension == ".jpg" || extension == ".jpeg" ? ImageFormat.Jpeg : ImageFormat.Tiff;
            try
            {
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    image.Bitmap.Save(stream, format);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        public static AdornedImage Load(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var image = Image.FromStream(stream))
            {
                return new AdornedImage(new Bitmap(image));
            }
        }
    }
}
