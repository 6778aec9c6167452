/*
 * Describes one monitor inside a Desktop: its bounds, work area, grids and the windows assigned to
 * it. Desktop.updatePerDisplayWindowList fills _windows and sorts it with zSort.
 * buildSortedWindowList then copies it, back to front and without taskbars, into the observable
 * Windows list. showWindowList decides whether the per-monitor window list is shown, from the
 * window count and the monitor's scaled size.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace BEV
{
    public class Display : INotifyPropertyChanged
    {
        private GridCollection m_Grids;

        public string Name { get; set; }
        public uint DisplayIdx { get; set; }
        public uint MonGridId { get; set; }       
        public Rect Rectangle { get; set; }
        public Rect WorkRectangle { get; set; }
        public Desktop ParentDesktop { get; set; }

        /// <summary>
        /// Working list filled and sorted by Desktop. It is kept separate from the bound Windows
        /// collection so sorting does not raise a collection change for each move.
        /// </summary>
        public List<WindowViewModel> _windows = new List<WindowViewModel>();
        ObservableCollection<WindowViewModel> windowsCollection = new ObservableCollection<WindowViewModel>();

        public ObservableCollection<WindowViewModel> Windows
        {
            get { return windowsCollection; }
        }

        public string Wallpaper { get; set; }

        public GridCollection Grids
        {
            get
            {
                return m_Grids;
            }
            set
            {
                m_Grids = value;
            }
        }

        /// <summary>
        /// Orders windows by left edge, then top edge, then Z, all ascending. It returns 0 only
        /// when all three are equal.
        /// </summary>
        public static int xSort(WindowViewModel first, WindowViewModel second)
        {
            if( first.actualRect.X > second.actualRect.X)
            {
                return 1;
            }
            if( first.actualRect.X < second.actualRect.X)
            {
                return -1;
            }
            if( first.actualRect.Y > second.actualRect.Y)
            {
                return 1;
            }
            if( first.actualRect.Y < second.actualRect.Y)
            {
                return -1;
            }
            if( first.Z > second.Z)
            {
                return 1;
            }
            if( first.Z < second.Z)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Orders minimized windows first, then ascending Z. Equal entries return 0.
        /// </summary>
        public static int zSort(WindowViewModel first, WindowViewModel second)
        {
            // minimized windows go in the back
            if( !first.IsMinimized && second.IsMinimized)
            {
                return 1;
            }
            if( first.IsMinimized && !second.IsMinimized)
            {
                return -1;
            }

            // the rest is z-order sorting
            if( first.Z > second.Z)
            {
                return 1;
            }
            if( first.Z < second.Z)
            {
                return -1;
            }
            return 0;
        }

        // per-monitor window listing
        public Visibility WindowListVisibility { get; set; }

        public void showWindowList(bool bShow)
        {
            if( !bShow)
            {
                WindowListVisibility = Visibility.Hidden;
            }
            else if( 0 == windowsCollection.Count || (1 == windowsCollection.Count && !windowsCollection[0].IsMinimized))
            {
                WindowListVisibility = Visibility.Hidden;
            }
            else
            {
                // Example: a 1920x1080 monitor at Scale 0.02 draws as 38.4x21.6. The height is
                // below 22.6, so the list stays hidden.
                double actualMonitorWidth = Rectangle.Width * BEVModel.Instance.Scale;
                double actualMonitorHeight = Rectangle.Height * BEVModel.Instance.Scale;

                if( actualMonitorWidth < 22.6 || actualMonitorHeight < 22.6)
                {
                    WindowListVisibility = Visibility.Hidden;
                }
                else
                {
                    WindowListVisibility = Visibility.Visible;
                }
            }
            OnPropertyChanged("WindowListVisibility");
        }

        /// <summary>
        /// Relies on the caller having cleared windowsCollection first, because this method only
        /// appends. The highest Z ends up first and minimized windows end up last. The call to
        /// showWindowList afterwards recomputes visibility from the new count.
        /// </summary>
        public void buildSortedWindowList()
        {
            // add the windows in reverse order since the are sorted from front to back, using sorting as a stack gives us the draw order
            for (int i = _windows.Count - 1; i >= 0; i--)
            {
                WindowViewModel win = _windows[i];

                if( win.IsTaskbar)
                {
                    continue;
                }

                windowsCollection.Add(win);
            }
            showWindowList(true);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }

        }
        #endregion
    }
}
