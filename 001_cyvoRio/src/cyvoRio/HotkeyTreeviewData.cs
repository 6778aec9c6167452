using System.Collections.ObjectModel;

namespace cyvoRio
{
    /// <summary>
    /// The Hotkey viewmodel data
    /// </summary>
    public class HotkeyTreeviewData
    {
        /// <summary>
        /// Backing field for IsExpanded; setting the same value again returns early and changes
        /// nothing.
        /// </summary>
        private bool _isExpanded;

        /// <summary>
        /// Items starts as an empty collection so a node without children never holds null.
        /// </summary>
        public HotkeyTreeviewData()
        {
            Items = new ObservableCollection<HotkeyTreeviewData>();
        }

        /// <summary>
        /// The title of the Hotkey details preview
        /// </summary>
        public string Title { get; set; }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value == _isExpanded) return;
                _isExpanded = value;
            }
        }


        /// <summary>
        /// A list of Hotkeys
        /// </summary>
        public ObservableCollection<HotkeyTreeviewData> Items { get; set; }
    }
}
