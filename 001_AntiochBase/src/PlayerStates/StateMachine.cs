/*
 * Holds the player's current state together with the context states read: the entity, physics and
 * draw components, the navigation and physics modules, settings, input and memory. Transition
 * finds a state object by type, creating and caching one instance per type on first use. Assigning
 * CurrentState runs Leave on the old state and Enter on the new one, then resets TimeInState.
 * Update counts a tick and runs the current state's Update, which may itself call Transition.
 */
using System;
using System.Collections.Generic;
using DraveTo;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Ralrarex.Data;

namespace Antioch.Base.PlayerStates
{
    class StateMachine
    {
        IState _current;

        internal IState CurrentState
        {
            get
            {
                return this._current;
            }
            private set
            {
                // Switching to the state already current is a no-op: Leave and Enter are not
                // called and TimeInState is not reset. Because instances are cached per type,
                // Transition to the current type does nothing.
                if (object.ReferenceEquals(this._current, value))
                    return;

                if (this._current != null)
                    this._current.Leave(this);
                // Enter runs before _current changes, so during Enter CurrentState still returns
                // the previous state.
                if (value != null)
                    value.Enter(this);

                this._current = value;

                this.TimeInState = 0;
            }
        }
        internal EntityRecord PlayerEntity;
        internal DraveTo.ActorPhysics PhysicsComponent;
        internal DraveTo.AnimatedSprite DrawComponent;
        internal PlayerNavigationModule NavigationModule;
        internal PhysicsModule PhysicsModule;

        internal void Transition(Type stateType)
        {
            if (this.StateDirectory.ContainsKey(stateType))
            {
                this.CurrentState = this.StateDirectory[stateType];
                return;
            }

            // Needs a public parameterless constructor; a type that does not implement IState
            // throws below.
            IState nextState = Activator.CreateInstance(stateType) as IState;
            if (nextState == null)
                throw new InvalidProgramException("State type does not implement IState.");

            this.StateDirectory.Add(stateType, nextState);
            this.CurrentState = nextState;
        }

        /// <summary>
        /// Counts Update calls, not seconds. A state's first Update sees 1, because the counter
        /// increments before the state runs; a transition inside that Update resets it to 0.
        /// </summary>
        public int TimeInState { get; private set; }

        public void Update()
        {
            this.TimeInState++;

            IState State = this.CurrentState;

            if (State != null)
                State.Update(this);
        }

        internal _Settings Settings = new _Settings();

        /// <summary>
        /// Set from outside the machine and read by the states on each tick.
        /// </summary>
        internal _Input Input = new _Input();

        internal _Memory Memory = new _Memory();

        Dictionary<Type, IState> StateDirectory = new Dictionary<Type, IState>();
        
        #region PLAYER SPECIFIC SETTINGS

        internal class _Settings
        {
            internal float JumpForce;
            internal float RunForce;
        };
        
        #endregion

        #region INPUT VARIABLES

        internal class _Input
        {
            internal bool JumpPressed;
            internal Vector2 Stick;
        };
        
        #endregion

        #region PLAYER MEMORY VARIABLES

        internal class _Memory
        {
            internal LedgeHangPoint LedgeHangPoint;
            /// <summary>
            /// Joint created by Fall when grabbing a ledge, kept with the point it holds.
            /// </summary>
            internal Joint LedgeHangJoint;
        };

        #endregion
    }
}
