/*
 * Lets the user pick an image file and shrinks it to fit given bounds, re-encoding it as JPEG only
 * when scaling is needed. ResizeImage loads the bytes with GDI+ and scales them into a GDI+
 * Bitmap. It then passes the result as BMP into a WPF BitmapImage, so JpegBitmapEncoder can apply
 * the quality level.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Pelnevik.Cross.WPF
{
    public class GPhotoPickerService : GFileOpenPickerService, IPhotoPickerService, IService
    {
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        public async Task<byte[]> Pick(int width, int height, int quality)
        {
            // A cancelled dialog gives null, which is returned without resizing.
            var data = await Pick("*.jpg");
            if (data != null)
            {
                data = ResizeImage(data, width, height, quality);
            }
            return data;
        }

        public static byte[] ResizeImage(byte[] data, int width, int height, int quality)
        {
            byte[] result = data;
            using (Image img = CreateImage(data))
            {
                int w = img.Width;
                int h = img.Height;

                // Swaps the bounds so their long side matches the image's long side; square images
                // and square bounds keep them as given.
                if (h > w && height < width || h < w && height > width)
                {
                    int temp = width;
                    width = height;
                    height = temp;
                }

                // Only shrinks: an image within bounds returns the original bytes unchanged, in
                // whatever format they were.
                if (w > width || h > height)
                {
                    double newWidthAspect = (double)width / w;
                    double newHeightAspect = (double)height / h;

                    // The smaller ratio keeps the aspect and fits both sides. For example, a
                    // 4000x3000 image with bounds 600x1000 swaps them to 1000x600; the ratios are
                    // 0.25 and 0.2, giving 800x600.
                    double scale = Math.Min(newWidthAspect, newHeightAspect);

                    // The casts truncate toward zero, so a side may come out a pixel under its
                    // bound.
                    w = (int)(w * scale);
                    h = (int)(h * scale);
                    using (var bitmap = new Bitmap(img, new Size(w, h)))
                    {
                        result = CreateJpeg(CreateBitmapImage(bitmap), quality);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The stream is left open: the image reads from it for as long as it is used.
        /// </summary>
        private static Image CreateImage(byte[] data)
        {
            var stream = new MemoryStream(data);
            return Image.FromStream(stream);
        }

        private static byte[] CreateJpeg(BitmapImage image, int quality)
        {
            MemoryStream ms = new MemoryStream();
            var encoder = new JpegBitmapEncoder() { QualityLevel = quality };
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(ms);
            return ms.ToArray();
        }

        private static BitmapImage CreateBitmapImage(Bitmap bitmap)
        {
            var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Bmp);
            // Rewinds so BitmapImage decodes from the start of the BMP just written.
            stream.Position = 0;
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            result.StreamSource = stream;
            result.EndInit();
            return result;
        }
    }
}
