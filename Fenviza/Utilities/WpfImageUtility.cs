/*
 * Converts a System.Drawing bitmap into a WPF BitmapImage by passing it through an in-memory BMP.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Fenviza.Utilities
{
    public class WpfImageUtility

    {

        public static BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Bmp);
                // Save leaves the stream at its end, so it is rewound before WPF reads it.
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();  
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes the image during EndInit, so it stays usable after the using
                // block disposes the stream.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }

        }
    }
}
