/*
 * A script node that spawns the player. When fired on its only input, it imports the named
 * template at the node's position. It records the result as the game's player and camera focus,
 * turns it to match InitialGravity, and pushes a player input receiver.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Character;
using Ralrarex.Math;

namespace Antioch.Base
{
    [Node, Category("Antioch System")]
    public class SpawnPlayer : ScriptNode
    {
        public string TemplateName { get; set; }
        public string EntityName { get; set; }
        public Vector2 InitialGravity { get; set; }

        public SpawnPlayer()
            : base()
        {
            AddInput("Fire", null);
            // The default (0, -80) is parallel to the (0, -1) reference used when the angle is
            // set.
            InitialGravity = new Vector2(0, -80);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                GameStateModule gsm = Sim.GetModule<GameStateModule>();
                // Firing without a GameStateModule throws.
                if (gsm == null)
                    throw new InvalidOperationException();

                EntityRecord er = Sim.ImportMap(TemplateName, Position, EntityName, false) as EntityRecord;

                // Player and CameraFocus are set even when the import is not an EntityRecord, in
                // which case both become null.
                gsm.Player = er;
                gsm.CameraFocus = er;
                if (er != null)
                {
                    er.Angle = Vector.AngleBetweenVectors(new Vector2(0, -1), InitialGravity);
                    // The input receiver is pushed only when an entity was actually spawned.
                    gsm.PushReceiver(new PlayerInputReceiver());
                }
            }
        }

    }
}
