/*
 * Converts a ParameterHelper into a server address or port for display, choosing intranet or
 * outer-net values by NetMode.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace BelraLix
{
    public class BindingConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ParameterHelper)
            {
                // The converter parameter must be numeric text, because int.Parse throws on null
                // or other text. For example, NetMode 1 with parameter "2" gives IntranetPort, and
                // NetMode 0 with "2" gives OuterNetPort.
                int part = int.Parse(parameter.ToString());
                ParameterHelper helper = value as ParameterHelper;
                if (part == 1)
                {
                    if (helper.NetMode == 1)
                    {
                        return helper.IntranetIP;
                    }
                    else
                    {
                        return helper.OuterNetIP;
                    }
                }
                else if (part == 2)
                {
                    if (helper.NetMode == 1)
                    {
                        return helper.IntranetPort;
                    }
                    else
                    {
                        return helper.OuterNetPort;
                    }
                }
                else
                {
                    // A part other than 1 or 2, or a value that is not a ParameterHelper, gives an
                    // empty string.
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the edited value to the source unchanged.
            return value;
        }
    }
}
