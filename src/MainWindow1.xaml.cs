/*
 * Builds a 400 by 300 picture in red, black and white, shows a preview of it, and moves it to and
 * from a display device over a serial port. Typed text goes through the TextChanged variants into
 * FontItem's three slots of text, font and colour. DrawText then paints those slots as horizontal
 * bands into the shared bitmapPreview. A loaded picture goes through LoadImage and ImageToRWB
 * instead, which replace bitmapPreview with a three-colour conversion. The focus handlers set
 * currentTextBox, and that field decides which slot the font, colour and reverse controls edit.
 * SendImageAsync streams bitmapPreview to the device as two bit planes in numbered 16-byte
 * packets, GetImageAsync rebuilds it from the same kind of packets, and every device action opens
 * a port through GetSerialPort and closes it when done.
 */
using Microsoft.Win32;
using SerialPortHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Brushes = System.Windows.Media.Brushes;
using TextFormatFlags = System.Windows.Forms.TextFormatFlags;
using TextRenderer = System.Windows.Forms.TextRenderer;
using System.Linq;
using System.Collections;

namespace e_inkAPP
{
    /// <summary>
    /// MainWindow1.xaml 的交互逻辑
    /// </summary>

    public partial class MainWindow1 : Window
    {
        /// <summary>
        /// Last text box that received focus. The font, colour and reverse handlers compare it
        /// against three groups of input boxes to choose FontItem slot 0, 1 or 2. While it is still
        /// null, none of those handlers change anything.
        /// </summary>
        TextBox currentTextBox;
        public IEnumerable<Control> Controls { get; private set; }
        /// <summary>
        /// Panel size in pixels, used for every full-canvas rectangle in DrawText and for the 400
        /// by 300 = 120,000 pixels that GetImageAsync fills.
        /// </summary>
        public static class EDP
        {
            public const int width = 400;
            public const int height = 300;
        }

        /// <summary>
        /// Shared canvas. DrawText paints onto it, ImageToRWB replaces it, GetImageAsync overwrites
        /// it pixel by pixel, and SendImageAsync and MenuItemSave_Click read it. Whichever of these
        /// ran last decides what gets sent or saved.
        /// </summary>
        Bitmap bitmapPreview = new Bitmap(EDP.width, EDP.height);

        string selectedShape;
        RenderTargetBitmap renderBitmap;
        Point startPoint;
        Shape currentShape;


        /// <summary>
        /// Message number that WndProc tests for. The accompanying wParam carries one of the DBT_
        /// codes declared after it.
        /// </summary>
        public const int WM_DEVICECHANGE = 537;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_CONFIGCHANGECANCELED = 0x0019;
        public const int DBT_CONFIGCHANGED = 0x0018;
        public const int DBT_CUSTOMEVENT = 0x8006;
        public const int DBT_DEVICEQUERYREMOVE = 0x8001;
        public const int DBT_DEVICEQUERYREMOVEFAILED = 0x8002;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        public const int DBT_DEVICEREMOVEPENDING = 0x8003;
        public const int DBT_DEVICETYPESPECIFIC = 0x8005;
        public const int DBT_DEVNODES_CHANGED = 0x0007;
        public const int DBT_QUERYCHANGECONFIG = 0x0017;
        public const int DBT_USERDEFINED = 0xFFFF;

        public const uint GENERIC_READ = 0x80000000;
        public const int GENERIC_WRITE = 0x40000000;
        public const int FILE_SHARE_READ = 0x00000001;
        public const int FILE_SHARE_WRITE = 0x00000002;

        public const int IOCTL_STORAGE_EJECT_MEDIA = 0x2d4808;

        /// <summary>
        /// Ratio returned by GetScalingRatioToDevice in InitUI. InitUI divides the panel size by it
        /// to size the preview.
        /// </summary>
        Size screenZoom; //屏幕缩放
        // 创建 Graphics 对象
        Graphics graphics;
        /// <summary>
        /// The three Graphics objects are kept as fields so that DrawText can dispose the previous
        /// set before wrapping bitmapPreview again. graphics paints slot 0, graphics1 slot 1 and
        /// graphics2 slot 2.
        /// </summary>
        Graphics graphics1;
        Graphics graphics2;

        /// <summary>
        /// Port most recently opened by GetSerialPort. GetSerialPort closes it before opening a new
        /// one, and each device action closes it again when it finishes.
        /// </summary>
        SerialPort serialPortEDP;
        /// <summary>
        /// Loaded picture, already scaled to the panel size, and the input of ImageToRWB. It is
        /// null until a load succeeds and is set back to null after a failed load, which turns
        /// ImageToRWB into a no-op.
        /// </summary>
        BitmapImage imageLoad;
        /// <summary>
        /// UI-thread dispatcher captured in the constructor. SerialPortCheck runs on a worker task
        /// and uses it to hand the ComboBox refresh back to the thread that owns the control.
        /// </summary>
        Dispatcher dispatcher;
        SynchronizationContext synchronizationContext;

        /// <summary>
        /// Sets up data binding, the launch counter and the initial interface language before the
        /// window is shown.
        /// </summary>
        public MainWindow1()
        {
            InitializeComponent();
            dispatcher = Dispatcher.CurrentDispatcher;
            synchronizationContext = new DispatcherSynchronizationContext();
            // All fourteen input boxes get this one MyViewModel instance as DataContext, so any
            // bindings they declare resolve against the same object.
            MyViewModel viewModel = new MyViewModel();
            TextBoxStringInput.DataContext = viewModel;
            TextBoxStringInput_1.DataContext = viewModel;
            TextBoxStringInput_2.DataContext = viewModel;
            TextBoxStringInput_31.DataContext = viewModel;
            TextBoxStringInput_41.DataContext = viewModel;
            TextBoxStringInput_51.DataContext = viewModel;
            TextBoxStringInput_11.DataContext = viewModel;
            TextBoxStringInput_21.DataContext = viewModel;
            TextBoxStringInput_32.DataContext = viewModel;
            TextBoxStringInput_42.DataContext = viewModel;
            TextBoxStringInput_52.DataContext = viewModel;
            TextBoxStringInput_33.DataContext = viewModel;
            TextBoxStringInput_43.DataContext = viewModel;
            TextBoxStringInput_53.DataContext = viewModel;
            // The path is relative, so the counter file is read and written in the process's
            // current working directory.
            string filePath = "open_count.txt";

            //检查文件是否存在
            if (File.Exists(filePath) == true)
            {
                //读取记录
                int previousCount = int.Parse(File.ReadAllText(filePath));
                //输出次数到控制台
                System.Console.WriteLine("记录为{0}，4.2寸。", previousCount);
                // Stores the previous count plus one. Nothing here catches exceptions, so a file
                // whose text does not parse as an integer makes int.Parse throw out of the
                // constructor.
                File.WriteAllText(filePath, (previousCount + 1).ToString());
            }
            else
            {
                // With no file yet, the counter starts at 1.
                File.WriteAllText(filePath, "1");
                //输出次数到控制台
                System.Console.WriteLine("这是第 1 次打开该软件。");
            }

            //根据系统语言选择界面语言
            int currentCultureCode = System.Globalization.CultureInfo.CurrentCulture.LCID;

            // The locale identifier is matched in three nested switches. The first group of codes
            // checks radioButtonZh_cn, the second group checks radioButtonEnglish, and 1041 checks
            // radioButtonJp. Any other code checks none of them, leaving whatever state the XAML
            // gives the buttons.
            switch (currentCultureCode)
            {
                case 2052:
                case 3076:
                case 5124:
                case 4100:
                case 1028:
                    radioButtonZh_cn.IsChecked = true;
                    break;
                default:
                    switch (currentCultureCode)
                    {
                        case 3081:
                        case 10249:
                        case 4105:
                        case 9225:
                        case 2057:
                        case 16393:
                        case 6153:
                        case 8201:

                        case 5129:
                        case 13321:

                        case 7177:
                        case 11273:

                        case 1033:
                        case 12297:
                            radioButtonEnglish.IsChecked = true;
                            break;
                        default:
                            switch (currentCultureCode)
                            {
                                case 1041:
                                    radioButtonJp.IsChecked = true;
                                    break;

                            }
                            break;

                    }


                    break;


            }


        }
        /// <summary>
        /// Returns the tool name stored by BT_Brush_Click or BT_Rectangle_Click; it is null until
        /// one of those runs.
        /// </summary>
        private string GetButtonSelection()
        {
            return selectedShape;
        }

        /// <summary>
        /// Runs once the window is loaded. The font list must be filled and the colour slots seeded
        /// by InitUI before DrawText paints the first preview, so these calls keep this order. The
        /// port list is also filled here, so a device that is already attached can be selected at
        /// once.
        /// </summary>
        private void MainWindow1_Loaded(object sender, RoutedEventArgs e)
        {
            LoadFonts();
            InitUI();
            DrawText();
            GetSerialPortName();
            MenuItem1.Visibility = Visibility.Collapsed;

            // 添加WndProc钩子
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // PresentationSource returns an HwndSource only once the window has a native handle,
            // which is why the hook is added in Loaded. If no source is found, the hook is simply
            // not installed and device changes go unnoticed.
            if (hwndSource != null)
            {
                hwndSource.AddHook(WndProc);
            }
            // Starts with keyboard focus in the single-band input box.
            if (this.TextBoxStringInput != null)
            {
                this.TextBoxStringInput.Focus();
            }
        }
        /// <summary>
        /// Hook on the window's message loop. It reacts only to device-change messages, always
        /// returns zero and never sets handled, so every message still reaches the window's normal
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                int val = wParam.ToInt32();
                // wParam holds the device event code. Only a completed removal triggers work; an
                // arrival is matched but does nothing, and every other code falls through.
                switch (val)
                {
                    case DBT_DEVICEARRIVAL:
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        // The refresh is started on a pool task so the message loop is not held
                        // up. SerialPortCheck then returns to the UI thread through the
                        // dispatcher.
                        Task task = new Task(new Action(SerialPortCheck));
                        task.Start();
                        break;
                }
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Sizes the preview for the display scaling, copies the checked colour radio buttons into
        /// all three FontItem slots, and binds the window to the saved settings.
        /// </summary>
        void InitUI()
        {
            // Appends the assembly version to the window title.
            Main_Window1.Title += System.Windows.Application.ResourceAssembly.GetName().Version.ToString();
            screenZoom = this.GridPreview.GetScalingRatioToDevice();
            // Divides the panel size by the scaling ratio; with a ratio of 1.25, the image becomes
            // 320 by 240 units.
            ImageFont.Width = EDP.width / screenZoom.Width;
            ImageFont.Height = EDP.height / screenZoom.Height;
            // The grid is the image plus a fixed border scaled by the same ratio. With a ratio of
            // 1.25, its width is 320 + 71 × 1.25 = 408.75.
            GridPreview.Width = ImageFont.Width + 71 * screenZoom.Width;
            GridPreview.Height = ImageFont.Height + 101 * screenZoom.Height;
            // The left margin is one third of the space the grid leaves inside its parent; the
            // other three margins are kept as they were.
            GridPreview.Margin = new Thickness((GridPreviewParent.Width - GridPreview.Width) / 3, GridPreview.Margin.Top, GridPreview.Margin.Right, GridPreview.Margin.Bottom);
            ImageFont.Margin = new Thickness(-2, -73.4 / 2, 0, 0);
            // The same checks repeat for slots 0, 1 and 2, so every band starts with the colours
            // currently selected. If no button in a set is checked, that slot keeps its previous
            // FontItem value.
            if (RadioButtonFontColorRed.IsChecked == true)
                FontItem.FontColor = System.Drawing.Color.Red;
            else if (RadioButtonFontColorBlack.IsChecked == true)
                FontItem.FontColor = System.Drawing.Color.Black;
            else if (RadioButtonFontColorWhite.IsChecked == true)
                FontItem.FontColor = System.Drawing.Color.White;

            if (RadioButtonBackColorRed.IsChecked == true)
                FontItem.BackColor = System.Drawing.Color.Red;
            else if (RadioButtonBackColorBlack.IsChecked == true)
                FontItem.BackColor = System.Drawing.Color.Black;
            else if (RadioButtonBackColorWhite.IsChecked == true)
                FontItem.BackColor = System.Drawing.Color.White;

            if (RadioButtonFontColorRed.IsChecked == true)
                FontItem.FontColor1 = System.Drawing.Color.Red;
            else if (RadioButtonFontColorBlack.IsChecked == true)
                FontItem.FontColor1 = System.Drawing.Color.Black;
            else if (RadioButtonFontColorWhite.IsChecked == true)
                FontItem.FontColor1 = System.Drawing.Color.White;

            if (RadioButtonBackColorRed.IsChecked == true)
                FontItem.BackColor1 = System.Drawing.Color.Red;
            else if (RadioButtonBackColorBlack.IsChecked == true)
                FontItem.BackColor1 = System.Drawing.Color.Black;
            else if (RadioButtonBackColorWhite.IsChecked == true)
                FontItem.BackColor1 = System.Drawing.Color.White;

            if (RadioButtonFontColorRed.IsChecked == true)
                FontItem.FontColor2 = System.Drawing.Color.Red;
            else if (RadioButtonFontColorBlack.IsChecked == true)
                FontItem.FontColor2 = System.Drawing.Color.Black;
            else if (RadioButtonFontColorWhite.IsChecked == true)
                FontItem.FontColor2 = System.Drawing.Color.White;

            if (RadioButtonBackColorRed.IsChecked == true)
                FontItem.BackColor2 = System.Drawing.Color.Red;
            else if (RadioButtonBackColorBlack.IsChecked == true)
                FontItem.BackColor2 = System.Drawing.Color.Black;
            else if (RadioButtonBackColorWhite.IsChecked == true)
                FontItem.BackColor2 = System.Drawing.Color.White;

            // Bindings in the window now resolve against the application's persisted settings
            // object.
            this.DataContext = e_inkAPP.Properties.Settings.Default;

        }

