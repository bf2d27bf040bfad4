using System;
using System.Collections.Generic;
using System.Threading;

namespace Kernel.Helpers
{
    /// <summary>
    /// Runs one work method on several threads at once, one thread a parameter: CreateThread queues a
    /// thread with its parameter, Start starts them all, Join waits for all of them. Used to send or
    /// read tag properties in parallel batches.
    /// </summary>
    public class ThreadingManager : IDisposable
    {
        private readonly ParameterizedThreadStart m_Work;
        private readonly string m_Name;
        private readonly List<KeyValuePair<Thread, object>> m_Threads = new List<KeyValuePair<Thread, object>>();

        public ThreadingManager(ParameterizedThreadStart work, string name)
        {
            m_Work = work;
            m_Name = name;
        }

        public void CreateThread(ApartmentState apartmentState, ThreadPriority priority, object parameter)
        {
            Thread thread = new Thread(m_Work);
            thread.Name = m_Name;
            thread.IsBackground = true;
            thread.Priority = priority;
            // Apartments exist on Windows only; elsewhere the thread keeps the default.
            if (OperatingSystem.IsWindows())
                thread.SetApartmentState(apartmentState);

            m_Threads.Add(new KeyValuePair<Thread, object>(thread, parameter));
        }

        public void Start()
        {
            foreach (KeyValuePair<Thread, object> item in m_Threads)
                item.Key.Start(item.Value);
        }

        public void Join()
        {
            foreach (KeyValuePair<Thread, object> item in m_Threads)
            {
                if (item.Key.ThreadState != ThreadState.Unstarted)
                    item.Key.Join();
            }
        }

        public void Dispose()
        {
            m_Threads.Clear();
        }
    }
}
