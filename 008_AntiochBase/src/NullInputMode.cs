using DraveTo;

namespace Antioch.Base
{
	/// <summary>
	/// Assigned to game modes without an input mode, it basically has zero behavior.
	/// </summary>
	public class NullInputMode : InputMode
	{
		/// <summary>
		/// Discards all input. It sits at the bottom of the stack.
		/// </summary>
		public void Update(EventBasedInput Input, Simulation Sim)
		{

		}
	}
}
