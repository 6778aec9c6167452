/*
 * Computes the width for a desktop's label text, with 100 as the default when the inputs are of
 * the wrong types. In horizontal mode the scale is the first value: 0.1 times a 3840-wide desktop
 * gives 384 - 20 = 364, while a 400-wide desktop gives 20, which is raised to 30. In vertical mode
 * the width comes from the model's scale factor and is not clamped.
 */
namespace BEV
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class DesktopTextWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double textWidth = 100;

            // Control width;
            if (values[0] is double && values[1] is Desktop)
            {
                Desktop desktop = values[1] as Desktop;

                if (BEVModel.Instance.HorizontalList)
                {
                    textWidth = ((double)values[0] * desktop.Bounds.Width) - 20;
                    textWidth = textWidth < 30 ? 30 : textWidth;
                }
                else
                {
                    textWidth = (BEVModel.Instance.ScaleToFitA * desktop.Bounds.Width) - 20;
                }
            }


            return textWidth;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
