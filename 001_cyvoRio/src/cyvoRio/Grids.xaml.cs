using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace cyvoRio
{
    using Application = System.Windows.Application;
    using System.Collections.ObjectModel;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for Grids.xaml
    /// </summary>
    public partial class Grids : UserControl
    {
        /// <summary>
        /// Registered as two-way by default so a binding on the owning page receives the index this
        /// control resets in ValidateIndices without the binding having to set Mode=TwoWay itself.
        /// </summary>
        public static readonly DependencyProperty SelectedDesktopIndexProperty =
            DependencyProperty.Register("SelectedDesktopIndex", typeof(int), typeof(Grids),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// A read/write property to bind a desktop index
        /// </summary>
        public int SelectedDesktopIndex
        {
            get { return (int)GetValue(SelectedDesktopIndexProperty); }
            set { SetValue(SelectedDesktopIndexProperty, value); }
        }

        /// <summary>
        /// Two-way by default for the same reason as SelectedDesktopIndexProperty; ValidateIndices
        /// can write 0 back to the bound source.
        /// </summary>
        public static readonly DependencyProperty SelectedDisplayIndexProperty =
            DependencyProperty.Register("SelectedDisplayIndex", typeof(int), typeof(Grids),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        public ObservableCollection<string> Colors { get; set; }


        private CRibbonbar oRibbonbar;
        /// <summary>
        /// A read/write property to bind a display index
        /// </summary>
        public int SelectedDisplayIndex
        {
            get { return (int)GetValue(SelectedDisplayIndexProperty); }
            set { SetValue(SelectedDisplayIndexProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grids"/> UserControl
        /// </summary>
        public Grids()
        {
            // InitializeComponent must run first because CRibbonbar is handed the Ribbonbar and
            // RibbonbarStackpanel fields, which are null until the XAML has loaded.
            InitializeComponent();
            oRibbonbar = new CRibbonbar(Ribbonbar, RibbonbarStackpanel);
        }

        /// <summary>
        /// A ViewModel data context
        /// </summary>
        private ViewModel ViewModel
        {
            // A hard cast, so this throws InvalidCastException if DataContext is set to anything
            // other than a ViewModel, and every handler that uses it returns null-dereference
            // errors if DataContext is not yet set.
            get { return (ViewModel)DataContext; }
        }

        /// <summary>
        /// Adds one gridline to the display at displayIndex. With per-desktop gridlines off, the
        /// same NViewGridLineData instance is added to that display on every desktop, so all
        /// desktops share one object rather than copies; every desktop must have at least
        /// displayIndex + 1 displays or the indexer throws.
        /// </summary>
        private void AddGridlineToViewModel(NViewDisplayData viewModelDisplay, int displayIndex, NViewGridLineData gdNew)
        {
            if (ViewModel.GeneralData.PerDesktopGridlinesEnabled)
            {
                // Per-desktop mode touches only the display passed in, which is the one on the
                // selected desktop.
                viewModelDisplay.GridLines.Add(gdNew);
            }
            else
            {
                // Only the caller's display is passed to ApplyNviewGridData afterwards, so the
                // other desktops receive the line in their GridLines but are not re-applied here.
                for (int r = 0; r < ViewModel.Desktops.Collection.Count; r++)
                {
                    ViewModel.Desktops.Collection[r].Displays[displayIndex].GridLines.Add(gdNew);
                }
            }
        }

        /// <summary>
        /// Deletes (removes) all Gridlines attached to the ViewModel
        /// </summary>
        private void DeleteAllGridlines(object sender, RoutedEventArgs e)
        {

            // for each desktop
            foreach (NViewDesktopData desktopRow in ViewModel.Desktops.Collection)

                // for each Display
                foreach (var display in desktopRow.Displays)
                {
                    // Both GridLines and Grids are cleared before re-applying, so the display is
                    // left with no lines and no regions; this runs for every display on every
                    // desktop regardless of the per-desktop setting.
                    display.GridLines.Clear();
                    display.Grids.Clear();
                    // Pushes the now-empty layout for this display before the single save below.
                    ViewModel.ApplyNviewGridData(display);
                }

            // Persist changes
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Resets the selected desktop and display indices when they are out of range
        /// </summary>
        private void ValidateIndices()
        {
            // Only the upper bound is checked; a negative index from the binding is not reset and
            // will throw in the indexer.
            if (SelectedDesktopIndex >= (DataContext as ViewModel).Desktops.Collection.Count)
                SelectedDesktopIndex = 0;

            // Must run after the desktop check, because it indexes Displays on the desktop chosen
            // above; an empty Desktops collection still throws here since index 0 is used.
            if (SelectedDisplayIndex >= (DataContext as ViewModel).Desktops.Collection[SelectedDesktopIndex].Displays.Count)
                SelectedDisplayIndex = 0;
        }

        /// <summary>
        /// Applies the Gridline 2x1 template
        /// </summary>
        private void ApplyGridlineTemplate2x1(object sender, RoutedEventArgs e)
        {
            // Every template handler calls this first so that indexes left over from a different
            // ViewModel or changed display set do not throw when looking up the current display.
            ValidateIndices();

            // get current display data
            var curDisplay = ViewModel.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            // Line coordinates are in the display's own space, from 0 to its width and height, not
            // offset by DisplayRect's position.
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            ViewModel.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // One full-width horizontal line at half height; for a 1920 by 1080 display it runs
            // from (0, 540) to (1920, 540), giving top and bottom halves.
            gdNew.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);
            // Apply runs only after all lines of the template are added, so the regions are built
            // once from the finished set; SaveGrids then persists immediately.
            ViewModel.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline 1x2 template
        /// </summary>
        private void ApplyGridlineTemplate1x2(object sender, RoutedEventArgs e)
        {
            ValidateIndices();

            // get current display data
            var curDisplay = ViewModel.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            ViewModel.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Vertical Line
            var gdNew = new NViewGridLineData();
            // One full-height vertical line at half width; for a 1920 by 1080 display it is x =
            // 960, giving left and right halves.
            gdNew.GridLine = new Line { X1 = displayWidth / 2, X2 = displayWidth / 2, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);
            ViewModel.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline 2x2 template
        /// </summary>
        private void ApplyGridlineTemplate2x2(object sender, RoutedEventArgs e)
        {

            ValidateIndices();

            // get current display data
            var curDisplay = ViewModel.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            ViewModel.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // The two lines cross at the centre; on 1920 by 1080 they are y = 540 and x = 960,
            // giving four quarters.
            gdNew.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Vertical Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = displayWidth / 2, X2 = displayWidth / 2, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);
            ViewModel.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline 3x1 template
        /// </summary>
        private void ApplyGridlineTemplate3x1(object sender, RoutedEventArgs e)
        {

            ValidateIndices();

            // get current display data
            var curDisplay = ViewModel.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            ViewModel.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Vertical Line
            var gdNew = new NViewGridLineData();
            // Two vertical lines at a third and two thirds of the width; on 1920 by 1080 they sit
            // at x = 640 and x = 1280, giving three columns.
            gdNew.GridLine = new Line { X1 = displayWidth / 3, X2 = displayWidth / 3, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Vertical Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = 2 * displayWidth / 3, X2 = 2 * displayWidth / 3, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);
            ViewModel.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline 3x2 template
        /// </summary>
        private void ApplyGridlineTemplate3x2(object sender, RoutedEventArgs e)
        {
            ValidateIndices();

            // get current display data
            var vm = DataContext as ViewModel;
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);


            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // A horizontal half line plus two vertical third lines; on 1920 by 1080 these are y =
            // 540, x = 640 and x = 1280, giving six regions.
            gdNew.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Vertical Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = displayWidth / 3, X2 = displayWidth / 3, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);

            // Add Vertical Line
            var gdNew3 = new NViewGridLineData();
            gdNew3.GridLine = new Line { X1 = 2 * displayWidth / 3, X2 = 2 * displayWidth / 3, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew3);
            vm.ApplyNviewGridData(curDisplay);

            Interop.Nview.SaveGrids();
        }


        /// <summary>
        /// Applies the Gridline 3x3 template
        /// </summary>
        private void ApplyGridlineTemplate3x3(object sender, RoutedEventArgs e)
        {
            ValidateIndices();
            // get current display data
            var vm = DataContext as ViewModel;
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // Two horizontal and two vertical lines at thirds; on 1920 by 1080 the rows split at y
            // = 360 and 720 and the columns at x = 640 and 1280, giving nine regions.
            gdNew.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = displayHeight / 3, Y2 = displayHeight / 3 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Horizontal Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = 2 * displayHeight / 3, Y2 = 2 * displayHeight / 3 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);

            // Add Vertical Line
            var gdNew3 = new NViewGridLineData();
            gdNew3.GridLine = new Line { X1 = displayWidth / 3, X2 = displayWidth / 3, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew3);

            // Add Vertical Line
            var gdNew4 = new NViewGridLineData();
            gdNew4.GridLine = new Line { X1 = 2 * displayWidth / 3, X2 = 2 * displayWidth / 3, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew4);
            vm.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline 4x4 template
        /// </summary>
        private void ApplyGridlineTemplate4x4(object sender, RoutedEventArgs e)
        {

            ValidateIndices();

            // get current display data
            var vm = DataContext as ViewModel;
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // Three horizontal and three vertical lines at quarters; on 1920 by 1080 the rows
            // split at y = 270, 540, 810 and the columns at x = 480, 960, 1440, giving sixteen
            // regions.
            gdNew.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = displayHeight / 4, Y2 = displayHeight / 4 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Horizontal Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);

            // Add Horizontal Line
            var gdNew3 = new NViewGridLineData();
            gdNew3.GridLine = new Line { X1 = 0.0, X2 = displayWidth, Y1 = 3 * displayHeight / 4, Y2 = 3 * displayHeight / 4 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew3);

            // Add Vertical Line
            var gdNew4 = new NViewGridLineData();
            gdNew4.GridLine = new Line { X1 = displayWidth / 4, X2 = displayWidth / 4, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew4);

            // Add Vertical Line
            var gdNew5 = new NViewGridLineData();
            gdNew5.GridLine = new Line { X1 = displayWidth / 2, X2 = displayWidth / 2, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew5);

            // Add Vertical Line
            var gdNew6 = new NViewGridLineData();
            gdNew6.GridLine = new Line { X1 = 3 * displayWidth / 4, X2 = 3 * displayWidth / 4, Y1 = 0.0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew6);
            vm.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline template with the left half split horizontally
        /// </summary>
        private void ApplyGridlineTemplate1x2With2x1Left(object sender, RoutedEventArgs e)
        {

            ValidateIndices();

            // get current display data
            var vm = DataContext as ViewModel;
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);


            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // The horizontal line stops at the vertical divider, so only the left half is split;
            // on 1920 by 1080 it runs from (0, 540) to (960, 540), giving three regions.
            gdNew.GridLine = new Line { X1 = 0, X2 = displayWidth / 2, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Vertical Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = displayWidth / 2, X2 = displayWidth / 2, Y1 = 0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);
            vm.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline template with the right half split horizontally
        /// </summary>
        private void ApplyGridlineTemplate1x2With2x1Right(object sender, RoutedEventArgs e)
        {

            ValidateIndices();

            // get current display data
            var vm = DataContext as ViewModel;
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // The horizontal line starts at the vertical divider, so only the right half is split;
            // on 1920 by 1080 it runs from (960, 540) to (1920, 540).
            gdNew.GridLine = new Line { X1 = displayWidth / 2, X2 = displayWidth, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Vertical Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = displayWidth / 2, X2 = displayWidth / 2, Y1 = 0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);
            vm.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline template with the left third split horizontally
        /// </summary>
        private void ApplyGridlineTemplate1x2With2x1FarLeft(object sender, RoutedEventArgs e)
        {

            ValidateIndices();

            // get current display data
            var vm = DataContext as ViewModel;
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // The horizontal line covers only the left third; on 1920 by 1080 it runs from (0,
            // 540) to (640, 540), with the divider at x = 640.
            gdNew.GridLine = new Line { X1 = 0, X2 = displayWidth / 3, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Vertical Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = displayWidth / 3, X2 = displayWidth / 3, Y1 = 0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);
            vm.ApplyNviewGridData(curDisplay);

            Interop.Nview.SaveGrids();
        }

        /// <summary>
        /// Applies the Gridline template with the right third split horizontally
        /// </summary>
        private void ApplyGridlineTemplate1x2With2x1FarRight(object sender, RoutedEventArgs e)
        {

            ValidateIndices();

            // get current display data
            var vm = DataContext as ViewModel;
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];

            // get display dimensions
            double displayWidth = curDisplay.DisplayRect.Width;
            double displayHeight = curDisplay.DisplayRect.Height;

            //remove old gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);

            // Add Horizontal Line
            var gdNew = new NViewGridLineData();
            // The horizontal line covers only the right third; on 1920 by 1080 it runs from (1280,
            // 540) to (1920, 540), with the divider at x = 1280.
            gdNew.GridLine = new Line { X1 = 2 * displayWidth / 3, X2 = displayWidth, Y1 = displayHeight / 2, Y2 = displayHeight / 2 };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew);

            // Add Vertical Line
            var gdNew2 = new NViewGridLineData();
            gdNew2.GridLine = new Line { X1 = 2 * displayWidth / 3, X2 = 2 * displayWidth / 3, Y1 = 0, Y2 = displayHeight };
            AddGridlineToViewModel(curDisplay, SelectedDisplayIndex, gdNew2);
            vm.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();
        }



        /// <summary>
        /// Applies the Gridline 1x1 template
        /// </summary>
        private void ApplyGridlineTemplate1x1(object sender, RoutedEventArgs e)
        {
            ValidateIndices();

            var vm = DataContext as ViewModel;

            // Get the corresponding display
            var curDisplay = vm.Desktops.Collection[SelectedDesktopIndex].Displays[SelectedDisplayIndex];


            // Remove all Gridlines
            vm.removeGridlines(curDisplay, SelectedDisplayIndex);
            // Removing the lines alone is not enough; applying with none left turns the display
            // back into one region before saving.
            vm.ApplyNviewGridData(curDisplay);
            Interop.Nview.SaveGrids();

        }

        /// <summary>
        /// Scrolls the Ribbonbar to the left
        /// </summary>
        private void ScrollRibbonLeft(object sender, RoutedEventArgs e)
        {
            oRibbonbar.ScrollRibbonLeft();
        }


        /// <summary>
        /// Scrolls the Ribbonbar to the right
        /// </summary>
        private void ScrollRibbonRight(object sender, RoutedEventArgs e)
        {
            oRibbonbar.ScrollRibbonRight();
        }
    }
}
