/*
 * Script node that registers itself with the UseActionModule when its Contact input fires, so that
 * the module can later call Used, which passes the stored payload on through the Used output.
 * Nothing happens when the module is missing.
 */
using DraveTo;
using Ralrarex.Data;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

using Box2D.XNA;

namespace Antioch.Base
{
    [Node, Category("System")]
    public class UseAction : ScriptNode
    {
        public UseAction()
            : base()
        {
            AddInput("Contact", null);
            AddOutput("Used", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            switch (InputID)
            {
                case 0:
                    UseActionModule module = Sim.GetModule<UseActionModule>();
                    if (module == null) return;
                    module.SetAction(this, Payload);
                    break;
            }
        }

        public void Used(ScriptPayload Payload)
        {
            OutputTerminals[0].Fire(Payload);
        }
    }
}
