using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace cyvoRio
{
    /// <summary>
    /// An application entry of a desktop, display or profile. Only AppParameters raises
    /// PropertyChanged.
    /// </summary>
    public class WindowData : INotifyPropertyChanged
    {
        private string _AppParameters;

        public string AppName { get; set; }
        public ImageSource AppIconBitmap { get; set; }
        public string ExclusiveAppName { get; set; }
        public string ProfileName { get; set; }
        public uint AppWindowStateFlags { get; set; }

        public string AppParameters
        {
            get { return _AppParameters; }
            set
            {
                if (value != _AppParameters)
                {
                    _AppParameters = value;
                    OnPropertyChanged("AppParameters");
                }
            }
        }

        public static string getExeFromCmdLine(string cmdLine)
        {
            string parameters;
            return splitCmdLine(cmdLine, out parameters);
        }

        public static string getParamsFromCmdLine(string cmdLine)
        {
            string parameters;
            splitCmdLine(cmdLine, out parameters);
            return parameters;
        }

        /// <summary>
        /// Returns the program path ("" for none) and the trimmed rest of the line. A quoted path
        /// ends at the next quote (or the end). An unquoted one ends after the first ".exe"
        /// followed by white space or the end, else at the first white space.
        /// </summary>
        private static string splitCmdLine(string cmdLine, out string parameters)
        {
            parameters = String.Empty;
            if (String.IsNullOrWhiteSpace(cmdLine))
            {
                return String.Empty;
            }

            string cmd = cmdLine.TrimStart();
            string exe;
            int end;
            if (cmd[0] == '"')
            {
                int close = cmd.IndexOf('"', 1);
                if (close < 0)
                {
                    close = cmd.Length;
                }
                exe = cmd.Substring(1, close - 1);
                end = Math.Min(close + 1, cmd.Length);
            }
            else
            {
                end = -1;
                int ext = cmd.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                while (ext >= 0)
                {
                    int after = ext + 4;
                    if (after == cmd.Length || Char.IsWhiteSpace(cmd[after]))
                    {
                        end = after;
                        break;
                    }
                    ext = cmd.IndexOf(".exe", ext + 1, StringComparison.OrdinalIgnoreCase);
                }
                if (end < 0)
                {
                    end = 0;
                    while (end < cmd.Length && !Char.IsWhiteSpace(cmd[end]))
                    {
                        end++;
                    }
                }
                exe = cmd.Substring(0, end);
            }
            parameters = cmd.Substring(end).Trim();
            return exe;
        }

        /// <summary>
        /// Sets AppIconBitmap to the associated icon of exePath, or of appName when that is the
        /// existing file. Leaves it unchanged when neither exists.
        /// </summary>
        public void extractIconFromExe(string exePath, string appName, string modernAppPath)
        {
            string file = File.Exists(exePath) ? exePath : (File.Exists(appName) ? appName : null);
            if (file == null)
            {
                return;
            }
            using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(file))
            {
                BitmapSource bitmap = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                bitmap.Freeze();
                AppIconBitmap = bitmap;
            }
        }

        /// <summary>
        /// AppName becomes the file description of exePath, else appName, else the file name of
        /// exePath. It is never null.
        /// </summary>
        public void extractAppNameFromExe(string exePath, string appName, string modernAppPath)
        {
            string name = null;
            if (File.Exists(exePath))
            {
                name = FileVersionInfo.GetVersionInfo(exePath).FileDescription;
            }
            if (String.IsNullOrEmpty(name))
            {
                name = appName;
            }
            if (String.IsNullOrEmpty(name))
            {
                name = Path.GetFileName(exePath ?? String.Empty);
            }
            AppName = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
