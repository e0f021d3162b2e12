/*
 * Enemy brain that turns off gravity for its entity's physics component and body on every update,
 * so gravity does not pull the body.
 */
using DraveTo;
using Microsoft.Xna.Framework;

namespace Antioch.Base.Enemy
{
    [Component]
    [Category("Antioch Brains")]
    public class Floater : EnemyBrain
    {
        internal override void Update()
        {
            Physics.PhysicsBody.Gravity = Vector2.Zero;
            Physics.Gravity = Vector2.Zero;
            Physics.AffectedByGravity = false;
        }
    }
}
