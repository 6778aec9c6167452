/*
 * Converts between a desktop handle and that desktop's position in a newly built desktop list, for
 * WPF bindings. A handle that is not found maps to index 0.
 */
using System;
using System.Windows.Data;

namespace cyvoRio
{
  public class DesktopIDToIndexConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        Interop.DesktopDataList desktops = new Interop.DesktopDataList(false);
        uint hDesktop = (uint)value;
		if (desktops != null)
        {
          int index = desktops.IndexOf(desktops.Find(d => d.m_hDesktop == hDesktop));
          return index != -1 ? index : 0;
        }
        return 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        Interop.DesktopDataList desktops = new Interop.DesktopDataList(false);
        int uiIdx = (int)value;
        uiIdx = uiIdx < 0 ? 0 : uiIdx;

        // A negative index is clamped to 0 first. An index past the end, for example 5 with three
        // desktops, gives the handle 1.
        return desktops.Count > uiIdx ? desktops[uiIdx].m_hDesktop : 1;
    }
  }
}
