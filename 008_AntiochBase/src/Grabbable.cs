/*
 * Declares an entity component with no members or behavior of its own.
 */
using DraveTo;

namespace Antioch.Base
{
	public class Grabbable : EntityComponent
	{

	}
}
