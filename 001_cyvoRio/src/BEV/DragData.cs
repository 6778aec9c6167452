using System.Collections.ObjectModel;
using System.Windows;

namespace BEV
{
    /// <summary>
    /// State of a window drag-and-drop (the "myFormat" payload) or of an edge resize in the view.
    /// </summary>
    public class DragData
    {
        public WindowViewModel draggedWindow;
        public Desktop sourceDesktop;
        public ObservableCollection<WindowViewModel> sourceWindowCollection;
        public Rect originalPos;
        public Vector offset;
        public bool ValidDrag;

        // Bits of WindowsControl.ResizeEdge_Left/Right/Top/Bottom; 0 = none.
        public int ResizeEdge;
        public int MinWidth;
        public int MinHeight;
        public bool bUpdateApp;

        // Invisible frame of the dragged window, in pixels.
        public int transparentBorderLeft;
        public int transparentBorderTop;
        public int transparentBorderRight;
        public int transparentBorderBottom;
    }
}
