/*
 * An entity component that adds no members of its own.
 */
using DraveTo;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Antioch.Base
{
    public class Grabbable : EntityComponent
    {
       
    }
}
