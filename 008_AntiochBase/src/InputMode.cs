/*
 * Declares the player actions and an input handler updated each step.
 */
using Ralrarex.Data;
using Conversation;
using DraveTo;

namespace Antioch.Base
{
    public enum Actions
    {
        Jump,
        Use
    }

    public interface InputMode
    {
        void Update(EventBasedInput Input, Simulation Sim);
    }

}
