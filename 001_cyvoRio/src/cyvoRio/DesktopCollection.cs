using System.Collections.ObjectModel;

namespace cyvoRio
{
    /// <summary>
    /// The desktops of the explorer and grids pages. Collection is created once and only ever
    /// reloaded in place, since pages subscribe to it.
    /// </summary>
    public class DesktopCollection
    {
        public ObservableCollection<NViewDesktopData> Collection { get; private set; }

        public DesktopCollection()
        {
            Collection = new ObservableCollection<NViewDesktopData>();
        }
    }
}
