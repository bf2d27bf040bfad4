namespace IntervalEngines
{
    using ConfigSuite.Internationalization;
    using EventsEditor;
    using EventsEditor.EventKernel;
    using EventsEngine;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal class IntervalEventEngine : AbstractEventEngine
    {
        private Timer timer;
        private CancellationTokenSource cancellationSource;
        private CancellationToken cancellationToken;

        /// <summary>
        /// With t set, the timer is created only after the background wait reaches the next
        /// interval boundary. Otherwise the first tick fires after 100 ms.
        /// </summary>
        public IntervalEventEngine(EventInterval e, EventsDocument o, int s, bool t) : base(e, o, s)
        {
            if (t)
            {
                this.cancellationSource = new CancellationTokenSource();
                this.cancellationToken = this.cancellationSource.Token;
                Task.Run(new Action(this.RunWaitLoop), this.cancellationToken);
            }
            else
            {
                this.timer = new Timer(new TimerCallback(this.OnTimerTick), this, new TimeSpan(0, 0, 0, 0, 100), ((EventInterval) this._ev).IntervalTrigger);
            }
        }

        private void WaitForNextInterval()
        {
            try
            {
                DateTime now = DateTime.Now;
                DateTime next = EvEngine.RuntimeDate;
                // Steps forward from the runtime start date in whole intervals until it reaches
                // the present. Example: start 10:00, interval 15 min, now 10:40 gives 10:45. A
                // zero interval never advances, so the loop runs until cancelled.
                while (next < now)
                {
                    this.cancellationToken.ThrowIfCancellationRequested();
                    TimeSpan interval = ((EventInterval) this._ev).IntervalTrigger;
                    next = next.AddTicks(interval.Ticks);
                }
                // Sleeps in one-second steps so that cancellation is noticed within about a
                // second.
                while (next > now)
                {
                    this.cancellationToken.ThrowIfCancellationRequested();
                    Thread.Sleep(1000);
                    now = DateTime.Now;
                }
                this.timer = new Timer(new TimerCallback(this.OnTimerTick), this, new TimeSpan(0, 0, 0, 0, 100), ((EventInterval) this._ev).IntervalTrigger);
            }
            catch (OperationCanceledException)
            {
                // After cancellation no timer has been created, and StopTimers no longer cancels
                // again.
                this.cancellationSource = null;
            }
        }

        private void OnTimerTick(object e)
        {
            // While the system is read-only, ticks are dropped rather than queued.
            if (!Kernel.Security.PermissionHandler.IsReadOnly())
            {
                base.Execute();
            }
        }

        public EnumEventType EngineEventType()
        {
            return EnumEventType.tInterval;
        }

        /// <summary>
        /// Disposes the timer first, then cancels any pending wait so that it cannot create a new
        /// timer afterwards.
        /// </summary>
        public void StopTimers()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
            if (this.cancellationSource == null)
            {
                return;
            }
            this.cancellationSource.Cancel();
        }

        public override void StopEngine()
        {
            base.StopEngine();
            this.StopTimers();
        }

        private void RunWaitLoop()
        {
            this.WaitForNextInterval();
        }

        public override string ReasonExecuted
        {
            get
            {
                return StringTable.Trigger_Reason_Interval + ((EventInterval) this._ev).IntervalTrigger.ToString();
            }
        }
    }
}
