/*
 * A script node that forwards its input payload to its one output, dropping any input that arrives
 * too soon after the last forward.
 */
using Ralrarex.Data;

namespace DraveTo.Scripts
{
    [Node]
    [Category("System")]
    public class Delay : ScriptNode
    {
        // Minimum number of ticks that must pass between two outputs.
        public int Ticks { get; set; }

        private int LastFire = -1;

        public Delay()
        {
            Ticks = 1;

            AddInput("In", null);
            AddOutput("Out", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            // Fires only when the tick count exceeds LastFire + Ticks: with Ticks 1 and a fire at
            // tick 10, tick 11 is dropped and tick 12 passes.
            if (LastFire == -1 || LastFire + Ticks < Sim.TickCount)
            {
                LastFire = Sim.TickCount;

                OutputTerminals[0].Fire(Payload);
            }
        }
    }
}
