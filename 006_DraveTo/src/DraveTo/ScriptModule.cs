using System.Collections.Generic;
using Ralrarex.Data;

namespace DraveTo
{
	/// <summary>
	/// Delivers script events to the node that owns the input terminal. A delay of -1 delivers at
	/// once; a delay of n >= 0 queues the event, which the n-th Update after the next one delivers,
	/// so 0 means the next Update. Events may be queued from any thread. A terminal without a node,
	/// or whose node is disabled when the event arrives, gets nothing.
	/// </summary>
	public class ScriptModule : Module
	{
		private class PendingEvent
		{
			public InputTerminal Terminal;
			public ScriptPayload Payload;
			public int Delay;
		}

		private List<PendingEvent> Pending = new List<PendingEvent>();

		public void FireTerminal(InputTerminal Terminal, ScriptPayload Payload, int Delay)
		{
			if (Delay < 0)
			{
				Deliver(Terminal, Payload);
				return;
			}

			lock (Pending)
			{
				Pending.Add(new PendingEvent() { Terminal = Terminal, Payload = Payload, Delay = Delay });
			}
		}

		private void Deliver(InputTerminal Terminal, ScriptPayload Payload)
		{
			if (Terminal.Me != null && Terminal.Me.Enabled)
				Terminal.Me.FireTerminal(Terminal.LocalID, Payload);
		}

		/// <summary>
		/// Drops events queued during a previous run.
		/// </summary>
		public override void BeginSimulation()
		{
			lock (Pending)
			{
				Pending.Clear();
			}
		}

		/// <summary>
		/// Events queued while the due ones are delivered wait for a later Update.
		/// </summary>
		public override void Update(float ElapsedSeconds)
		{
			List<PendingEvent> Due = new List<PendingEvent>();
			lock (Pending)
			{
				for (int i = 0; i < Pending.Count; )
				{
					if (Pending[i].Delay == 0)
					{
						Due.Add(Pending[i]);
						Pending.RemoveAt(i);
						continue;
					}
					Pending[i].Delay--;
					i++;
				}
			}

			foreach (PendingEvent E in Due)
				Deliver(E.Terminal, E.Payload);
		}
	}
}
