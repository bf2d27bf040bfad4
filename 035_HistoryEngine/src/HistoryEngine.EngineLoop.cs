/*
 * Runs the engine's background cycle: each pass handles events, then tasks, then sleeps out the
 * rest of a 100 ms period; cancellation ends the loop at any check.
 */
using Kernel.Engine;
using System.Diagnostics;
using System.Threading;

namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        private sealed partial class EngineLoop
        {
            internal void Run()
            {
                Stopwatch sw;
                int sleeplen;
                sw = Stopwatch.StartNew();
                while (true)
                {
                    engine.ProcessEvents();
                    if (cancellationSource.IsCancellationRequested)
                    {
                        return;
                    }
                    engine.ProcessTasks();
                    if (cancellationSource.IsCancellationRequested)
                    {
                        return;
                    }
                    // A 30 ms pass leaves a 70 ms wait; a pass of 100 ms or more starts the next
                    // at once.
                    sleeplen = 100 - (int)sw.ElapsedMilliseconds;
                    if (sleeplen > 0)
                    {
                        CancellationToken cancellationToken = cancellationSource.Token;
                        // Returns true once cancelled, so shutdown cuts the wait short.
                        if (cancellationToken.WaitHandle.WaitOne(sleeplen))
                        {
                            return;
                        }
                    }
                    sw.Restart();
                }
            }
        }
    }
}
