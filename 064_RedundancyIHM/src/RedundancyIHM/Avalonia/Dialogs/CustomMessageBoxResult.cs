namespace RedundancyIHM.Avalonia.Dialogs;

/// <summary>
/// The choice a MessageBoxDialog hands back; None when the box closed without a button.
/// </summary>
public enum CustomMessageBoxResult
{
    None,
    OK,
    Cancel,
    Yes,
    No
}
