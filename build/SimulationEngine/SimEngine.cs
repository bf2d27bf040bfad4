// Stand-in for the runtime's simulation engine, of which the repository holds only the name: the runtime counts
// it among the communication engines held back on standby (004 App.StandByAndEngines.cs, 047 RunTimeManager.3.cs, type tests) and
// AbstractEngine.Pause pauses "Simulation". No part holds simulation documents or the engine's logic, so it
// simulates nothing; run Passive, it only starts and stops.
using Kernel.Engine;

namespace SimulationEngine
{
    public class SimEngine : AbstractEngine
    {
        public override string EngineName
        {
            get { return "Simulation"; }
        }
    }
}
