/*
 * Spawns the player by importing a map template at this node's position and picking out the entity
 * named EntityName. That entity becomes the game state module's Player, and its health comes from
 * the active save state. It is also turned to match InitialGravity, given a player input mode, and
 * optionally made the camera's focus. Every imported element still goes through the default
 * element handler.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using DraveTo;
using Ralrarex.Data;

namespace Antioch.Base
{
    [Node]
    [Category("Antioch System")]
    public class SpawnPlayer : ScriptNode
    {
        public String TemplateName {get;set;}
        public String EntityName { get; set; }
        public Vector2 InitialGravity { get; set; }
        [ContentSerializer(Optional = true)]
        public Boolean MakeCameraFocus { get; set; }

        public SpawnPlayer () : base()
        {
            this.AddInput("Fire");
            // By default the gravity points straight down, the same direction as the (0, -1)
            // reference used for the player's angle.
            this.InitialGravity = new Vector2(0, -160f);
            this.MakeCameraFocus = true;
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            // Only input 0, "Fire", does anything.
            if (InputID == 0)
            {
                GameStateModule GSM = Sim.GetModule<GameStateModule>();

                // Spawning requires a game state module, so its absence is an exception rather
                // than being skipped.
                if (GSM == null)
                    throw new InvalidOperationException();

                EntityRecord PlayerEntity = null;

                MapData NewChunk = null;
                Sim.ImportMap(out NewChunk, this.TemplateName, this.Position, false,
                    delegate(MapElement Element)
                    {
                        Sim.DefaultElementHandler(Element);
                        // Each element with the matching name overwrites PlayerEntity, so with
                        // duplicate names the last one imported is kept.
                        if ((Element is EntityRecord) && ((Element as EntityRecord).Name == this.EntityName))
                            PlayerEntity = (Element as EntityRecord);
                    }
                );

                // This runs even when no element matched, which sets Player to null.
                GSM.Player = PlayerEntity;
                
                if (this.MakeCameraFocus)
                {
                    Sim.CameraModule.Focus = PlayerEntity;
                    // This zoom of 8 matches the zoom passed to TeleportCamera below.
                    Sim.CameraModule.DestinationZoom = 8;
                }

                if (PlayerEntity != null)
                {
                    Health Health = PlayerEntity.GetComponent<Health>();
                    if (Health != null)
                    {
                        // Current and maximum health come from the active save state, so a respawn
                        // restores the saved values.
                        Health.CurrentHealth = GSM.ActiveSaveState.PlayerHealth;
                        Health.MaxHealth = GSM.ActiveSaveState.MaxPlayerHealth;
                    }

                    // The angle is that between straight down and InitialGravity, which turns the
                    // player to match the gravity it starts with.
                    PlayerEntity.Angle = Ralrarex.Math.Vector.AngleBetweenVectors(new Vector2(0, -1), this.InitialGravity);

                    PlayerController Controller = PlayerEntity.GetComponent<PlayerController>();
                    if (Controller != null)
                        GSM.PushInputMode(new PlayerInputMode(Controller));

                    // The camera is moved to the negated position and angle at once, rather than
                    // easing to them.
                    if (this.MakeCameraFocus)
                        Sim.CameraModule.TeleportCamera(
                            -PlayerEntity.Position, 
                            8,
                            -PlayerEntity.Angle
                        );
                }
            }
        }

    }
}
