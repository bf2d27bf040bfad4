using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ReportEditor.Utils
{
    /// <summary>
    /// Runs tasks on a fixed number of single-threaded apartment threads, which WPF's document and
    /// window classes need (ReportUtil builds a report off the UI thread with it). Dispose lets the
    /// queued tasks finish and ends the threads.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly BlockingCollection<Task> tasks = new BlockingCollection<Task>();
        private readonly List<Thread> threads;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1)
                throw new ArgumentOutOfRangeException(nameof(numberOfThreads));
            threads = Enumerable.Range(0, numberOfThreads).Select(_ =>
            {
                Thread thread = new Thread(() =>
                {
                    foreach (Task task in tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                });
                thread.IsBackground = true;
                if (OperatingSystem.IsWindows())
                    thread.SetApartmentState(ApartmentState.STA);
                return thread;
            }).ToList();
            threads.ForEach(t => t.Start());
        }

        public override int MaximumConcurrencyLevel => threads.Count;

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        /// <summary>
        /// Inline only on one of this scheduler's threads, which are the STA ones.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return threads.Contains(Thread.CurrentThread) && TryExecuteTask(task);
        }

        public void Dispose()
        {
            if (tasks.IsAddingCompleted)
                return;
            tasks.CompleteAdding();
            foreach (Thread thread in threads)
                thread.Join();
            tasks.Dispose();
        }
    }
}
