/*
 * Script nodes and a module for in-world use prompts and plasma draining. A UseAction node that
 * receives contact registers itself with the UseActionModule, which accepts it only when the
 * contact came from the player. A later use press makes the module fire the node's Used output
 * with the stored payload.
 */
using System;
using Ralrarex.Data;
using DraveTo;

namespace Antioch.Base
{
    [NodeAttribute]
    [CategoryAttribute("Antioch System")]
    public class PlasmaDrain : ScriptNode
    {
        public PlasmaDrain()
        {
            AddInput("Fire", typeof(Physics));
        }

        /// <summary>
        /// Only input 0 is handled. A plasma body's Lifetime is capped at 1, so 3.5 becomes 1 and
        /// 0.4 stays; any other physics type is left alone.
        /// </summary>
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                PlasmaModule.PlasmaPhysics plasmaPhysics = Payload.Physics as PlasmaModule.PlasmaPhysics;
                if (plasmaPhysics != null && plasmaPhysics.Lifetime > 1.0f)
                {
                    plasmaPhysics.Lifetime = 1.0f;
                }
            }
        }
    }

    [NodeAttribute]
    [CategoryAttribute("System")]
    public class UseAction : ScriptNode
    {
        public UseAction()
        {
            AddInput("Contact", null);
            AddOutput("Used", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID != 0)
            {
                return;
            }
            
            var module = Sim.GetModule<UseActionModule>();
               
            if (module == null)
            {
                return;
            }

            // Each accepted contact replaces the module's current action.
            module.SetAction(this, Payload);
        }

        public void Used(ScriptPayload Payload)
        {
            OutputTerminals[0].Fire(Payload);
        }
    }

    public class UseActionModule : DraveTo.Module
    {
        public bool UseActionActive = false;
        public Microsoft.Xna.Framework.Vector2 UseActionPopupPosition = Microsoft.Xna.Framework.Vector2.Zero;

        public UseAction Action;

        public ScriptPayload Payload;

        public void SetAction(UseAction Action, ScriptPayload Payload)
        {
            var GameState = Sim.GetModule<GameStateModule>();

            if (GameState == null)
            {
                return;
            }

            // Contacts from any entity other than the player are ignored.
            if (Payload.SenderRef != GameState.Player)
            {
                return;
            }
            UseActionActive = true;
            UseActionPopupPosition = Action.Position;
            this.Action = Action;
            this.Payload = Payload;
        }

        public void UseActionPressed()
        {
            // The flag is not cleared here, so repeated presses fire Used again until
            // ClearUseAction is called.
            if (UseActionActive)
            {
                Action.Used(Payload);
            }
        }

        public void ClearUseAction()
        {
            // Only the flag is reset; Action and Payload stay set but are not used while the flag
            // is false.
            UseActionActive = false;
        }
    }
}
