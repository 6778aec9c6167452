using System;
using System.Collections;
using System.Linq;
using System.Windows.Data;

namespace cyvoRio
{
    /// <summary>
    /// Expects [list, its count]: gives the list's items in reverse order. The count is bound only
    /// so that the reversed copy is made again whenever the list changes.
    /// </summary>
    public class ReversedListConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable list = values[0] as IEnumerable;
            return list == null ? null : list.Cast<object>().Reverse().ToList();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
