/*
 * Screen-size picker: each button opens one of the two main windows and then closes this one, so
 * only the chosen window stays open.
 */
using System.Windows;

namespace e_inkAPP
{
    /// <summary>
    /// 选择屏幕尺寸
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private void Button29_Click(object sender, RoutedEventArgs e)
        {
            MainWindow win = new MainWindow();
            win.Show();
            this.Close();
        }

        private void Button42_Click(object sender, RoutedEventArgs e)
        {
            MainWindow1 win = new MainWindow1();
            win.Show();
            this.Close();
        }
    }
}
