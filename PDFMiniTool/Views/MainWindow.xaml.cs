using System.Windows;
using PDFMiniTool.ViewHelpers;

namespace PDFMiniTool.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public static string ApplicationName
        {
            get { return PDFMiniTool.Resources.Resources.String_AppTitle; }
        }

        public MainWindow()
        {
            // The texts are put in place before the window loads, so it opens in the saved
            // language.
            DialogHelper.RefreshDialog(Application.Current);
            InitializeComponent();
        }
    }
}
