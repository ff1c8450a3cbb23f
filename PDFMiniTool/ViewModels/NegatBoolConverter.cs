/*
 * Inverts a boolean for one-way WPF bindings, turning each bound true into false and false into
 * true; converting back is refused.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFMiniTool.ViewModels
{
    [ValueConversion(typeof (bool), typeof (bool))]
    public class NegatBoolConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws on null or non-bool input.
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
