// Transitions are in update functions, Enter() sets up no state states.
// I make vector2's in the enter functions, not constructors. 
// every update function does Machine.Transition(type), then return.
// TLDR: Follow the example style.

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Ralrarex.Data;
using DraveTo;

namespace Antioch.Base.PlayerStates
{
    /// <summary>
    /// Keeps the current player state, caches one instance per state type, and carries the shared
    /// settings, input, memory and component references that every state reads through its Machine
    /// parameter.
    /// </summary>
    class StateMachine
    {
        #region state management
        private IState _current;
        private Dictionary<Type, IState> StateDirectory = new Dictionary<Type, IState>();

        internal IState CurrentState
        {
            get { return _current; }
            private set
            {
                // Assigning the same instance again does nothing, so Leave and Enter are not
                // called and TimeInState is not reset.
                if (Object.ReferenceEquals(_current, value)) return;

                // Leave runs on the old state before Enter runs on the new one, and _current is
                // assigned only afterwards, so CurrentState still returns the old state during
                // Enter.
                if (_current != null) _current.Leave(this);
                if (value != null) value.Enter(this);
                _current = value;
                TimeInState = 0;
            }
        }

        public int TimeInState { get; private set; }

        /// <summary>
        /// Each state type is created once and reused afterwards, so fields a state keeps between
        /// ticks persist across visits unless Enter resets them.
        /// </summary>
        internal void Transition(Type stateType)
        {
            if (StateDirectory.ContainsKey(stateType))
            {
                CurrentState = StateDirectory[stateType];
            }
            else
            {
                // Activator.CreateInstance needs a public parameterless constructor; a type that
                // can be built but does not implement IState gives null here and leads to the
                // exception below.
                IState state_instance = Activator.CreateInstance(stateType) as IState;
                if (state_instance == null)
                    throw new InvalidProgramException("State type does not implement IState.");
                StateDirectory.Add(stateType, state_instance);
                CurrentState = state_instance;
            }
        }
        #endregion

        internal class _Settings
        {
            internal float JumpForce;
            internal float RunForce;
            internal float HorizontalAirControl;
        }

        internal class _Input
        {
            internal bool JumpPressed;
            internal bool UsePressed;
            internal Vector2 Stick;
            internal bool Hurt;
        }

        internal class _Memory
        {
            internal LedgeHangPoint LedgeHangPoint;
            internal Joint LedgeHangJoint;

            internal int InvulnerableTime; // Not required, but useful

            internal PushPullGrabPoint PushPullPoint;
        }

        
        /// <summary>
        /// These objects are created once and shared by reference, so values one state writes into
        /// Memory are seen by the next state.
        /// </summary>
        internal _Settings Settings = new _Settings();
        internal _Input Input = new _Input();
        internal _Memory Memory = new _Memory();

        internal EntityRecord PlayerEntity;
        internal ActorPhysics PhysicsComponent;
        internal DraveTo.AnimatedSprite DrawComponent;
        internal PlayerNavigationModule NavigationModule;
        internal PhysicsModule PhysicsModule;

        /// <summary>
        /// Called once per tick: it advances TimeInState and the invulnerability countdown before
        /// running the current state's Update.
        /// </summary>
        public void Update()
        {
            TimeInState += 1; // useful

            Memory.InvulnerableTime -= 1;
            // Because the test is equality, Vulnerable is set only on the tick the count reaches
            // exactly zero; a count that is already at or below zero keeps falling without setting
            // it.
            if (Memory.InvulnerableTime == 0)
                PlayerEntity.GetComponent<Health>().Vulnerable = true;

            if (CurrentState != null)
                CurrentState.Update(this);
        }
    }
}
