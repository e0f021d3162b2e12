/*
 * Script node that, on input 0, gives the player's PlayerController a newly created Pistol as its
 * selected weapon. It throws InvalidOperationException when there is no GameStateModule, but
 * returns quietly when there is no player or the player has no PlayerController.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

namespace Antioch.Base
{
    [Category("Antioch System"), Node]
    public class WeaponTest : ScriptNode
    {

        public WeaponTest()
        {
            AddInput("Fire", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (InputID == 0)
            {
                GameStateModule GameState = Sim.GetModule<GameStateModule>();
                if (GameState == null) throw new InvalidOperationException();

                var player = GameState.Player;
                if (player == null) return;

                PlayerController pc_component = player.GetComponent<PlayerController>();
                if (pc_component == null) return;

                pc_component.SelectedWeapon = new Pistol(Sim.EpisodeContent);

            }
        }
    }
}
