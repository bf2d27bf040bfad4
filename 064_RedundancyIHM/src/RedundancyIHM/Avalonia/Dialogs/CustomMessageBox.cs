/*
 * Shows a modal message dialog over an owner window and hands back the button choice as a
 * CustomMessageBoxResult. Every Show overload does the same work on the Avalonia UI thread: it
 * builds a MessageBoxDialog from the arguments given, awaits ShowDialog until the dialog closes,
 * then reads GetResult. Only the overload taking defaultResult also centres the dialog on its
 * owner and replaces a None result.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using App.MessageBox;
using System;
using System.Threading.Tasks;

namespace RedundancyIHM.Avalonia.Dialogs;

public static class CustomMessageBox
{
    public static async Task<CustomMessageBoxResult> Show(Window owner, string messageBoxText)
    {
        // The async lambda runs on the UI thread, and the returned task completes only after the
        // inner task does, so callers on any thread await the dialog closing, not just its
        // opening.
        var res = await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync<CustomMessageBoxResult>(async () => {
            var msg = new MessageBoxDialog(messageBoxText);
            // GetResult is read only after this await, so it reflects the finished dialog.
            await msg.ShowDialog(owner);
            return msg.GetResult();
        });
        return res;
    }

    public static async Task<CustomMessageBoxResult> Show(Window owner, string messageBoxText, string caption)
    {
        var res = await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync<CustomMessageBoxResult>(async () => {
            var msg = new MessageBoxDialog(messageBoxText, caption);
            await msg.ShowDialog(owner);
            return msg.GetResult();
        });
        return res;
    }

    public static async Task<CustomMessageBoxResult> Show(Window owner, string messageBoxText, string caption, CustomMessageBoxButton button)
    {
        var res = await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync<CustomMessageBoxResult>(async () => {
            var msg = new MessageBoxDialog(messageBoxText, caption, button);
            await msg.ShowDialog(owner);
            return msg.GetResult();
        });
        return res;
    }

    public static async Task<CustomMessageBoxResult> Show(Window owner, string messageBoxText, string caption, CustomMessageBoxButton button, CustomMessageBoxImage icon)
    {
        var res = await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync<CustomMessageBoxResult>(async () => {
            var msg = new MessageBoxDialog(messageBoxText, caption, button, icon);
            await msg.ShowDialog(owner);
            return msg.GetResult();
        });
        return res;
    }

    public static async Task<CustomMessageBoxResult> Show(Window owner, string messageBoxText, string caption, CustomMessageBoxButton button, CustomMessageBoxImage icon, CustomMessageBoxResult defaultResult)
    {
        var res = await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync<CustomMessageBoxResult>(async () => {
            var msg = new MessageBoxDialog(messageBoxText, caption, button, icon);
            // The other overloads leave WindowStartupLocation at the dialog's own setting.
            msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            await msg.ShowDialog(owner);
            // A None result is swapped for defaultResult, while any other result passes through
            // unchanged.
            return msg.GetResult() == CustomMessageBoxResult.None ? defaultResult : msg.GetResult();
        });
        return res;
    }
}
