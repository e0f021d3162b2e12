/*
 * Wiring for script graphs. An output terminal forwards a payload to its linked input, and the
 * input asks its node's simulation ScriptModule to run it with an optional delay. Reference
 * terminals resolve to a linked target or, when unlinked, to the payload's sender. The copy
 * constructors keep only TargetID and clear the live link, so copies must have their targets set
 * again.
 */
using System;
using DraveTo;
using Ralrarex.Renderer;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Engine = DraveTo;

namespace Ralrarex.Data
{
	public class TerminalInfo
	{
		public string Name;
		public Type Type;

		public TerminalInfo(string Name, Type Type)
		{
			// A null name becomes the literal "Name".
			this.Name = Name == null ? "Name" : Name;
			this.Type = Type;
		}
	}

	public struct ScriptPayload
	{
		//Sender
		public EntityRecord SenderRef;
		public Engine.Physics Physics;

		/// <summary>
		/// Fills Physics from E's component lookup. The overload that takes a Physics instead uses
		/// P.Me as the sender.
		/// </summary>
		public static ScriptPayload CreatePayload(EntityRecord E)
		{
			return new ScriptPayload()
			{
				SenderRef = E,
				Physics = E.GetComponent<Physics>()
			};
		}

		public static ScriptPayload CreatePayload(Engine.Physics P)
		{
			return new ScriptPayload()
			{
				SenderRef = P.Me,
				Physics = P
			};
		}
	}

	public class OutputTerminal : Terminal
	{
		[ContentSerializerIgnore]
		public InputTerminal Target = null;

		public void Fire(ScriptPayload Payload, int Delay = -1)
		{
			// An unlinked output drops the payload silently.
			if (Target == null)
				return;

			Target.Fire(Payload, Delay);
		}

		public int TargetID = -1;

		public OutputTerminal()
		{
		}

		public OutputTerminal(OutputTerminal other)
		{
			TargetID = other.TargetID;
			Target = null;
		}

		public void SetTarget(object obj) { Target = obj as InputTerminal; }

		public object GetTarget() { return Target; }
	}

	public class ReferenceTerminal : Terminal
	{
		[ContentSerializerIgnore]
		public ReferenceTarget Target = null;

		public ReferenceTarget GetTarget(ScriptPayload Payload)
		{
			if (Target == null)
				return Payload.SenderRef;

			return Target;
		}

		public int TargetID = -1;

		public ReferenceTerminal()
		{
		}

		public ReferenceTerminal(ReferenceTerminal other)
		{
			TargetID = other.TargetID;
			Target = null;
		}

		public void SetTarget(object obj) { Target = obj as ReferenceTarget; }

		public object GetTarget() { return Target; }
	}


	public class InputTerminal
	{
		public ScriptNode Me = null;
		public int ID;
		public int LocalID;

		public void Fire(ScriptPayload Payload, int Delay)
		{
			// Nothing happens without an owning node or when the simulation has no ScriptModule.
			if (Me == null)
				return;

			var Scripts = Me.Sim.GetModule<ScriptModule>();
			if (Scripts != null)
				Scripts.FireTerminal(this, Payload, Delay);
		}

		public InputTerminal()
		{
		}

		public InputTerminal(ScriptNode Me, InputTerminal other)
		{
			this.Me = Me;
			this.ID = other.ID;
			this.LocalID = other.LocalID;
		}
	}
}
