namespace BEV
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Input;    


#pragma warning disable 1591

    /// <summary>
    /// EditableTextBlock
    /// </summary>
    public partial class EditableTextBlock : UserControl, IComponentConnector, IStyleConnector
    {      

        /// <summary>
        /// Two-way by default, so committed edits reach the bound source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                typeof(string),
                typeof(EditableTextBlock),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Drives the DataTrigger that swaps the TextBlock for a TextBox.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(false));

        //varaiable track partial edit and stores it in case we need it 
        string editedText;
        
        


        //THis is the main class (or object) when user wants to edit.
        //we used textbox here - anything thats editable, Can be a Gridbox or any other windows control(but not FORM control)
        //we can change what control to use from xml markup as well
        public EditableTextBlock()
        {
            InitializeComponent();

            // Lets the control take focus without drawing a focus rectangle.
            Focusable = true;
            FocusVisualStyle = null;
        }

        public string Text
        {
            get {
                return (string)GetValue(TextProperty); }
            set {
                SetValue(TextProperty, value);
            }
        }

        public bool IsInEditMode
        {
            get
            {
                return (bool)GetValue(IsInEditModeProperty);
            }
            set
            {
                SetValue(IsInEditModeProperty, value);
            }
        }
        
        //this is the handler when TextBox got loaded in memory!
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox __textbox = sender as TextBox;
                // Runs each time edit mode creates the TextBox. It reseeds editedText, so a
                // cancelled earlier edit is not carried over.
                __textbox.Text = Text;
                //textbox text  = current text
                //text although being the real one keeps updating until User clicks enter or outSid window
                //that's why text is textBox current state text - textbox before only used editable text  
                editedText = Text ?? "";
                
                // Handle text selection
                __textbox.Focus();
                // Selecting everything lets typing replace the old name.
                __textbox.SelectAll();
            }
        }

        //this handle when changin textBOx scroll(when exceed size)
        private void TextBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //mark this event handled and do nothing - avoid scrolling
            e.Handled = true;
        }


        //this method is called when Editor gets close(by default)
        //this method trim extra whitepsace and saves the final string
        private void UpdateText()
        {
            //to avoid double prrssing Entere update when there 's something 
            //TrimEnd-Remove all whitespace at the end of the str after a user edited and handle a lot of an exception that "" is assigned to the desktop name
            string trimmedtext = editedText.TrimEnd();
            // Trailing whitespace is trimmed, and leading whitespace is kept. "Work  " commits
            // "Work". Empty or whitespace-only input never replaces Text, and unchanged text is
            // not written back.
            if (trimmedtext.Length > 0 && trimmedtext != Text)
            {
                editedText = Text = trimmedtext;
            }          
        }


        //if lost focush while inside textbx >when textbox loses input focus after user clicks from textbox into another whitespace example are inside(outside control)
        //After an editable TextBox loses input focus, switch to the UI display mode.
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsInEditMode)
            {
                // The flag is cleared before committing. A LostFocus raised as the TextBox is torn
                // down after Enter then skips a second commit.
                IsInEditMode = false;
                UpdateText();
            }
        }

        //when user has pressed a non-system key.
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox __textbox = sender as TextBox;
                // The text is captured on every key release, including Return, so UpdateText sees
                // the final input.
                editedText = __textbox.Text;

                if (e.Key == Key.Return)
                {
                    if (IsInEditMode)
                    {
                        IsInEditMode = false;
                        UpdateText();
                    }
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Escape)
                {
                    // editedText is not committed. LostFocus then finds edit mode off and does
                    // nothing.
                    IsInEditMode = false;
                    // No need to update text - old value is restored
                    e.Handled = true;
                }
            }
        }

        //When the left mouse button is pressed over the TextBlock element, we switch to the edit mode and show a TextBox.
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsInEditMode = true;
            // Marked handled so ancestors don't also process the press.
            e.Handled = true;
        }
    }
}
