/*
 * At startup, loads the XAML resource dictionary named by the saved language setting and merges it
 * into the application resources so windows can use its strings.
 */
using System;
using System.Windows;

namespace e_inkAPP
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                //载入保存的界面语言
                ResourceDictionary language = LoadComponent(new Uri(@"Resource/Language/" + e_inkAPP.Properties.Settings.Default.language + ".xaml", UriKind.Relative)) as ResourceDictionary;
                Resources.MergedDictionaries.Add(language);
            }
            catch (Exception ex)
            {
                // A missing or unreadable language file is only logged, and the app starts without
                // that dictionary.
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
