/*
 * Backs one display tile inside a desktop explorer: the display index comes from Tag, and the
 * desktop index comes from the nearest DesktopControl's Tag or else from the explorer's
 * DesktopViewIndex. On load, the tile names itself for UI automation. Clicks push both indices
 * into the parent DesktopExplorerControl's selection. A double click opens the desktop when no
 * desktop view is active, and otherwise opens this display.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for DisplayControl.xaml
    /// </summary>
    public partial class DisplayControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to false and binds two-way by default, so a binding writes changes back to its
        /// source without setting Mode.
        /// </summary>
        public static readonly DependencyProperty HideAppWindowsProperty =
            DependencyProperty.Register("HideAppWindows", typeof(bool), typeof(DisplayControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool HideAppWindows
        {
            get 
            {
                return (bool)GetValue(HideAppWindowsProperty); 
            }
            set
            { 
                SetValue(HideAppWindowsProperty, value);
            }
            
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = null;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means that a handler removed after the null check can't
            // cause a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
  
        public DisplayControl()
        {
            InitializeComponent();
        }

        public void DisplayControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag is zero-based: a Tag of "0" gives "Display1", or "Display1_Background" when the
            // brush is not Transparent.
            int displayNumber = GetDisplayIndex() + 1;
            string automationProperty = "Display";

            // This is a reference comparison with the shared Brushes.Transparent, so any other
            // brush instance counts as a background tile.
            if (Background == Brushes.Transparent)
            {
                automationProperty += displayNumber.ToString();
            }
            else
            {
                automationProperty += displayNumber.ToString() + "_Background";
            }

            SetValue(AutomationProperties.AutomationIdProperty, automationProperty);
            // Name is given the same string as the automation id.
            SetValue(NameProperty, automationProperty);
        }
        
        public int GetDesktopIndex()
        {
            // Walks up to the nearest DesktopControl ancestor. With none found (a single display is
            // shown), the explorer's chosen desktop is returned.
            DependencyObject srcContext = VisualTreeHelper.GetParent(this);
            
            while (srcContext != null)
            {
                if (typeof(DesktopControl).IsInstanceOfType(srcContext))
                {
                    break;
                }
                srcContext = VisualTreeHelper.GetParent(srcContext);
            }
            

            if (srcContext != null)
            {
                DesktopControl dc = srcContext as DesktopControl;
                return Convert.ToInt32(dc.Tag);
            }

            DesktopExplorerControl deskExp = DesktopExplorerControl.getParentDeskExp(this);
            // Returns zero when no explorer is found and for any view index not above zero,
            // including -1.
            return (deskExp != null && deskExp.DesktopViewIndex > 0) ? deskExp.DesktopViewIndex : 0;
        }

        
        public int GetDisplayIndex()
        {            
            // Convert.ToInt32 turns a null Tag into 0 and throws on a non-numeric string.
            return Convert.ToInt32(Tag);
        }

        private void Display_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DesktopExplorerControl expControl = DesktopExplorerControl.getParentDeskExp(this);

            if (expControl != null)
            {
                expControl.SelectedDisplayIndex = GetDisplayIndex();
                expControl.SelectedDesktopIndex = GetDesktopIndex();
                
                
                // if it's double click then set to show this display
                if (e.ClickCount == 2)
                {
                    // -1 means no desktop is open, so the first double click opens this desktop
                    // and the next one opens this display.
                    if (expControl.DesktopViewIndex == -1)
                    {
                        expControl.DesktopViewIndex = GetDesktopIndex();
                    }
                    else
                    {
                        expControl.DisplayViewIndex = GetDisplayIndex();
                    }
                }
                
            }
        }

        /// <summary>
        /// Only updates the selection; unlike a left click, it never changes the view.
        /// </summary>
        private void Display_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // select the right clicked display
            // (Right click doesn't bubble up)
            
            DesktopExplorerControl expControl = DesktopExplorerControl.getParentDeskExp(this);

            if (expControl != null)
            {
                expControl.SelectedDisplayIndex = GetDisplayIndex();
                expControl.SelectedDesktopIndex = GetDesktopIndex();
            }
        }


    }
}
