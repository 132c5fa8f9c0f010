using System;
using System.Globalization;
using System.Windows.Data;

namespace TouchBasedUI
{
    /// <summary>
    /// Binds a group of radio buttons to one enum property: a button is checked when the value's
    /// name equals its ConverterParameter, and checking it sets the property to that member.
    /// Unchecking sets nothing, since another button of the group is being checked.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
