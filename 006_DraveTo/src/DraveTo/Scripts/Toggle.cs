/*
 * Toggle routes each signal on In to IfOn or IfOff according to its current state, which starts On
 * and flips on every Toggle signal.
 */
using DraveTo;
using Ralrarex.Data;


namespace DraveTo.Scripts
{
    [Node]
    [Category("System")]
    public class Toggle : ScriptNode
    {
        public enum States { On, Off}
        public States State { get; set; }

        public Toggle()
        {
            AddInput("In", null);
            AddInput("Toggle", null);
            AddOutput("IfOn", null);
            AddOutput("IfOff", null);

            State = States.On;
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
               // Input 0 is In and input 1 is Toggle; any other ID does nothing. Toggling fires no
               // output, so starting from On, a Toggle signal followed by an In signal goes out on
               // IfOff.
               switch(InputID)
               {
                default:
                   return;

                   case 1:
                   {
                       if (State == States.Off) State = States.On;
                       else State = States.Off;
                       break;
                   }

                   case 0:
                   {
                       if (State == States.On)
                           OutputTerminals[0].Fire(Payload);
                       else
                           OutputTerminals[1].Fire(Payload);
                       break;
                   }
               }
        }
        
    }
}
