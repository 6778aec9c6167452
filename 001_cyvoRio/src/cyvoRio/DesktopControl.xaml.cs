/*
 * Backs the desktop thumbnails and the converters that place app window items inside them. Each
 * DesktopControl takes its index from its Tag, names itself for UI automation on load and, on a
 * click, tells the enclosing DesktopExplorerControl which desktop is selected or, on a double
 * click, which one to view. DesktopValueScaler and DesktopMarginScaler fit a source area into a
 * target area with one uniform scale, the smaller of the width and height ratios, to size items
 * and to offset them so the scaled area is centered.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;


namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for DesktopControl.xaml
    /// </summary>
    public partial class DesktopControl : UserControl
    {
        public DesktopControl()
        {            
            InitializeComponent();          
        }

        public void DesktopControl_Loaded(Object sender, RoutedEventArgs e)
        {
            // Set the automation properties
            int deskIndex = this.GetDesktopIndex() + 1;
            // A Tag of 2 gives the name Desktop3; a missing Tag gives -1 and the name Desktop0.
            string deskName = "Desktop" + deskIndex.ToString() ;

            this.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, deskName);
            this.SetValue(FrameworkElement.NameProperty, deskName);
        }

        int GetDesktopIndex()
        {
            // -1 stands for a desktop with no Tag.
            if (this.Tag == null)
                return (-1);            
            return Convert.ToInt32(this.Tag);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Reading the delegate into a local once means the null check and the call use the
            // same handler list.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        void Desktop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DesktopExplorerControl parentDeskExp = DesktopExplorerControl.getParentDeskExp(this);
            if (parentDeskExp != null)
            {
                // A single click only selects; the second click of a double click also sets the
                // view index to the same desktop.
                parentDeskExp.SelectedDesktopIndex = GetDesktopIndex();
                // Double click -switch to desktop view
                if (e.ClickCount == 2)
                {
                    parentDeskExp.DesktopViewIndex = GetDesktopIndex();
                }
            }
        }
    }    

    //Defines the logic for setting the left,top values for the appwindow items in the 
    //desktop and display view
    public class DesktopValueScaler : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Expects source value, target width, source width, target height, source height and an
        /// optional Thickness; target sizes must be Double, the others Int32 or Double. Example:
        /// value 960, target 480 by 300, source 1920 by 1080 gives ratios 0.25 and about 0.278, so
        /// 960 * 0.25 = 240.
        /// </summary>
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            if ((values[0] is Int32 || values[0] is Double) &&
                (values[1] is Double) &&
                (values[2] is Int32 || values[2] is Double) &&
                (values[3] is Double) &&
                (values[4] is Int32 || values[4] is Double))
            {
                Double scaleFactor, sourceValue, targetWidth, scale1, scale2;
                sourceValue = System.Convert.ToDouble(values[0]);
                targetWidth = (Double)values[1];
                double sourceWidth = System.Convert.ToDouble(values[2]);
                double targetHeight = (Double)values[3];
                double sourceHeight = System.Convert.ToDouble(values[4]);
                // A zero source value, a zero source dimension or a non-positive target skips
                // scaling; a zero value would scale to zero anyway.
                if (sourceValue != 0 && targetWidth > 0 && sourceWidth != 0 && targetHeight > 0 && sourceHeight != 0)
                {
                    if (values.Count() == 6 && values[5] is Thickness)
                    {
                        Thickness margin = (Thickness)values[5];
                        // The margins are taken off before either ratio is computed.
                        targetWidth -= margin.Left + margin.Right;
                        targetHeight -= margin.Top + margin.Bottom;
                    }

                    scale1 = targetWidth / sourceWidth;
                    scale2 = targetHeight / sourceHeight;
                    scaleFactor = scale1 < scale2 ? scale1 : scale2;
                    return sourceValue * scaleFactor;
                }
            }

            // Unscaled fallback: an Int32 is widened to Double, anything else is returned
            // unchanged.
            if (values[0] is Int32)
            {
                return System.Convert.ToDouble(values[0]);
            }
            return values[0];
        }

        public Object[] ConvertBack(Object value,Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is provided.
            throw new NotSupportedException();
        }
    }

    //Defines the logic for setting the margin values for the appwindow items in the 
    //desktop and display view
    public class DesktopMarginScaler : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Inputs are source X, source Y, target width, source width, target height and source
        /// height; X and Y are scaled by the smaller ratio into the left and top of a Thickness.
        /// </summary>
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            if ((values[0] is Int32 || values[0] is Double) &&
                (values[1] is Int32 || values[1] is Double) &&
                (values[2] is Double) && 
                (values[3] is Int32 || values[3] is Double) &&
                (values[4] is Double) &&
                (values[5] is Int32 || values[5] is Double))
            {
                Double sourceX = System.Convert.ToDouble(values[0]);
                Double sourceY = System.Convert.ToDouble(values[1]);
                Double targetWidth = (Double)values[2];
                double sourceWidth = System.Convert.ToDouble(values[3]);
                Double targetHeight = (Double)values[4];
                double sourceHeight = System.Convert.ToDouble(values[5]);                       
                               

                if (targetWidth > 0 && sourceWidth != 0 && targetHeight > 0 && sourceHeight != 0 )
                {
                    Double scale1 = targetWidth/sourceWidth;
                    Double scale2 = targetHeight/sourceHeight;
                    
                    // the scalefactor used is the smaller value of two  scales
                    Double scaleFactor = scale1 < scale2 ? scale1 : scale2;

                    Double marginLeft  = sourceX * scaleFactor;
                    Double marginTop = sourceY * scaleFactor;
                    // When width limits the scale the scaled area is shorter than the target, so
                    // half the unused height is added to the top; equal ratios add no offset.
                    if (scale1 < scale2)
                    {
                        // Desktop view center must be scaled down
                        Double heightScaledDiff = (sourceHeight * scale2 - sourceHeight * scale1) / 2.0;
                        // For example, sourceHeight 1200 with scale2 0.25 and scale1 0.2 gives (300
                        // - 240) / 2 = 30 added to the top.
                        marginTop = marginTop + heightScaledDiff;
                        
                    }
                    else if (scale1 > scale2)
                    {
                        // Monitor layout center must be scaled down
                        Double widthScaledDiff = (sourceWidth * scale1 - sourceWidth * scale2) / 2.0;
                        // Height limits the scale here, so half the unused width goes on the left:
                        // source width 1920 with scale1 0.3 and scale2 0.25 adds (576 - 480) / 2 =
                        // 48.
                        marginLeft = marginLeft + widthScaledDiff;  
                    }

                    return new Thickness(marginLeft, marginTop, 0, 0);
                }
            }
            // Missing or invalid inputs place the item at the top-left corner.
            return new Thickness(0, 0, 0, 0);
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    

}
