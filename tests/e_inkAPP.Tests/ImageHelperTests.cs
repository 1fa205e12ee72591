/*
 * Checks the two image helpers: ImageHelper for the 296x128 sign and ImageHelper1 for the 400x300
 * sign. Picture paints a white bitmap with four marked pixels, and the packing tests decode the
 * expected bytes from those pixels. In the black plane, a 0 bit means black or red. In the red
 * plane, a 1 bit means red. The other tests check that loaded pictures are zoomed with their
 * proportions kept and that AutoFont's result fits the given box.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using e_inkAPP;
using Xunit;

namespace e_inkAPP.Tests
{
    public class ImageHelperTests
    {
        private static Bitmap Picture(int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
            }
            bitmap.SetPixel(0, 0, Color.Black);
            bitmap.SetPixel(1, 0, Color.Red);
            bitmap.SetPixel(0, 9, Color.Red);
            // Marking the bottom-right pixel puts a known bit in the very last byte of each plane.
            bitmap.SetPixel(width - 1, height - 1, Color.Black);
            return bitmap;
        }

        [Fact]
        public void GetE_LinkModulo_29inch_PacksColumnsOfEightVerticalPixels()
        {
            Bitmap bitmap = Picture(296, 128);
            byte[] black = ImageHelper.GetE_LinkModulo(bitmap, false);
            byte[] red = ImageHelper.GetE_LinkModulo(bitmap, true);

            // 296 x 128 / 8 = 4736 bytes; each column takes 128 / 8 = 16 bytes, top pixel in the
            // highest bit.
            Assert.Equal(4736, black.Length);
            // column 0: (0,0) black, (0,9) red; column 1: (1,0) red; last byte of the last column ends with the black pixel
            Assert.Equal(new byte[] { 0x7F, 0xBF, 0xFF }, new[] { black[0], black[1], black[2] });
            // red[1] is 0x40 because the red pixel at y = 9 is the second bit of column 0's second
            // byte.
            Assert.Equal(new byte[] { 0x00, 0x40 }, new[] { red[0], red[1] });
            // Index 16 is column 1's first byte, so the red pixel at (1,0) sets the top bit there.
            Assert.Equal(new byte[] { 0x7F, 0x80 }, new[] { black[16], red[16] });
            Assert.Equal(0xFE, black[4735]);
            Assert.Equal(0x00, red[4735]);
        }

        [Fact]
        public void GetE_LinkModulo_42inch_PacksRowsOfEightHorizontalPixels()
        {
            Bitmap bitmap = Picture(400, 300);
            byte[] black = ImageHelper1.GetE_LinkModulo(bitmap, false);
            byte[] red = ImageHelper1.GetE_LinkModulo(bitmap, true);

            // 400 x 300 pixels need 15000 bytes, so the last pixel lands in byte 14999 of the
            // 15008 asserted.
            Assert.Equal(15008, black.Length);
            // row 0: (0,0) black, (1,0) red; row 9 starts with a red pixel at byte 9 * 50
            Assert.Equal(new byte[] { 0x3F, 0xFF }, new[] { black[0], black[1] });
            Assert.Equal(0x40, red[0]);
            Assert.Equal(new byte[] { 0x7F, 0x80 }, new[] { black[450], red[450] });
            // 299 x 50 + 49 = 14999 is the last byte of row 299, with (399,299) in its lowest bit.
            Assert.Equal(0xFE, black[14999]);
            Assert.Equal(0x00, red[14999]);
        }

        [Fact]
        public void LoadImage_ZoomsTheLoadedPictureToTheSignKeepingItsProportions()
        {
            string path = Path.Combine(Path.GetTempPath(), "ezsign-wide.png");
            using (Bitmap wide = new Bitmap(800, 300))
            {
                using (Graphics graphics = Graphics.FromImage(wide))
                {
                    graphics.Clear(Color.Black);
                }
                wide.Save(path, ImageFormat.Png);
            }

            // 800x300 -> 296x111 in the middle of 296x128, and 400x150 in the middle of 400x300: white above, black in the middle
            Bitmap small = (Bitmap)ImageHelper.ZoomPictureAsync(ImageHelper.LoadImageByPath(path), 296, 128).Result;
            Bitmap large = (Bitmap)ImageHelper1.ZoomPictureAsync(ImageHelper1.LoadImageByPath(path), 400, 300).Result;
            File.Delete(path);

            Assert.Equal(new[] { Color.White.ToArgb(), Color.Black.ToArgb() }, new[] { small.GetPixel(148, 2).ToArgb(), small.GetPixel(148, 64).ToArgb() });
            Assert.Equal(new[] { Color.White.ToArgb(), Color.Black.ToArgb() }, new[] { large.GetPixel(200, 40).ToArgb(), large.GetPixel(200, 150).ToArgb() });
        }

        [Theory]
        [InlineData("Welcome to EZ Sign")]
        [InlineData("A\r\nB")]
        public void AutoFont_DrawsTheTextWithinTheSizeGiven(string text)
        {
            // The same StringFormat is used to measure, so the check matches how AutoFont is asked
            // to fit the text.
            StringFormat format = new StringFormat(StringFormat.GenericDefault) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces };
            using (Graphics graphics = Graphics.FromImage(new Bitmap(400, 300)))
            {
                Font font = ImageHelper.AutoFont(296, 128, "Arial", text, 128, format, TextFormatFlags.NoPadding);
                SizeF size = graphics.MeasureString(text, font, new PointF(), format);
                // The "A\r\nB" case makes height the limit through its two lines.
                Assert.True(size.Width <= 296 && size.Height <= 128, size.ToString());

                font = ImageHelper1.AutoFont(400, 300, "Arial", text, 300, format, TextFormatFlags.NoPadding);
                size = graphics.MeasureString(text, font, new PointF(), format);
                Assert.True(size.Width <= 400 && size.Height <= 300, size.ToString());
            }
        }

        [Fact]
        public void AutoFont42_WithEmptyText_ReturnsTheOnePixelFont()
        {
            Font font = ImageHelper1.AutoFont(400, 300, "Arial", "", 300, new StringFormat(), TextFormatFlags.NoPadding);

            // Only ImageHelper1 is checked for the empty-text case.
            Assert.Equal(1f, font.Size);
        }
    }
}
