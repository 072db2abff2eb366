/*
 * Converts an integer network mode into an application resource for binding: 2 gives
 * "NetMode_OuterNet", and 1 or any other integer gives "NetMode_Intranet".
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace BelraLix
{
    public class NetModeToImage : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value is unboxed as int, so a null or non-int value throws instead of falling back
            // to the default.
            if ((int)value == 1)
            {
                return Application.Current.Resources["NetMode_Intranet"];
            }
            else if ((int)value == 2)
            {
                return Application.Current.Resources["NetMode_OuterNet"];
            }
            else
            {
                return Application.Current.Resources["NetMode_Intranet"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only; a two-way binding that writes back will throw.
            throw new NotImplementedException();
        }

        #endregion
    }
}
