namespace cyvoRio
{
    /// <summary>
    /// Preset button and icon combinations of MessageBox.
    /// </summary>
    public enum MessageBoxType
    {
        ConfirmationWithYesNo,
        ConfirmationWithYesNoCancel,
        Information,
        Error,
        Warning
    }
}
