/*
 * Turns ground contact and horizontal input into one of four movement states on each update, and
 * plays the matching sprite animation whenever the state changes. Initialization caches the
 * actor's physics and sprite components and registers with the simulation's actor module.
 * Destruction unregisters it, and both steps throw when no such module exists. Each Update reads
 * XInputThisUpdate and then clears it, so input has to be written before every update it should
 * affect.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Ralrarex.Data;

namespace DraveTo
{
    [Category("Controllers")]
    [Component]
    public class ActorController : EntityComponent
    {
        public enum State
        {
            Fall,
            Rise,
            Run,
            Stand
        }

        public State currentState { get; set; }

        [ContentSerializerIgnore]
        public float XInputThisUpdate { get; set; }

        /// <summary>
        /// Either component may be absent: without physics, Update makes no state change, and
        /// without a sprite, Transition still changes state but plays nothing.
        /// </summary>
        [ContentSerializerIgnore]
        protected ActorPhysics _physicsComponent;

        [ContentSerializerIgnore]
        protected AnimatedSprite _drawComponent;


        public override void _Initialize(ContentManager Content)
        {
            _physicsComponent = Me.GetComponent<ActorPhysics>();
            _drawComponent = Me.GetComponent<AnimatedSprite>();

            ActorModule module = Sim.GetModule<ActorModule>();

            if(module == null)
            {
                throw new InvalidOperationException("Engine not configured for actors.");
            }

            // This registration pairs with the RemoveActor call in _Destroy.
            module.AddActor(this);
        }

        public override void _Destroy()
        {
            ActorModule module = Sim.GetModule<ActorModule>();

            if (module == null)
            {
                throw new InvalidOperationException("Engine not configured for actors.");
            }

            module.RemoveActor(this);
        }

        public void Update(float ElapsedSeconds)
        {
            if (_physicsComponent != null)
            {
                if(_physicsComponent.IsOnGround)
                {
                    // Leave any airborne state once the actor is back on the ground.
                    if(currentState != State.Run)
                    {
                        Transition(State.Stand);
                    }

                    // Magnitudes under 0.1 count as no input: 0.05 gives Stand, while -0.5 faces
                    // the actor left and gives Run.
                    if(Math.Abs(XInputThisUpdate) < 0.1f)
                    {
                        Transition(State.Stand);
                    }
                    else
                    {
                        if(XInputThisUpdate > 0)
                        {
                            Me.Facing = Facings.Right;
                        }
                        else
                        {
                            Me.Facing = Facings.Left;
                        }

                        Transition(State.Run);
                    }

                }
                else
                {
                    // Assume going "up" means cresting a jump.
                    if (_physicsComponent.PhysicsBody.GetLinearVelocity().Y > 0)
                    {
                        // This is reached only with positive vertical velocity, so an airborne
                        // actor with a velocity of exactly zero goes to Fall.
                        Transition(State.Rise);
                    }
                    else // Else assume if we're not on the ground we must be falling.
                    {
                        Transition(State.Fall);
                    }

                }
            }

            // The input is cleared even when there is no physics component, so it never carries
            // over to a later update.
            XInputThisUpdate = 0f;
        }


        /// <summary>
        /// Does nothing when the state is unchanged, so an animation restarts only on a real state
        /// change, and the animation played has the same name as the state.
        /// </summary>
        private void Transition(State newState)
        {
            if (currentState != newState)
            {
                currentState = newState;

                switch (currentState)
                {
                    case State.Fall:
                        if (_drawComponent != null)
                            _drawComponent.Play("Fall", true);
                    break;
                    case State.Rise:
                        if (_drawComponent != null)
                            _drawComponent.Play("Rise", true);
                        break;
                    case State.Run:
                        if (_drawComponent != null)
                            _drawComponent.Play("Run", true);
                        break;
                    case State.Stand:
                        if (_drawComponent != null)
                            _drawComponent.Play("Stand", true);
                        break;
                }
            }
        }
    }
}
