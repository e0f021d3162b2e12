/*
 * Defines a player state that is entered, left and updated through its state machine.
 */
using Microsoft.Xna.Framework.Input;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Math;
using Microsoft.Xna.Framework;

namespace Antioch.Base.PlayerStates
{
    interface IState
    {
        void Enter(StateMachine Machine);
        void Leave(StateMachine Machine);
        void Update(StateMachine Machine);
    }
}
