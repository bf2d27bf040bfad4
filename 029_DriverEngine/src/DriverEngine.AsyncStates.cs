/*
 * Reads tags through the engine and runs the auto-read update off the calling thread.
 * ConnectContext and ElementContext each await ReadTagAsync with a tag, a payload, the engine info
 * and the active flag, passing false last. ElementContext reaches the engine through its
 * ConnectContext. AutoReadStateMachine runs AutoReadUpdater.UpdateAutoReadItems on the thread pool
 * and completes its builder once that finishes.
 */
using DriverEditor;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        private sealed class ConnectContext
        {
            public ITag Tag;
            public DriverEngine.ContextHolder Driver;

            internal async Task ConnectAsync()
            {
                await Driver.context.engine.ReadTagAsync(Tag, Driver.payload,
                    Driver.context.engine.engineInfo,
                    Driver.context.isActive, false);
            }
        }

        private sealed class ElementContext
        {
            public ITag Tag;
            public object Payload;
            public DriverEngine.ConnectContext Context;

            /// <summary>
            /// Uses its own Payload rather than Driver.payload, but takes the engine, info and
            /// active flag through Context.Driver, so Context and its Driver must be set first.
            /// </summary>
            internal async Task RunAsync()
            {
                await Context.Driver.context.engine.ReadTagAsync(Tag, Payload,
                    Context.Driver.context.engine.engineInfo,
                    Context.Driver.context.isActive, false);
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct AutoReadStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Zero means resuming after the pooled update was awaited, and -2 means finished. Any
            /// other value starts the update.
            /// </summary>
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public DriverEngine Engine;
            public DriverDocument doc;
            private TaskAwaiter Awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                try
                {
                    TaskAwaiter awaiter;
                    if (state != 0)
                    {
                        // The updater gets its own copies of the engine and document references,
                        // so the pooled work does not read this struct.
                        DriverEngine.AutoReadUpdater updater = new DriverEngine.AutoReadUpdater();
                        updater.engine = Engine;
                        updater.document = doc;
                        awaiter = Task.Run(new Action(updater.UpdateAutoReadItems)).GetAwaiter();
                        // If the update is still running, state 0 and the awaiter are stored and
                        // the builder resumes this method later, which then takes the else branch.
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            Awaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        // Clears the saved awaiter so the finished task is not kept alive.
                        Awaiter = default(TaskAwaiter);
                        State = -1;
                    }
                    // Rethrows any exception from UpdateAutoReadItems, which the catch turns into
                    // a faulted task.
                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private partial struct ReconnectOperation : IAsyncStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public DriverEngine Engine;
            public DriverDocument doc;
            public bool tryReconnect;
            public bool isAutoReadEnabledChanged;
            private TaskAwaiter Awaiter;
        }
    }
}
