/*
 * An entity component that declares no members beyond its base.
 */
using DraveTo;

namespace Antioch.Base
{
    public class Grapple : EntityComponent
    {
      
    }
}
