using System.Collections;
using System.Globalization;
using System.Windows;

namespace PDFMiniTool.ViewHelpers
{
    public static class DialogHelper
    {
        /// <summary>
        /// Puts every string of the resource table, in the current UI culture, into the
        /// application's resources under its key, so every DynamicResource text shows it.
        /// </summary>
        public static void RefreshDialog(Application application)
        {
            var manager = Resources.Resources.ResourceManager;
            foreach (DictionaryEntry entry in manager.GetResourceSet(CultureInfo.InvariantCulture, true, true))
            {
                string key = (string)entry.Key;
                application.Resources[key] = manager.GetString(key, CultureInfo.CurrentUICulture);
            }
        }
    }
}
