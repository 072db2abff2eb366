/*
 * Converts a bool into a Visibility for binding: true gives Visible, and false, null or any
 * non-bool value gives Collapsed.
 */
using System;
using System.Windows.Data;

namespace BelraLix
{
    public class VisibilityToBool : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-bool value such as null falls through to Collapsed, so the element is hidden
            // rather than an error being raised.
            if (value is bool)
            {
                bool isDisplay = (bool)value;

                if (isDisplay)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
            else
                return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; writing a Visibility back to the source throws.
            throw new NotImplementedException();
        }

        #endregion
    }
}
