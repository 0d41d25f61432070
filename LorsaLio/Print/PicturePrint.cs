/*
 * Turns images into ESC/POS raster commands for a receipt printer. GetBitmapData scales a picture
 * to a fixed dot width (570 for a file path, 270 for a Bitmap object), keeps the height in
 * proportion, and thresholds each pixel's luminance into a row-major BitArray where true is a
 * printed dot. Each GetBytes method packs that array into 24-dot strips sent with ESC * mode 33,
 * with each column of a strip as three bytes and the top dot in the high bit. The strips are
 * framed by ESC @ and line-spacing commands, and the QR and Bitmap variants also center the image
 * with ESC a.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using QRCoder;

namespace LorsaLio.Print
{
    public static class PicturePrint
    {
        /// <summary>
        /// A row-major dot grid: the dot at column x, row y is Dots[y * Width + x]. Width and
        /// Height are the scaled sizes, not the source image's.
        /// </summary>
        public class BitmapData
        {
            public BitArray Dots { get; set; }
            public int Height { get; set; }
            public int Width { get; set; }
        }

        /// <summary>
        /// Returns null when the file is missing. Otherwise it returns a self-contained stream
        /// starting with ESC @, so settings sent earlier are reset, and this variant prints
        /// left-aligned.
        /// </summary>
        public static byte[] GetBytesFromFile(string path)
        {
            if (!File.Exists(path))
                return null;

            var data = GetBitmapData(path);
            var binaryReader = data.Dots;
            // BitConverter follows machine byte order, so on little-endian machines width[0] and
            // width[1] are the low and high bytes that ESC * expects.
            var width = BitConverter.GetBytes(data.Width);
            var index = 0;

            using (var memoryStream = new MemoryStream())
            using (var @writer = new BinaryWriter(memoryStream))
            {
                writer.Write((char)0x1B);
                writer.Write('@');      // Init
                writer.Write((char)0x1B);
                writer.Write('3');
                writer.Write((byte)24); // height of strip. Most use either 24 or 32. But can be adjusted to have thinner strips.

                // Each pass emits one 24-row strip, and index is the strip's top row. A 50-row
                // image gives strips at rows 0, 24 and 48.
                while (index < data.Height)
                {
                    writer.Write((char)0x1B);
                    writer.Write('*');  // bit-image mode
                    // Mode 33 is 24-dot double density, so after the two width bytes the printer
                    // expects Width columns of three bytes each, which the loops below produce.
                    writer.Write((byte)33);
                    writer.Write(width[0]);  // width low byte
                    writer.Write(width[1]);  // width high byte

                    for (var x = 0; x < data.Width; ++x)
                        for (var k = 0; k < 3; ++k)
                        {
                            byte slice = 0;
                            for (var b = 0; b < 8; ++b)
                            {
                                // This is the row for bit b of byte k. With index 24, k 1 and b 3,
                                // y = (3 + 1) * 8 + 3 = 35. Rows past the bottom of the image
                                // index beyond the array, so the last partial strip is padded with
                                // white.
                                var y = (((index / 8) + k) * 8) + b;
                                var i = (y * data.Width) + x;
                                bool v = false;
                                if (i < binaryReader.Length)
                                    v = binaryReader[i];

                                // Bit 7 holds the topmost of the 8 rows, so b = 0 shifts by 7.
                                slice |= (byte)((v ? 1 : 0) << (7 - b));
                            }

                            writer.Write(slice);
                        }

                    index += 24;
                    // The LF prints the strip and feeds by the 24-dot spacing set above, so strips
                    // join without gaps.
                    writer.Write('\n');
                }

                // Spacing 30 is set before returning so that text printed afterwards does not keep
                // the 24-dot spacing.
                writer.Write((char)0x1B);
                writer.Write('3');      // Reset to default line-spacing
                writer.Write((byte)30);

                writer.Flush();
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// From QrCode
        /// </summary>
        /// <param name="qrCode"></param>
        /// <returns></returns>
        public static byte[] GetBytesFromQrObject(QRCode qrCode)
        {
            // This draws one pixel per QR module with no quiet zone. GetBitmapData then stretches
            // the graphic to 270 dots wide.
            var bitmap = qrCode.GetGraphic(1, Color.Black, Color.White, false);
            var data = GetBitmapData(bitmap);
            var binaryReader = data.Dots;
            var width = BitConverter.GetBytes(data.Width);
            var index = 0;

            using (var memoryStream = new MemoryStream())
            using (var @writer = new BinaryWriter(memoryStream))
            {
                writer.Write((char)0x1B);
                writer.Write('@');      // Init
                writer.Write((char)0x1B);
                writer.Write('3');
                writer.Write((byte)24); // height of strip. Most use either 24 or 32. But can be adjusted to have thinner strips.

                // ESC a 49 centers the image. The strip loop that follows matches
                // GetBytesFromFile.
                writer.Write((char)0x1B);
                writer.Write((char)97);
                writer.Write((byte)49);

                while (index < data.Height)
                {
                    writer.Write((char)0x1B);
                    writer.Write('*');  // bit-image mode
                    writer.Write((byte)33);
                    writer.Write(width[0]);  // width low byte
                    writer.Write(width[1]);  // width high byte

                    for (var x = 0; x < data.Width; ++x)
                        for (var k = 0; k < 3; ++k)
                        {
                            byte slice = 0;
                            for (var b = 0; b < 8; ++b)
                            {
                                var y = (((index / 8) + k) * 8) + b;
                                var i = (y * data.Width) + x;
                                bool v = false;
                                if (i < binaryReader.Length)
                                    v = binaryReader[i];

                                slice |= (byte)((v ? 1 : 0) << (7 - b));
                            }

                            writer.Write(slice);
                        }

                    index += 24;
                    writer.Write('\n');
                }

                writer.Write((char)0x1B);
                writer.Write('3');      // Reset to default line-spacing
                writer.Write((byte)30);

                writer.Flush();
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Produces the same stream as the QR variant for any Bitmap. GetBitmapData disposes bmp,
        /// so the caller must not use it after this call.
        /// </summary>
        public static byte[] GetBytesFromBitmap(Bitmap bmp)
        {
            var data = GetBitmapData(bmp);
            var binaryReader = data.Dots;
            var width = BitConverter.GetBytes(data.Width);
            var index = 0;

            using (var memoryStream = new MemoryStream())
            using (var @writer = new BinaryWriter(memoryStream))
            {
                writer.Write((char)0x1B);
                writer.Write('@');      // Init
                writer.Write((char)0x1B);
                writer.Write('3');
                writer.Write((byte)24); // height of strip. Most use either 24 or 32. But can be adjusted to have thinner strips.

                writer.Write((char)0x1B);
                writer.Write((char)97);
                writer.Write((byte)49);

                while (index < data.Height)
                {
                    writer.Write((char)0x1B);
                    writer.Write('*');  // bit-image mode
                    writer.Write((byte)33);
                    writer.Write(width[0]);  // width low byte
                    writer.Write(width[1]);  // width high byte

                    for (var x = 0; x < data.Width; ++x)
                        for (var k = 0; k < 3; ++k)
                        {
                            byte slice = 0;
                            for (var b = 0; b < 8; ++b)
                            {
                                var y = (((index / 8) + k) * 8) + b;
                                var i = (y * data.Width) + x;
                                bool v = false;
                                if (i < binaryReader.Length)
                                    v = binaryReader[i];

                                slice |= (byte)((v ? 1 : 0) << (7 - b));
                            }

                            writer.Write(slice);
                        }

                    index += 24;
                    writer.Write('\n');
                }

                writer.Write((char)0x1B);
                writer.Write('3');      // Reset to default line-spacing
                writer.Write((byte)30);

                writer.Flush();
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Loads and disposes the file itself. Pixels are sampled, not averaged: output dot (x, y)
        /// reads the source pixel at (x / scale, y / scale), truncated.
        /// </summary>
        public static BitmapData GetBitmapData(string bmpFileName)
        {
            using (var bitmap = (Bitmap)Image.FromFile(bmpFileName))
            {
                var threshold = 127;
                var index = 0;
                // This fixes the width at 570 dots. A 1140 x 600 file gives scale 0.5 and a 570 x
                // 300 grid, and dot (10, 4) samples source pixel (20, 8).
                var scale = (double)570 / bitmap.Width;
                var rectX = (int)(bitmap.Height * scale);
                var rectY = (int)(bitmap.Width * scale);
                // rectX counts rows and rectY counts columns.
                var dimensions = (rectY) * (rectX);
                var dots = new BitArray(dimensions);

                for (var y = 0; y < rectX; y++)
                    for (var x = 0; x < rectY; x++)
                    {
                        var _x = (int)(x / scale);
                        var _y = (int)(y / scale);
                        var color = bitmap.GetPixel(_x, _y);
                        // Luminance is weighted 0.3 R + 0.59 G + 0.11 B, and values below 127
                        // become dots. Alpha is ignored, so transparent pixels print by their
                        // stored RGB.
                        var luminance = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
                        dots[index] = (luminance < threshold);
                        index++;
                    }

                return new BitmapData()
                {
                    Dots = dots,
                    Height = (int)(bitmap.Height * scale),
                    Width = (int)(bitmap.Width * scale)
                };
            }
        }

        /// <summary>
        /// Disposes the passed Bitmap through the using block. The width is fixed at 270 dots, so a
        /// 27-pixel QR graphic gets scale 10 and each module becomes a 10 x 10 block of dots.
        /// </summary>
        public static BitmapData GetBitmapData(Bitmap bitmap)
        {
            using (bitmap)
            {
                var threshold = 127;
                var index = 0;
                var scale = (double)270 / bitmap.Width;
                var rectX = (int)(bitmap.Height * scale);
                var rectY = (int)(bitmap.Width * scale);
                var dimensions = (rectY) * (rectX);
                var dots = new BitArray(dimensions);

                for (var y = 0; y < rectX; y++)
                    for (var x = 0; x < rectY; x++)
                    {
                        var _x = (int)(x / scale);
                        var _y = (int)(y / scale);
                        var color = bitmap.GetPixel(_x, _y);
                        var luminance = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
                        dots[index] = (luminance < threshold);
                        index++;
                    }

                return new BitmapData()
                {
                    Dots = dots,
                    Height = (int)(bitmap.Height * scale),
                    Width = (int)(bitmap.Width * scale)
                };
            }
        }
    }
}