        /// <summary>
        /// Fills the font list with every installed family name, selects Arial when it is found and
        /// otherwise selects the first entry.
        /// </summary>
        void LoadFonts()
        {
            // Any exception while enumerating fonts is swallowed, leaving the list with whatever
            // had been added before it.
            try
            {
                InstalledFontCollection fonts = new InstalledFontCollection();
                foreach (System.Drawing.FontFamily font in fonts.Families)
                {

                    int index = ComboBoxfonts.Items.Add(font.Name);
                    // The comparison is exact and case-sensitive, so only a family named exactly
                    // Arial is preselected.
                    if (ComboBoxfonts.Items[index].ToString() == "Arial")
                    {
                        this.ComboBoxfonts.SelectedIndex = index;  // 设置初始选中项
                    }

                }
                // When no Arial is found, the method falls back to the first font, so a font is
                // selected whenever the list has any entries.
                if (ComboBoxfonts.SelectedIndex == -1 && ComboBoxfonts.Items.Count > 0)
                {
                    this.ComboBoxfonts.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Runs on a worker task after a device removal. The short sleep delays the rescan
        /// slightly, and Invoke blocks this task until the ComboBox has been refilled on the UI
        /// thread.
        /// </summary>
        void SerialPortCheck()
        {

            Thread.Sleep(10);

            dispatcher.Invoke(() =>
            {
                GetSerialPortName();

            });


        }

        /// <summary>
        /// Refills the port list from SerialPortOperate.GetComName using the filter string CH343
        /// and selects the first entry. Clearing the list resets SelectedIndex to -1, so with no
        /// matches it stays -1, which GetSerialPort reports as no device.
        /// </summary>
        void GetSerialPortName()
        {

            List<string> strings = SerialPortOperate.GetComName("CH343");
            ComboBoxSerialPort.Items.Clear();
            foreach (var item in strings)
            {
                ComboBoxSerialPort.Items.Add(item);
            }
            if (ComboBoxSerialPort.Items.Count > 0)
            {
                ComboBoxSerialPort.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it. It returns to the caller at the first
        /// await, while the status text keeps showing the processing message until the load
        /// finishes or fails.
        /// </summary>
        async void LoadImage(string path)
        {

            textBlockImageLoad.Text = FindResource("processing") as string;

            try
            {
                System.Drawing.Image image;
                Console.WriteLine("开始载入图片..." + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff:ffffff"));
                // The picture is loaded from the path and then scaled to the panel's 400 by 300 by
                // ImageHelper1 before any colour conversion.
                image = await ImageHelper1.LoadImageByPathAsync(path);
                image = await ImageHelper1.ZoomPictureAsync(image, EDP.width, EDP.height);
                // The scaled image is copied into a Bitmap and turned into a PNG-encoded
                // BitmapImage. The using block disposes the copy, and the scaled image is disposed
                // right after.
                using (Bitmap bitmap = new Bitmap(image))
                    imageLoad = ImageHelper1.BitmapToBitmapImage(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                image.Dispose();

                // Converts straight away, so loading a new picture replaces any text composition
                // in bitmapPreview.
                ImageToRWB();

            }
            catch (Exception ex)
            {
                // Clearing imageLoad makes later slider moves and preview clicks do nothing until
                // a picture loads successfully.
                imageLoad = null;
                Console.WriteLine(ex.ToString());
                MessageBox.Show(FindResource("failedOpenImage") as string + ex.Message, FindResource("tips") as string);
            }
            // Reached on both the success and the failure path, so the status text is always
            // cleared.
            textBlockImageLoad.Text = "";
        }

        /// <summary>
        /// Passes imageLoad and the two slider values to ImageHelper.ColorToRWB, stores the result
        /// as bitmapPreview, and shows the original in ImageSelect and the result in ImageFont.
        /// Failures are logged and shown in a message box.
        /// </summary>
        void ImageToRWB()
        {

            double blackRed = sliderBlackRed.Value;
            double redWhite = sliderRedWhite.Value;

            ProgressBar1.Value = 0;
            try
            {
                if (imageLoad != null)
                {
                    // Replaces the shared canvas. Whatever DrawText painted is lost, and this
                    // conversion is what gets sent or saved next.
                    bitmapPreview = ImageHelper.ColorToRWB(imageLoad, blackRed, redWhite);

                    ImageSelect.Source = imageLoad;

                    // The converted canvas is shown directly, without the softening DrawText
                    // applies to its preview.
                    ImageFont.Source = ImageHelper.BitmapToBitmapImage(bitmapPreview, System.Drawing.Imaging.ImageFormat.Png);

                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                MessageBox.Show(FindResource("failedProcess") as string + e.Message, FindResource("tips") as string);
            }
        }


        /// <summary>
        /// PNG-encodes a GDI+ bitmap into memory and decodes it again as a WPF image.
        /// </summary>
        BitmapImage ConvertBitmapToBitmapImage(Bitmap bitmap)
        {
            // Convert Bitmap to BitmapImage using MemoryStream
            BitmapImage img = new BitmapImage();
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;
                img.BeginInit();
                // OnLoad makes the image decode fully during EndInit. That is needed here because
                // the MemoryStream is disposed as soon as the using block ends.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = memory;
                img.EndInit();
            }
            return img;
        }

        /// <summary>
        /// Goes the other way: it encodes the WPF source as BMP into memory and builds a GDI+
        /// Bitmap from that stream.
        /// </summary>
        Bitmap ConvertBitmapSourceToBitmap(BitmapSource bitmapSource)
        {
            Bitmap bitmap;
            using (MemoryStream stream = new MemoryStream())
            {
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(stream);
                stream.Position = 0;
                bitmap = new Bitmap(stream);

            }
            return bitmap;
        }

        /// <summary>
        /// Repaints bitmapPreview from FontItem. It fills one to three horizontal bands with their
        /// background colours, draws each band's text centred in it when horizontal layout is on,
        /// and then shows a softened copy in ImageFont. It is called after every change to text,
        /// font, colour, orientation or template.
        /// </summary>
        void DrawText()
        {
            ProgressBar1.Value = 0;
            try
            {
                // The template is the ComboBox position. Band heights per template are 300,
                // 150+150, 200+100, 100+100+100, 150+75+75 and 75+150+75, each summing to the
                // 300-pixel panel height. Any other index, including -1, skips the fills and the
                // text.
                int template = ComboBoxtemplateChange.SelectedIndex;
                System.Console.WriteLine($"-------------------------------------");


                // 创建 Graphics 对象
                graphics?.Dispose();
                // The previous three Graphics are disposed before new ones are created, so only
                // one set stays alive. All three wrap the same bitmapPreview, so they draw into
                // the same pixels and differ only in the rendering settings given below.
                graphics1?.Dispose();
                graphics2?.Dispose();
                graphics = Graphics.FromImage(bitmapPreview);
                graphics1 = Graphics.FromImage(bitmapPreview);
                graphics2 = Graphics.FromImage(bitmapPreview);

                if (template == 0)
                {
                    // With a single band, the whole 400 by 300 canvas takes slot 0's background.
                    graphics.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor), new System.Drawing.RectangleF(0, 0, EDP.width, EDP.height));
                }

                if (template == 1)
                {
                    // Bands are stacked from the top: slot 0 starts at y 0 and slot 1 starts where
                    // slot 0 ends.
                    graphics.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor), new System.Drawing.RectangleF(0, 0, EDP.width, 150));
                    graphics1.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor1), new System.Drawing.RectangleF(0, 150, EDP.width, 150));

                }
                if (template == 2)
                {
                    // A 200-pixel band over a 100-pixel band, a 2:1 split of the height.
                    graphics.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor), new System.Drawing.RectangleF(0, 0, EDP.width, 200));
                    graphics1.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor1), new System.Drawing.RectangleF(0, 200, EDP.width, 100));

                }

