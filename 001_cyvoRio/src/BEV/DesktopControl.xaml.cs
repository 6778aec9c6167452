/*
 * A WPF control that shows one Desktop, its DataContext, and its displays. It keeps the shared
 * BEVModel scale factors sized to the scroll area and puts two overlay controls on the BEVControl
 * top and middle canvases. When loaded, it listens for main window resizes and model changes,
 * finds the desktops list ScrollViewer, then creates the overlays and lines them up. Later size
 * changes and model "Scroll" changes line the overlays up again, and Unloaded undoes every
 * subscription and removes the overlays.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using cyvoRio;

namespace BEV
{
    /// <summary>
    /// Interaction logic for DesktopControl.xaml
    /// </summary>
    public partial class DesktopControl : UserControl
    {
        /// <summary>
        /// Both flags start true and nothing here changes them, so Loaded always creates both
        /// overlay layers.
        /// </summary>
        private bool m_bDebugDrawTopLayer = true;
        private DesktopControlTopLayer m_TopLayerControl = null;
        private bool m_bDebugDrawMiddleLayer = true;
        private DesktopControlMiddleLayer m_MiddleLayerControl = null;
        /// <summary>
        /// Set in Loaded only when the list's visual tree has the expected shape; otherwise it
        /// stays null.
        /// </summary>
        ScrollViewer DesktopsListScrollViewer = null;

        public DesktopControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Climbs the visual tree to the nearest ScrollContentPresenter ancestor and returns null
        /// if there is none, for example while the control is not yet in a tree.
        /// </summary>
        protected ScrollContentPresenter getParentScrollContentPresenter()
        {
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null)
            {
                // If this is a ScrollContentPresenter, stop here
                if (parent is ScrollContentPresenter)
                    break;

                // Get the next parent
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent != null)
                return parent as ScrollContentPresenter;
            else
                return null;
        }

        // Calculates the scale factor for the fit to screen button to normalize the entire desktop to fit the available space in the scroll panel
        public void calcFitToScreenScale(Size availableSize, Size desktopSize)
        {
            // ScaleToFitA fits one desktop across the list; ScaleToFitB fits all desktops along
            // it, leaving 30 px (horizontal) or 50 px (vertical) of spacing per desktop. Example,
            // horizontal with 1000x600 available, a 1920x1080 desktop and 2 desktops: A =
            // (600-50)/1080 ≈ 0.509 and B = (1000-60)/3840 ≈ 0.245.
            int numDesktops = BEVModel.Instance.DesktopList.Count;
            if (BEVModel.Instance.HorizontalList)
            {
                BEVModel.Instance.ScaleToFitA = (availableSize.Height - 50) / desktopSize.Height;

                double dScaleToFit = (availableSize.Width - (30 * numDesktops)) / (desktopSize.Width * numDesktops);
                // A negative result, when the spacing alone is wider than the space available, is
                // clamped to 0.0001 so the scale stays above zero.
                BEVModel.Instance.ScaleToFitB =  (dScaleToFit < 0.0) ? 0.0001 : dScaleToFit;
            }
            else
            {
                // For a vertical list the per-desktop spacing (50) is taken from the height, and
                // the fixed 30 px margin from the width.
                double dScaleToFit = (availableSize.Height - (50 * numDesktops)) / (desktopSize.Height * numDesktops);
                BEVModel.Instance.ScaleToFitB = (dScaleToFit < 0.0) ? 0.0001 : dScaleToFit;
                BEVModel.Instance.ScaleToFitA = (availableSize.Width - 30) / desktopSize.Width;  
            }
        }

        /// <summary>
        /// Does nothing until the control sits inside a ScrollContentPresenter, whose actual size
        /// is the available space.
        /// </summary>
        public void onSizeChanged()
        {
            ScrollContentPresenter scrollContent = getParentScrollContentPresenter();
            if (scrollContent != null)
            {
                Size availableSize = new Size(scrollContent.ActualWidth, scrollContent.ActualHeight);
                // The first desktop's bounds stand in for every desktop, so at least one desktop
                // must be in DesktopList.
                Size desktopSize = new Size(BEVModel.Instance.DesktopList[0].Bounds.Width, BEVModel.Instance.DesktopList[0].Bounds.Height);
                
                // in case any desktop size changes, the fit-to-screen scale just factor needs updating
                calcFitToScreenScale(availableSize, desktopSize);

                // The working scale uses only ScaleToFitA; for example, A = 0.5 with Zoom = 2
                // gives Scale = 1.0. ScaleToFitB is only stored.
                BEVModel.Instance.Scale = BEVModel.Instance.ScaleToFitA * BEVModel.Instance.Zoom;

                ((Desktop)this.DataContext).showPerDisplayWindowLists(true);
            }
        }

        public void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            onSizeChanged();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing before the first recompute means later main-window resizes recompute the
            // scale as well.
            MainWindow.getMainWindow().SizeChanged += new SizeChangedEventHandler(Window_SizeChanged);
            onSizeChanged();
            // Searches upward from MyDisplayItemsControl for the element named MyDesktopsListBox.
            // The ScrollViewer is expected to be the first child of that element's first child.
            System.Windows.UIElement uie = getParentByName(MyDisplayItemsControl, "MyDesktopsListBox") as System.Windows.UIElement;
            if (uie!=null && VisualTreeHelper.GetChildrenCount(uie) > 0)
            {
                Visual visOutside = (Visual)VisualTreeHelper.GetChild(uie, 0);
                if (visOutside != null && VisualTreeHelper.GetChildrenCount(visOutside) > 0)
                {
                    Visual visRow = (Visual)VisualTreeHelper.GetChild(visOutside, 0);
                    if (visRow is ScrollViewer)
                    {
                        DesktopsListScrollViewer = (ScrollViewer)visRow;
                        // reset the scroll viewer to show Desktop 0 at the upper left just in
                        // case desktops were removed and the scroll is partially scrolled off
                        DesktopsListScrollViewer.ScrollToVerticalOffset(0.0);
                        DesktopsListScrollViewer.ScrollToHorizontalOffset(0.0);
                    }
                }
            }

            if (m_bDebugDrawTopLayer)
            {
                // The top layer shares this Desktop as DataContext. Its PreviewDrop goes to this
                // control's drop handler, so drops on the overlay move windows to this desktop.
                m_TopLayerControl = new DesktopControlTopLayer();
                m_TopLayerControl.DataContext = this.DataContext;
                m_TopLayerControl.PreviewDrop += MyDesktopScalePanel_WindowDrop;
                // The overlay is added only when the host window exists; that window's Content is
                // treated as a Canvas.
                if (BEVControl.topWindow != null)
                {
                    (BEVControl.topWindow.Content as Canvas).Children.Add(m_TopLayerControl);
                }
            }

            if (m_bDebugDrawMiddleLayer)
            {
                // The middle layer gets the same DataContext but no drop handling.
                m_MiddleLayerControl = new DesktopControlMiddleLayer();
                m_MiddleLayerControl.DataContext = this.DataContext;
                if (BEVControl.middleWindow != null)
                {
                    (BEVControl.middleWindow.Content as Canvas).Children.Add(m_MiddleLayerControl);
                }
            }

            // This subscription and the window SizeChanged handler are removed again in Unloaded.
            BEVModel.Instance.PropertyChanged += onDesktopPosChanged;
            // Sets the first overlay position once both layers exist; later moves come from
            // MyDisplayItemsControl_SizeChanged and onDesktopPosChanged.
            alignTopLayerControls();
        }

        /// <summary>
        /// The overlay controls are detached from their canvases, and the model and window event
        /// handlers are removed.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            //clean up
            MainWindow.getMainWindow().SizeChanged -= Window_SizeChanged;
            BEVModel.Instance.PropertyChanged -= onDesktopPosChanged;
            // Removes an overlay only if it was created and its host window still exists.
            if ((m_TopLayerControl != null) && (BEVControl.topWindow != null))
            {
                (BEVControl.topWindow.Content as Canvas).Children.Remove(m_TopLayerControl);
            }

            if ((m_MiddleLayerControl != null) && (BEVControl.middleWindow != null))
            {
                (BEVControl.middleWindow.Content as Canvas).Children.Remove(m_MiddleLayerControl);
            }
        }

        private void Rectangle_Loaded(object sender, RoutedEventArgs e)
        {
            Rectangle myRect = (Rectangle)sender;
            Display myDisplay = (Display)myRect.DataContext;
            // Tries to fill the rectangle with the display's wallpaper as an absolute URI. Any
            // failure while loading is swallowed, which leaves Fill unchanged.
            if ((myDisplay.Wallpaper != null) && (myDisplay.Wallpaper.Length > 0))
            {
                try
                {
                    BitmapImage wallpaperBitmap = new BitmapImage(new Uri(myDisplay.Wallpaper, UriKind.Absolute));
                    myRect.Fill = new ImageBrush(wallpaperBitmap);
                }
                catch (Exception)
                {
                    // there's a bunch of bad preview desktop wallpaper translations right now
                }
            }
            // if failing to load the wallpaper BMP, use the system desktop color
            if (myRect.Fill == null)
            {
                // The system desktop colour is used only when Fill is still null, whether because
                // the wallpaper path was empty or because loading failed.
                myRect.Fill = new SolidColorBrush(SystemColors.DesktopColor);
            }
        }

        private void MyDesktopScalePanel_WindowDrop(object sender, DragEventArgs e)
        {
            Desktop draggingToDesktop = (Desktop)this.DataContext;
            DragData dragData = (DragData)e.Data.GetData("myFormat");
            // Dropping onto the desktop the window came from does nothing. Otherwise the window
            // leaves its source collection, joins this desktop, and then updateVOA is called with
            // its hwnd.
            if (dragData.sourceWindowCollection != draggingToDesktop.Windows)
            {
                dragData.sourceWindowCollection.Remove(dragData.draggedWindow);
                draggingToDesktop.moveWindowToThisDesktop(dragData.draggedWindow);
                BEVModel.Instance.updateVOA(dragData.draggedWindow.hwnd);
            }
        }

        /// <summary>
        /// Recursive search upward by Name that skips the start element itself; it returns null
        /// once the root is passed.
        /// </summary>
        private DependencyObject getParentByName(DependencyObject child, string name)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return null;

            FrameworkElement parentElem = parent as FrameworkElement;
            if (parentElem != null &&
                parentElem.Name == name)
                return parentElem;

            return getParentByName(parent, name);
        }

        private void alignTopLayerControls()
        {
            // Both overlays are placed at the origin of MyDisplayItemsControl measured within the
            // list's ScrollViewer, so they follow the list when it scrolls or resizes.
            Point position = MyDisplayItemsControl.TranslatePoint(new Point(0, 0), DesktopsListScrollViewer);
            if (m_TopLayerControl != null)
            {
                Canvas.SetLeft(m_TopLayerControl, position.X);
                Canvas.SetTop(m_TopLayerControl, position.Y);
            }
            if (m_MiddleLayerControl != null)
            {
                Canvas.SetLeft(m_MiddleLayerControl, position.X);
                Canvas.SetTop(m_MiddleLayerControl, position.Y);
            }
            if (m_TopLayerControl != null)
            {
                // Only the top layer is laid out again right away.
                m_TopLayerControl.UpdateLayout();
            }
        }

        private void MyDisplayItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Realigns only when the top layer exists; a middle layer on its own never triggers
            // this.
            if (m_TopLayerControl != null)
            {
                alignTopLayerControls();
            }
        }
       
        public void onDesktopPosChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the model's "Scroll" change moves the overlays; other model property changes
            // are ignored.
            if (e.PropertyName == "Scroll")
            {
                alignTopLayerControls();
            }
        }

        private void Display_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle myRect = (Rectangle)sender;
            Display myDisplay = (Display)myRect.DataContext;
            // Clicking a display's rectangle makes that display the model's CurrentDisplay.
            BEVModel.Instance.CurrentDisplay = myDisplay;
        }
    }
}
