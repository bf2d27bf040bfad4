/*
 * Part of a WPF dialog that publishes property changes and copies edited connection and path
 * fields into its settings object. Each TextBox or PasswordBox change is routed through
 * OnSettingFieldChanged, matched by control name. A changed value updates the setting and raises
 * isClosePending. Host or port changes also drop the cached clients that depend on them. The
 * PropertyChanged accessors update the shared propertyChanged delegate without a lock.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Dialogs;

public partial class RemoteToolsDialog : System.Windows.Window, IDisposable, System.Windows.Markup.IComponentConnector {
  public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged {
    add {
      System.ComponentModel.PropertyChangedEventHandler? current = propertyChanged;
      System.ComponentModel.PropertyChangedEventHandler? previous;
      // Compare-and-swap retry: if another thread replaced propertyChanged after it was read,
      // CompareExchange returns that newer value and the combine is redone on it, so no concurrent
      // subscription is lost.
      do {
        previous = current;
        System.ComponentModel.PropertyChangedEventHandler? combined = (System.ComponentModel.PropertyChangedEventHandler?)Delegate.Combine(previous, value);
        current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, previous);
      } while (current != previous);
    }
    remove {
      System.ComponentModel.PropertyChangedEventHandler? current = propertyChanged;
      System.ComponentModel.PropertyChangedEventHandler? previous;
      // Same retry loop as add; removing a handler that is not subscribed leaves the delegate
      // unchanged and the loop exits on the first pass.
      do {
        previous = current;
        System.ComponentModel.PropertyChangedEventHandler? reduced = (System.ComponentModel.PropertyChangedEventHandler?)Delegate.Remove(previous, value);
        current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, reduced, previous);
      } while (current != previous);
    }
  }

  private void RaisePropertyChanged(params string[] propertyNames) {
    // Reading the field into a local once means a concurrent unsubscribe cannot null it between
    // the check and the calls.
    System.ComponentModel.PropertyChangedEventHandler? handler = propertyChanged;
    if (handler == null) {
      return;
    }
    // One event per name, in argument order; an empty call raises nothing.
    foreach (string propertyName in propertyNames) {
      handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  private void OnSettingFieldChanged(object? sender, RoutedEventArgs e) {
    // TextBox senders are handled and returned from here; any other sender falls through to the
    // PasswordBox check below.
    TextBox? textBox = sender as TextBox;
    if (textBox != null) {
      string name = textBox.Name;
      if (name == null) {
        return;
      }
      switch (name) {
        case "tbHostIp":
          // Comparing first means leaving a field unedited neither tears down clients nor sets
          // isClosePending.
          if (settings.TargetHost != textBox.Text) {
            // A new host invalidates both the remote-tools client and the master listener, so both
            // are released and cleared for later recreation.
            remoteToolsClient?.Dispose();
            remoteToolsClient = null;
            masterListenerClient?.Close();
            masterListenerClient = null;
            settings.TargetHost = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbHostPort":
          if (settings.TargetPort != textBox.Text) {
            // Only the remote-tools client depends on this port, so the master listener is kept.
            remoteToolsClient?.Dispose();
            remoteToolsClient = null;
            settings.TargetPort = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbHostUser":
          if (settings.TargetUser != textBox.Text) {
            settings.TargetUser = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbLogsPath":
          if (settings.InstallLogPath != textBox.Text) {
            settings.InstallLogPath = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbUploadLocalProjectPath":
          if (settings.UploadLocalPath != textBox.Text) {
            settings.UploadLocalPath = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbUploadTargetProjectPath":
          if (settings.UploadTargetPath != textBox.Text) {
            settings.UploadTargetPath = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbSendFilesPath":
          if (settings.UploadSendFilesPath != textBox.Text) {
            settings.UploadSendFilesPath = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbDownloadTargetProjectPath":
          if (settings.DownloadTargetPath != textBox.Text) {
            settings.DownloadTargetPath = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbDownloadLocalProjectPath":
          if (settings.DownloadLocalPath != textBox.Text) {
            settings.DownloadLocalPath = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbGetFilesPath":
          if (settings.DownloadGetFilesPath != textBox.Text) {
            settings.DownloadGetFilesPath = textBox.Text;
            isClosePending = true;
          }
          return;
        case "tbRedundancyTargetPort":
          // The listener is rebuilt only if one is already open; no settings field is assigned for
          // this box.
          if (masterListenerClient != null) {
            masterListenerClient.Close();
            masterListenerClient = null;
            OpenRedundancyClient();
          }
          return;
        // Names not matched above are ignored.
        default:
          return;
      }
    }
    PasswordBox? passwordBox = sender as PasswordBox;
    if (passwordBox == null) {
      return;
    }
    if (passwordBox.Name == "pbPasswordUser") {
      // Only the box named pbPasswordUser is handled, stored like the text fields when its value
      // differs.
      if (passwordBox.Password != settings.TargetPassword) {
        settings.TargetPassword = passwordBox.Password;
        isClosePending = true;
      }
    }
  }
}
