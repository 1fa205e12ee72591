/*
 * Runs a WPF window that builds a 296-by-128 image in black, white and red and exchanges it with a
 * display device over a serial port. The image comes from text drawn with GDI+ or from a picture
 * file reduced to three colours. All paths share one Bitmap, bitmapPreview. DrawText paints text
 * into it, ImageToRWB replaces it with the reduced picture and GetImageAsync rebuilds it from data
 * read back from the device, while SendImageAsync and the save menu read whatever it holds at that
 * moment. Each device action first calls GetSerialPort, which closes any earlier port and opens
 * the selected one at 9600 baud, and the caller closes the port afterwards. The port list is
 * refreshed on load, when the drop-down opens, and after a Windows device-removal message caught
 * by a window hook.
 */
using SerialPortHelper;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace e_inkAPP
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Panel resolution in pixels, used to size the preview bitmap, to scale and zoom images,
        /// to build the rotation centre for vertical text, and to bound the column loop when
        /// reading the panel back.
        /// </summary>
        public static class EDP
        {
            public const int width = 296;
            public const int height = 128;
        }

        /// <summary>
        /// Win32 WM_DEVICECHANGE and its wParam event codes; WndProc compares wParam only against
        /// DBT_DEVICEARRIVAL and DBT_DEVICEREMOVECOMPLETE.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x0219; // device change event  

        public const int DBT_DEVICEARRIVAL = 0x8000; // 向系统中添力一个设备或媒体  

        public const int DBT_CONFIGCHANGECANCELED = 0x0019; // 请求更改当前的配置  

        public const int DBT_CONFIGCHANGED = 0x0018; // 当前的配置发生了更改  

        public const int DBT_CUSTOMEVENT = 0x8006; // 自定义的事件发生  

        public const int DBT_DEVICEQUERYREMOVE = 0x8001; // 请求删除一个设备或媒体（可以取消） 

        public const int DBT_DEVICEQUERYREMOVEFAILED = 0x8002; // 请求删除一个设备或媒体失败 

        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004; // 一个设备或媒体已经被删除 

        public const int DBT_DEVICEREMOVEPENDING = 0x8003; // 一个设备或媒体将要被删除不能被取消 

        public const int DBT_DEVICETYPESPECIFIC = 0x8005; // 设备指定的事件  

        public const int DBT_DEVNODES_CHANGED = 0x0007;//设备被改动  

        public const int DBT_QUERYCHANGECONFIG = 0x0017; // 许可更改当前的配置 

        public const int DBT_USERDEFINED = 0xFFFF; // 用户自定义事件  

        public const UInt32 GENERIC_READ = 0x80000000;

        public const int GENERIC_WRITE = 0x40000000;

        public const int FILE_SHARE_READ = 0x1;

        public const int FILE_SHARE_WRITE = 0x2;

        public const int IOCTL_STORAGE_EJECT_MEDIA = 0x2D4808;

        public int AA = 0;
        /// <summary>
        /// Shared canvas holding the image that is shown, saved and sent. ImageToRWB replaces the
        /// whole object, while DrawText and GetImageAsync paint into the current one.
        /// </summary>
        Bitmap bitmapPreview = new Bitmap(EDP.width, EDP.height);
        System.Windows.Size screenZoom;
        /// <summary>
        /// Kept so the next DrawText can dispose it. It stays tied to the Bitmap it was created
        /// from, so after ImageToRWB swaps bitmapPreview it points at the old bitmap until DrawText
        /// recreates it.
        /// </summary>
        System.Drawing.Graphics graphics;
        /// <summary>
        /// Most recently opened port; GetSerialPort closes it before opening another, so at most
        /// one port opened here stays referenced.
        /// </summary>
        private SerialPort serialPortEDP;
        /// <summary>
        /// Colour picture loaded from file at panel size, kept so slider changes can recompute the
        /// three-colour preview without reading the file again. It is null until a load succeeds
        /// and is reset to null when a load fails.
        /// </summary>
        private BitmapImage imageLoad = null;
        /// <summary>
        /// Captured in the constructor, which runs on the UI thread, so SerialPortCheck can run
        /// control updates from its background task.
        /// </summary>
        Dispatcher dispatcher;
        SynchronizationContext synchronizationContext;
        public MainWindow()
        {
            InitializeComponent();
            dispatcher = Dispatcher.CurrentDispatcher;
            synchronizationContext = new DispatcherSynchronizationContext();
            // A relative path, so the counter file is read and written in the process's current
            // working directory.
            string countText = "open_count.txt";

            // 检查文件是否存在
            if (File.Exists(countText))
            {
                // 读取之前的打开次数
                int previousCount = int.Parse(File.ReadAllText(countText));
                Console.WriteLine($"这是第 {previousCount + 1} 次打开该软件。");
                // Example: a file holding 4 logs the fifth opening and is rewritten as 5. Content
                // that is not an integer makes int.Parse throw before this point, inside the
                // constructor.
                File.WriteAllText(countText, (previousCount + 1).ToString());
            }
            else
            {
                // 如果文件不存在，创建文件
                File.WriteAllText(countText, "1");
                Console.WriteLine("这是第 1 次打开该软件。");
            }


            // Windows locale identifiers. The first group is the Chinese locales (zh-CN, zh-HK,
            // zh-MO, zh-SG, zh-TW), the second group is English locales, and 0x0411 is ja-JP.
            int languageKey = System.Globalization.CultureInfo.CurrentCulture.LCID;
            switch (languageKey)
            {
                case 0x0804:
                case 0x0c04:
                case 0x1404:
                case 0x1004:
                case 0x0404:
                    radioButtonZh_cn.IsChecked = true;
                    break;

                case 0x0C09:
                case 0x2c09:
                case 0x2809:
                case 0x2009:
                case 0x1C09:
                case 0x1809:
                case 0x1009:
                case 0x1409:
                case 0x2409:
                case 0x0409:
                case 0x0809:
                case 0x4009:
                case 0x3409:
                case 0x3009:
                    radioButtonEnglish.IsChecked = true;
                    break;
                case 0x0411:
                    radioButtonJp.IsChecked = true;
                    break;

                // Any other culture leaves all three language buttons as the XAML defines them.
                default:
                    break;
            }
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Fonts are listed before InitUI, and InitUI sets FontItem's colours before the first
            // DrawText, so the first preview uses the checked colour buttons.
            LoadFonts();
            InitUI();
            DrawText();
            GetSerialPortName();
            // The hook needs the window's HwndSource, which exists only once the window has a
            // native handle, so it is attached here rather than in the constructor.
            HwndSource hWndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hWndSource != null)
            {
                hWndSource.AddHook(WndProc);
            }
        }
        /// <summary>
        /// Sees every Win32 message sent to the window. On device removal it refreshes the port
        /// list in the background. Device arrival is ignored here; new ports appear when the
        /// drop-down is opened.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                int vParam = wParam.ToInt32();
                switch (vParam)
                {

                    case DBT_DEVICEARRIVAL:  //设备插入
                        break;

                    case DBT_DEVICEREMOVECOMPLETE:  //设备拔出 
                        // Runs off the UI thread so the short sleep in SerialPortCheck does not
                        // block message processing.
                        Task task = new Task(SerialPortCheck);
                        task.Start();
                        break;
                    default:
                        break;
                }
            }

            // handled is never set, so WPF and the default window procedure still process every
            // message.
            return IntPtr.Zero;
        }
        private void InitUI()
        {
            Main_Window.Title += System.Windows.Application.ResourceAssembly.GetName().Version.ToString();
            // Ratio between layout units and device pixels for the preview grid, used to divide
            // panel pixels into layout units.
            screenZoom = GridPreview.GetScalingRatioToDevice();

            // Example: with a ratio of 1.5 in both directions, the image gets 296/1.5 = 197.33 by
            // 128/1.5 = 85.33 units.
            ImageFont.Width = EDP.width / screenZoom.Width;
            ImageFont.Height = EDP.height / screenZoom.Height;

            // The grid is the image size plus a fixed border scaled by the same ratio.
            GridPreview.Width = ImageFont.Width + 61 * screenZoom.Width;
            GridPreview.Height = ImageFont.Height + 41.5 * screenZoom.Height;
            // Left margin of half the leftover parent width centres the grid horizontally; the
            // other margins are kept.
            GridPreview.Margin = new Thickness((GridPreviewParent.Width - GridPreview.Width) / 2, GridPreview.Margin.Top, GridPreview.Margin.Right, GridPreview.Margin.Bottom);
            ImageFont.Margin = new Thickness(19.3, 0, 0, 0);

            // Copies the checked colour buttons into FontItem. If no button in a group is checked,
            // that colour keeps its previous value.
            if (RadioButtonFontColorRed.IsChecked == true)
            {
                FontItem.FontColor = System.Drawing.Color.Red;
            }
            else if (RadioButtonFontColorBlack.IsChecked == true)
            {
                FontItem.FontColor = System.Drawing.Color.Black;
            }
            else if (RadioButtonFontColorWhite.IsChecked == true)
            {
                FontItem.FontColor = System.Drawing.Color.White;
            }
            if (RadioButtonBackColorRed.IsChecked == true)
            {
                FontItem.BackColor = System.Drawing.Color.Red;
            }
            else if (RadioButtonBackColorBlack.IsChecked == true)
            {
                FontItem.BackColor = System.Drawing.Color.Black;
            }
            else if (RadioButtonBackColorWhite.IsChecked == true)
            {
                FontItem.BackColor = System.Drawing.Color.White;
            }
            //初始化获取用户设置
            this.DataContext = e_inkAPP.Properties.Settings.Default;
        }
        /// <summary>
        /// Lists every installed font family and selects Arial when it is present, otherwise the
        /// first family. Any exception is swallowed, leaving whatever entries were already added.
        /// </summary>
        private void LoadFonts()
        {
            try
            {
                System.Drawing.Text.InstalledFontCollection fonts = new System.Drawing.Text.InstalledFontCollection();
                //获取本计算机上安装的字体.
                foreach (System.Drawing.FontFamily font in fonts.Families)
                {
                    int index = ComboBoxfonts.Items.Add(font.Name);
                    // Compares the stored name, so only an exact "Arial" family is selected by
                    // default.
                    if (ComboBoxfonts.Items[index].ToString() == "Arial")
                    {
                        ComboBoxfonts.SelectedIndex = index;
                    }
                }
                // Falls back to the first font only when Arial was not found and at least one
                // family exists.
                if (ComboBoxfonts.SelectedIndex == -1 && ComboBoxfonts.Items.Count > 0)
                {
                    ComboBoxfonts.SelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Called on a background task after a device removal. The 10 ms sleep comes before the
        /// list is rebuilt, and the rebuild runs through the dispatcher because the ComboBox
        /// belongs to the UI thread.
        /// </summary>
        private void SerialPortCheck()
        {
            System.Threading.Thread.Sleep(10);
            dispatcher.Invoke(() =>
            {
                GetSerialPortName();
            });
        }
        /// <summary>
        /// 获取串口设备列表
        /// </summary>
        /// 
        void GetSerialPortName()
        {
            // Only ports matching the "CH343" filter of GetComName are offered.
            List<string> comList = SerialPortOperate.GetComName("CH343");
            // Clearing drops the previous selection. The first port is then reselected only if any
            // port remains; otherwise SelectedIndex stays -1, which GetSerialPort reports as
            // device not found.
            ComboBoxSerialPort.Items.Clear();
            foreach (string com in comList)
            {
                ComboBoxSerialPort.Items.Add(com);
            }

            if (ComboBoxSerialPort.Items.Count > 0)
            {
                ComboBoxSerialPort.SelectedIndex = 0;
            }

        }
        /// <summary>
        /// 异步加载图片
        /// </summary>
        /// <param name="path"></param>
        private async void LoadImage(string path)
        {
            // The status text shows while the file is loaded and zoomed asynchronously, then both
            // paths clear it. The method is async void, so its own catch is the only place load
            // errors are reported.
            textBlockImageLoad.Text = this.FindResource("processing") as string;
            try
            {
                Console.WriteLine("开始载入图片..." + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff:ffffff"));

                //异步BitmapImage读取图片，然后压缩至EDP分辨率
                System.Drawing.Image image = await ImageHelper.LoadImageByPathAsync(path);
                // Scales the loaded picture to the panel's 296 by 128 pixels before any colour
                // reduction.
                image = await ImageHelper.ZoomPictureAsync(image, EDP.width, EDP.height);

                // Converts through a new Bitmap so the BitmapImage is made before both GDI+ images
                // are disposed.
                Bitmap bitmap = new Bitmap(image);
                imageLoad = ImageHelper.BitmapToBitmapImage(bitmap, ImageFormat.Png); //将Bitmap转成BitmapImage格式，然后再显示
                bitmap.Dispose();
                image.Dispose();

                 // Reduces the newly loaded picture to three colours straight away, replacing any
                 // text preview in bitmapPreview.
                 ImageToRWB();

            }
            catch (Exception ex)
            {
                // Clearing imageLoad makes later slider moves and preview clicks do nothing until
                // another load succeeds.
                imageLoad = null;
                Console.WriteLine(ex.ToString());
                MessageBox.Show((this.FindResource("failedOpenImage") as string) + ex.Message, this.FindResource("tips") as string);
            }
            textBlockImageLoad.Text = "";
        }
        /// <summary>
        /// 转换三色图片
        /// </summary>
        private void ImageToRWB()
        {
            // The two slider values are thresholds handed to ColorToRWB; reading them here means
            // every call uses the current slider positions.
            double blackRed = sliderBlackRed.Value;
            double redWhite = sliderRedWhite.Value;
            ProgressBar1.Value = 0;
            try
            {
                if (imageLoad != null)
                {
                    // Replaces the shared canvas with the reduced picture, so text drawn earlier
                    // is discarded and this image is what gets sent or saved. ImageSelect shows
                    // the original and ImageFont the three-colour result.
                    bitmapPreview = ImageHelper.ColorToRWB(imageLoad, blackRed, redWhite);
                    ImageSelect.Source = imageLoad;
                    ImageFont.Source = ImageHelper.BitmapToBitmapImage(bitmapPreview, ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                MessageBox.Show((this.FindResource("failedProcess") as string) + ex.Message, this.FindResource("tips") as string);
            }
        }
        /// <summary>
        /// 绘制文本
        /// </summary>
        private void DrawText()
        {
            // Redraws bitmapPreview from FontItem: it clears to the background colour, sizes the
            // text to the panel with AutoFont, draws it at a computed centre, then shows the
            // bitmap in ImageFont. Exceptions are only written to the console, leaving the
            // previous preview visible.
            ProgressBar1.Value = 0;
            try
            {
                Console.WriteLine("-------------------------------------");
                // Disposes the Graphics from the previous call before drawing on the current
                // bitmapPreview, which ImageToRWB may have replaced since then.
                graphics?.Dispose();
                graphics = System.Drawing.Graphics.FromImage(bitmapPreview);
                // The clear runs before any rotation, so the whole bitmap is filled with the
                // background colour even when empty text skips drawing.
                graphics.Clear(FontItem.BackColor);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // SingleBitPerPixel draws glyphs without anti-aliasing, so text pixels are either
                // the font colour or the background, with no blended shades.
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                if (RadioButtonVertical.IsChecked == true)
                {
                    // Rotates later drawing by 90 degrees clockwise around (148, 84); the
                    // translate, rotate and translate-back sequence makes that point the pivot
                    // instead of the origin.
                    graphics.TranslateTransform(148, 84);
                    graphics.RotateTransform(90);
                    graphics.TranslateTransform(-148, -84);
                }
                // With empty text only the background is drawn, and the preview still updates
                // below.
                if (FontItem.Text != "")
                {
                    System.Drawing.Font font = new System.Drawing.Font(FontItem.FontName, FontItem.FontSize, GraphicsUnit.Pixel);
                    SizeF sizeF = default(SizeF);
                    StringFormat format = new StringFormat();
                    System.Windows.Forms.TextFormatFlags flags = System.Windows.Forms.TextFormatFlags.NoPadding;
                    PointF pointF;
                    if (RadioButtonHorizontal.IsChecked == true)
                    {
                        //横排绘制
                        format = StringFormat.GenericDefault;
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;
                        format.Trimming = StringTrimming.None;
                        format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
                        // AutoFont receives the panel width and height, the text and the format,
                        // and returns the font actually used; the Font built above is overwritten
                        // here.
                        font = ImageHelper.AutoFont(EDP.width, EDP.height, FontItem.FontName, FontItem.Text, EDP.height, format, flags);
                        // Vertical position factor. Single-line text shorter than three characters
                        // keeps 1.17, multi-line text uses 1.02, and longer single-line text loses
                        // 0.02 per character beyond two, clamped at 1.
                        float offsetY = 1.17f;
                        // Lines are counted by "\r" characters only, so text with two carriage
                        // returns counts as three lines.
                        int lineCount = FontItem.Text.Count(c => "\r".Contains(c)) + 1;
                        Console.WriteLine("文本行数：" + lineCount.ToString());
                        if (lineCount > 1)
                        {
                            offsetY = 1.02f;
                        }
                        else if (FontItem.Text.Length > 2)
                        {
                            // Example: five characters give 1.17 - 3 × 0.02 = 1.11, so y = 64 ×
                            // 1.11 = 71.04. Eleven characters give 0.99, which is clamped to 1.
                            offsetY -= (FontItem.Text.Length - 2) * 0.02f;
                            if (offsetY < 1f)
                            {
                                offsetY = 1f;
                            }
                        }
                        // x = 148 is half the panel width; y is half the panel height (64) times
                        // the factor, and the centred format places the text's middle at this
                        // point.
                        pointF = new PointF(148f, 64f * offsetY);
                    }
                    else
                    {
                        //竖排绘制
                        format = new StringFormat(StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical | StringFormatFlags.MeasureTrailingSpaces)
                        {
                            Alignment = StringAlignment.Center,
                            LineAlignment = StringAlignment.Center
                        };
                        // Width and height are swapped for vertical text, since it runs along the
                        // panel's short side before rotation.
                        font = ImageHelper.AutoFont(EDP.height, EDP.width, FontItem.FontName, FontItem.Text, EDP.width, format, flags);
                        float offsetX = 1f;
                        // Text shorter than six characters is drawn at x = 127.03863 × 0.92 ≈
                        // 116.88; longer text uses x = 127.03863.
                        if (FontItem.Text.Length < 6)
                        {
                            offsetX = 0.92f;
                        }
                        pointF = new PointF(127.03863f * offsetX, 82f);
                    }
                    // Measures with TextRenderer using the font AutoFont chose; the size only
                    // serves the zero check and logging, not the position.
                    sizeF = System.Windows.Forms.TextRenderer.MeasureText(FontItem.Text, font, default(System.Drawing.Size), flags);
                    Rect viewport = new Rect(0, 0, sizeF.Width, sizeF.Height);
                    // If either measured side truncates to 0, the method returns before drawing
                    // and before ImageFont is updated, so the preview keeps its old image although
                    // bitmapPreview has already been cleared.
                    if ((int)viewport.Width == 0 || (int)viewport.Height == 0)
                    {
                        return;
                    }
                    Console.Write("viewportWH:{0}，{1}  ", viewport.Width, viewport.Height);
                    Console.Write("   字符wh：{0}，{1}", sizeF.Width, sizeF.Height);
                    Console.WriteLine("绘制位置xy：{0}，{1}", pointF.X, pointF.Y);
                    // The brush is rebuilt from FontItem.FontColor's ARGB channels, and the format
                    // carries the centring and, for vertical text, the vertical direction.
                    graphics.DrawString(FontItem.Text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor.A, FontItem.FontColor.R, FontItem.FontColor.G, FontItem.FontColor.B)), pointF, format);
                }
                // The preview control is updated only when the conversion returns an image.
                BitmapImage preview = ImageHelper.BitmapToBitmapImage(bitmapPreview, ImageFormat.Png);
                if (preview != null)
                {
                    ImageFont.Source = preview;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Loads Resource/Language/&lt;str&gt;.xaml and makes it the only merged dictionary, so
        /// every FindResource text lookup uses that language. The choice is saved to user settings
        /// only when it differs from the stored one. Errors are swallowed.
        /// </summary>
        private void LanguageSetting(string str)
        {
            try
            {
                ResourceDictionary language = System.Windows.Application.LoadComponent(new Uri(@"Resource/Language/" + str + ".xaml", UriKind.Relative)) as ResourceDictionary;    //切换语言
                // Clearing comes after LoadComponent succeeds, so a missing dictionary leaves the
                // current language in place. Any other merged dictionaries are removed too.
                System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(language);
                // Skipping equal values avoids a settings save when the stored language is applied
                // again.
                if (!str.Equals(e_inkAPP.Properties.Settings.Default.language))
                {
                    e_inkAPP.Properties.Settings.Default.language = str;
                    e_inkAPP.Properties.Settings.Default.Save(); //更新用户设置
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Opens the port selected in the list and returns it, or returns null after showing a
        /// message when nothing is selected or the port did not open. Callers must check for null
        /// and close the returned port themselves.
        /// </summary>
        private SerialPort GetSerialPort()
        {
            if (ComboBoxSerialPort.SelectedIndex == -1)
            {
                MessageBox.Show(this.FindResource("deviceNotFound") as string, this.FindResource("tips") as string);
            }
            else
            {
                if (serialPortEDP != null)
                {
                    // Closes the previously opened port first, so repeated device actions do not
                    // leave earlier handles open.
                    serialPortEDP.Close();
                }
                // Opens at 9600 baud.
                serialPortEDP = SerialPortOperate.OpenSerialPort(ComboBoxSerialPort.SelectedItem.ToString(), 9600);
                if (serialPortEDP == null || !serialPortEDP.IsOpen)
                {
                    MessageBox.Show(this.FindResource("connectFailed") as string, this.FindResource("tips") as string);
                    return null;
                }
                return serialPortEDP;
            }
            return null;
        }
        /// <summary>
        /// 发送图片到设备
        /// </summary>
        /// <param name="serialPort"></param>
        private async void SendImageAsync(SerialPort serialPort)
        {
            // A null or closed port ends the method silently; GetSerialPort has already shown the
            // reason.
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }
            // Stays the failure text unless both colour planes are sent, including when an
            // exception is swallowed below.
            string content = this.FindResource("sendFailed") as string;
            try
            {
                // Transfer controls stay disabled while the awaits run, so a second transfer
                // cannot start on the same port; they are re-enabled after the try on every path.
                ButtonDownload.IsEnabled = false;
                ProgressBar1.Value = 0;
                Menu1.IsEnabled = false;
                GroupBoxTran.IsEnabled = false;

                //图片数据封装
                byte[] site = { (byte)ComboBoxImgSite.SelectedIndex };
                // The reply to command 1 is stored but not inspected; each plane's command 3 reply
                // is checked below.
                byte[] retCmd;
                SerialPortCmd serialPortCmd = new SerialPortCmd();
                //发送传图指令并等待响应
                retCmd = await serialPortCmd.Send_cmdAsync(serialPort, 1, site);
                /***发/送图片***/
                bool isSendOK = true;
                // Planes are sent in order 0 then 1, and each is split from bitmapPreview as it is
                // at that moment.
                int colorPlane = 0; //red1,black0
                while (colorPlane < 2 && isSendOK)  //分别发红黑
                {
                    //获取图片模数
                    byte[] imageData = ImageHelper.GetE_LinkModulo(bitmapPreview, colorPlane != 0);
                    // Command 3 carries the site index and plane number; the device must answer
                    // before any data packet of that plane.
                    retCmd = await serialPortCmd.Send_cmdAsync(serialPort, 3, new byte[] { site[0], (byte)colorPlane });
                    //MCU头部响应
                    if (retCmd == null) { isSendOK = false; break; }
                    // A reply counts as ready only if byte 1 is 1, byte 2 is the _ack_OTA code and
                    // byte 4 is RDY; any mismatch or a null reply stops both planes.
                    if (retCmd[1] != 1) { isSendOK = false; break; }
                    if (retCmd[2] != (byte)EDPCmdMCU._ack_OTA) { isSendOK = false; break; }
                    if (retCmd[4] != (byte)EDPCmdMCU.RDY) { isSendOK = false; break; }
                    // One 18-byte buffer is reused for every packet: two bytes of packet number,
                    // big-endian, then 16 data bytes.
                    byte[] tempByte = new byte[18];
                    int j = 0;
                    while (j < imageData.Length)
                    {
                        // Example: j = 4800 gives packet 300 = 0x012C, stored as 0x01 then 0x2C.
                        int packIndex = j / 16;
                        tempByte[0] = (byte)((packIndex & 0xFF00) >> 8);
                        tempByte[1] = (byte)(packIndex & 0xFF);
                        ///每包16Byte，包号2Byte，共封装18Byte
                        Array.Copy(imageData, j, tempByte, 2, 16);
                        // Array.Copy takes 16 bytes starting at j, so imageData's length has to be
                        // a multiple of 16 for the last packet.
                        j += 16;

                        //发送一包
                        if (await serialPortCmd.SendImageAsync(serialPort, tempByte) == false) { isSendOK = false; break; }
                        // Example: after the first packet of a 4736-byte plane, j = 16 and the bar
                        // shows 16 / 4736 × 100 ≈ 0.34; it restarts from near 0 for the second
                        // plane.
                        float progress = j;
                        progress = (progress / imageData.Length) * 100;
                        ProgressBar1.Value = progress;
                    }
                    // The site index is also cast to a byte, so a selection of -1 is sent as 0xFF.
                    colorPlane += 1;
                }
                if (isSendOK)
                {
                    content = this.FindResource("sendSuccess") as string;
                    // Command 0 with the site index is sent only after both planes succeed; its
                    // result does not affect the success message.
                    await serialPortCmd.Send_cmdAsync(serialPort, 0, site);
                }

            }
            catch (Exception ex)
            {
            }
            // Closes the port, reports the result and re-enables the controls whether the transfer
            // succeeded, failed or threw.
            serialPort.Close();
            MessageBox.Show(content, this.FindResource("tips") as string);
            ProgressBar1.Value = 100;
            ButtonDownload.IsEnabled = true;
            Menu1.IsEnabled = true;
            GroupBoxTran.IsEnabled = true;
        }
        /// <summary>
        /// 从设备加载图片
        /// </summary>
        /// <param name="serialPort"></param>
        private async void GetImageAsync(SerialPort serialPort)
        {
            // Reads the panel back one column at a time, plane 0 then plane 1, and paints the
            // replies into bitmapPreview. The ImageFont preview is updated only if every column of
            // both planes arrived.
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }
            string content = this.FindResource("failedGetImage") as string;
            ButtonGetView.IsEnabled = false;
            Menu1.IsEnabled = false;
            GroupBoxTran.IsEnabled = false;
            ProgressBar1.Value = 0;
            try
            {
                // Request layout: site index, plane, then the column number as two big-endian
                // bytes.
                byte[] cmd = new byte[4];
                SerialPortCmd serialPortCmd = new SerialPortCmd();
                bool isReceived = true;
                for (int colorPlane = 0; colorPlane < 2 && isReceived; colorPlane++)
                {//双色
                    cmd[0] = (byte)ComboBoxImgSite.SelectedIndex;   //指定屏位置
                    cmd[1] = (byte)colorPlane; //指定颜色
                    // All 296 columns are requested in turn. Each reply carries 16 bytes, one bit
                    // per row, which covers the panel's 128 rows.
                    for (int i = 0; i < EDP.width; i += 1)
                    {
                        // Example: column 260 = 0x0104 becomes cmd[2] = 0x01 and cmd[3] = 0x04.
                        cmd[2] = (byte)(i >> 8);
                        cmd[3] = (byte)i;
                        byte[] retCmd = await serialPortCmd.GetImageAsync(serialPort, cmd);

                        // Divides by 295, the last column index, so column 295 shows 100.
                        float progress = i;
                        progress = (progress / 295) * 100;
                        ProgressBar1.Value = progress;
                        if (retCmd != null)
                        {
                            for (int j = 0; j < 16; j++)
                            {
                                for (int x = 0; x < 8; x++)
                                {
                                    // Pixel data starts at reply byte 6, most significant bit
                                    // first: bit x of byte j is row j × 8 + x. Example: byte 7 =
                                    // 0x80 sets row 8 only.
                                    int b = (128 >> x) & retCmd[6 + j];
                                    // Plane 0 writes every pixel of the column, white for a set
                                    // bit and black otherwise, so it must come before plane 1.
                                    if (colorPlane == 0)
                                    {
                                        bitmapPreview.SetPixel(i, j * 8 + x, b >= 1 ? System.Drawing.Color.White : System.Drawing.Color.Black);
                                    }
                                    else
                                    {
                                        // Plane 1 only paints red where a bit is set and leaves
                                        // the plane-0 colour elsewhere.
                                        if (b >= 1)
                                        {
                                            bitmapPreview.SetPixel(i, j * 8 + x, System.Drawing.Color.Red);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing reply closes the port and ends both loops; the failure
                            // message is still shown below.
                            serialPort.Close();
                            isReceived = false;
                            break;
                        }
                    }
                }
                // Only a complete read replaces the visible preview. After a partial read,
                // bitmapPreview already holds the columns painted before the failure.
                if (isReceived)
                {
                    ImageFont.Source = ImageHelper.BitmapToBitmapImage(bitmapPreview, ImageFormat.Png);
                    content = this.FindResource("getSuccess") as string;
                    serialPort.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // The port is closed here as well, because the method is async void and nothing
                // else would close it after an exception.
                serialPort.Close();
            }
            // Runs after every outcome, so the controls disabled above come back enabled.
            MessageBox.Show(content, this.FindResource("tips") as string);
            ProgressBar1.Value = 100;
            ButtonGetView.IsEnabled = true;
            Menu1.IsEnabled = true;
            GroupBoxTran.IsEnabled = true;
        }

        #region 按钮动作
        /// <summary>
        /// Lets the user choose an image file and starts loading it; the dialog allows several
        /// files, but only FileName, the first selection, is used.
        /// </summary>
        private void ButtonSelectIMG_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

            dialog.Multiselect = true;//该值确定是否可以选择多个文件
            dialog.Title = this.FindResource("selectFile") as string;
            dialog.Filter = (this.FindResource("image") as string) + "(*.jpeg,*.jpg,*.png,*.bmp)|*.jpeg;*.jpg;*.png;*.bmp";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Loading starts only when a file was chosen and confirmed.
                if (dialog.FileName != "")
                {
                    TextBoxImgPath.Text = dialog.FileName;
                    // LoadImage is async void and returns at its first await, so the click handler
                    // does not wait for the image.
                    LoadImage(TextBoxImgPath.Text);
                }
            }
        }
        private void SliderColor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Value changes before the window has loaded are ignored, so settings applied during
            // initialisation do not trigger a conversion.
            if (!Main_Window.IsLoaded)
            {
                return;
            }
            ImageToRWB();
            Console.WriteLine("滑块滑动：{0},{1}", sliderBlackRed.Value, sliderRedWhite.Value);
        }
        private void ComboBoxfonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check covers events raised before the ComboBox field is assigned during
            // XAML loading.
            if (ComboBoxfonts != null && ComboBoxfonts.SelectedIndex != -1)
            {
                #region 获取本地字体样式
                System.Console.WriteLine(ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString());
                FontItem.FontName = ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString();
                #endregion
                DrawText();
            }
        }
        private void ComboBoxSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The parsed size is only written to the console; FontItem and the preview are not
            // changed here. A non-numeric entry or a non-ComboBoxItem item throws, which is
            // logged.
            if (ComboBoxfonts.SelectedIndex != -1)
            {
                try
                {
                    double size = Double.Parse(((System.Windows.Controls.ComboBoxItem)e.AddedItems[0]).Content.ToString());
                    Console.WriteLine("字号：{0}", size);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }
        private void ComboBoxSize_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {

        }
        /// <summary>
        /// Handles the orientation buttons: the preview grid is rotated by -90 degrees for vertical
        /// text, then the text is re-read and redrawn.
        /// </summary>
        private void RadioButtonHorizontal_Checked(object sender, RoutedEventArgs e)
        {
            if (GridPreview != null)
            {
                if (RadioButtonHorizontal.IsChecked == true)
                {
                    GridPreviewRTF.Angle = 0;
                    TextChanged();
                    DrawText();
                }
                else
                {
                    // Rotating the displayed grid by -90 undoes the 90-degree rotation DrawText
                    // applies to the bitmap.
                    GridPreviewRTF.Angle = -90;
                    TextChanged();
                    DrawText();
                }
            }
        }
        /// <summary>
        /// 当前字符串和选项变化，更改参数并绘制字符串
        /// </summary>
        private void TextChanged()
        {
            // Copies the text box into FontItem.Text before drawing, because DrawText reads only
            // FontItem.
            FontItem.Text = TextBoxStringInput.Text;
            DrawText();
        }
        private void TextBoxStringInput_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextChanged();
        }
        /// <summary>
        /// Sets the font colour from the checked button and disables the background button of the
        /// same colour, so the two cannot be picked the same. Before loading, nothing is changed.
        /// </summary>
        private void RadioButtonFontColor_Checked(object sender, RoutedEventArgs e)
        {
            if (!Main_Window.IsLoaded)
            {
                return;
            }

            if (RadioButtonFontColorRed.IsChecked == true)
            {
                RadioButtonBackColorRed.IsEnabled = false;
                RadioButtonBackColorBlack.IsEnabled = true;
                RadioButtonBackColorWhite.IsEnabled = true;
                FontItem.FontColor = System.Drawing.Color.Red;
            }
            else if (RadioButtonFontColorBlack.IsChecked == true)
            {
                RadioButtonBackColorRed.IsEnabled = true;
                RadioButtonBackColorBlack.IsEnabled = false;
                RadioButtonBackColorWhite.IsEnabled = true;
                FontItem.FontColor = System.Drawing.Color.Black;
            }
            else if (RadioButtonFontColorWhite.IsChecked == true)
            {
                RadioButtonBackColorRed.IsEnabled = true;
                RadioButtonBackColorBlack.IsEnabled = true;
                RadioButtonBackColorWhite.IsEnabled = false;
                FontItem.FontColor = System.Drawing.Color.White;
            }
            DrawText();
        }
        /// <summary>
        /// Background counterpart of RadioButtonFontColor_Checked: it sets FontItem.BackColor and
        /// disables the font button of the same colour.
        /// </summary>
        private void RadioButtonBackColor_Checked(object sender, RoutedEventArgs e)
        {
            if (!Main_Window.IsLoaded)
            {
                return;
            }

            if (RadioButtonBackColorRed.IsChecked == true)
            {
                RadioButtonFontColorRed.IsEnabled = false;
                RadioButtonFontColorBlack.IsEnabled = true;
                RadioButtonFontColorWhite.IsEnabled = true;
                FontItem.BackColor = System.Drawing.Color.Red;
            }
            else if (RadioButtonBackColorBlack.IsChecked == true)
            {
                RadioButtonFontColorRed.IsEnabled = true;
                RadioButtonFontColorBlack.IsEnabled = false;
                RadioButtonFontColorWhite.IsEnabled = true;
                FontItem.BackColor = System.Drawing.Color.Black;
            }
            else if (RadioButtonBackColorWhite.IsChecked == true)
            {
                RadioButtonFontColorRed.IsEnabled = true;
                RadioButtonFontColorBlack.IsEnabled = true;
                RadioButtonFontColorWhite.IsEnabled = false;
                FontItem.BackColor = System.Drawing.Color.White;
            }
            DrawText();
        }
        /// <summary>
        /// GetSerialPort returns null on failure, which SendImageAsync treats as nothing to do.
        /// </summary>
        private void ButtonDownload_Click(object sender, RoutedEventArgs e)
        {
            SendImageAsync(GetSerialPort());
        }
        private void ButtonImagePreview_Click(object sender, RoutedEventArgs e)
        {
            ImageToRWB();
        }
        /// <summary>
        /// Saves bitmapPreview as PNG; this is the current canvas, whether it came from text, an
        /// image or a read from the device.
        /// </summary>
        private void MenuItemSave_Click(object sender, RoutedEventArgs e)
        {
            if (bitmapPreview != null)
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "Image Files (*.png)|*.png";
                // The default name includes the selected site's display text.
                sfd.FileName = "2.9_" + ComboBoxImgSite.Text + ".png";
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImageHelper.SaveBitmapImageAsPng(ImageHelper.BitmapToBitmapImage(bitmapPreview, ImageFormat.Png), sfd.FileName);
                }
            }
        }
        /// <summary>
        /// Sends the up command on a freshly opened port, shows a message on failure and closes the
        /// port afterwards. MenuItemNext_Click and MenuItemPowerOff_Click follow the same steps
        /// with their own commands.
        /// </summary>
        private async void MenuItemUp_Click(object sender, RoutedEventArgs e)
        {
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }

            SerialPortCmd serialPortCmd = new SerialPortCmd();
            if (!await serialPortCmd.SendUp(serialPort))
            {
                MessageBox.Show(this.FindResource("sendFailed") as string, this.FindResource("tips") as string);
            }
            serialPort.Close();
        }

        private async void MenuItemNext_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd serialPortCmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }
            if (!await serialPortCmd.SendNext(serialPort))
            {
                MessageBox.Show(this.FindResource("sendFailed") as string, this.FindResource("tips") as string);
            }
            serialPort.Close();
        }

        private async void MenuItemPowerOff_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd serialPortCmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }
            if (!await serialPortCmd.SendPoweroff(serialPort))
            {
                MessageBox.Show(this.FindResource("sendFailed") as string, this.FindResource("tips") as string);
            }
            serialPort.Close();
        }
        private void MenuItemScan_Checked(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Sends the selected site index to the device as a single byte, then closes the port.
        /// </summary>
        private async void ButtonView_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd serialPortCmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }
            if (!await serialPortCmd.SendAssignSite(serialPort, (byte)ComboBoxImgSite.SelectedIndex))
            {
                MessageBox.Show(this.FindResource("sendFailed") as string, this.FindResource("tips") as string);
            }
            serialPort.Close();
        }
        private void ButtonGetView_Click(object sender, RoutedEventArgs e)
        {
            // GetSerialPort returns null on failure, which GetImageAsync treats as nothing to do.
            GetImageAsync(GetSerialPort());
        }
        /// <summary>
        /// Rebuilds the list each time the drop-down opens, which is how newly attached devices
        /// appear.
        /// </summary>
        private void ComboBoxSerialPort_DropDownOpened(object sender, EventArgs e)
        {
            GetSerialPortName();
        }
        /// <summary>
        /// Swaps the font and background colours. The first chain records the current font colour
        /// and its background button, and the second moves the current background colour to the
        /// font. Example: red text on white sets font white and background red.
        /// </summary>
        private void ButtonReverse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton radioButton = new System.Windows.Controls.RadioButton();
            System.Drawing.Color color = new System.Drawing.Color();
            if (RadioButtonFontColorRed.IsChecked == true)
            {
                RadioButtonFontColorRed.IsEnabled = false;
                radioButton = RadioButtonBackColorRed;
                color = System.Drawing.Color.Red;
            }
            else if (RadioButtonFontColorBlack.IsChecked == true)
            {
                RadioButtonFontColorBlack.IsEnabled = false;
                radioButton = RadioButtonBackColorBlack;
                color = System.Drawing.Color.Black;
            }
            else if (RadioButtonFontColorWhite.IsChecked == true)
            {
                RadioButtonFontColorWhite.IsEnabled = false;
                radioButton = RadioButtonBackColorWhite;
                color = System.Drawing.Color.White;
            }
            if (RadioButtonBackColorRed.IsChecked == true)
            {
                RadioButtonBackColorRed.IsEnabled = false;
                RadioButtonFontColorRed.IsEnabled = true;
                RadioButtonFontColorRed.IsChecked = true;
                FontItem.FontColor = System.Drawing.Color.Red;
            }
            else if (RadioButtonBackColorBlack.IsChecked == true)
            {
                RadioButtonBackColorBlack.IsEnabled = false;
                RadioButtonFontColorBlack.IsEnabled = true;
                RadioButtonFontColorBlack.IsChecked = true;
                FontItem.FontColor = System.Drawing.Color.Black;
            }
            else if (RadioButtonBackColorWhite.IsChecked == true)
            {
                RadioButtonBackColorWhite.IsEnabled = false;
                RadioButtonFontColorWhite.IsEnabled = true;
                RadioButtonFontColorWhite.IsChecked = true;
                FontItem.FontColor = System.Drawing.Color.White;
            }
            // Checking the recorded background button unchecks the others in its group.
            radioButton.IsChecked = true;

            radioButton.IsChecked = true;
            // The background takes the colour recorded from the old font, and the swapped pair is
            // redrawn.
            FontItem.BackColor = color;
            DrawText();
        }
        /// <summary>
        /// 选择语言
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void RadioButtonLanguage_Checked(object sender, RoutedEventArgs e)
        {
            // Maps the checked language button to its dictionary name; if none is checked, the
            // language stays unchanged.
            if (radioButtonZh_cn.IsChecked == true)
            {
                LanguageSetting("zh-cn");
            }
            else if (radioButtonEnglish.IsChecked == true)
            {
                LanguageSetting("en-us");
            }
            else if (radioButtonJp.IsChecked == true)
            {
                LanguageSetting("jp");
            }
        }
        /// <summary>
        /// Opens manual.pdf with the system's associated program. A missing file or no associated
        /// program raises an exception, which is logged and shown.
        /// </summary>
        private void MenuItemUserManual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                // A relative name, resolved against the current working directory.
                info.FileName = "manual.pdf";
                info.Verb = "Open";
                info.CreateNoWindow = true;
                process.StartInfo = info;
                process.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                MessageBox.Show(ex.Message, this.FindResource("tips") as string);
            }
        }

        private void TextBoxStringInput_GotFocus(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("获得焦点");
        }

        /// <summary>
        /// 清空当前窗口所有TextBox的文本内容
        /// </summary>
        private void ClearAllTextBoxes()
        {
            this.TextBoxStringInput.Text = "";
        }
        /// <summary>
        /// Clears the text input, opens Window1 and closes this window.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ClearAllTextBoxes();
            Window1 win = new Window1();
            win.Show();
            // Close runs after the new window is shown, so Window1 is already open when this
            // window goes away.
            this.Close();
        }
        private void MenuItem_Exit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
