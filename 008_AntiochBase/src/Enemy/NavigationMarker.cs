/*
 * Navigation markers join the EnemyModule's marker list when initialized and leave it when
 * destroyed, and do nothing if the simulation has no EnemyModule. LeftEdge and RightEdge add no
 * members, so only their type sets them apart from the base.
 */
using DraveTo;
using Microsoft.Xna.Framework.Content;

namespace Antioch.Base.Enemy
{
    public class NavigationMarker : EntityComponent
    {
        public override void _Initialize(ContentManager Content)
        {
            EnemyModule Module = Sim.GetModule<EnemyModule>();
            if (Module == null)
                return;

            Module.AddMarker(this);
        }

        public override void _Destroy()
        {
            EnemyModule Module = Sim.GetModule<EnemyModule>();
            if (Module == null)
                return;

            Module.RemoveMarker(this);
        }
    }

    [Component]
    [Category("Enemy Navigation")]
    public class LeftEdge : NavigationMarker
    {

    }

    [Component]
    [Category("Enemy Navigation")]
    public class RightEdge : NavigationMarker
    {

    }
}
