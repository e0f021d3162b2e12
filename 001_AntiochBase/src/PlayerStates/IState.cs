/*
 * Contract for player states: StateMachine calls Leave and Enter when switching states, and Update
 * once per tick.
 */
namespace Antioch.Base.PlayerStates
{
    interface IState
    {
        void Enter(StateMachine Machine);
        void Leave(StateMachine Machine);
        void Update(StateMachine Machine);
    }
}
