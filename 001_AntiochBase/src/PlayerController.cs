/*
 * Drives the player entity through a state machine. _Initialize wires the machine to the entity's
 * ActorPhysics and AnimatedSprite, to the navigation and physics modules, and to the jump and run
 * forces. Each tick, Jump and Frame set the input, and Update runs the machine and then clears
 * that input. The input must therefore be supplied again before every Update.
 */
using Ralrarex.Character;
using DraveTo;
using Antioch.Base.PlayerStates;
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Antioch.Base
{
    [Component, Category("Controllers")]
    public class PlayerController : EntityComponent
    {
        [ContentSerializerIgnore]
        PlayerStates.StateMachine Machine;
        public float HorizontalAirControl { get; set; }

        [Tweakable("RunForce")]
        public float RunForce { get; set; }
        public float JumpForce { get; set; }

        public override void _Initialize(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            Machine = new PlayerStates.StateMachine();
            Machine.PhysicsComponent = Me.GetComponent<ActorPhysics>();
            Machine.DrawComponent = Me.GetComponent<AnimatedSprite>();
            Machine.NavigationModule = Sim.GetModule<PlayerNavigationModule>();
            Machine.PhysicsModule = Sim.GetModule<PhysicsModule>();
            Machine.PlayerEntity = Me;
            // The forces are copied once, so later edits to JumpForce or RunForce do not reach the
            // machine.
            Machine.Settings.JumpForce = JumpForce;
            Machine.Settings.RunForce = RunForce;
            Machine.Input.JumpPressed = false;
            Machine.Input.Stick = Vector2.Zero;

            base._Initialize(Content);
        }

        public void Update()
        {
            // The machine has no state until the first Update, which puts it into Stand.
            if (Machine.CurrentState == null)
                Machine.Transition(typeof(Stand));
            Machine.Update();
            // Input is reset after each step, so a Stick or jump that is not supplied again reads
            // as neutral on the next tick.
            Machine.Input.Stick = Vector2.Zero;
            Machine.Input.JumpPressed = false;
        }

        public void Jump()
        {
            // Stays set only until the next Update has consumed it.
            Machine.Input.JumpPressed = true;
        }

        public void Frame(Vector2 Stick)
        {
            Machine.Input.Stick = Stick;
        }
    }
}
