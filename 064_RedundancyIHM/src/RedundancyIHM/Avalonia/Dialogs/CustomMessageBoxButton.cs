namespace RedundancyIHM.Avalonia.Dialogs;

/// <summary>
/// The buttons a MessageBoxDialog shows.
/// </summary>
public enum CustomMessageBoxButton
{
    OK,
    OKCancel,
    YesNo,
    YesNoCancel
}
