/*
 * Chooses which object a content area shows from three bound values: a desktop collection, a
 * selected desktop and a selected display. If the first value is a DesktopCollection, a non-null
 * display wins, then a non-null desktop, then the collection itself. Every other combination
 * returns the first value, and ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace cyvoRio
{
    public class ContentSelector : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is DesktopCollection)
            {
                if (values[1] == null)
                {
                    return values[0];
                }
                else
                {
                    // A non-null second value of another type, or a non-null third value that is
                    // not NViewDisplayData, falls through to return the collection.
                    if (values[1] is NViewDesktopData)
                    {
                        if (values[2] == null)
                        {
                            return values[1];
                        }
                        else if (values[2] is NViewDisplayData)
                        {
                            return values[2];
                        }
                    }
                }
            }

            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
