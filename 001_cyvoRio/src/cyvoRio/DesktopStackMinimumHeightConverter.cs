/*
 * Computes a minimum height for the desktop stack. It measures a sample label in the system
 * message font to get a width-based scale, multiplies that scale by the column count, and adds
 * each frame's top and bottom margins plus the gaps between frames. A fixed 20 is subtracted from
 * the total.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace cyvoRio
{
    /// <summary>
    /// Values are visibleCount, hdev, width, minwidth, cols, desktopGap and a Thickness margin. If any
    /// check fails, the result is 0.
    /// </summary>
    public class DesktopStackMinimumHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is int && values[1] is double && 
                (values[2] is int || values[2] is double) &&
                values[3] is double &&
                (values[4] is int || values[4] is double) &&
                values[5] is double)
            {
                int visibleCount = (int)values[0];
                double width = System.Convert.ToDouble(values[2]);
                double cols = System.Convert.ToDouble(values[4]);
                double hdev = (double)values[1];
                double minwidth = (double)values[3];

                // width must be nonzero because it divides the label width below. cols only needs
                // to be nonzero, while visibleCount, hdev and minwidth must be positive.
                if (visibleCount > 0 && width != 0 && cols != 0 && hdev > 0 && minwidth > 0)
                {
                    // The measured label width depends on the current UI culture and the system
                    // message font size, plus 20 of padding. The result can therefore change with
                    // system font settings.
                    double DefWidth = new FormattedText("Desktop X", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Regular, FontStretches.Normal), SystemFonts.MessageFontSize, Brushes.Black).Width + 20;
                    double scale = DefWidth / width;
                    // Example: cols 4, scale 0.5 gives hdev_gap 2. With visibleCount 3 and top and
                    // bottom margins of 5 each, 2 + 3·10 = 32. With desktopGap 10, 32 + 20 − 20 = 32.
                    double hdev_gap = cols * scale;

                    Thickness margin = (Thickness)values[6];
                    double header_non_padding = hdev_gap + visibleCount * (margin.Top + margin.Bottom);
                    double desktopGap = System.Convert.ToDouble(values[5]);
                    return header_non_padding + desktopGap * (visibleCount - 1) - 20;
                }
            }

            return 0.0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
