/*
 * Two script nodes for the System category, each acting when its input fires. ToggleMotor resolves
 * its Joint reference for the incoming payload and flips the motor of a revolute joint. Filter
 * passes the payload on only when its sender is the very object its Entity reference points to.
 */
namespace DraveTo.Scripts
{
    using System;
    using Ralrarex.Data;
    using Microsoft.Xna.Framework;
    using Box2D.XNA;

    #pragma warning disable 0219

    [Node]
    [Category("System")]
    public class ToggleMotor : ScriptNode
    {
        public ToggleMotor()
        {
            AddInput("Fire", null);
            AddReference("Joint", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            ReferenceTarget Target = ReferenceTerminals[0].GetTarget(Payload);
            // Only a Dynamic whose Joint is a RevoluteJoint is acted on; any other target or joint
            // type makes the firing do nothing.
            if(Target is Dynamic)
            {
                Dynamic DynamicTarget = Target as Dynamic;
                RevoluteJoint Joint = DynamicTarget.Joint as RevoluteJoint;

                if(Joint != null)
                {
                    Joint.EnableMotor(!Joint.IsMotorEnabled());
                }
            }
        }
    }

    [Category("System")]
    [Node]
    public class Filter : ScriptNode
    {
        public Filter()
        {
            AddReference("Entity", null);
            AddInput("In", null);
            AddOutput("Out", null);
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (Object.ReferenceEquals(Payload.SenderRef, ReferenceTerminals[0].GetTarget(Payload)))
            {
                OutputTerminals[0].Fire(Payload);
            }
        }
    }
}
