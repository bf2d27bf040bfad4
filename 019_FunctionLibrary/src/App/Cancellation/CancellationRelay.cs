/*
 * Pairs a cancellation token source with a boolean flag.
 */
using System.Threading;

namespace App.Cancellation;

internal class CancellationRelay {
  /// <summary>
  /// Stored as object, so callers must cast it back to CancellationTokenSource before use.
  /// </summary>
  internal object TokenSource;

  internal bool Flag;

  public CancellationRelay(
    CancellationTokenSource tokenSource,
    bool flag) {
    Flag = flag;
    TokenSource = tokenSource;
  }
}
