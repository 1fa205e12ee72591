/*
 * Static helpers for preparing images for a three-color display. They fit a font size to an area,
 * map any image to pure black, red and white, and pack one color plane into bytes at one bit per
 * pixel. They also convert between WPF BitmapImage, GDI+ Image and Bitmap, byte arrays and files,
 * and resize or clip onto white canvases. ColorToRWB emits only exact Black, Red and White pixels,
 * which are the exact values GetE_LinkModulo tests when packing. Most methods catch exceptions and
 * report failure as null or false rather than throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace e_inkAPP
{
    public class ImageHelper1
    {

        /// <summary>
        /// 参考图片大小计算最合适字体大小(居中显示)
        /// </summary>
        public static Font AutoFont(int imgWidth, int imgHeight, string fontName, string text,
            int fontMaxWidth, StringFormat stringFormat, TextFormatFlags textFormatFlags)
        {
            // The bitmap exists only to supply a Graphics for MeasureString. Both are disposed on
            // return, while the returned Font belongs to the caller to dispose.
            using (Bitmap bmp = new Bitmap(imgWidth, imgHeight))
            using (Graphics graphics = Graphics.FromImage(bmp))
            {
                float fontSize = 1; //字体大小
                // Measuring at a 1-pixel font gives the text's extent per pixel of font size, so
                // multiplying by the fit ratio yields the final size directly.
                Font myfont = new Font(fontName, fontSize, GraphicsUnit.Pixel);
                //test draw image size
                if (string.IsNullOrEmpty(text) == false)
                {
                    //根据字体及内容得出单行字体需要宽高度
                    SizeF textSize = graphics.MeasureString(text, myfont, fontMaxWidth, stringFormat);
                    Console.Write("初次取得字符大小wh：{0}，{1}   ", textSize.Width, textSize.Height);
                    //计算比例，实高度/单行字体高度 ， 实际宽度/单行字体宽度
                    //其中最小比例为最合适，整体乘以这个比例，得出最合适字体大小
                    float hpercent = imgHeight / textSize.Height;
                    // The int sizes are divided by float measurements, so this is floating-point
                    // division with no truncation.
                    float wpercent = imgWidth / textSize.Width;
                    // The smaller ratio keeps both sides inside the image. For example, a 200x50
                    // area and a measured 10x1.2 give 41.7 and 20, so the font becomes 20 pixels.
                    float percent = Math.Min(hpercent, wpercent);
                    Console.WriteLine("最终选择比例：{0}", percent);
                    fontSize *= percent;
                    // The 1-pixel probe font is released before being replaced, so only the
                    // returned font remains live.
                    myfont.Dispose();
                    myfont = new Font(fontName, fontSize, GraphicsUnit.Pixel);
                }
                // With null or empty text no scaling happens, and the 1-pixel font is returned.
                return myfont;
            }
        }

        /// <summary>
        /// 参考图片大小计算最合适字体大小(居左显示)
        /// </summary>
        public static Font AutoFontLeft(int imgWidth, int imgHeight, string fontName, string text,
            int fontMaxWidth, StringFormat stringFormat, TextFormatFlags textFormatFlags)
        {
            // This runs the same measuring and scaling steps as AutoFont, so any difference in
            // result comes only from the fontMaxWidth and stringFormat passed in.
            using (Bitmap bmp = new Bitmap(imgWidth, imgHeight))
            using (Graphics graphics = Graphics.FromImage(bmp))
            {
                float fontSize = 1; //字体大小
                Font myfont = new Font(fontName, fontSize, GraphicsUnit.Pixel);
                //test draw image size
                if (string.IsNullOrEmpty(text) == false)
                {
                    //根据字体及内容得出单行字体需要宽高度
                    SizeF textSize = graphics.MeasureString(text, myfont, fontMaxWidth, stringFormat);
                    Console.Write("初次取得字符大小wh：{0}，{1}   ", textSize.Width, textSize.Height);
                    //计算比例，实高度/单行字体高度 ， 实际宽度/单行字体宽度
                    //其中最小比例为最合适，整体乘以这个比例，得出最合适字体大小
                    float hpercent = imgHeight / textSize.Height;
                    float wpercent = imgWidth / textSize.Width;
                    float percent = Math.Min(hpercent, wpercent);
                    Console.WriteLine("最终选择比例：{0}", percent);
                    fontSize *= percent;
                    myfont.Dispose();
                    myfont = new Font(fontName, fontSize, GraphicsUnit.Pixel);
                }
                return myfont;
            }
        }

        /// <summary>
        /// 参考图片大小计算最合适字体大小(居右显示)
        /// </summary>
        public static Font AutoFontRight(int imgWidth, int imgHeight, string fontName, string text,
            int fontMaxWidth, StringFormat stringFormat, TextFormatFlags textFormatFlags)
        {
            // These are the same steps as AutoFont; alignment affects the result only through the
            // stringFormat given.
            using (Bitmap bmp = new Bitmap(imgWidth, imgHeight))
            using (Graphics graphics = Graphics.FromImage(bmp))
            {
                float fontSize = 1; //字体大小
                Font myfont = new Font(fontName, fontSize, GraphicsUnit.Pixel);
                //test draw image size
                if (string.IsNullOrEmpty(text) == false)
                {
                    //根据字体及内容得出单行字体需要宽高度
                    SizeF textSize = graphics.MeasureString(text, myfont, fontMaxWidth, stringFormat);
                    Console.Write("初次取得字符大小wh：{0}，{1}   ", textSize.Width, textSize.Height);
                    //计算比例，实高度/单行字体高度 ， 实际宽度/单行字体宽度
                    //其中最小比例为最合适，整体乘以这个比例，得出最合适字体大小
                    float hpercent = imgHeight / textSize.Height;
                    float wpercent = imgWidth / textSize.Width;
                    float percent = Math.Min(hpercent, wpercent);
                    Console.WriteLine("最终选择比例：{0}", percent);
                    fontSize *= percent;
                    myfont.Dispose();
                    myfont = new Font(fontName, fontSize, GraphicsUnit.Pixel);
                }
                return myfont;
            }
        }

        /// <summary>
        /// 源图色彩空间转换
        /// </summary>
        /// <param name="ima">待转换图片</param>
        /// <param name="BR">0-255 黑/红 分界灰度值</param>
        /// <param name="RW">0-255 红/白 分界灰度值</param>
        /// <returns></returns>
        public static Bitmap ColorToRWB(BitmapImage ima, double BR, double RW)
        {
            // Each channel array has its own write cursor, advanced once per pixel.
            int BIndex = 0;
            int GIndex = 0;
            int RIndex = 0;
            //获取图像参数
            int width = ima.PixelWidth;//图片的宽度
            int height = ima.PixelHeight;//图片的高度
            // Converting to Bgra32 first makes every pixel four bytes in B, G, R, A order,
            // whatever the source format.
            System.Windows.Media.PixelFormat PF = PixelFormats.Bgra32;//任何格式都按bgra读取
            // This value is height*4, and the sizes below divide by 4 again, so each channel array
            // gets width*height bytes. For example, 296x128 gives (296*512)/4 = 37888 = 296*128.
            int stride = height * PF.BitsPerPixel / 8;//获取图片的差值（stride值）
            byte[] Rpixels = new byte[(width * stride) / (32 / 8)];
            byte[] Gpixels = new byte[(width * stride) / (32 / 8)];
            byte[] Bpixels = new byte[(width * stride) / (32 / 8)];
            //将bgra的值转换成rgb值
            WriteableBitmap _ima = new WriteableBitmap(ima.PixelWidth, ima.PixelHeight, ima.DpiX, ima.DpiY, PF, null);
            //重新将数据已数组的形式写入，通道选择出错可能导致格式等问题，故另起
            int _istride = _ima.PixelWidth * _ima.Format.BitsPerPixel / 8;
            // _istride is width*4, the real row length in bytes, so _pixels holds every row of the
            // converted image.
            byte[] _pixels = new byte[ima.PixelHeight * _istride];
            // CopyPixels fills rows top to bottom and left to right, which is the order the
            // coordinate math below depends on.
            new FormatConvertedBitmap(ima, PF, null, 0).CopyPixels(_pixels, _istride, 0);
            for (int i = 0; i < _pixels.Length; i++)
            {
                // The byte position mod 4 selects the channel. Position 3, alpha, has no case and
                // is dropped, so transparent pixels are classified by their color bytes alone.
                switch (i % 4)
                {
                    case 0:
                        Bpixels[BIndex] = _pixels[i];
                        BIndex++;
                        break;
                    case 1:
                        Gpixels[GIndex] = _pixels[i];
                        GIndex++;
                        break;
                    case 2:
                        Rpixels[RIndex] = _pixels[i];
                        RIndex++;
                        break;
                }
            }

            byte[] gray = new byte[Bpixels.Length];
            //生成三色图像
            Bitmap imgTemp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            for (int i = 0; i < Bpixels.Length; i++)
            {
                // These are BT.601 luma weights, and the cast truncates. For example, R=200, G=50,
                // B=50 gives 59.8+29.35+5.7 = 94.85, stored as 94.
                gray[i] = (byte)(Rpixels[i] * 0.299 + Gpixels[i] * 0.587 + Bpixels[i] * 0.114);
                // Pixels are walked in the same row-major order as the copy, so i % width and i /
                // width recover the column and row.
                int x = i % width;
                int y = i / width;
                //色彩映射
                if (gray[i] <= BR)
                {
                    // Gray at or below BR becomes black, gray strictly between BR and RW becomes
                    // red, and gray at or above RW becomes white. With BR=80 and RW=180, the gray
                    // 94 above turns red.
                    imgTemp.SetPixel(x, y, System.Drawing.Color.Black);
                }
                else if (gray[i] > BR && gray[i] < RW)
                {
                    imgTemp.SetPixel(x, y, System.Drawing.Color.Red);
                }
                else if (gray[i] >= RW)
                {
                    // If BR is not below RW, the red band is empty and everything above BR lands
                    // here, so every pixel is still painted exactly once.
                    imgTemp.SetPixel(x, y, System.Drawing.Color.White);
                }
            }
            Console.WriteLine("");


            // The result is 24-bit and holds only the three pure colors, ready for
            // GetE_LinkModulo.
            return imgTemp;
        }

        /// <summary>
        /// Bitmap输出到屏幕，8像素为一单位
        /// bool isRed true表示输出导出屏幕显示的红色；false表示导出黑色，红色都要转为白底黑字
        /// </summary>
        /// <param name="bitMap">待输出图片</param>
        /// <param name="isRed">是否输出红色</param>
        public static byte[] GetE_LinkModulo(Bitmap bitMap, bool isRed)
        {
            // The output length is fixed whatever the bitmap size, and bytes past the last packed
            // pixel stay zero.
            byte[] returnValue = new byte[15008];
            byte value = 0;
            int index = 0;
            int bitMap_width = bitMap.Width;
            int bitMap_height = bitMap.Height;
            Console.WriteLine("载入图片尺寸w*h {0},{1}", bitMap_width, bitMap_height);
            for (int i = 0; i < bitMap_height; i++)
            {
                for (int j = 0; j < bitMap_width; j++)
                {
                    System.Drawing.Color color = bitMap.GetPixel(j, i);
                    int pixel = 0;
                    if (isRed)
                    {
                        // In the red plane a bit is 1 only for exact pure red, so anti-aliased or
                        // near-red pixels give 0.
                        if (color.B == 0 && color.G == 0 && color.R == 255) { pixel = 1; }
                    }
                    else
                    {
                        // In the other plane only exact pure white gives 1, so both black and red
                        // pixels read as 0 here.
                        if (color.B == 255 && color.G == 255 && color.R == 255) { pixel = 1; }
                    }
                    // Pixels are packed most significant bit first. For example, the eight columns
                    // white, six blacks, white give 10000001, which is 0x81.
                    int shift = 7 - j % 8;
                    pixel <<= shift;
                    value = (byte)(value | pixel);
                    // A byte is stored only once column j%8 reaches 7, so value gathers bits
                    // across eight columns before it is written and cleared.
                    if (j % 8 == 7)
                    {
                        returnValue[index] = value;
                        value = 0;
                        index++;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 图片转字节(成可用的图片文件)
        /// </summary>
        /// <param name="imagepath">硬盘源</param>
        /// <returns></returns>
        public static byte[] ToByteArray(string imagepath)
        {
            // This returns the file's encoded bytes unchanged, not decoded pixels.
            FileStream fsImage = new FileStream(imagepath, FileMode.Open, FileAccess.Read);
            byte[] imgbyte = new byte[fsImage.Length];
            fsImage.Read(imgbyte, 0, imgbyte.Length);
            fsImage.Close();
            return imgbyte;
        }


        /// <summary>
        /// 图片转字节
        /// </summary>
        /// <param name="Bitmap"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(System.Drawing.Bitmap Bitmap, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            // Stays null if saving fails; the exception is only written to the console.
            byte[] bTemp = null;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Bitmap.Save(ms, imageFormat);
                    bTemp = ms.ToArray();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return bTemp;
        }

        /// <summary>
        /// 图片转字节
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(System.Windows.Media.Imaging.BitmapImage bmp)
        {
            byte[] byteArray = null;
            try
            {
                // This works only for images built from a stream, such as those from ToImage or
                // the loaders. An image with no StreamSource, or an empty one, yields null.
                Stream stream = bmp.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    //设置当前流的位置为流的开始
                    stream.Position = 0;
                    // leaveOpen is true so disposing the reader does not close the image's own
                    // stream. The encoding argument has no effect on ReadBytes.
                    using (BinaryReader br = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
                    {
                        byteArray = br.ReadBytes((int)stream.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("图片转换到数组失败！{0}", ex);
                return null;
            }
            return byteArray;
        }

        /// <summary>
        /// 字节转图片
        /// </summary>
        /// <param name="byteArray"></param>
        /// <returns></returns>
        public static BitmapImage ToImage(byte[] byteArray)
        {
            BitmapImage result = null;
            try
            {
                result = new BitmapImage();
                result.BeginInit();
                // The MemoryStream is kept as StreamSource, which lets ToByteArray(BitmapImage)
                // and BitmapImageToImage read it back later. A null array makes this constructor
                // throw, and the method then returns null.
                result.StreamSource = new MemoryStream(byteArray);
                result.EndInit();
            }
            catch (Exception ex)
            {
                Console.WriteLine("数组转换到图片失败！{0}", ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// 通过路径加载BitmapImage图片
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public static BitmapImage LoadBitmapImageByPath(string path)
        {
            try
            {
                // A missing file returns null here, and any read or decode error returns null
                // through the catch.
                if (!File.Exists(path))
                {
                    return null;
                }

                BitmapImage result = new BitmapImage();
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(file))
                    {
                        // The whole file is read into memory, so the file handle is closed while
                        // the image decodes from the MemoryStream.
                        byte[] bytes = reader.ReadBytes((int)file.Length);
                        result.BeginInit();
                        result.StreamSource = new MemoryStream(bytes);
                        result.EndInit();
                    }
                }

                return result;
            }
            catch (Exception)
            {
                return null;
            }


        }

        /// <summary>
        /// 从文件路径异步加载Image
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>异步Image</returns>
        public static Task<System.Drawing.Image> LoadImageByPathAsync(string path)
        {
            // Runs LoadImageByPath on the thread pool. Load errors become a null result rather
            // than a faulted task.
            return Task.Run<System.Drawing.Image>(() =>
            {
                return LoadImageByPath(path);
            });
        }

        /// <summary>
        /// 从文件路径加载Image
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>Image</returns>
        public static System.Drawing.Image LoadImageByPath(string path)
        {
            try
            {
                // Returns null for a missing file, and any failure below also returns null.
                if (!File.Exists(path)) return null;
                System.Drawing.Image result;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    //复制到内存流，图片使用期间其源流须保持打开
                    MemoryStream ms = new MemoryStream();
                    fs.CopyTo(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    result = System.Drawing.Image.FromStream(ms);
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 加载图片保持源比例
        /// </summary>
        /// <param name="path">图片路径</param>
        /// <param name="sourceWidth">限制宽</param>
        /// <param name="sourceHeight">限制高</param>
        /// <returns></returns>
        public static BitmapImage LoadBitmapImageUniform(string path, int sourceWidth, int sourceHeight)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                BitmapImage result = new BitmapImage();
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(file))
                    {
                        // The bytes are read first. The same file stream is then rewound so
                        // Image.FromStream can read the dimensions, and that Image is disposed
                        // once they are known.
                        byte[] bytes = reader.ReadBytes((int)file.Length);
                        result.BeginInit();
                        // With either limit zero or negative, no decode size is set and the image
                        // decodes at full size.
                        if (sourceWidth > 0 && sourceHeight > 0)
                        {
                            file.Seek(0, SeekOrigin.Begin);
                            System.Drawing.Image image = System.Drawing.Image.FromStream(file);
                            double iw = image.Width;
                            double ih = image.Height;
                            double ratio = 0;
                            // If either side exceeds its limit, the smaller ratio pins that side
                            // to its limit and the other side is scaled and rounded up. For
                            // example, 1000x500 into 296x128 gives 0.296 against 0.256, so the
                            // height is 128 and the width is ceil(256) = 256.
                            if (sourceWidth < iw || sourceHeight < ih)
                            {

                                if (sourceWidth / iw < sourceHeight / ih)
                                {
                                    result.DecodePixelWidth = sourceWidth;
                                    ratio = sourceWidth / iw;
                                    result.DecodePixelHeight = (int)Math.Ceiling(ih * ratio);
                                }
                                else
                                {
                                    result.DecodePixelHeight = sourceHeight;
                                    ratio = sourceHeight / ih;
                                    result.DecodePixelWidth = (int)Math.Ceiling(iw * ratio);

                                }
                            }
                            else
                            {
                                // An image that already fits has a ratio of at least 1, so it is
                                // enlarged until it touches the tighter limit. For example, 100x50
                                // into 296x128 gives 2.56 and decodes at 256x128.
                                ratio = Math.Min(sourceWidth / iw, sourceHeight / ih);
                                result.DecodePixelWidth = (int)Math.Ceiling(iw * ratio);
                                result.DecodePixelHeight = (int)Math.Ceiling(ih * ratio);
                            }
                            image.Dispose();
                        }
                        result.StreamSource = new MemoryStream(bytes);
                        // OnLoad decodes everything during EndInit, so the image no longer needs
                        // its stream afterward.
                        result.CacheOption = BitmapCacheOption.OnLoad;
                        result.EndInit();
                    }
                }

                return result;
            }
            catch (Exception)
            {
                return null;
            }


        }

        /// <summary>
        /// Bitmap转BitmapImage
        /// </summary>
        /// <param name="tempMap">要转的图片</param>
        /// <param name="imgFormat">图片格式</param>
        /// <returns></returns>
        public static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap tempMap, System.Drawing.Imaging.ImageFormat imgFormat)
        {
            try
            {
                BitmapImage image = new BitmapImage();

                using (MemoryStream ms = new MemoryStream())
                {
                    tempMap.Save(ms, imgFormat);
                    image.BeginInit();
                    image.StreamSource = ms;
                    // OnLoad is required because ms is disposed when the using block ends. Freeze
                    // makes the finished image usable from other threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                }
                return image;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// BitmapImage转Image；
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        public static System.Drawing.Image BitmapImageToImage(BitmapImage bitmapImage)
        {
            try
            {
                // This needs a StreamSource such as the one kept by ToImage. A null stream throws
                // and yields null, and the GDI+ image depends on that stream staying open.
                return System.Drawing.Image.FromStream(bitmapImage.StreamSource);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static System.Drawing.Bitmap ImageSourceToBitmap(ImageSource imageSource)
        {
            try
            {
                // The cast throws for ImageSource kinds that are not BitmapSource, which ends in a
                // null return.
                BitmapSource bitmapSource = (BitmapSource)imageSource;
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size),
                     System.Drawing.Imaging.ImageLockMode.WriteOnly,
                     System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Int32Rect.Empty copies the whole image. Bytes go unconverted into the
                // Format32bppArgb buffer, laid out B, G, R, A in memory, so colors come out right
                // only for a source in that layout.
                bitmapSource.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                bmp.UnlockBits(data);
                return bmp;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return null;
        }
        /// <summary>
        /// RenderTargetBitmap to BitmapImage转换
        /// </summary>
        /// <param name="rtb"></param>
        /// <returns></returns>
        public static BitmapImage ConvertToBitmapImage(RenderTargetBitmap rtb)
        {
            try
            {

                PngBitmapEncoder pbe = new PngBitmapEncoder();
                BitmapImage bmp = new BitmapImage();
                using (MemoryStream stream = new MemoryStream())
                {
                    // The render is encoded as PNG. Its bytes are then copied into a new
                    // MemoryStream, so the decoded image does not depend on the stream this using
                    // block disposes.
                    pbe.Frames.Add(BitmapFrame.Create(rtb));
                    pbe.Save(stream);
                    stream.Position = 0;
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        byte[] bytes = reader.ReadBytes((int)stream.Length);
                        bmp.BeginInit();
                        bmp.StreamSource = new MemoryStream(bytes);
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.EndInit();
                        bmp.Freeze();
                    }
                }

                return bmp;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 保存BitmapImage为jpg图片
        /// </summary>
        /// <param name="bi">被保存的BitmapImage</param>
        /// <param name="path">保存路径</param>
        /// <returns></returns>
        public static bool SaveBitmapImageAsJpg(BitmapImage bi, string path)
        {
            try
            {
                // Missing parent directories are created first. FileMode.Create replaces any
                // existing file, and any failure, including encoding, returns false.
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bi));
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    encoder.Save(file);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存BitmapImage为png图片
        /// </summary>
        /// <param name="bi">被保存的BitmapImage</param>
        /// <param name="path">保存路径</param>
        /// <returns></returns>
        public static bool SaveBitmapImageAsPng(BitmapImage bi, string path)
        {
            try
            {
                // Same steps as the JPEG save, but with a PNG encoder.
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bi));
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    encoder.Save(file);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> 缩放处理图片函数 规则
        /// Crops the image.
        /// </summary>
        /// <param name="sourceImage">The image.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns></returns>
        public static Task<System.Drawing.Image> ZoomPictureAsync(System.Drawing.Image SourceImage, int width, int height)
        {
            return Task.Run<System.Drawing.Image>(() =>
            {
                try
                {
                    // Same-size input is returned as the same object without being disposed. Every
                    // other successful path disposes the source, so callers must not reuse it.
                    if (SourceImage.Width == width && SourceImage.Height == height)
                        return SourceImage;
                    Bitmap img = new Bitmap(width, height);
                    Graphics gs = Graphics.FromImage(img);
                    // zoom is capped at 1, so images only shrink. For example, 600x300 into
                    // 296x128 gives min(1, 0.493, 0.427) = 0.427, which draws at 256x128.
                    double zoom = Math.Min(1, Math.Min((double)width / SourceImage.Width, (double)height / SourceImage.Height));//等比例缩小
                    int drawWidth = (int)Math.Round(SourceImage.Width * zoom);
                    int drawHeight = (int)Math.Round(SourceImage.Height * zoom);

                    gs.Clear(System.Drawing.Color.White);
                    // The offsets center the drawing: for that case x = (296-256)/2 = 20 and y =
                    // 0. The uncovered area stays white from Clear.
                    gs.DrawImage(SourceImage, (width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight);

                    SourceImage.Dispose();
                    gs.Dispose();
                    return img;
                }
                catch(Exception )
                {

                }
                // Any exception while drawing ends here as a null result.
                return null;
            });
        }



        public static Task<System.Drawing.Image> ZoomPictureAsync_QR(System.Drawing.Image SourceImage, int width, int height)
        {
            return Task.Run<System.Drawing.Image>(() =>
            {
                try
                {
                    // Unlike ZoomPictureAsync, this stretches the source to 150x150 at the
                    // top-left without keeping its aspect ratio. The rest of the canvas stays
                    // white, and the source is disposed except in this same-size shortcut.
                    if (SourceImage.Width == width && SourceImage.Height == height)
                        return SourceImage;
                    Bitmap bitmap = new Bitmap(width, height);
                    Graphics graphics = Graphics.FromImage(bitmap);
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.DrawImage(SourceImage, 0, 0, 150, 150);
                    SourceImage.Dispose();
                    graphics.Dispose();
                    return bitmap;
                }
                catch (Exception )
                {

                }
                return null;
            });
        }

        /// <summary>
        /// 将图片以177x177绘制到指定大小白底画布的左上角
        /// </summary>
        /// <param name="SourceImage">图片</param>
        /// <param name="width">画布宽度</param>
        /// <param name="height">画布高度</param>
        /// <returns></returns>
        public static Task<System.Drawing.Image> ZoomPictureAsync_NameTag(System.Drawing.Image SourceImage, int width, int height)
        {
            return Task.Run<System.Drawing.Image>(() =>
            {
                try
                {
                    // The same-size shortcut and disposal rules of the other zoom methods apply. A
                    // non-square source is distorted to fit the square.
                    if (SourceImage.Width == width && SourceImage.Height == height)
                        return SourceImage;
                    Bitmap bitmap = new Bitmap(width, height);
                    Graphics graphics = Graphics.FromImage(bitmap);
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.DrawImage(SourceImage, 0, 0, 177, 177);
                    SourceImage.Dispose();
                    graphics.Dispose();
                    return bitmap;
                }
                catch (Exception )
                {

                }
                return null;
            });
        }
        /// <summary>
        /// 截取图片中指定矩形区域
        /// </summary>
        /// <param name="image">图片</param>
        /// <param name="rect">矩形坐标</param>
        /// <returns></returns>
        public static Bitmap ClipBitmap(System.Drawing.Image image, System.Drawing.Rectangle rect)
        {
            // Copies the rect area of the source at 1:1 into a new bitmap of the rect's size. The
            // source is not disposed, and the caller owns the result.
            if (image == null) return null;
            Bitmap bmp = new Bitmap(rect.Width, rect.Height);
            Graphics graphics = Graphics.FromImage(bmp);
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
            graphics.Dispose();
            return bmp;
        }
    }
}
