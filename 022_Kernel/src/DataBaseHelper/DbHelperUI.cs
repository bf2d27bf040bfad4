using System;
using System.Threading;
using System.Threading.Tasks;

namespace Kernel.DataBaseHelper
{
    /// <summary>
    /// A document write that a caller waits on, written from its caller (065 ReportUtil.SaveReportAsync:
    /// a report saved as a file through the runtime's SaveFile). QueryEditMode opens a scope that lets one
    /// such write run at a time in the process; SaveDocument runs the write on the caller's thread (the
    /// report's WPF objects belong to it) and completes when it has run.
    /// </summary>
    public static class DbHelperUI
    {
        private static readonly SemaphoreSlim editing = new SemaphoreSlim(1, 1);

        public static IDisposable QueryEditMode()
        {
            editing.Wait();
            return new EditScope();
        }

        public static Task SaveDocument(Action write)
        {
            write();
            return Task.CompletedTask;
        }

        private sealed class EditScope : IDisposable
        {
            private int disposed;

            public void Dispose()
            {
                if (Interlocked.Exchange(ref disposed, 1) == 0)
                    editing.Release();
            }
        }
    }
}
