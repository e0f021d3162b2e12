/*
 * OnlyOnceEvery passes a signal only when more than Ticks simulation ticks have passed since it
 * last fired. Timer forwards every signal and passes its Ticks value to the output's Fire.
 */
using DraveTo;
using Ralrarex.Data;


namespace DraveTo.Scripts
{
    [Node]
    [Category("System")]
    public class OnlyOnceEvery : ScriptNode
    {
        public int Ticks { get; set; }

        private int LastFire = -1;
        public OnlyOnceEvery()
        {
            Ticks = 1;

            AddInput("In", null);
            AddOutput("Out", null);
        }
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            // A value of -1 means it has never fired. With Ticks 1 and a fire at tick 10, tick 11
            // is blocked and tick 12 passes, because 10 + 1 < 12.
            if (LastFire == -1 || LastFire + Ticks < Sim.TickCount)
            {
                LastFire = Sim.TickCount;
                OutputTerminals[0].Fire(Payload);
            }
        }
    }


    [Node]
    [Category("System")]
        public class Timer : ScriptNode
    {
        public int Ticks { get; set; }

        public Timer()
        {
            AddInput("In", null);
            AddOutput("Out", null);
        }
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            OutputTerminals[0].Fire(Payload, Ticks);
        }
    }
}
