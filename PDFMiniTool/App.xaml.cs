/*
 * Applies the saved culture to the localization engine and UI thread, then shows the main window
 * taken from the Locator bootstrapper in the application resources.
 */
using PDFMiniTool.Resources;
using PDFMiniTool.Properties;
using System.Globalization;
using System.Threading;
using System.Windows;
using BelvoLia.UserControls.HeaderAd;
using WPFLocalizeExtension.Engine;

namespace PDFMiniTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static Bootstrapper Locator
        {
            // Find the Locator property and typecast it into a bootstrapper
            get
            {
                // Yields null if the Locator resource is missing or is not a Bootstrapper.
                return App.Current.Resources["Locator"] as Bootstrapper;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            CultureInfo ci = new CultureInfo(Settings.Default.Culture_ISO_CODE);

            LocalizeDictionary.Instance.Culture = ci;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            // MainWindow is registered as a container singleton, so later reads return this same
            // window.
            this.MainWindow = Locator.MainWindow;
            this.MainWindow.Show();

            base.OnStartup(e);
        }
    }
}
