/*
 * Two multi-value converters that lay out a vertical stack of desktop frames inside the available
 * area. DesktopFrameStackValueScaler picks one scale factor, the smaller of width per column and
 * height per row. It computes that after taking each frame's margins and the gaps between frames
 * out of the space, then scales one dimension by it and adds back the margin.
 * DesktopFrameStackMarginScaler uses the value scaler to add up the scaled heights of the frames
 * above a given index. From that it builds a top and left offset, which includes centering along
 * the axis that is not the limiting one. When inputs fail their type or size checks, both
 * converters fall back to an unscaled value or a zero Thickness.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace cyvoRio
{
    public class DesktopFrameStackValueScaler : IMultiValueConverter
    {
        /// <summary>
        /// Expected values are: the value to scale, the visible frame count, the available width,
        /// the columns, the available height, the rows, the gap, the margin, and a flag that adds
        /// left plus right margin when true and top plus bottom when false. Worked example: width
        /// 420, margin 10 on every side, 4 columns gives 400/4 = 100. Height 300, 2 frames, gap 10
        /// gives 300 − 40 − 10 = 250, which over 5 rows is 50. The scale is 50, so a value of 8
        /// with the flag false becomes 8·50 + 20 = 420.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is int || values[0] is double)
            {
                if (values[1] is int && values[2] is double)
                {
                    if (values[3] is int || values[3] is double)
                    {
                        if (values[4] is double )
                        {
                            if (values[5] is int || values[5] is double)
                            {
                                if (values[6] is double && values[7] is Thickness && values[8] is Boolean)
                                {
                                    int visibleCount = (int)values[1];
                                    double width = (double)values[2];
                                    double cols = System.Convert.ToDouble(values[3]);  
                                    double height = (double)values[4];
                                    double rows = System.Convert.ToDouble(values[5]);

                                    // Width, height and visible count must be positive, while cols
                                    // and rows are only checked against zero, the divisors below.
                                    if (visibleCount > 0 && width > 0 && cols != 0 && height > 0 && rows != 0)
                                    {
                                        Thickness margin = (Thickness)values[7];
                                        width -= margin.Left + margin.Right;
                                        double widthScale = width / cols;

                                        double desktopGap = System.Convert.ToDouble(values[6]);
                                        height -= visibleCount * (margin.Top + margin.Bottom);
                                        // There are n − 1 gaps between n stacked frames.
                                        height -= desktopGap * (visibleCount - 1);
                                        double heightScale = height / rows;

                                        double calcScale = (widthScale < heightScale) ? widthScale : heightScale;
                                        double propVal = System.Convert.ToDouble(values[0]);
                                        double marginVal = (bool)values[8] ? margin.Left + margin.Right : margin.Top + margin.Bottom;
                                        return (propVal * calcScale) + marginVal;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // In the fallback, an int is converted to double so the result has the same type as
            // the scaled path. Any other value is returned as it came in.
            if (values[0] is int)
            {
                return System.Convert.ToDouble(values[0]);
            }
            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

    public class DesktopFrameStackMarginScaler : IMultiValueConverter
    {
        /// <summary>
        /// Expected values are: the frame index, the DesktopCollection, the width, the columns, the
        /// height, the rows, the gap and the margin. Only the left and top of the returned
        /// Thickness are set.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is int && values[1] is DesktopCollection && values[2] is double)
            {
                if (values[3] is int || values[3] is double)
                {
                    if (values[4] is double)
                    {
                        if (values[5] is int || values[5] is double)
                        {
                            if (values[6] is double && values[7] is Thickness)
                            {
                                double width = (double)values[2];
                                double cols = System.Convert.ToDouble(values[3]);
                                double height = (double)values[4];
                                double rows = System.Convert.ToDouble(values[5]);

                                if (width > 0 && cols != 0 && height > 0 && rows != 0)
                                {
                                    double marginX = 0.0;
                                    double marginY = 0.0;

                                    int index = (int)values[0];
                                    DesktopCollection desktops = (DesktopCollection)values[1];
                                    int numViews = desktops.Collection.Count;

                                    DesktopFrameStackValueScaler valuescale = new DesktopFrameStackValueScaler();
                                    double desktopGap = System.Convert.ToDouble(values[6]);

                                    if (numViews > 0)
                                    {
                                        // Adds the scaled height of every desktop before index,
                                        // using the value scaler with the flag false so each adds
                                        // its top and bottom margin. It uses the full collection
                                        // count as the frame count, then adds one gap per earlier
                                        // frame. Example: index 2, each earlier frame scaling to
                                        // 420, gap 10 gives 840 + 20 = 860. When index is not
                                        // below the count, no heights are summed.
                                        for (int item = 0; item < index; item++)
                                        {
                                            if (index < numViews)
                                            {
                                                object[] args = new object[9] { desktops.Collection[item].DesktopHeight, numViews, values[2], values[3], values[4], values[5], values[6], values[7], false };
                                                marginY += (double)valuescale.Convert(args, typeof(double), parameter, culture);
                                            }
                                        }
                                        marginY += index * desktopGap;
                                    }

                                    Thickness margin = (Thickness)values[7];
                                    width -= margin.Left + margin.Right;
                                    double widthScale = width / cols;

                                    height -= numViews * (margin.Top + margin.Bottom);
                                    height -= desktopGap * (numViews - 1);
                                    double heightScale = height / rows;

                                    // Centers the grid along the axis that has space left over.
                                    // Example: widthScale 40, heightScale 50, 5 rows gives (250 −
                                    // 200)/2 = 25, which is added to the top offset. When the two
                                    // scales are equal, neither offset changes.
                                    if (widthScale < heightScale)
                                    {
                                        double diff = ((rows * heightScale) - (rows * widthScale)) / 2;
                                        marginY += diff;
                                    }
                                    else if (widthScale > heightScale)
                                    {
                                        double diff = ((cols * widthScale) - (cols * heightScale)) / 2;
                                        marginX += diff;
                                    }

                                    return new Thickness(marginX, marginY, 0, 0);
                                }
                            }
                        }
                    }
                }
            }

            // This zero offset is returned whenever a type check fails or a size is non-positive
            // or a divisor is zero.
            return new Thickness(0, 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
