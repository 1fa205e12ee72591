/*
 * Prepares images for a black, white and red output and moves images between WPF BitmapImage, GDI+
 * Bitmap/Image, byte arrays and files. ColorToRWB reduces a colour image to pure Black, Red and
 * White by grey-level thresholds. GetE_LinkModulo tests for exactly the pure white and pure red
 * that ColorToRWB writes, so calling it with isRed false and then true on that output yields two
 * packed 1-bit planes. AutoFont fits a font to an area, and the remaining helpers load, scale,
 * clip, convert and save images. All methods are static and share no state, and many of them catch
 * exceptions and return null or false instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;
using BitmapData = System.Drawing.Imaging.BitmapData;
using Point = System.Drawing.Point;
using GraphicsUnit = System.Drawing.GraphicsUnit;

namespace e_inkAPP
{
    public class ImageHelper
    {
        //图片大小 fontName字体名称 fontMaxWidth文本显示最大长度
        //stringFormat 字符串文本如何显示 textFormatFlags单行文本如何显示
        //标题自动调整字体大小以便能完全显示，单行/多行可调
        public static Font AutoFont(int imgWidth, int imgHeight, string fontName, string text, int fontMaxWidth,
            StringFormat stringFormat, TextFormatFlags textFormatFlags)
        {
            // The bitmap exists only to obtain a Graphics object for measuring text; it is
            // disposed before returning.
            Bitmap bitmap = new Bitmap(imgWidth, imgHeight);
            Graphics g = Graphics.FromImage(bitmap);
            float fontSize = 1.0f;
            Font font = new Font(fontName, fontSize, System.Drawing.GraphicsUnit.Pixel);

            // Measuring at 1 pixel gives the text's size per pixel of font size, so the ratios
            // below are directly the font size that would fill each dimension.
            SizeF size = g.MeasureString(text, font, fontMaxWidth, stringFormat);
            Console.Write("初次取得字符大小wh：{0}，{1}   ", size.Width, size.Height);

            // Worked example: for a 200x50 image and a 20x2 measurement, widthScale is 10 and
            // heightScale is 25. The smaller value, 10, becomes the font size in pixels, so the
            // text fits both ways.
            float heightScale = imgHeight / size.Height;
            float widthScale = imgWidth / size.Width;
            Console.Write("取得比例wh：{0}，{1}   ", widthScale, heightScale);

            //取小比例
            float scale = heightScale < widthScale ? heightScale : widthScale;
            Console.WriteLine("最终选择比例：{0}", scale);

            // Text measurement does not scale exactly linearly with font size, so the result is an
            // estimate of the largest size that fits. The returned Font belongs to the caller, who
            // must dispose it.
            fontSize = scale * fontSize;
            font.Dispose();
            font = new Font(fontName, fontSize, System.Drawing.GraphicsUnit.Pixel);
            g.Dispose();
            bitmap.Dispose();
            return font;
        }

        //按阈值转换成红黑白
        public static System.Drawing.Bitmap ColorToRWB(BitmapImage ima, double BR, double RW)
        {
            //定义数组
            int CountBlue = 0;
            int CountGreen = 0;
            int CountRed = 0;
            int width = ima.PixelWidth;
            int height = ima.PixelHeight;
            System.Windows.Media.PixelFormat pf = System.Windows.Media.PixelFormats.Bgra32;//按bgra读取像素
            // rawStride works out to height * 4, so each channel array below holds width * height
            // bytes, one per pixel.
            int rawStride = (height * pf.BitsPerPixel) / 8;
            byte[] redPixels = new byte[(width * rawStride) / 4];
            byte[] greenPixels = new byte[(width * rawStride) / 4];
            byte[] bluePixels = new byte[(width * rawStride) / 4];
            WriteableBitmap wbmp = new WriteableBitmap(ima.PixelWidth,
                ima.PixelHeight, ima.DpiX, ima.DpiY, pf, null);
            int bgraStride = wbmp.PixelWidth * wbmp.Format.BitsPerPixel / 8;
            byte[] bgraPixels = new byte[ima.PixelHeight * bgraStride];
            // Converting to Bgra32 first gives a fixed 4-byte B, G, R, A layout whatever the
            // source format is, with rows copied top to bottom.
            new FormatConvertedBitmap(ima, pf, null, 0).CopyPixels(bgraPixels, bgraStride, 0);
            for (int i = 0; i < bgraPixels.Length; i++)
            {
                // Splits the interleaved bytes into channel planes by position in each 4-byte
                // group; index 3, alpha, has no case and is dropped.
                switch (i % 4)
                {
                    case 0: bluePixels[CountBlue] = bgraPixels[i]; CountBlue++; break;
                    case 1: greenPixels[CountGreen] = bgraPixels[i]; CountGreen++; break;
                    case 2: redPixels[CountRed] = bgraPixels[i]; CountRed++; break;
                }
            }
            byte[] gray = new byte[bluePixels.Length];
            Bitmap b = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            for (int i = 0; i < bluePixels.Length; i++)
            {
                // Grey uses the 0.299/0.587/0.114 luma weights. Example with BR=80 and RW=180:
                // R=200, G=100, B=50 gives 59.8+58.7+5.7 = 124, which lies between the thresholds
                // and becomes Red.
                gray[i] = (byte)(redPixels[i] * 0.299 + greenPixels[i] * 0.587 + bluePixels[i] * 0.114);

                // Pixels were copied row by row, so the flat index maps back as column i % width
                // and row i / width.
                int x = i % width; //横坐标
                int y = i / width;//纵坐标
                // Grey at or below BR becomes black and grey at or above RW becomes white. If BR
                // is not below RW, the red band is empty and every pixel is black or white.
                if (gray[i] <= BR)
                {
                    // SetPixel is called once per pixel, so the cost grows directly with the image
                    // area.
                    b.SetPixel(x, y, System.Drawing.Color.Black);
                }
                else if (gray[i] > BR && gray[i] < RW)
                {
                    b.SetPixel(x, y, System.Drawing.Color.Red);
                }
                else if (gray[i] >= RW)
                {
                    b.SetPixel(x, y, System.Drawing.Color.White);
                };
            }
            Console.WriteLine("");
            return b;
        }

        #region 使用系统类转换图片为数据流
        /// <summary>
        /// 获取E_Link模块
        /// </summary>
        /// <param name="bitMap"></param>
        /// <param name="isRed"></param>
        /// <returns></returns>
        public static byte[] GetE_LinkModulo(Bitmap bitMap, bool isRed)
        {
            // The output buffer has a fixed length. Images that pack into fewer bytes leave zeros
            // at the end, and images that pack into more throw IndexOutOfRangeException when pos
            // passes the end.
            byte[] imgData = new byte[4736];
            byte tempData = 0;
            int pos = 0;
            //按E_Link模块中的数据摆放逻辑获取数据，紧横向摆放，左向右，一行8个，读完换行
            int width = bitMap.Width;
            int height = bitMap.Height;
            // Pixels are walked column by column, top to bottom, so each byte holds 8 vertically
            // adjacent pixels of one column.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    System.Drawing.Color col = bitMap.GetPixel(x, y);//获取一个像素数据
                    int pixel = 0;
                    //将一个像素还原成一个bit放进去
                    if (isRed)
                    {
                        // Only exact colour matches count: pure red (255,0,0) for the red plane,
                        // pure white for the other. Anything else, including black, gives a 0 bit.
                        if (col.B == 0 && col.G == 0 && col.R == 255)
                        {
                            pixel = 1;
                        }
                    }
                    else
                    {
                        if (col.B == 255 && col.G == 255 && col.R == 255)
                        {
                            pixel = 1;
                        }
                    }

                    // The first pixel of each group of 8 goes to the most significant bit. For
                    // example, if pixels at y=0 and y=2 are set, the byte is 10100000, which is
                    // 0xA0.
                    int shift = 7 - y % 8;//在每8字节时整体加载，靠左对齐
                    pixel <<= shift;
                    tempData = (byte)(tempData | pixel);

                    //拼好一个字节之后加入数组并清空
                    if (y % 8 == 7)
                    {
                        imgData[pos] = tempData;
                        tempData = 0;
                        pos++;
                    }
                }
            }
            return imgData;
        }
        #endregion

        #region 二进制转换，数据库存储图片时的转换  将图片转byte[]数组

        /// <summary>
        /// 图片转数组，本地文件
        /// </summary>
        /// <param name="imagepath"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(string imagepath)//将图片文件转换成二进制数据
        {
            //实例化一个文件流--->与写入的文件相关联
            FileStream fs = new FileStream(imagepath, FileMode.Open, FileAccess.Read);
            //将打开的文件装换成二进制流
            byte[] by = new byte[fs.Length];
            //读取二进制数据
            fs.Read(by, 0, by.Length);
            //关闭文件流
            fs.Close();
            // The whole file is read with a single Read call into an array the size of the file,
            // and the raw encoded bytes are returned unchanged.
            return by;
        }

        /// <summary>
        /// Bitmap转数组
        /// </summary>
        /// <param name="Bitmap"></param>
        /// <param name="imageFormat"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(Bitmap Bitmap, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            byte[] data = null;
            try
            {
                using (MemoryStream mStream = new MemoryStream())
                {
                    // The bitmap is re-encoded in the requested format. On failure the exception
                    // is written to the console and null is returned.
                    Bitmap.Save(mStream, imageFormat);
                    data = mStream.ToArray();
                }


            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            return data;
        }

        /// <summary>
        /// 将图片转换为byte[]
        /// </summary>
        /// <param name="bmp">BitmapImage格式的图</param>
        /// <returns>转换结果，失败返回null</returns>
        public static byte[] ToByteArray(BitmapImage bmp)
        {
            byte[] res = null;
            try
            {
                // Works only for images created from a stream; images loaded from a URI have no
                // StreamSource and yield null.
                System.IO.Stream stream = bmp.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    // Rewinds first because the decoder may have left the position at the end.
                    // leaveOpen is true so disposing the reader does not close the image's stream.
                    stream.Position = 0;
                    using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream, System.Text.Encoding.UTF8, true))
                    {
                        res = br.ReadBytes((int)stream.Length);
                    }
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("图片转换到数组失败！{0}", ex);
                return null;
            }

            return res;
        }


        /// <summary>
        /// 将byte[]转换成图片
        /// </summary>
        /// <param name="byteArray">byte数组</param>
        /// <returns>转换结果，失败返回null</returns>
        public static BitmapImage ToImage(byte[] byteArray)
        {
            BitmapImage bmp = null;
            try
            {
                bmp = new BitmapImage();
                bmp.BeginInit();
                // A null byteArray makes the MemoryStream constructor throw ArgumentNullException,
                // which is caught so the method returns null. Undecodable data is handled the same
                // way.
                bmp.StreamSource = new System.IO.MemoryStream(byteArray);
                bmp.EndInit();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("数组转换到图片失败！{0}", ex);
                bmp = null;
            }

            return bmp;
        }



        #endregion

        #region 加载读取图片

        /// <summary>
        /// 【异步及UI线程操作】 同步读取本地图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static BitmapImage LoadBitmapImageByPath(string path)
        {
            //定义一个空的图片
            BitmapImage bitmapImage = null;
            // A missing file and any read or decode error both return null, so callers cannot tell
            // the two cases apart.
            try
            {
                //如果文件不存在 返回空的图片
                if (!File.Exists(path))
                {
                    return null;
                }
                bitmapImage = new BitmapImage();
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fs))
                    {
                        // Reading the whole file into memory lets the FileStream close here, so
                        // the file is not left locked while the image is in use.
                        byte[] bty = binaryReader.ReadBytes((int)fs.Length);
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = new MemoryStream(bty);
                        bitmapImage.EndInit();
                    }
                }
                return bitmapImage;
            }
            //异常了也是返回空图片
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary>
        /// 异步读取本地图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Task<Image> LoadImageByPathAsync(string path)
        {
            // Runs the synchronous loader on a thread-pool thread; the result is null in the same
            // cases as LoadImageByPath.
            return Task.Run(() =>
            {
                return LoadImageByPath(path);
            });
        }

        /// <summary>
        /// 读取本地图片 较快了 不锁定资源
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Image LoadImageByPath(string path)
        {
            try
            {
                //如果文件不存在 返回空的图片
                if (!File.Exists(path))
                {
                    return null;
                }
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    //复制到内存流，图片使用期间其源流须保持打开
                    var ms = new MemoryStream();
                    fs.CopyTo(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    // The returned Image holds on to the MemoryStream, which is not disposed here.
                    // The file itself is closed when the using block ends.
                    var image = System.Drawing.Image.FromStream(ms);
                    return image;
                }
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// 同步读取本地图片 (等比例) wpf的
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static BitmapImage LoadBitmapImageUniform(string path, int sourceWidth, int sourceHeight)
        {
            //定义一个空的图片
            BitmapImage bitmapImage = null;
            try
            {
                //如果文件不存在 返回空的图片
                if (!File.Exists(path))
                {
                    return null;
                }
                bitmapImage = new BitmapImage();
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fs))
                    {
                        byte[] bty = binaryReader.ReadBytes((int)fs.Length);
                        bitmapImage.BeginInit();
                        // A decode size is set only when both limits are positive; otherwise the
                        // image decodes at full size.
                        if (sourceWidth > 0 && sourceHeight > 0)
                        {
                            // The GDI+ image is used only to read the original dimensions before
                            // the WPF decode.
                            var img = System.Drawing.Image.FromStream(new MemoryStream(bty));
                            var tempW = (double)img.Width;
                            var tempH = (double)img.Height;
                            var scale = 0d;
                            // Downscaling case: the side with the smaller ratio is pinned to its
                            // limit and the other is rounded up. Example: a 1000x500 image with a
                            // 400x400 limit gives ratios 0.4 and 0.8, so it decodes at 400x200.
                            if (sourceWidth < tempW || sourceHeight < tempH)
                            {
                                if (sourceWidth / tempW < sourceHeight / tempH)
                                {
                                    bitmapImage.DecodePixelWidth = sourceWidth;
                                    scale = sourceWidth / tempW;
                                    bitmapImage.DecodePixelHeight = (int)Math.Ceiling(tempH * scale);
                                }
                                else
                                {
                                    bitmapImage.DecodePixelHeight = sourceHeight;
                                    scale = sourceHeight / tempH;
                                    bitmapImage.DecodePixelWidth = (int)Math.Ceiling(tempW * scale);
                                }
                            }
                            else
                            {
                                // Upscaling case, where the image is no larger than the limits:
                                // both sides are scaled by the smaller ratio. Example: 200x100
                                // into 400x400 gives a scale of 2, so it decodes at 400x200.
                                scale = Math.Min(sourceWidth / tempW, sourceHeight / tempH);
                                bitmapImage.DecodePixelWidth = (int)Math.Ceiling(tempW * scale);
                                bitmapImage.DecodePixelHeight = (int)Math.Ceiling(tempH * scale);
                            }
                            img.Dispose();
                        }
                        bitmapImage.StreamSource = new MemoryStream(bty);
                        // OnLoad decodes fully during EndInit, so the image keeps no dependency on
                        // the stream afterwards.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                    }
                }
                return bitmapImage;
            }
            //异常了也是返回空图片
            catch (Exception e)
            {

                return null;
            }

        }

        #endregion

        #region 图片转换

        /// <summary>
        /// 将Bitmap图片转换成BitmapImage格式,以适应WPF中的Image控件
        /// </summary>
        /// <param name="TempMap">System.Drawing.Bitmap</param>
        /// <returns>System.Windows.Media.Imaging.BitmapImage</returns>
        public static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap tempMap, System.Drawing.Imaging.ImageFormat imgFormat)
        {
            try
            {
                BitmapImage bitmapImage = new BitmapImage();

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    tempMap.Save(memoryStream, imgFormat);
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    // OnLoad makes EndInit read all the data, which is why memoryStream can be
                    // disposed when the using block ends. Freeze then makes the image usable from
                    // threads other than the one that created it.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }

                return bitmapImage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// BitmapImage转BitmapSource/Image
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        public static System.Drawing.Image BitmapImageToImage(BitmapImage bitmapImage)
        {
            try
            {
                //BitmapSource转换为Image.Image图片
                return System.Drawing.Image.FromStream(bitmapImage.StreamSource);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// ImageSource转换为System.Drawing.Bitmap类型
        /// </summary>
        /// <param name="imageSource">ImageSource的图片</param>
        /// <returns>转换结果，失败返回null</returns>
        public static System.Drawing.Bitmap ImageSourceToBitmap(System.Windows.Media.ImageSource imageSource)
        {
            try
            {
                // A source that is not a BitmapSource throws InvalidCastException, which is
                // caught, so the method returns null.
                BitmapSource bms = (BitmapSource)imageSource;
                Bitmap m_Bitmap = new Bitmap(bms.PixelWidth, bms.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                BitmapData data = m_Bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, m_Bitmap.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Int32Rect.Empty copies the whole image. Bytes are copied with no format
                // conversion, so the colours match only when the source is already a 32-bit B, G,
                // R, A layout such as Bgra32.
                bms.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                m_Bitmap.UnlockBits(data);
                return m_Bitmap;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }

            return null;
        }

        /// <summary>
        /// Visual转换成Icon图标 RenderTargetBitmap类型转换为BitmapImage类型
        /// </summary>
        /// <param name="rtb"></param>
        /// <returns></returns>
        public static BitmapImage ConvertToBitmapImage(RenderTargetBitmap rtb)
        {
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                BitmapImage image = new BitmapImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The rendered visual is encoded as PNG and then decoded into a BitmapImage,
                    // so the result has a StreamSource and works with ToByteArray(BitmapImage).
                    encoder.Frames.Add(BitmapFrame.Create(rtb));
                    encoder.Save(ms);
                    ms.Position = 0;
                    using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(ms))
                    {
                        byte[] bty = binaryReader.ReadBytes((int)ms.Length);
                        image.BeginInit();
                        // The encoded bytes are copied into a separate stream that the image
                        // keeps; the using blocks dispose only the encoder's stream and the
                        // reader.
                        image.StreamSource = new MemoryStream(bty);
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        image.Freeze();
                    }
                }
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 保存为Jpg格式图片文件
        /// </summary>
        /// <param name="bi">image图片数据</param>
        /// <param name="path">保存路径</param>
        /// <returns>保存结果</returns>
        public static bool SaveBitmapImageAsJpg(BitmapImage bi, string path)
        {
            try
            {
                //如果文件路径不存在 先创建
                var dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
                jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(bi));
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    jpegBitmapEncoder.Save(fileStream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存为Png格式图片文件
        /// </summary>
        /// <param name="bi">image图片数据</param>
        /// <param name="path">保存路径</param>
        /// <returns>保存结果</returns>
        public static bool SaveBitmapImageAsPng(BitmapImage bi, string path)
        {
            try
            {
                //如果文件路径不存在 先创建
                var dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                pngBitmapEncoder.Frames.Add(BitmapFrame.Create(bi));
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    pngBitmapEncoder.Save(fileStream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        #endregion

        #region 图片等比例缩放

        /// <summary>
        /// 【异步 目标尺寸大的话比较耗时】图片等比例缩放 返回Image格式
        /// </summary>
        /// <param name="SourceImage">原图像</param>
        /// <param name="width">缩放宽度</param>
        /// <param name="height">缩放高度</param>
        /// <returns></returns>
        public static Task<Image> ZoomPictureAsync(Image SourceImage, int width, int height)
        {
            // The work runs on a thread-pool thread, and null is returned if anything fails.
            return Task.Run(() =>
            {
                try
                {
                    //如果原图尺寸等于目标尺寸 直接返回原图
                    if (SourceImage.Width == width && SourceImage.Height == height)
                    {
                        // In this case the caller receives the same, undisposed object; in every
                        // other successful case the source is disposed below.
                        return SourceImage;
                    }

                    //建立目标大小的图片画布 (不设置分辨率)
                    Bitmap ImagePhoto = new Bitmap(width, height);
                    Graphics g = Graphics.FromImage(ImagePhoto);
                    //按较小比例等比缩小，保证横图或竖图 占满一边
                    double zoom = Math.Min(1, Math.Min((double)width / SourceImage.Width, (double)height / SourceImage.Height));
                    int showWidth = (int)Math.Round(SourceImage.Width * zoom);
                    int showHeight = (int)Math.Round(SourceImage.Height * zoom);
                    //在画布上清空版本 白色
                    g.Clear(System.Drawing.Color.White);
                    //保证图片绘制在画布中间
                    g.DrawImage(SourceImage, (width - showWidth) / 2, (height - showHeight) / 2, showWidth, showHeight);
                    // The caller's source image is disposed here, so it must not be used after a
                    // resized result is returned.
                    SourceImage.Dispose();
                    g.Dispose();
                    return ImagePhoto;
                }
                catch (Exception)
                {
                    //失败的话返回空
                }
                return null;
            });
        }

        #endregion

        #region 裁剪部分区域，得到新图

        /// <summary>
        /// 剪切图片
        /// </summary>
        /// <param name="image">需要剪切的图片</param>
        /// <param name="rect">源图的区域，不要超出原图大小,原点是原图的左上角（或者左下角）</param>
        /// <returns>剪切完成的图片(Bitmap对象)，剪裁失败则返回null。</returns>
        public static Bitmap ClipBitmap(Image image, Rectangle rect)
        {
            if (image == null)
            {
                return null;
            }
            //准备进行绘图操作的Bitmap对象
            Bitmap bitmap = new Bitmap(rect.Width, rect.Height);
            Graphics g = Graphics.FromImage(bitmap);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // 第一种参数格式，原图片大小
            g.DrawImage(image, new Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
            g.Dispose();
            return bitmap;
        }

        #endregion
    }
}
