  /*
   * Formats a resolution label for a multi-binding. values[0] is the rectangle measured, values[1]
   * a reference rectangle, and values[2] chooses between pixels and percent of the reference. If
   * any value has the wrong type, the result is an empty string. Conversion is one-way only.
   */
  using System;
  using System.Windows;
  using System.Windows.Data;

  namespace cyvoRio
  {
    public class RectToResConverter : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
        if (values[0] is Rect && values[1] is Rect && values[2] is bool)
        {
          Rect vDestRect = (Rect)values[0];
          Rect vRect = (Rect)values[1];
          bool vUsePercentage = (bool)values[2];

          // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
          int uiWidth = System.Convert.ToInt32(vDestRect.Width);
          int uiHeight = System.Convert.ToInt32(vDestRect.Height);

          string separator = " × ";

          // Show resolution in percent of the reference rect if requested
            if (vUsePercentage)
          {
            // Example: 960 × 540 measured against 1920 × 1080 gives "50% × 50%".
            int uiRelWidth = (int)Math.Round(uiWidth * 100d / vRect.Width);
            int uiRelHeight = (int)Math.Round(uiHeight * 100d / vRect.Height);
            string percent = "%";
            return uiRelWidth + percent + separator + uiRelHeight + percent;
          }
          else
            return uiWidth + separator + uiHeight;
        }

        return "";
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
      {
        throw new NotSupportedException();
      }

    } // end class
  } // end namespace
