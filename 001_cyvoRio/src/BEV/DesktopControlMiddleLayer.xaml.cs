/*
 * Code-behind for the middle overlay; it only loads its XAML, and DesktopControl creates it and
 * sets its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace BEV
{
    /// <summary>
    /// Interaction logic for DesktopControlMiddleLayer.xaml
    /// </summary>
    public partial class DesktopControlMiddleLayer : UserControl
    {
        public DesktopControlMiddleLayer()
        {
            InitializeComponent();
        }
    }
}