                if (template == 3)
                {
                    // Three equal 100-pixel bands starting at y 0, 100 and 200.
                    graphics.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor), new System.Drawing.RectangleF(0, 0, EDP.width, 100));
                    graphics1.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor1), new System.Drawing.RectangleF(0, 100, EDP.width, 100));
                    graphics2.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor2), new System.Drawing.RectangleF(0, 200, EDP.width, 100));

                }
                if (template == 4)
                {
                    // A 150-pixel top band followed by two 75-pixel bands at y 150 and 225.
                    graphics.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor), new System.Drawing.RectangleF(0, 0, EDP.width, 150));
                    graphics1.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor1), new System.Drawing.RectangleF(0, 150, EDP.width, 75));
                    graphics2.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor2), new System.Drawing.RectangleF(0, 225, EDP.width, 75));

                }
                if (template == 5)
                {
                    // A 150-pixel middle band framed by two 75-pixel bands, starting at y 0, 75
                    // and 225.
                    graphics.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor), new System.Drawing.RectangleF(0, 0, EDP.width, 75));
                    graphics1.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor1), new System.Drawing.RectangleF(0, 75, EDP.width, 150));
                    graphics2.FillRectangle(new System.Drawing.SolidBrush(FontItem.BackColor2), new System.Drawing.RectangleF(0, 225, EDP.width, 75));
                }
                // These settings take effect after the fills and before any text is drawn.
                // SingleBitPerPixel on all three objects turns off text anti-aliasing, so glyph
                // pixels come out in the pure font colour with no blended edge shades.
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                graphics1.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;//设置高质量
                graphics1.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
                graphics1.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;//设置高质量
                graphics2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics2.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
                graphics2.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                // The starting fonts use FontItem's names and sizes in pixels. In horizontal
                // layout, the fonts returned by ImageHelper1.AutoFont for each band replace them.
                System.Drawing.Font font = new System.Drawing.Font(FontItem.FontName, FontItem.FontSize,  System.Drawing.GraphicsUnit.Pixel);
                System.Drawing.Font font1 = new System.Drawing.Font(FontItem.FontName1, FontItem.FontSize1, System.Drawing.GraphicsUnit.Pixel);
                System.Drawing.Font font2 = new System.Drawing.Font(FontItem.FontName2, FontItem.FontSize2, System.Drawing.GraphicsUnit.Pixel);
                // Every DrawString call below passes format; format1 and format2 are only handed
                // to AutoFont.
                System.Drawing.StringFormat format = new System.Drawing.StringFormat();
                System.Drawing.StringFormat format1 = new System.Drawing.StringFormat();
                System.Drawing.StringFormat format2 = new System.Drawing.StringFormat();
                TextFormatFlags texFlags = TextFormatFlags.NoPadding;
                TextFormatFlags texFlags1 = TextFormatFlags.NoPadding;
                TextFormatFlags texFlags2 = TextFormatFlags.NoPadding;
                // Text is drawn only inside this branch. With horizontal layout off, the bands are
                // filled but no text is painted, while RadioButtonHorizontal_Checked turns the
                // preview by 90 degrees.
                if (RadioButtonHorizontal.IsChecked == true)
                {

                    format = System.Drawing.StringFormat.GenericDefault;
                    // Centred on both axes, so each PointF below names the middle of its text
                    // block rather than its top-left corner.
                    format.Alignment = System.Drawing.StringAlignment.Center;
                    format.LineAlignment = System.Drawing.StringAlignment.Center;
                    format.Trimming = System.Drawing.StringTrimming.None;
                    format.FormatFlags = System.Drawing.StringFormatFlags.MeasureTrailingSpaces;//让字符串最后一空格也参与格式计算


                    format1 = System.Drawing.StringFormat.GenericDefault;
                    format1.Alignment = System.Drawing.StringAlignment.Center;
                    format1.LineAlignment = System.Drawing.StringAlignment.Center;
                    format1.Trimming = System.Drawing.StringTrimming.None;
                    format1.FormatFlags = System.Drawing.StringFormatFlags.MeasureTrailingSpaces;

                    if (template == 0)
                    {

                        // AutoFont receives the band width and height, the font name, the text,
                        // the panel height, the format and the flags. The band heights passed in
                        // each branch repeat the fill heights above, so the two must change
                        // together.
                        font = ImageHelper1.AutoFont(EDP.width, EDP.height, FontItem.FontName, FontItem.Text, EDP.height,  format, texFlags);
                    }
                    if (template == 1)
                    {
                        // Two 150-pixel bands, each fitted independently with its own font name
                        // and text.
                        font = ImageHelper1.AutoFont(EDP.width, 150, FontItem.FontName, FontItem.Text, EDP.height, format, texFlags);
                        font1 = ImageHelper1.AutoFont(EDP.width, 150, FontItem.FontName1, FontItem.Text1, EDP.height,  format1, texFlags1);


                    }
                    if (template == 2)
                    {
                        // Band heights 200 and 100 match the template 2 fills.
                        font = ImageHelper1.AutoFont(EDP.width, 200, FontItem.FontName, FontItem.Text, EDP.height,  format, texFlags);
                        font1 = ImageHelper1.AutoFont(EDP.width, 100, FontItem.FontName1, FontItem.Text1, EDP.height,  format1, texFlags1);
                    }

                    if (template == 3)
                    {
                        // Three 100-pixel bands; the third uses format2 and texFlags2.
                        font = ImageHelper1.AutoFont(EDP.width, 100, FontItem.FontName, FontItem.Text, EDP.height,  format, texFlags);
                        font1 = ImageHelper1.AutoFont(EDP.width, 100, FontItem.FontName1, FontItem.Text1, EDP.height,  format1, texFlags1);
                        font2 = ImageHelper1.AutoFont(EDP.width, 100, FontItem.FontName2, FontItem.Text2, EDP.height,  format2, texFlags2);
                    }
                    if (template == 4)
                    {
                        // Heights 150, 75 and 75 match the template 4 fills.
                        font = ImageHelper1.AutoFont(EDP.width, 150, FontItem.FontName, FontItem.Text, EDP.height,  format, texFlags);
                        font1 = ImageHelper1.AutoFont(EDP.width, 75, FontItem.FontName1, FontItem.Text1, EDP.height,  format1, texFlags1);
                        font2 = ImageHelper1.AutoFont(EDP.width, 75, FontItem.FontName2, FontItem.Text2, EDP.height,  format2, texFlags2);

                    }
                    if (template == 5)
                    {
                        // Heights 75, 150 and 75 match the template 5 fills.
                        font = ImageHelper1.AutoFont(EDP.width, 75, FontItem.FontName, FontItem.Text, EDP.height,  format, texFlags);
                        font1 = ImageHelper1.AutoFont(EDP.width, 150, FontItem.FontName1, FontItem.Text1, EDP.height,  format1, texFlags1);
                        font2 = ImageHelper1.AutoFont(EDP.width, 75, FontItem.FontName2, FontItem.Text2, EDP.height,  format2, texFlags2);
                    }



                    // offsetY nudges only the single-band text. The count of '\r' plus one gives
                    // the line count; multi-line text uses 1.02, and single-line text starts at
                    // 1.17 and loses 0.02 per character beyond two, with a floor of 1. For "Hello"
                    // (5 characters) that gives 1.17 - 0.06 = 1.11, placing the text centre at y
                    // 166.5; from 11 characters on, it stays at 1, the panel middle 150.
                    float offsetY = (FontItem.Text.Count(f => "\r".Contains(f)) + 1) > 1 ? 1.02f : 1.17f;

                    System.Console.WriteLine(FontItem.Text);

                    // Repeats the first assignment and adds the length adjustment; the earlier
                    // value only matters for multi-line text, where both agree.
                    if ((FontItem.Text.Count(f => "\r".Contains(f)) + 1) > 1)
                        offsetY = 1.02f;
                    else if (FontItem.Text.Length > 2)
                    {
                        offsetY -= (FontItem.Text.Length - 2) * 0.02f;

                        if (offsetY < 1)
                            offsetY = 1f;
                    }

                    // 创建 PointF 对象
                    PointF point = new PointF(200, 150 * offsetY);
                    // Only the template 0 point uses offsetY; the rest are fixed. Each has x 200,
                    // half the panel width, and a y a little below its band's middle. For example,
                    // template 1's points are 77.28 and 226.8 against band middles of 75 and 225.
                    PointF point1 = new PointF(200, 77.28f);
                    PointF point2 = new PointF(200, 226.8f);

                    // Template 2 points: band middles 100 and 250, drawn at 102.48 and 252.
                    PointF point3 = new PointF(200, 102.48f);
                    PointF point4 = new PointF(200, 252);

                    // Template 3 points: band middles 50, 150 and 250.
                    PointF point5 = new PointF(200, 52.08f);
                    PointF point6 = new PointF(200, 151.2f);
                    PointF point7 = new PointF(200, 252);

                    // Template 4 bands 2 and 3 have middles 187.5 and 262.5. Its top band, 150
                    // high like template 1's, reuses point1.
                    PointF point8 = new PointF(200, 188.16f);
                    PointF point9 = new PointF(200, 263.76f);

                    // Template 5 points: band middles 37.5, 150 and 262.5.
                    PointF point10 = new PointF(200, 40.32f);
                    PointF point11 = new PointF(200, 151.2f);
                    PointF point12 = new PointF(200, 263.76f);



                    // Each template draws its texts with the matching Graphics and points, in the
                    // slot's font colour rebuilt from its ARGB parts.
                    if (template == 0)
                    {
                        // 在画布上绘制文本
                        graphics.DrawString(FontItem.Text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor.A, FontItem.FontColor.R, FontItem.FontColor.G, FontItem.FontColor.B)), point, format);
                    }

                    // Slot 0 text at the top band point and slot 1 text at the lower band point;
                    // both use format.
                    if (template == 1)
                    {
                        graphics.DrawString(FontItem.Text, font,  new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor.A, FontItem.FontColor.R, FontItem.FontColor.G, FontItem.FontColor.B)), point1, format);
                        graphics1.DrawString(FontItem.Text1, font1, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor1.A, FontItem.FontColor1.R, FontItem.FontColor1.G, FontItem.FontColor1.B)), point2, format);
                    }
                    if (template == 2)
                    {
                        graphics.DrawString(FontItem.Text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor.A, FontItem.FontColor.R, FontItem.FontColor.G, FontItem.FontColor.B)), point3, format);
                        graphics1.DrawString(FontItem.Text1, font1, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor1.A, FontItem.FontColor1.R, FontItem.FontColor1.G, FontItem.FontColor1.B)), point4, format);
                    }

                    if (template == 3)
                    {
                        graphics.DrawString(FontItem.Text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor.A, FontItem.FontColor.R, FontItem.FontColor.G, FontItem.FontColor.B)), point5, format);
                        graphics1.DrawString(FontItem.Text1, font1, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor1.A, FontItem.FontColor1.R, FontItem.FontColor1.G, FontItem.FontColor1.B)), point6, format);
                        graphics2.DrawString(FontItem.Text2, font2, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor2.A, FontItem.FontColor2.R, FontItem.FontColor2.G, FontItem.FontColor2.B)), point7, format);

                    }
                    // point1 is shared with template 1 because both top bands span y 0 to 150.
                    if (template == 4)
                    {
                        graphics.DrawString(FontItem.Text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor.A, FontItem.FontColor.R, FontItem.FontColor.G, FontItem.FontColor.B)), point1, format);
                        graphics1.DrawString(FontItem.Text1, font1, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor1.A, FontItem.FontColor1.R, FontItem.FontColor1.G, FontItem.FontColor1.B)), point8, format);
                        graphics2.DrawString(FontItem.Text2, font2, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor2.A, FontItem.FontColor2.R, FontItem.FontColor2.G, FontItem.FontColor2.B)), point9, format);
                    }
                    if (template == 5)
                    {
                        graphics.DrawString(FontItem.Text, font, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor.A, FontItem.FontColor.R, FontItem.FontColor.G, FontItem.FontColor.B)), point10, format);
                        graphics1.DrawString(FontItem.Text1, font1, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor1.A, FontItem.FontColor1.R, FontItem.FontColor1.G, FontItem.FontColor1.B)), point11, format);
                        graphics2.DrawString(FontItem.Text2, font2, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(FontItem.FontColor2.A, FontItem.FontColor2.R, FontItem.FontColor2.G, FontItem.FontColor2.B)), point12, format);
                    }

                }
                // Softens the on-screen preview only. The canvas is shrunk by 1.6 and stretched
                // back to 400 by 300 in a separate bitmap, so bitmapPreview keeps its hard pixels
                // for sending and saving.
                double scale = 1.6; // 压缩比例

                // 计算压缩后的宽度和高度
                int scaledWidth = (int)(bitmapPreview.Width / scale);
                // 400 / 1.6 = 250 and 300 / 1.6 = 187.5, which the cast truncates to 187.
                int scaledHeight = (int)(bitmapPreview.Height / scale);

                // 创建压缩后的位图
                using (Bitmap scaledBitmap = new Bitmap(scaledWidth, scaledHeight))
                {
                    using (Graphics gScaled = Graphics.FromImage(scaledBitmap))
                    {
                        gScaled.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                        gScaled.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        //绘制压缩后的图像到位图
                        gScaled.DrawImage(bitmapPreview, new System.Drawing.Rectangle(0, 0, scaledWidth, scaledHeight));
                    }
                    // Stretching the 250 by 187 copy back to full size blurs the edges in
                    // resultBitmap. resultBitmap is disposed once it has been converted to the
                    // displayed PNG image.
                    using (Bitmap resultBitmap = new Bitmap(bitmapPreview.Width, bitmapPreview.Height))
                    {
                        using (Graphics g = Graphics.FromImage(resultBitmap))
                        {
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low; //设置 System.Drawing.Graphics 的插值模式，以定义缩放此对象并绘制到此对象时使用的算法
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;//设置用于指定是使用消除锯齿的功能                                                              
                            //绘制压缩后的图像到位图
                            g.DrawImage(scaledBitmap, new System.Drawing.Rectangle(0, 0, bitmapPreview.Width, bitmapPreview.Height));
                        }
                        // ImageFont is replaced only when the conversion produced an image;
                        // otherwise it keeps the previous preview.
                        BitmapImage image = ImageHelper1.BitmapToBitmapImage(resultBitmap, System.Drawing.Imaging.ImageFormat.Png);
                        if (image != null)
                            ImageFont.Source = image;
                    }
                }


            }
            catch (Exception e)
            {
                // Any failure while drawing is only logged, and ImageFont keeps whatever it showed
                // before.
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Swaps the interface strings. It loads Resource/Language/&lt;str&gt;.xaml, makes it the
        /// only merged application dictionary, and persists the choice. The FindResource calls
        /// throughout the window read their texts from that dictionary.
        /// </summary>
        void LanguageSetting(string str)
        {
            try
            {
                // If the file cannot be loaded, the exception is thrown here, before Clear, so the
                // current language stays in place and the error is swallowed below.
                ResourceDictionary dict = System.Windows.Application.LoadComponent(new Uri(@"Resource/Language/" + str + ".xaml", UriKind.Relative)) as ResourceDictionary;
                // Clear removes every merged dictionary, not only the previous language file.
                System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(dict);
                // The setting is written and saved only when the language name actually differs
                // from the stored one.
                if (str != e_inkAPP.Properties.Settings.Default.language)
                {
                    e_inkAPP.Properties.Settings.Default.language = str;
                    e_inkAPP.Properties.Settings.Default.Save();
                }


            }
            catch (Exception)
            {


            }

        }
        
        /// <summary>
        /// Opens the selected port at 38400 baud for one device exchange. When no port is listed,
        /// it shows a message and returns null. When opening fails, it shows a message but still
        /// returns the result, so every caller checks for null and IsOpen itself.
        /// </summary>
        SerialPort GetSerialPort()
        {
            if (ComboBoxSerialPort.SelectedIndex == -1)
            {
                MessageBox.Show(FindResource("deviceNotFound") as string, FindResource("tips") as string);
                return null;
            }
            // Closing the port this method opened last means at most one port from it stays open
            // at a time.
            if (serialPortEDP != null)
                serialPortEDP.Close();
            serialPortEDP = SerialPortOperate.OpenSerialPort(ComboBoxSerialPort.SelectedItem.ToString(), 38400);

            if (serialPortEDP == null || serialPortEDP.IsOpen == false)
            {
                MessageBox.Show(FindResource("connectFailed") as string, FindResource("tips") as string);

            }
            return serialPortEDP;
        }

        /// <summary>
        /// Sends bitmapPreview to the selected storage site on the device. It queries the site and
        /// asks before continuing if the reply calls for it. For each of the two colour planes, it
        /// announces the plane, checks the device's ready reply and streams the plane in numbered
        /// 16-byte packets. Finally it sends command 0 for the site. Controls stay disabled
        /// throughout and are re-enabled, with the port closed, however the send ends.
        /// </summary>
        async void SendImageAsync(SerialPort serialPort)
        {
            // Starts as the failure text and switches to the success text only when every step
            // completes. Any early break or swallowed exception therefore reports failure.
            var content = FindResource("sendFailed") as string;
            if (serialPort == null || serialPort.IsOpen == false)
            {
                return;
            }
            try
            {
                // The download button, menu and transfer group are disabled so no second exchange
                // can start on the same port while this one awaits.
                ButtonDownload.IsEnabled = false;
                ProgressBar1.Value = 0;
                Menu1.IsEnabled = false; // 在任务开始前禁用按钮               
                GroupBoxTran.IsEnabled = false;
                // Site numbers are the ComboBox position plus one, so the first entry is site 1.
                byte site = (byte)(ComboBoxImgSite.SelectedIndex + 1);
                SerialPortCmd serialPortCmd = new SerialPortCmd();
                bool proceed = true;
                // Command 1 carries the site byte. A reply whose byte 4 is 0xfe brings up the
                // siteNotBlank prompt, and choosing Cancel skips both planes and the final
                // command, ending with the failure message. A null reply skips the prompt and goes
                // on.
                byte[] res = await serialPortCmd.Send_cmdAsync(serialPort, 1, new byte[] { site }, 0);
                if (res != null)
                {
                    if (res[4] == 0xfe)
                        if (MessageBox.Show(FindResource("siteNotBlank") as string, FindResource("tips") as string, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        {
                            proceed = false;
                        }
                }

                // Plane 0 is built by GetE_LinkModulo with false and plane 1 with true. The loop
                // condition also stops the planes as soon as proceed turns false.
                for (int colorPlane = 0; colorPlane < 2 && proceed; colorPlane++)
                {

                    var imageData = ImageHelper1.GetE_LinkModulo(bitmapPreview, colorPlane != 0);
                    byte[] cmd = new byte[] { site, (byte)colorPlane };
                    // Command 3 with the site and plane number opens the plane transfer. The reply
                    // must be present, with byte 1 equal to 0x01, byte 2 equal to
                    // EDPCmdMCU._ack_OTA and byte 4 equal to EDPCmdMCU.RDY; any mismatch abandons
                    // the whole send.
                    res = await serialPortCmd.Send_cmdAsync(serialPort, 3, cmd, 0);

                    if (res == null)
                    {
                        proceed = false;
                        break;
                    }
                    if (res[1] != 0x01)
                    {
                        proceed = false;
                        break;
                    }
                    if (res[2] != (byte)EDPCmdMCU._ack_OTA)
                    {
                        proceed = false;
                        break;
                    }
                    if (res[4] != (byte)EDPCmdMCU.RDY)
                    {
                        proceed = false;
                        break;
                    }

                    // One 18-byte buffer is reused for every packet: two bytes of big-endian
                    // packet number followed by 16 data bytes.
                    byte[] buffer = new byte[18];
                    for (int i = 0; i < imageData.Length;)
                    {
                        // The packet number is the byte offset divided by 16. At i = 4096 it is
                        // 256, sent as 0x01 then 0x00.
                        int packIndex = i / 16;
                        buffer[0] = (byte)((packIndex & 0xff00) >> 8);
                        buffer[1] = (byte)((packIndex & 0x00ff));
                        // Each pass copies exactly 16 bytes from i, so the plane length has to be
                        // a multiple of 16 for the last copy to stay inside imageData.
                        Array.Copy(imageData, i, buffer, 2, 16);
                        i += 16;

                        // A false result from SerialPortCmd.SendImageAsync ends this plane and,
                        // through proceed, the whole transfer.
                        if (!await serialPortCmd.SendImageAsync(serialPort, buffer))
                        {
                            proceed = false;
                            break;
                        }

                        // Progress is counted per plane, so the bar runs from 0 to 100 twice. For
                        // a 16,000-byte plane, the first packet gives 0.1.
                        float progress = i;
                        progress = (progress / imageData.Length) * 100;
                        ProgressBar1.Value = progress;
                        System.Console.WriteLine(ProgressBar1.Value);
                    }
                }

                if (proceed)
                {
                    content = FindResource("processing") as string;
                    // Command 0 with the site byte follows both planes; its reply is not examined.
                    await serialPortCmd.Send_cmdAsync(serialPort, 0, new byte[] { site }, 0);
                    // The modal message blocks until it is dismissed, and the 9-second delay
                    // starts only after that, before the success text is chosen.
                    MessageBox.Show(content, FindResource("tips") as string);
                    await Task.Delay(9000);
                    content = FindResource("sendSuccess") as string;
                }

            }
            catch (Exception e)
            {
            }
            // Reached on every path past the first null check, including after an exception, which
            // the empty catch above discards without logging.
            serialPort.Close();
            MessageBox.Show(content, FindResource("tips") as string);
            ProgressBar1.Value = 100;
            ButtonDownload.IsEnabled = true;
            Menu1.IsEnabled = true;
            GroupBoxTran.IsEnabled = true;
        }

        /// <summary>
        /// Reads the image stored at the selected site back into bitmapPreview. For each of the two
        /// planes, it requests 938 numbered packets, each carrying 16 bytes of pixel bits, and
        /// paints those bits in row order. ImageFont is refreshed only when every packet of both
        /// planes arrived.
        /// </summary>
        async void GetImageAsync(SerialPort serialPort)
        {
            if (serialPort == null || serialPort.IsOpen == false)
            {
                return;
            }
            // Stays the failure text unless all packets of both planes arrived without an
            // exception.
            var content = FindResource("failedGetImage") as string;
            ButtonGetView.IsEnabled = false;
            Menu1.IsEnabled = false; // 在任务开始前禁用按钮 
            GroupBoxTran.IsEnabled = false;
            ProgressBar1.Value = 0;
            try
            {
                // Request layout: site, plane, then the packet number as a big-endian pair in
                // bytes 2 and 3.
                byte[] cmd = new byte[4];
                SerialPortCmd serialPortCmd = new SerialPortCmd();
                bool received = true;
                for (int colorPlane = 0; colorPlane < 2 && received; colorPlane++)
                {
                    cmd[0] = (byte)(ComboBoxImgSite.SelectedIndex + 1);
                    cmd[1] = (byte)colorPlane;
                    int pixelIndex = 0;
                    // 938 packets of 16 bytes hold 938 × 128 = 120,064 bits, 64 more than the
                    // 120,000 pixels of a 400 by 300 panel. The pixelIndex check below skips the
                    // surplus bits.
                    for (int packIndex = 0; packIndex < 938; packIndex++)
                    {
                        cmd[2] = (byte)(packIndex >> 8);
                        cmd[3] = (byte)packIndex;
                        int row, column;
                        // Packets are requested one at a time, each awaited before the next
                        // request is built.
                        var res = await serialPortCmd.GetImageAsync(serialPort, cmd);


                        float progress = packIndex;
                        // Dividing by 937 makes the last packet, index 937, show exactly 100.
                        progress = (progress / 937f) * 100;
                        ProgressBar1.Value = progress;

                        if (res != null)
                        {

                            // Pixel bits start at byte 6 of the reply and are read most
                            // significant bit first, one bit per pixel, filling rows left to
                            // right. For example, pixelIndex 401 lands on row 1, column 1.
                            for (int i = 0; i < 16; i++)
                            {
                                for (int j = 0; j < 8; j++)
                                {
                                    row = pixelIndex / EDP.width;
                                    column = pixelIndex % EDP.width;
                                    int bit = (128 >> j) & res[6 + i];
                                    if (pixelIndex < 120000)
                                    {
                                        // Plane 0 sets every pixel to white or black. Plane 1
                                        // paints red only where its bit is set and leaves the
                                        // rest, so plane 0 must be read before plane 1.
                                        if (colorPlane == 0)
                                            bitmapPreview.SetPixel(column, row, bit >= 1 ? System.Drawing.Color.White : System.Drawing.Color.Black);
                                        else if (bit >= 1)
                                        {
                                            bitmapPreview.SetPixel(column, row, System.Drawing.Color.Red);
                                        }

                                    }
                                    pixelIndex++;
                                }
                            }
                        }
                        else
                        {

                            // A missing reply closes the port and stops both loops. bitmapPreview
                            // is then left partly overwritten while the preview image is not
                            // updated.
                            serialPort.Close();

                            received = false;
                            break;
                        }
                    }

                }
                if (received)
                {
                    // The repainted canvas is shown directly, without the softening DrawText
                    // applies.
                    ImageFont.Source = ImageHelper1.BitmapToBitmapImage(bitmapPreview, System.Drawing.Imaging.ImageFormat.Png);
                    content = FindResource("getSuccess") as string;
                    serialPort.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                // Errors are logged and the port is closed; the message box below then shows the
                // failure text.
                serialPort.Close();
            }
            MessageBox.Show(content, FindResource("tips") as string);
            ProgressBar1.Value = 100;
            ButtonGetView.IsEnabled = true;
            Menu1.IsEnabled = true;
            GroupBoxTran.IsEnabled = true;
        }


        /// <summary>
        /// Lets the user pick a picture file through the Windows Forms dialog and loads it.
        /// Cancelling, or an empty file name, leaves everything unchanged.
        /// </summary>
        private void ButtonSelectIMG_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = this.FindResource("selectFile") as string;
            // Only JPEG, PNG and BMP files are offered; the first part of the filter is the
            // localised word from the "image" resource.
            openFileDialog.Filter = (this.FindResource("image") as string) + "(*.jpeg,*.jpg,*.png,*.bmp)|*.jpeg;*.jpg;*.png;*.bmp";//过滤器只能选这几种格式
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (openFileDialog.FileName != "")
                {
                    this.TextBoxImgPath.Text = openFileDialog.FileName;    //显示图片文件路径
                    LoadImage(TextBoxImgPath.Text);
                }
            }
        }
        /// <summary>
        /// Writes the chosen font into the FontItem slot of the focused box's group, then redraws.
        /// Slot 0 covers the first box of each template, slot 1 the second and slot 2 the third.
        /// With no box focused yet, currentTextBox is null and nothing changes.
        /// </summary>
        private void ComboBoxfonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (currentTextBox == TextBoxStringInput || currentTextBox == TextBoxStringInput_1 ||
 currentTextBox == TextBoxStringInput_2 || currentTextBox == TextBoxStringInput_31|| currentTextBox == TextBoxStringInput_41 || currentTextBox == TextBoxStringInput_51)
            {
                if (ComboBoxfonts != null)
                {


                    if (ComboBoxfonts.SelectedIndex != -1)
                    {
                        System.Console.WriteLine(ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString());
                        FontItem.FontName = ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString();
                        DrawText();

                    }
                }
            }
            // Second-band boxes of templates 1 to 5 map to FontName1.
            if (currentTextBox == TextBoxStringInput_11 || currentTextBox == TextBoxStringInput_21||currentTextBox == TextBoxStringInput_32 || currentTextBox == TextBoxStringInput_42 || currentTextBox == TextBoxStringInput_52)
            {
                if (ComboBoxfonts != null)
                {
                    if (ComboBoxfonts.SelectedIndex != -1)
                    {
                        System.Console.WriteLine(ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString());
                        FontItem.FontName1 = ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString();
                        DrawText();
                    }
                }
            }

            // Only the three-band templates have a third box, so just three boxes map to
            // FontName2.
            if (currentTextBox == TextBoxStringInput_33 || currentTextBox == TextBoxStringInput_43|| currentTextBox == TextBoxStringInput_53)
            {
                if (ComboBoxfonts != null)
                {
                    if (ComboBoxfonts.SelectedIndex != -1)
                    {
                        System.Console.WriteLine(ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString());
                        FontItem.FontName2 = ComboBoxfonts.Items[ComboBoxfonts.SelectedIndex].ToString();
                        DrawText();
                    }
                }
            }

        }
        /// <summary>
        /// Only parses the chosen size and logs it; no FontItem size changes here. It runs only
        /// when a font is selected, and a failed cast or parse is logged and ignored.
        /// </summary>
        private void ComboBoxSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ComboBoxfonts.SelectedIndex != -1)
            {
                try
                {
                    string arg = ((ComboBoxItem)e.AddedItems[0]).Content.ToString();
                    double value = double.Parse(arg);
                    System.Console.WriteLine($"字号：{value}");
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            }
        }
        /// <summary>
        /// Turns the preview to 0 or 90 degrees and redraws; at 90 degrees DrawText paints the
        /// fills only. TextChanged reloads slot 0 from the single-band box whatever template is
        /// active, and DrawText then runs a second time.
        /// </summary>
        private void RadioButtonHorizontal_Checked(object sender, RoutedEventArgs e)
        {

            // Skips the work while GridPreview has not been created yet.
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

                    GridPreviewRTF.Angle = 90;
                    TextChanged();
                    DrawText();
                }

            }
        }

       

        /// <summary>
        /// Copies the single-band box into slot 0. Multi-line text gets two spaces at both ends and
        /// after every line feed, so "AB\nCD" becomes "  AB\n  CD  ". Single-line text is copied
        /// unchanged.
        /// </summary>
        private void TextChanged()
        {
            FontItem.Text = TextBoxStringInput.Text;//换行符前后加两个空格
            if (FontItem.Text.Contains("\n"))
                FontItem.Text = "  " + FontItem.Text + "  ";
            FontItem.Text = FontItem.Text.Replace("\n", "\n  ");
            DrawText();
        }
        /// <summary>
        /// Applies the same padding to TextBoxStringInput_1 into slot 1 only, leaving slot 0 as it
        /// is.
        /// </summary>
        private void TextChanged1()
        {
            FontItem.Text1 = TextBoxStringInput_1.Text;//换行符前后加两个空格
            if (FontItem.Text1.Contains("\n"))
                FontItem.Text1 = "  " + FontItem.Text1 + "  ";
            FontItem.Text1 = FontItem.Text1.Replace("\n", "\n  ");
            DrawText();
        }

        /// <summary>
        /// TextChanged2 to TextChanged6 each reload every slot of one template from its boxes, so
        /// editing any box of that template keeps all its slots current. This one uses
        /// TextBoxStringInput_1 for slot 0 and TextBoxStringInput_11 for slot 1.
        /// </summary>
        private void TextChanged2()
        {
            FontItem.Text = TextBoxStringInput_1.Text;//换行符前后加两个空格
            if (FontItem.Text.Contains("\n"))
                FontItem.Text = "  " + FontItem.Text + "  ";
            FontItem.Text = FontItem.Text.Replace("\n", "\n  ");

            FontItem.Text1 = TextBoxStringInput_11.Text;
            if (FontItem.Text1.Contains("\n"))
                FontItem.Text1 = "  " + FontItem.Text1 + "  ";
            FontItem.Text1 = FontItem.Text1.Replace("\n", "\n  ");
            DrawText();
        }
        /// <summary>
        /// Two-band layout fed by TextBoxStringInput_2 and TextBoxStringInput_21.
        /// </summary>
        private void TextChanged3()
        {
            FontItem.Text = TextBoxStringInput_2.Text;
            if (FontItem.Text.Contains("\n"))
                FontItem.Text = "  " + FontItem.Text + "  ";
            FontItem.Text = FontItem.Text.Replace("\n", "\n  ");

            FontItem.Text1 = TextBoxStringInput_21.Text;//换行符前后加两个空格
            if (FontItem.Text1.Contains("\n"))
                FontItem.Text1 = "  " + FontItem.Text1 + "  ";
            FontItem.Text1 = FontItem.Text1.Replace("\n", "\n  ");
            DrawText();
        }
        /// <summary>
        /// Three-band layout fed by TextBoxStringInput_31, _32 and _33 into slots 0, 1 and 2.
        /// </summary>
        private void TextChanged4()
        {
            FontItem.Text = TextBoxStringInput_31.Text;//换行符前后加两个空格
            if (FontItem.Text.Contains("\n"))
                FontItem.Text = "  " + FontItem.Text + "  ";
            FontItem.Text = FontItem.Text.Replace("\n", "\n  ");

            FontItem.Text1 = TextBoxStringInput_32.Text;
            if (FontItem.Text1.Contains("\n"))
                FontItem.Text1 = "  " + FontItem.Text1 + "  ";
            FontItem.Text1 = FontItem.Text1.Replace("\n", "\n  ");

            FontItem.Text2 = TextBoxStringInput_33.Text;
            if (FontItem.Text2.Contains("\n"))
                FontItem.Text2 = "  " + FontItem.Text2 + "  ";
            FontItem.Text2 = FontItem.Text2.Replace("\n", "\n  ");
            DrawText();
        }
        /// <summary>
        /// Three-band layout fed by TextBoxStringInput_41, _42 and _43.
        /// </summary>
        private void TextChanged5()
        {
            FontItem.Text = TextBoxStringInput_41.Text;
            if (FontItem.Text.Contains("\n"))
                FontItem.Text = "  " + FontItem.Text + "  ";
            FontItem.Text = FontItem.Text.Replace("\n", "\n  ");

            FontItem.Text1 = TextBoxStringInput_42.Text;
            if (FontItem.Text1.Contains("\n"))
                FontItem.Text1 = "  " + FontItem.Text1 + "  ";
            FontItem.Text1 = FontItem.Text1.Replace("\n", "\n  ");

            FontItem.Text2 = TextBoxStringInput_43.Text;
            if (FontItem.Text2.Contains("\n"))
                FontItem.Text2 = "  " + FontItem.Text2 + "  ";
            FontItem.Text2 = FontItem.Text2.Replace("\n", "\n  ");

            DrawText();
        }
        /// <summary>
        /// Three-band layout fed by TextBoxStringInput_51, _52 and _53.
        /// </summary>
        private void TextChanged6()
        {
            FontItem.Text = TextBoxStringInput_51.Text;
            if (FontItem.Text.Contains("\n"))
                FontItem.Text = "  " + FontItem.Text + "  ";
            FontItem.Text = FontItem.Text.Replace("\n", "\n  ");

            FontItem.Text1 = TextBoxStringInput_52.Text;
            if (FontItem.Text1.Contains("\n"))
                FontItem.Text1 = "  " + FontItem.Text1 + "  ";
            FontItem.Text1 = FontItem.Text1.Replace("\n", "\n  ");

            FontItem.Text2 = TextBoxStringInput_53.Text;
            if (FontItem.Text2.Contains("\n"))
                FontItem.Text2 = "  " + FontItem.Text2 + "  ";
            FontItem.Text2 = FontItem.Text2.Replace("\n", "\n  ");
            DrawText();
        }
        /// <summary>
        /// Maps every TextBox in the window's visual tree to whether it currently has focus. Add
        /// would throw on a repeated key, but the tree walk yields each element only once.
        /// </summary>
        private Dictionary<TextBox, bool> GetTextBoxStates()
        {
            var textBoxStates = new Dictionary<TextBox, bool>();
            foreach (var textBox in FindVisualChildren<TextBox>(this))
            {
                textBoxStates.Add(textBox, textBox.IsFocused);
            }
            return textBoxStates;
        }
        /// <summary>
        /// Depth-first walk of the visual tree that yields every descendant of type T, each parent
        /// before its children. It is lazy, so the tree is read only as the caller iterates.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child is T correctlyTyped)
                    {
                        yield return correctlyTyped;
                    }

                    foreach (var childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the chosen font colour in the focused group's slot and disables the same colour
        /// among the background buttons, so these controls cannot give a band's text the same
        /// colour as its background. The IsLoaded check ignores Checked events raised before the
        /// window has loaded.
        /// </summary>
        private void RadioButtonFontColor_Checked(object sender, RoutedEventArgs e)
        {
            if (Main_Window1.IsLoaded == false)
                return;

            if (currentTextBox == TextBoxStringInput || currentTextBox == TextBoxStringInput_1 ||
currentTextBox == TextBoxStringInput_2 || currentTextBox == TextBoxStringInput_31 || currentTextBox == TextBoxStringInput_41 || currentTextBox == TextBoxStringInput_51)
            {
                // Exactly one branch applies: the background button of the picked colour is
                // disabled and the other two are enabled.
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

            // Same rules for the second-band boxes, writing FontColor1.
            if (currentTextBox == TextBoxStringInput_11 || currentTextBox == TextBoxStringInput_21 || currentTextBox == TextBoxStringInput_32 || currentTextBox == TextBoxStringInput_42 || currentTextBox == TextBoxStringInput_52)
            {
                if (RadioButtonFontColorRed.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = false;
                    RadioButtonBackColorBlack.IsEnabled = true;
                    RadioButtonBackColorWhite.IsEnabled = true;
                    FontItem.FontColor1 = System.Drawing.Color.Red;
                }
                else if (RadioButtonFontColorBlack.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = true;
                    RadioButtonBackColorBlack.IsEnabled = false;
                    RadioButtonBackColorWhite.IsEnabled = true;
                    FontItem.FontColor1 = System.Drawing.Color.Black;
                }
                else if (RadioButtonFontColorWhite.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = true;
                    RadioButtonBackColorBlack.IsEnabled = true;
                    RadioButtonBackColorWhite.IsEnabled = false;
                    FontItem.FontColor1 = System.Drawing.Color.White;
                }

                DrawText();
            }

            // Same rules for the third-band boxes, writing FontColor2.
            if (currentTextBox == TextBoxStringInput_33 || currentTextBox == TextBoxStringInput_43|| currentTextBox == TextBoxStringInput_53)
            {
                if (RadioButtonFontColorRed.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = false;
                    RadioButtonBackColorBlack.IsEnabled = true;
                    RadioButtonBackColorWhite.IsEnabled = true;
                    FontItem.FontColor2 = System.Drawing.Color.Red;
                }
                else if (RadioButtonFontColorBlack.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = true;
                    RadioButtonBackColorBlack.IsEnabled = false;
                    RadioButtonBackColorWhite.IsEnabled = true;
                    FontItem.FontColor2 = System.Drawing.Color.Black;
                }
                else if (RadioButtonFontColorWhite.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = true;
                    RadioButtonBackColorBlack.IsEnabled = true;
                    RadioButtonBackColorWhite.IsEnabled = false;
                    FontItem.FontColor2 = System.Drawing.Color.White;
                }

                DrawText();
            }
        }
        /// <summary>
        /// Mirror of the font colour handler. The chosen background colour goes into the focused
        /// slot, and the same colour is disabled among the font buttons.
        /// </summary>
        private void RadioButtonBackColor_Checked(object sender, RoutedEventArgs e)
        {
            if (Main_Window1.IsLoaded == false)
                return;
            if (currentTextBox == TextBoxStringInput || currentTextBox == TextBoxStringInput_1 ||
currentTextBox == TextBoxStringInput_2 || currentTextBox == TextBoxStringInput_31 || currentTextBox == TextBoxStringInput_41 || currentTextBox == TextBoxStringInput_51)
            {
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

            // Second-band boxes write BackColor1.
            if (currentTextBox == TextBoxStringInput_11 || currentTextBox == TextBoxStringInput_21 || currentTextBox == TextBoxStringInput_32 || currentTextBox == TextBoxStringInput_42|| currentTextBox == TextBoxStringInput_52)
            {
                if (RadioButtonBackColorRed.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = false;
                    RadioButtonFontColorBlack.IsEnabled = true;
                    RadioButtonFontColorWhite.IsEnabled = true;
                    FontItem.BackColor1 = System.Drawing.Color.Red;//红
                }
                else if (RadioButtonBackColorBlack.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = true;
                    RadioButtonFontColorBlack.IsEnabled = false;
                    RadioButtonFontColorWhite.IsEnabled = true;
                    FontItem.BackColor1 = System.Drawing.Color.Black;
                }
                else if (RadioButtonBackColorWhite.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = true;
                    RadioButtonFontColorBlack.IsEnabled = true;
                    RadioButtonFontColorWhite.IsEnabled = false;
                    FontItem.BackColor1 = System.Drawing.Color.White;//白色
                }

                DrawText();
            }

            // Third-band boxes write BackColor2.
            if (currentTextBox == TextBoxStringInput_33 || currentTextBox == TextBoxStringInput_43|| currentTextBox == TextBoxStringInput_53)
            {
                if (RadioButtonBackColorRed.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = false;
                    RadioButtonFontColorBlack.IsEnabled = true;
                    RadioButtonFontColorWhite.IsEnabled = true;
                    FontItem.BackColor2 = System.Drawing.Color.Red;
                }
                else if (RadioButtonBackColorBlack.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = true;
                    RadioButtonFontColorBlack.IsEnabled = false;
                    RadioButtonFontColorWhite.IsEnabled = true;
                    FontItem.BackColor2 = System.Drawing.Color.Black;
                }
                else if (RadioButtonBackColorWhite.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = true;
                    RadioButtonFontColorBlack.IsEnabled = true;
                    RadioButtonFontColorWhite.IsEnabled = false;
                    FontItem.BackColor2 = System.Drawing.Color.White;
                }

                DrawText();
            }
        }

        /// <summary>
        /// GetSerialPort may return null or a closed port; SendImageAsync returns at once in either
        /// case.
        /// </summary>
        private void ButtonDownload_Click(object sender, RoutedEventArgs e)
        {           
            SendImageAsync(GetSerialPort());
        }

        /// <summary>
        /// Re-runs the picture conversion with the current slider values, replacing any text
        /// composition.
        /// </summary>
        private void ButtonImagePreview_Click(object sender, RoutedEventArgs e)
        {
            ImageToRWB();
        }

        /// <summary>
        /// Saves bitmapPreview as PNG. The default file name is "4.2_" followed by the site
        /// ComboBox text and ".png".
        /// </summary>
        private void MenuItemSave_Click(object sender, RoutedEventArgs e)
        {
            if (bitmapPreview != null)
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "Image Files (*.png)|*.png";
                sfd.FileName = "4.2_" + ComboBoxImgSite.Text + ".png";//设置默认的文件名

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The canvas is converted to a PNG-encoded BitmapImage before
                    // SaveBitmapImageAsPng writes it to the chosen path.
                    ImageHelper1.SaveBitmapImageAsPng(ImageHelper1.BitmapToBitmapImage(bitmapPreview, System.Drawing.Imaging.ImageFormat.Png), sfd.FileName);

                }

            }
        }

        /// <summary>
        /// Opens the port, sends a single SerialPortCmd request, reports a false result as
        /// sendFailed and closes the port. The next three menu handlers and ButtonView_Click follow
        /// the same pattern with a different request.
        /// </summary>
        private async void MenuItemUp_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd cmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || serialPort.IsOpen == false)
            {
                return;
            }
            if (!await cmd.SendUp(serialPort))
                MessageBox.Show(FindResource("sendFailed") as string, FindResource("tips") as string);
            serialPort.Close();
        }

        /// <summary>
        /// Sends SendNext through the same open, send and close pattern.
        /// </summary>
        private async void MenuItemNext_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd cmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || serialPort.IsOpen == false)
            {
                return;
            }
            if (!await cmd.SendNext(serialPort))
                MessageBox.Show(FindResource("sendFailed") as string, FindResource("tips") as string);
            serialPort.Close();
        }

        /// <summary>
        /// Sends Send_FACTORY_SET through the same open, send and close pattern.
        /// </summary>
        private async void Menu_FactorySet_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd cmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || serialPort.IsOpen == false)
            {
                return;
            }

            if (!await cmd.Send_FACTORY_SET(serialPort))
                MessageBox.Show(FindResource("sendFailed") as string, FindResource("tips") as string);
            serialPort.Close();

        }

        /// <summary>
        /// Sends SendPoweroff through the same open, send and close pattern.
        /// </summary>
        private async void MenuItemPowerOff_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd cmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || serialPort.IsOpen == false)
            {
                return;
            }

            if (!await cmd.SendPoweroff(serialPort))
                MessageBox.Show(FindResource("sendFailed") as string, FindResource("tips") as string);
            serialPort.Close();

        }

        private void MenuItemScan_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sends the selected site number, the ComboBox position plus one, via SendAssignSite.
        /// </summary>
        private async void ButtonView_Click(object sender, RoutedEventArgs e)
        {
            SerialPortCmd cmd = new SerialPortCmd();
            SerialPort serialPort = GetSerialPort();
            if (serialPort == null || serialPort.IsOpen == false)
            {
                return;
            }
            if (!await cmd.SendAssignSite(serialPort, (byte)(ComboBoxImgSite.SelectedIndex + 1)))
                MessageBox.Show(FindResource("sendFailed") as string, FindResource("tips") as string);
            serialPort.Close();
        }

        /// <summary>
        /// GetImageAsync returns at once when no open port is obtained.
        /// </summary>
        private void ButtonGetView_Click(object sender, RoutedEventArgs e)
        {

            GetImageAsync(GetSerialPort());

        }

        /// <summary>
        /// Rescans the ports each time the list opens, which replaces the items and reselects the
        /// first one.
        /// </summary>
        private void ComboBoxSerialPort_DropDownOpened(object sender, EventArgs e)
        {
            GetSerialPortName();
        }

        /// <summary>
        /// Swaps the font and background colours within the focused group's slot, then redraws. For
        /// red text on white: the red background button and the colour red are noted first. The
        /// white background then checks the white font button and sets the font colour to white.
        /// Finally the noted red background button is checked and the background becomes red.
        /// </summary>
        private void ButtonReverse_Click(object sender, RoutedEventArgs e)
        {
            // Placeholders. If no font colour button is checked, IsChecked lands on a detached
            // button and the background becomes an empty Color.
            RadioButton radioButton = new RadioButton();
            RadioButton radioButton1 = new RadioButton();
            RadioButton radioButton2 = new RadioButton();
            System.Drawing.Color color = new System.Drawing.Color();
            System.Drawing.Color color1 = new System.Drawing.Color();
            System.Drawing.Color color2 = new System.Drawing.Color();

            if (currentTextBox == TextBoxStringInput || currentTextBox == TextBoxStringInput_1 ||
currentTextBox == TextBoxStringInput_2 || currentTextBox == TextBoxStringInput_31 ||currentTextBox == TextBoxStringInput_41 || currentTextBox == TextBoxStringInput_51)
            {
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
                // The current background colour becomes the font colour; its font button is
                // enabled before it is checked.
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

                // Checked only after the font colour has been set, so the background changes last.
                radioButton.IsChecked = true;
                FontItem.BackColor = color;
            }
            // Same swap for the second-band boxes, using FontColor1 and BackColor1.
            if (currentTextBox == TextBoxStringInput_11 || currentTextBox == TextBoxStringInput_21 || currentTextBox == TextBoxStringInput_32 || currentTextBox == TextBoxStringInput_42 || currentTextBox == TextBoxStringInput_52)
            {
                if (RadioButtonFontColorRed.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = false;
                    radioButton1 = RadioButtonBackColorRed;
                    color1 = System.Drawing.Color.Red;
                }

                else if (RadioButtonFontColorBlack.IsChecked == true)
                {
                    RadioButtonFontColorBlack.IsEnabled = false;
                    radioButton1 = RadioButtonBackColorBlack;
                    color1 = System.Drawing.Color.Black;
                }
                else if (RadioButtonFontColorWhite.IsChecked == true)
                {
                    RadioButtonFontColorWhite.IsEnabled = false;
                    radioButton1 = RadioButtonBackColorWhite;
                    color1 = System.Drawing.Color.White;
                }
                if (RadioButtonBackColorRed.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = false;
                    RadioButtonFontColorRed.IsEnabled = true;
                    RadioButtonFontColorRed.IsChecked = true;
                    FontItem.FontColor1 = System.Drawing.Color.Red;
                }
                else if (RadioButtonBackColorBlack.IsChecked == true)
                {
                    RadioButtonBackColorBlack.IsEnabled = false;
                    RadioButtonFontColorBlack.IsEnabled = true;
                    RadioButtonFontColorBlack.IsChecked = true;
                    FontItem.FontColor1 = System.Drawing.Color.Black;
                }
                else if (RadioButtonBackColorWhite.IsChecked == true)
                {
                    RadioButtonBackColorWhite.IsEnabled = false;
                    RadioButtonFontColorWhite.IsEnabled = true;
                    RadioButtonFontColorWhite.IsChecked = true;
                    FontItem.FontColor1 = System.Drawing.Color.White;
                }

                radioButton1.IsChecked = true;
                FontItem.BackColor1 = color1;
            }

            // Same swap for the third-band boxes, using FontColor2 and BackColor2.
            if (currentTextBox == TextBoxStringInput_33 || currentTextBox == TextBoxStringInput_43|| currentTextBox == TextBoxStringInput_53)
            {
                if (RadioButtonFontColorRed.IsChecked == true)
                {
                    RadioButtonFontColorRed.IsEnabled = false;
                    radioButton2 = RadioButtonBackColorRed;
                    color2 = System.Drawing.Color.Red;
                }

                else if (RadioButtonFontColorBlack.IsChecked == true)
                {
                    RadioButtonFontColorBlack.IsEnabled = false;
                    radioButton2 = RadioButtonBackColorBlack;
                    color2 = System.Drawing.Color.Black;
                }
                else if (RadioButtonFontColorWhite.IsChecked == true)
                {
                    RadioButtonFontColorWhite.IsEnabled = false;
                    radioButton2 = RadioButtonBackColorWhite;
                    color2 = System.Drawing.Color.White;
                }
                if (RadioButtonBackColorRed.IsChecked == true)
                {
                    RadioButtonBackColorRed.IsEnabled = false;
                    RadioButtonFontColorRed.IsEnabled = true;
                    RadioButtonFontColorRed.IsChecked = true;
                    FontItem.FontColor2 = System.Drawing.Color.Red;
                }
                else if (RadioButtonBackColorBlack.IsChecked == true)
                {
                    RadioButtonBackColorBlack.IsEnabled = false;
                    RadioButtonFontColorBlack.IsEnabled = true;
                    RadioButtonFontColorBlack.IsChecked = true;
                    FontItem.FontColor2 = System.Drawing.Color.Black;
                }
                else if (RadioButtonBackColorWhite.IsChecked == true)
                {
                    RadioButtonBackColorWhite.IsEnabled = false;
                    RadioButtonFontColorWhite.IsEnabled = true;
                    RadioButtonFontColorWhite.IsChecked = true;
                    FontItem.FontColor2 = System.Drawing.Color.White;
                }

                radioButton2.IsChecked = true;
                FontItem.BackColor2 = color2;
            }
            // One redraw after the swap, whichever group applied.
            DrawText();
        }

        /// <summary>
        /// Converts again on every slider movement once a picture is loaded. The IsLoaded check
        /// skips events raised before the window has loaded.
        /// </summary>
        private void SliderColor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Main_Window1.IsLoaded == false)
                return;
            ImageToRWB();
            Console.WriteLine("滑块滑动：" + sliderBlackRed.Value + "," + sliderRedWhite.Value);
        }
        /// <summary>
        /// The checked button picks the language file name passed to LanguageSetting: zh-cn, en-us
        /// or jp. With none checked, nothing changes.
        /// </summary>
        private void RadioButtonLanguage_Checked(object sender, RoutedEventArgs e)
        {
            if (radioButtonZh_cn.IsChecked == true)
                LanguageSetting("zh-cn");
            else if (radioButtonEnglish.IsChecked == true)
                LanguageSetting("en-us");
            else if (radioButtonJp.IsChecked == true)
                LanguageSetting("jp");
        }

        /// <summary>
        /// Opens manual2.pdf, resolved against the working directory, with the Open verb. A failed
        /// start, such as a missing file, is logged and shown in a message box.
        /// </summary>
        private void MenuItemUserManual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process
                {
                    StartInfo = new System.Diagnostics.ProcessStartInfo("manual2.pdf")
                    {
                        Verb = "Open",
                        CreateNoWindow = true
                    }
                };
                p.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                MessageBox.Show(ex.Message, FindResource("tips") as string);
            }
        }


        /// <summary>
        /// Makes the preview image visible.
        /// </summary>
        private void pictureMode_Click(object sender, MouseButtonEventArgs e)
        {
            ImageFont.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Only records the tool name; GetButtonSelection returns it.
        /// </summary>
        private void BT_Brush_Click(object sender, RoutedEventArgs e)
        {
            selectedShape = "Brush";
        }

        private void BT_Rectangle_Click(object sender, RoutedEventArgs e)
        {
            selectedShape = "Rectangle";
        }

        /// <summary>
        /// Shows the input boxes for the chosen layout and redraws. The item's text must match one
        /// of the case labels exactly; an unmatched text leaves every box hidden. FontItem texts
        /// are not reset, so the redraw uses the texts stored last until a box of the new layout is
        /// edited.
        /// </summary>
        private void ComboBoxtemplateChange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String selectedItem = ((ComboBoxItem)((ComboBox)sender).SelectedItem).Content.ToString();

            // Hiding everything first means only the boxes of the new layout end up visible.
            HideAllTextBoxes();

            switch (selectedItem)
            {
                case "1":
                    TextBoxStringInput.Visibility = Visibility.Visible;
                    break;
                case "1:1":
                    TextBoxStringInput_1.Visibility = Visibility.Visible;
                    TextBoxStringInput_11.Visibility = Visibility.Visible;
                    break;
                case "2:1":
                    TextBoxStringInput_2.Visibility = Visibility.Visible;
                    TextBoxStringInput_21.Visibility = Visibility.Visible;
                    break;
                case "1:1:1":
                    TextBoxStringInput_31.Visibility = Visibility.Visible;
                    TextBoxStringInput_32.Visibility = Visibility.Visible;
                    TextBoxStringInput_33.Visibility = Visibility.Visible;
                    break;
                case "2:1:1":
                    TextBoxStringInput_41.Visibility = Visibility.Visible;
                    TextBoxStringInput_42.Visibility = Visibility.Visible;
                    TextBoxStringInput_43.Visibility = Visibility.Visible;
                    break;
                case "1:2:1":
                    TextBoxStringInput_51.Visibility = Visibility.Visible;
                    TextBoxStringInput_52.Visibility = Visibility.Visible;
                    TextBoxStringInput_53.Visibility = Visibility.Visible;
                    break;
            }
            DrawText();
        }

        /// <summary>
        /// Collapsed rather than Hidden, so hidden boxes take up no layout space.
        /// </summary>
        private void HideAllTextBoxes()
        {
            TextBoxStringInput.Visibility = Visibility.Collapsed;
            TextBoxStringInput_1.Visibility = Visibility.Collapsed;
            TextBoxStringInput_11.Visibility = Visibility.Collapsed;
            TextBoxStringInput_2.Visibility = Visibility.Collapsed;
            TextBoxStringInput_21.Visibility = Visibility.Collapsed;
            TextBoxStringInput_31.Visibility = Visibility.Collapsed;
            TextBoxStringInput_32.Visibility = Visibility.Collapsed;
            TextBoxStringInput_33.Visibility = Visibility.Collapsed;
            TextBoxStringInput_41.Visibility = Visibility.Collapsed;
            TextBoxStringInput_42.Visibility = Visibility.Collapsed;
            TextBoxStringInput_43.Visibility = Visibility.Collapsed;
            TextBoxStringInput_51.Visibility = Visibility.Collapsed;
            TextBoxStringInput_52.Visibility = Visibility.Collapsed;
            TextBoxStringInput_53.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Empties every input box; MenuItem_Click calls it before switching windows.
        /// </summary>
        private void ClearAllTextBoxes()
        {
            TextBoxStringInput.Text = "";
            TextBoxStringInput_1.Text = "";
            TextBoxStringInput_11.Text = "";
            TextBoxStringInput_2.Text = "";
            TextBoxStringInput_21.Text = "";
            TextBoxStringInput_31.Text = "";
            TextBoxStringInput_32.Text = "";
            TextBoxStringInput_33.Text = "";
            TextBoxStringInput_41.Text = "";
            TextBoxStringInput_42.Text = "";
            TextBoxStringInput_43.Text = "";
            TextBoxStringInput_51.Text = "";
            TextBoxStringInput_52.Text = "";
            TextBoxStringInput_53.Text = "";
        }

        /// <summary>
        /// Greedy word wrap on single spaces. The test uses the length of everything accumulated so
        /// far, so once that passes maxCharsPerLine, each further word starts a new line. For "aa
        /// bb cc" with a limit of 5: "aa " (length 2), then "aa bb " (5 is not over 5), then 8 &gt;
        /// 5 adds "\ncc ", giving "aa bb \ncc" after Trim.
        /// </summary>
        private string WrapText(string text, int maxCharsPerLine)
        {
            string wrappedText = "";
            string[] words = text.Split(' ');
            foreach (string word in words)
            {
                if ((wrappedText + word).Length > maxCharsPerLine)
                {
                    wrappedText += "\n" + word + " ";
                }
                else
                {
                    wrappedText += word + " ";
                }
            }
            return wrappedText.Trim();
        }

        /// <summary>
        /// Each text handler refreshes the slots of one layout: this one calls TextChanged, and the
        /// numbered ones call TextChanged2 through TextChanged6 in order.
        /// </summary>
        private void TextBoxStringInput_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextChanged();
        }

        private void TextBoxStringInput1_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextChanged2();
        }

        private void TextBoxStringInput2_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextChanged3();
        }

        private void TextBoxStringInput3_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextChanged4();
        }

        private void TextBoxStringInput4_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextChanged5();
        }

        private void TextBoxStringInput5_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

            TextChanged6();
        }

        /// <summary>
        /// Records the focused box, shows slot 0's font and colours in the shared controls,
        /// highlights every slot 0 box and clears the border of all other text boxes.
        /// </summary>
        private void TextBoxStringInput1_GotFocus(object sender, RoutedEventArgs e)
        {

            currentTextBox = (System.Windows.Controls.TextBox)sender;

            try
            {
                // The font is selected only if it is installed, because ComboBoxfonts holds
                // installed family names; otherwise the list keeps its current selection.
                // Enumeration errors are ignored.
                InstalledFontCollection fonts = new InstalledFontCollection();
                System.Drawing.FontFamily[] fontFamilies = fonts.Families;

                // 检查 textBoxItem 的字体是否在 fontFamilies 中
                bool isFontPresent = false;

                foreach (System.Drawing.FontFamily font in fontFamilies)
                {
                    if (font.Name == FontItem.FontName)
                    {
                        isFontPresent = true;
                        break;
                    }
                }

                if (isFontPresent)
                {
                    this.ComboBoxfonts.SelectedItem = FontItem.FontName;
                }
            }
            catch (Exception)
            {


            }


            // Mirrors the slot's stored colours onto the radio buttons; a colour other than red,
            // white or black checks nothing.
            if (FontItem.FontColor == System.Drawing.Color.Red)
                RadioButtonFontColorRed.IsChecked = true;
            else if (FontItem.FontColor == System.Drawing.Color.White)
                RadioButtonFontColorWhite.IsChecked = true;
            else if (FontItem.FontColor == System.Drawing.Color.Black)
                RadioButtonFontColorBlack.IsChecked = true;

            if (FontItem.BackColor == System.Drawing.Color.Red)
                RadioButtonBackColorRed.IsChecked = true;
            else if (FontItem.BackColor == System.Drawing.Color.White)
                RadioButtonBackColorWhite.IsChecked = true;
            else if (FontItem.BackColor == System.Drawing.Color.Black)
                RadioButtonBackColorBlack.IsChecked = true;

            Console.WriteLine("文本框焦点变换了");

            currentTextBox.BorderBrush = Brushes.SteelBlue;
            currentTextBox.BorderThickness = new Thickness(2);

            // Each template shows exactly one box from this group, so highlighting the whole group
            // marks the visible slot 0 box of the current layout.
            TextBoxStringInput.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput.BorderThickness = new Thickness(2);

            TextBoxStringInput_1.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_1.BorderThickness = new Thickness(2);

            TextBoxStringInput_2.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_2.BorderThickness = new Thickness(2);

            TextBoxStringInput_31.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_31.BorderThickness = new Thickness(2);

            TextBoxStringInput_41.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_41.BorderThickness = new Thickness(2);

            TextBoxStringInput_51.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_51.BorderThickness = new Thickness(2);

            // Every other TextBox in the visual tree returns to its default border, including the
            // boxes of the other two groups.
            foreach (var textBox in FindVisualChildren1<System.Windows.Controls.TextBox>(this))
            {

                if (textBox != TextBoxStringInput && textBox != TextBoxStringInput_1 && textBox != TextBoxStringInput_2 && textBox != TextBoxStringInput_31 && textBox != TextBoxStringInput_41 && textBox != TextBoxStringInput_51)
                {
                    textBox.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                    textBox.ClearValue(System.Windows.Controls.TextBox.BorderThicknessProperty);

                }

            }

        }

        /// <summary>
        /// Slot 1 version: reads FontName1 and the colour fields ending in 1, and highlights the
        /// second-band boxes.
        /// </summary>
        private void TextBoxStringInput2_GotFocus(object sender, RoutedEventArgs e)
        {

            currentTextBox = (System.Windows.Controls.TextBox)sender;

            try
            {
                InstalledFontCollection fonts = new InstalledFontCollection();
                System.Drawing.FontFamily[] fontFamilies = fonts.Families;

                // 检查 textBoxItem 的字体是否在 fontFamilies 中
                bool isFontPresent = false;

                foreach (System.Drawing.FontFamily font in fontFamilies)
                {
                    if (font.Name == FontItem.FontName1)
                    {
                        isFontPresent = true;
                        break;
                    }
                }

                if (isFontPresent)
                {
                    this.ComboBoxfonts.SelectedItem = FontItem.FontName1;
                }
            }
            catch (Exception)
            {


            }


            if (FontItem.FontColor1 == System.Drawing.Color.Red)
                RadioButtonFontColorRed.IsChecked = true;
            else if (FontItem.FontColor1 == System.Drawing.Color.White)
                RadioButtonFontColorWhite.IsChecked = true;
            else if (FontItem.FontColor1 == System.Drawing.Color.Black)
                RadioButtonFontColorBlack.IsChecked = true;

            if (FontItem.BackColor1 == System.Drawing.Color.Red)
                RadioButtonBackColorRed.IsChecked = true;
            else if (FontItem.BackColor1 == System.Drawing.Color.White)
                RadioButtonBackColorWhite.IsChecked = true;
            else if (FontItem.BackColor1 == System.Drawing.Color.Black)
                RadioButtonBackColorBlack.IsChecked = true;

            Console.WriteLine("文本框焦点变换了");

            currentTextBox.BorderBrush = Brushes.SteelBlue;
            currentTextBox.BorderThickness = new Thickness(2);

            TextBoxStringInput_11.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_11.BorderThickness = new Thickness(2);

            TextBoxStringInput_21.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_21.BorderThickness = new Thickness(2);

            TextBoxStringInput_32.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_32.BorderThickness = new Thickness(2);

            TextBoxStringInput_42.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_42.BorderThickness = new Thickness(2);

            TextBoxStringInput_52.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_52.BorderThickness = new Thickness(2);

            foreach (var textBox in FindVisualChildren1<System.Windows.Controls.TextBox>(this))
            {

                if (textBox != TextBoxStringInput_11 && textBox != TextBoxStringInput_21 && textBox != TextBoxStringInput_32 && textBox != TextBoxStringInput_42 && textBox != TextBoxStringInput_52)
                {
                    textBox.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                    textBox.ClearValue(System.Windows.Controls.TextBox.BorderThicknessProperty);

                }

            }

        }

        /// <summary>
        /// Slot 2 version, covering the three-band boxes _33, _43 and _53 with FontName2 and the
        /// colour fields ending in 2.
        /// </summary>
        private void TextBoxStringInput3_GotFocus(object sender, RoutedEventArgs e)
        {

            currentTextBox = (System.Windows.Controls.TextBox)sender;

            try
            {
                InstalledFontCollection fonts = new InstalledFontCollection();
                System.Drawing.FontFamily[] fontFamilies = fonts.Families;

                // 检查 textBoxItem 的字体是否在 fontFamilies 中
                bool isFontPresent = false;

                foreach (System.Drawing.FontFamily font in fontFamilies)
                {
                    if (font.Name == FontItem.FontName2)
                    {
                        isFontPresent = true;
                        break;
                    }
                }

                if (isFontPresent)
                {
                    this.ComboBoxfonts.SelectedItem = FontItem.FontName2;
                }
            }
            catch (Exception)
            {


            }


            if (FontItem.FontColor2 == System.Drawing.Color.Red)
                RadioButtonFontColorRed.IsChecked = true;
            else if (FontItem.FontColor2 == System.Drawing.Color.White)
                RadioButtonFontColorWhite.IsChecked = true;
            else if (FontItem.FontColor2 == System.Drawing.Color.Black)
                RadioButtonFontColorBlack.IsChecked = true;

            if (FontItem.BackColor2 == System.Drawing.Color.Red)
                RadioButtonBackColorRed.IsChecked = true;
            else if (FontItem.BackColor2 == System.Drawing.Color.White)
                RadioButtonBackColorWhite.IsChecked = true;
            else if (FontItem.BackColor2 == System.Drawing.Color.Black)
                RadioButtonBackColorBlack.IsChecked = true;

            Console.WriteLine("文本框焦点变换了");

            currentTextBox.BorderBrush = Brushes.SteelBlue;
            currentTextBox.BorderThickness = new Thickness(2);

            TextBoxStringInput_33.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_33.BorderThickness = new Thickness(2);

            TextBoxStringInput_43.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_43.BorderThickness = new Thickness(2);

            TextBoxStringInput_53.BorderBrush = Brushes.SteelBlue;
            TextBoxStringInput_53.BorderThickness = new Thickness(2);

            foreach (var textBox in FindVisualChildren1<System.Windows.Controls.TextBox>(this))
            {

                if (textBox != TextBoxStringInput_33 && textBox != TextBoxStringInput_43 && textBox != TextBoxStringInput_53)
                {
                    textBox.ClearValue(System.Windows.Controls.TextBox.BorderBrushProperty);
                    textBox.ClearValue(System.Windows.Controls.TextBox.BorderThicknessProperty);

                }
            }

        }

        private void TextBoxStringInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        /// <summary>
        /// Public static twin of FindVisualChildren with the same depth-first, lazy walk; the focus
        /// handlers use it to reach every TextBox.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren1<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
                {
                    var child = VisualTreeHelper.GetChild(dependencyObject, i);
                    if (child is T correctlyTyped)
                    {
                        yield return correctlyTyped;
                    }

                    foreach (var childOfChild in FindVisualChildren1<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all inputs, opens Window1 and closes this window.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ClearAllTextBoxes();
            Window1 window1 = new Window1();
            window1.Show();
            this.Close();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }
    }
}
