/*
 * WPF converter that turns a bound path string into an icon through StartMenuUtils.GetIcon. A
 * non-string or empty value gives null, so nothing is shown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace Evritra.WPF.StartMenu
{
    [ValueConversion(typeof(Object), typeof(String))]
    public class PathToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            string path = string.Empty;
            if (value is String)
            {
                path = (String)value;
            }

            if (!string.IsNullOrEmpty(path))
            {
                return StartMenuUtils.GetIcon(path);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps Visibility.Visible to true and anything else to false; a true parameter inverts
            // the result.
            bool ret = (value is Visibility && ((Visibility)value == Visibility.Visible));
            if ((null != parameter) && ((bool)parameter))
            {
                ret = !ret;
            }
            return ret;
        }

    }
}
