/*
 * Starts a driver connection for a document without blocking the caller. ConnectDriverAsync fills
 * a ReconnectOperation state machine and starts it through an AsyncTaskMethodBuilder, then returns
 * that builder's Task. The state machine passes the document and both flags to a DriverConnectJob
 * and queues job.Run on the thread pool with Task.Run. It then waits for that task. The returned
 * Task completes when the job returns, or faults with whatever the job threw, because GetResult
 * rethrows it into the catch.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DriverEditor;
using Kernel.Engine;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// Connects the document's driver on a pool thread (ConnectDriver): the state machine
        /// ReconnectOperation runs a DriverConnectJob, which calls ConnectDriverSync.
        /// </summary>
        private Task ConnectDriverAsync(DriverDocument doc, bool tryReconnect, bool isAutoReadEnabledChanged)
        {
            ReconnectOperation operation = new ReconnectOperation();
            // The builder must exist before Start, because Start runs the first MoveNext at once
            // and that call already reports through Builder.
            operation.Builder = AsyncTaskMethodBuilder.Create();
            operation.Engine = this;
            operation.doc = doc;
            operation.tryReconnect = tryReconnect;
            operation.isAutoReadEnabledChanged = isAutoReadEnabledChanged;
            // -1 sends the first MoveNext into the branch that creates and queues the job; only
            // state 0 resumes an await.
            operation.State = -1;
            operation.Builder.Start(ref operation);
            return operation.Builder.Task;
        }

        private sealed partial class DriverConnectJob
        {
            public DriverEngine engine;
            public DriverDocument document;
            public bool useSecure;
            public bool retryOnFail;
        }

        private partial struct ReconnectOperation
        {
            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                try
                {
                    TaskAwaiter awaiter;
                    if (state != 0)
                    {
                        DriverConnectJob job = new DriverConnectJob();
                        job.engine = Engine;
                        job.document = doc;
                        // The two flags reach the job under these field names: tryReconnect as
                        // useSecure, isAutoReadEnabledChanged as retryOnFail.
                        job.useSecure = tryReconnect;
                        job.retryOnFail = isAutoReadEnabledChanged;
                        awaiter = Task.Run(new Action(job.Run)).GetAwaiter();
                        // If the pooled task has already finished, the machine does not suspend
                        // and goes straight to GetResult in the same call.
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            Awaiter = awaiter;
                            // State and awaiter are stored before registering, so the continuation
                            // re-enters MoveNext in state 0; on this first suspension the builder
                            // boxes the struct, which is why SetStateMachine forwards to it.
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        Awaiter = default(TaskAwaiter);
                        State = -1;
                    }
                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                // -2 is set on both exits, so the machine counts as finished whether the job
                // succeeded or threw.
                State = -2;
                Builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
