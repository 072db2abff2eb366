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
                int pa = int.Parse(parameter.ToString());
                ParameterHelper pp = value as ParameterHelper;
                if (pa == 1)
                {
                    if (pp.NetMode == 1)
                    {
                        return pp.IntranetIP;
                    }
                    else
                    {
                        return pp.OuterNetIP;
                    }
                }
                else if (pa == 2)
                {
                    if (pp.NetMode == 1)
                    {
                        return pp.IntranetPort;
                    }
                    else
                    {
                        return pp.OuterNetPort;
                    }
                }
                else
                {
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
            return value;
        }
    }
}
