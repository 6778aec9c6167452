/*
 * Edits a single hotkey command. Setting DataContext to a HotkeyCommand stores it in
 * _HotkeyCommand and reveals the grid row for the parameter its action needs. The keystroke box
 * packs the pressed key and modifiers into a uint and rejects a combination already used in
 * CommandList by any command other than EditHotkeyCommand. Global hotkeys are disabled while the
 * box has focus. OK validates the parameter, then replaces EditHotkeyCommand in CommandList or
 * adds a new entry. The caller must set CommandList, and EditHotkeyCommand when editing, before
 * keystrokes or OK arrive.
 */
namespace cyvoRio
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  /// <summary>
  /// Interaction logic for HotkeyEdit.xaml
  /// </summary>
  public partial class HotkeyEdit : UserControl
  {
    private HotkeyCommand _HotkeyCommand;

    
    public HotkeyEdit()
    {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      Keyboard.Focus(HotkeyKeystrokeTextBox);
    }

    public HotkeyCommand HotkeyCommand
    {
      get => _HotkeyCommand;
      set
      {
        _HotkeyCommand = value; RaisePropertyChanged("HotkeyCommand");
      }
    }

    public HotkeyCommand EditHotkeyCommand
    {
      get;
      set;
    }

    public HotkeyCommandList CommandList
    {
      get;
      set;
    }

    private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Assigns the field directly, so no PropertyChanged is raised for the new context.
      _HotkeyCommand = this.DataContext as HotkeyCommand;

      // Show more tab elements for certain actions
      if (_HotkeyCommand != null)
      {
        if (_HotkeyCommand.action.IsParamApp())
        {
          // Setting a row's Height to Auto sizes it to its content. Rows 3, 4, 6 and 8 belong to
          // the app, monitor, profile and desktop parameters respectively.
          HotkeyDetailsGrid.RowDefinitions[3].Height = GridLength.Auto;
        }
        else if (_HotkeyCommand.action.IsParamMonitor())
        {
          HotkeyDetailsGrid.RowDefinitions[4].Height = GridLength.Auto;
          // Default to the first monitor grid if none is set:
          if ((_HotkeyCommand.uiMonGridID == 0) && (_HotkeyCommand.MonitorGridList.Count > 0))
          {
            _HotkeyCommand.uiMonGridID = _HotkeyCommand.MonitorGridList[0].MonGridID;
          }
        }
        else if (_HotkeyCommand.action.IsParamProfile())
        {
          HotkeyDetailsGrid.RowDefinitions[6].Height = GridLength.Auto;
          // Set default value if missing:
          if ((_HotkeyCommand.szParameter == null) && (_HotkeyCommand.ProfileNameList.Count > 0))
          {
            _HotkeyCommand.szParameter = _HotkeyCommand.ProfileNameList.ElementAt(0);
          }
        } else if (_HotkeyCommand.action.IsParamDesktop()) {
          HotkeyDetailsGrid.RowDefinitions[8].Height = GridLength.Auto;
        }
      }
    }

    // Keyboard capture
    private void HotkeyKeystrokeTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Alt combinations arrive as Key.System, with the real key in SystemKey.
      Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;

      // Allow tab commands to work:
      if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
      {
        return;
      }

      e.Handled = true;

      var item = (sender as TextBlock).DataContext as HotkeyCommand;
      // The virtual key goes in the upper 16 bits and the modifier flags in the lower bits. For
      // example, Ctrl+A is (0x41 << 16) | 2 = 0x00410002.
      uint newHotkey = (((uint)KeyInterop.VirtualKeyFromKey(key)) << 16) | ((uint)Keyboard.Modifiers);

      // Check if hotkey already exists!
      if (this.CommandList.Where(x => x.hotkey == newHotkey && x != this.EditHotkeyCommand).FirstOrDefault() != null)
      {
        // Hot key already exists in list:
        item.hotkeyString = HotkeyCommand.hotkeyToString(key, Keyboard.Modifiers) + " " + Translated_Resources.Properties.intl.HK_Warn2;
        item.hotkey = 0;
        return;
      }

      item.setKey(key);
    }

    private void HotkeyKeystrokeTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      e.Handled = true;
    }

    private void HotkeyKeystrokeTextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      (sender as TextBlock).Focus();
    }

    private void HotkeyKeystrokeTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // Suspends global hotkeys so that pressing an existing combination reaches this box instead
      // of firing its action. LostKeyboardFocus restores them.
      Interop.HotkeyCommand.disableHotkeys();
    }

    private void HotkeyKeystrokeTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      Interop.HotkeyCommand.enableHotkeys();
    }

    private void btnDialogOk_Click(object sender, RoutedEventArgs e)
    {
      // A hotkey of 0 means either nothing was pressed or the last keystroke was a duplicate.
      if (this.HotkeyCommand.hotkey == 0)
      {
        // No hotkey set, show error message:
        MessageBox.Show(Translated_Resources.Properties.intl.HK_Err1, Translated_Resources.Properties.intl.HK_Error, Window.GetWindow(this));
        return;
      }
      else
      {

        bool saveSelection = true;
        // See if special parameters are needed:
        if (this.HotkeyCommand.action.IsParamApp())
        {
          // An invalid application path keeps the dialog open.
          if (Interop.HotkeyCommand.isValidBinary(ApplicationNameSpecificOptionsTextBox.Text))
          {
            this.HotkeyCommand.szParameter = ApplicationNameSpecificOptionsTextBox.Text;
          }
          else
          {
            MessageBox.Show(Translated_Resources.Properties.intl.HK_Err_InvalidBin, Translated_Resources.Properties.intl.HK_Error, Window.GetWindow(this));
            return;
          }
        }
        else if (this.HotkeyCommand.action.IsParamDesktop())
        {
          // With no desktop selected, uiParameter keeps its previous value.
          if (DesktopsComboBox.SelectedItem != null)
          {
            this.HotkeyCommand.uiParameter = (DesktopsComboBox.SelectedItem as Interop.DesktopData).m_hDesktop;
          }
        }
        else if (this.HotkeyCommand.action.IsParamProfile())
        {
          if (ProfilesComboBox.SelectedItem != null)
          {
            this.HotkeyCommand.szParameter = ProfilesComboBox.SelectedItem as string;
          }
          else
          {
            // With no profile selected nothing is saved, yet the dialog still closes below.
            saveSelection = false;
          }
        }

        if (saveSelection)
        {
          // Editing removes the old entry before adding the edited one and then calls apply(). A
          // new command goes through the list's own add method instead.
          if (this.EditHotkeyCommand != null)
          {
            this.CommandList.Remove(this.EditHotkeyCommand);
            this.CommandList.Add(this._HotkeyCommand);
            this._HotkeyCommand.apply();
          }
          else
            this.CommandList.add(this._HotkeyCommand);
        }
      }

      MainWindow.getMainWindow().hideDialog(this);
    }

    private void btnDialogCancel_Click(object sender, RoutedEventArgs e)
    {
      MainWindow.getMainWindow().hideDialog(this);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The chosen file is only validated when OK is pressed.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                ApplicationNameSpecificOptionsTextBox.Text = dlg.FileName;
            }
        }
    }
}
