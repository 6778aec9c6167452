// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// Identify: the names of the displays and grid cells shown over them for a few seconds.

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Interop
{
    public partial class Nview
    {
        /// <summary>
        /// Shows each entry that getMonitorNames lists (the displays; with showGrids also their
        /// grid cells) as its name in a borderless topmost window over it, closed after 3 seconds.
        /// </summary>
        public static void showMonGridIDOverlay(bool showGrids)
        {
            if (!Engine.HasWindows)
            {
                return;
            }
            List<MonGridData> entries = new List<MonGridData>();
            getMonitorNames(entries);
            EngineDesktop desktop = Engine.FindDesktop(Engine.ActiveDesktop);
            List<Form> windows = new List<Form>();
            foreach (MonGridData entry in entries)
            {
                int displayIdx = (int)(entry.MonGridID >> 16) - 1;
                System.Windows.Rect display = Engine.Displays[displayIdx].Rect;
                System.Windows.Rect over = display;
                if ((entry.MonGridID & 0xFFFF) != 0xFFFF)
                {
                    if (!showGrids)
                    {
                        continue;
                    }
                    over = Engine.Cells(desktop, displayIdx).Find(c => c.MonGridId == entry.MonGridID).Rect;
                    over.Offset(display.X, display.Y);
                }
                windows.Add(new IdentifyWindow(entry.MonGridName, over));
            }
            Timer timer = new Timer { Interval = 3000 };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                windows.ForEach(w => w.Close());
            };
            timer.Start();
        }

        private class IdentifyWindow : Form
        {
            public IdentifyWindow(string name, System.Windows.Rect over)
            {
                FormBorderStyle = FormBorderStyle.None;
                TopMost = true;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                BackColor = Color.Black;
                Bounds = new Rectangle((int)(over.X + over.Width / 2) - 160, (int)(over.Y + over.Height / 2) - 60, 320, 120);
                Controls.Add(new Label
                {
                    Text = name,
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter,
                    ForeColor = Color.White,
                    Font = new Font(FontFamily.GenericSansSerif, 28)
                });
                Show();
            }

            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }
        }
    }
}
