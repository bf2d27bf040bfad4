namespace RedundancyIHM.Avalonia.Dialogs;

/// <summary>
/// The icon a MessageBoxDialog is asked to show.
/// </summary>
public enum CustomMessageBoxImage
{
    None,
    Warning
}
