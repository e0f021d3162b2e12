using System.Collections.Generic;

namespace DraveTo
{
	/// <summary>
	/// Updates the actor controllers that register with it.
	/// </summary>
	public class ActorModule : Module
	{
		private List<ActorController> Actors = new List<ActorController>();

		public void AddActor(ActorController Actor)
		{
			Actors.Add(Actor);
		}

		public void RemoveActor(ActorController Actor)
		{
			Actors.Remove(Actor);
		}

		/// <summary>
		/// Drops actors registered during a previous run.
		/// </summary>
		public override void BeginSimulation()
		{
			Actors.Clear();
		}

		public override void Update(float ElapsedSeconds)
		{
			foreach (ActorController a in Actors)
			{
				if (a.Enabled)
					a.Update(ElapsedSeconds);
			}
		}
	}
}
