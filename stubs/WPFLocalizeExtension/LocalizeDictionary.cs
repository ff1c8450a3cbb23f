// Stand-in for the WPFLocalizeExtension package, which no package registry here serves. It holds
// only what PDFMiniTool calls: the shared instance and the culture that App.OnStartup and
// MainWindowViewModel set. The program's texts are relabelled by DialogHelper.RefreshDialog.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        public CultureInfo Culture { get; set; }
    }
}
