#nullable disable
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using ConfigSuite.Internationalization;
using Kernel.DataExchange;

namespace Suite.Dialogs
{
  public partial class DataExchangeBrokerDlg : Window, IDisposable, IComponentConnector, IStyleConnector
  {
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
      if (isComponentInitialized)
        return;
      isComponentInitialized = true;
      Application.LoadComponent((object) this, new Uri("/Suite;V5.0.0.0;component/dialogs/dataexchangebrokerdlg.xaml", UriKind.Relative));
    }

    private static string BuildStatusMessage(IReadOnlyList<ConnectionStatusRow> a, int c)
    {
      if (c == 0)
        return StringTable.DataExchangeBroker_StatusNoTargets;
      if (a.Count == 0)
        return string.Format((IFormatProvider) CultureInfo.InvariantCulture, StringTable.DataExchangeBroker_StatusNoDataFormat, (object) c);
      int num1 = a.Count<ConnectionStatusRow>((Func<ConnectionStatusRow, bool>) DelegateCache.Instance.IsConnectedStatus);
      num1 += a.Count<ConnectionStatusRow>((Func<ConnectionStatusRow, bool>) DelegateCache.Instance.IsDegradedStatus);
      double num3 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, double>) DelegateCache.Instance.GetLatencyMetric);
      double num4 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, double>) DelegateCache.Instance.GetErrorRateMetric);
      int num5 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, int>) DelegateCache.Instance.GetRemoteTagCount);
      int num6 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, int>) DelegateCache.Instance.GetReconnectCount);
      long num7 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetTotalBytesRead);
      long num8 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetTotalBytesWritten);
      int num9 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, int>) DelegateCache.Instance.GetPendingCount);
      long num10 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetFailureCount);
      long num11 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetQueueDepth);
      long num12 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetLastSyncTicks);
      long num13 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetUptimeTicks);
      long num14 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetSampleCount);
      long num15 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetTimeoutCount);
      long num16 = a.Sum<ConnectionStatusRow>((Func<ConnectionStatusRow, long>) DelegateCache.Instance.GetRetryCount);
      double num17 = a.Where<ConnectionStatusRow>((Func<ConnectionStatusRow, bool>) DelegateCache.Instance.HasPositiveRate).Select<ConnectionStatusRow, double>((Func<ConnectionStatusRow, double>) DelegateCache.Instance.GetRate).DefaultIfEmpty<double>(0.0).Average();
      return string.Format((IFormatProvider) CultureInfo.InvariantCulture, StringTable.DataExchangeBroker_StatusSummaryFormat, new object[18]
      {
        (object) c,
        (object) a.Count,
        (object) num1,
        (object) num3,
        (object) num4,
        (object) num5,
        (object) num17,
        (object) num6,
        (object) num8,
        (object) num7,
        (object) num9,
        (object) num11,
        (object) num12,
        (object) num10,
        (object) num13,
        (object) num14,
        (object) num15,
        (object) num16
      });
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize((object) this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (this.isBusy2)
        return;
      if (disposing)
      {
        this.StatusTimer?.Stop();
        if (this.StatusTimer != null)
          this.StatusTimer.Tick -= new EventHandler(this.OnRefreshRequested);
        this.PollTimer?.Stop();
        if (this.PollTimer != null)
          this.PollTimer.Tick -= new EventHandler(this.OnTimerTickAsync);
        this.Loaded -= new RoutedEventHandler(this.OnLoadedAsync);
        this.Closing -= new CancelEventHandler(this.OnClosing);
        this.Closed -= new EventHandler(this.OnClosed);
        this.UnhookTextBoxEvents();
        DataExchangeStatusClient.ClearCachedChannels();
      }
      this.isBusy2 = true;
    }
  }
}
