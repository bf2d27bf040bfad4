/*
 * Ties this engine's life to an external "RunTime" process: each task cycle runs the base work,
 * then checks for that process by name, and if it is gone, asks the server to shut down and stops
 * the engine.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


namespace OpcUa.Engine
{
    internal class OpcUaEngine : Kernel.Engine.AbstractEngine
    {
        public OpcUaEngine() : base(false, false)
        {
        }

        protected override void Starting()
        {
            base.Starting();
        }

        protected override void Stopping()
        {
            base.Stopping();
        }

        public override void ProcessTasks()
        {
            base.ProcessTasks();
            // The check runs on every cycle, so the engine stops within one cycle of the process
            // ending.
            if (!IsRunTimeRunning())
            {
                QuaveTo.GenericServer.ShutDownRequest("");
                Stop();
            }
        }

        public override string EngineName
        {
            get { return "OPCUAEngine"; }
        }
        [SpecialName]
        public bool IsRunTimeRunning()
        {
            // Any count above zero under either name counts as running.
            if (Process.GetProcessesByName("RunTime").Length != 0)
            {
                return true;
            }
            if (Process.GetProcessesByName("RunTime.vshost").Length != 0)
            {
                return true;
            }
            return false;
        }
    }
}
