using System;
using Microsoft.Xna.Framework;
using DraveTo;
using Ralrarex.Data;

// This file contains MapElements that activate conversations.

namespace Antioch.Base
{
	/// <summary>
	/// Initializes metadata terminals about the conversation.
	/// </summary>
	public class InitializeConversationAttribute : EditorInitializationAttribute
	{
		/// <summary>
		/// New items drop any outputs carried over, then rebuild them from the conversation file
		/// like an editor load does.
		/// </summary>
		public override void Initialize_NewItem(Object Element, EditorStateInterface ESI)
		{
			PlayConversation PCN = Element as PlayConversation;
			if (PCN == null) { throw new InvalidProgramException(); }

			PCN.ClearOutputs();

			Initialize_EditorLoad(Element, ESI);
		}

		/// <summary>
		/// Output terminals follow the exit points of the compiled conversation. When the count
		/// already matches, only the terminal labels are replaced, so existing outputs are kept. A
		/// missing or uncompilable file leaves the terminals as they were.
		/// </summary>
		public override void Initialize_EditorLoad(Object Element, EditorStateInterface ESI)
		{
			PlayConversation PCN = Element as PlayConversation;
			if (PCN == null) { throw new InvalidProgramException(); }

			try
			{
				Conversation.Pipeline.Compiler C = new Conversation.Pipeline.Compiler();

				string FilePath = System.IO.Path.Combine(ESI.WorkingDirectory(), PCN.Conversation + ".conv");
				string Source = System.IO.File.ReadAllText(FilePath);
				Conversation.Conversation CObj = C.Compile(Source);

				// A count mismatch means the outputs can't be relabelled in place, so they are
				// cleared and recreated in exit-point order.
				if (PCN.OutputTerminals.Count != CObj.ExitPoints.Length)
				{
					PCN.ClearOutputs();
					foreach (string ExitPoint in CObj.ExitPoints)
					{
						PCN.AddOutput(ExitPoint, null);
					}
				}
				else
				{
					PCN.OutputTerminalInfo.Clear();
					foreach (string ExitPoint in CObj.ExitPoints)
					{
						PCN.OutputTerminalInfo.Add(new TerminalInfo(ExitPoint, null));
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Any property edit, such as changing the conversation name, rebuilds the outputs from
		/// scratch.
		/// </summary>
		public override void OnPropertyChange(object Element, EditorStateInterface ESI)
		{
			Initialize_NewItem(Element, ESI);
		}
	}

	/// <summary>
	/// MapElement that initiates a conversation.
	/// </summary>
	[Node]
	[InitializeConversation]
	[Category("Antioch Cutscene")]
	public class PlayConversation : ScriptNode, MapElement
	{
		public string Conversation { get; set; }

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PlayConversation()
		{
			AddInput("Fire", null);
		}

		/// <summary>
		/// This handles our input results.
		/// </summary>
		/// <param name="InputID">The ID of the input terminal that has been fired.</param>
		/// <param name="Payload">Information sent on by whomever threw the input.</param>
		public override void FireTerminal(int InputID, ScriptPayload Payload)
		{
			// Input 0 is the "Fire" terminal added in the constructor.
			if (InputID == 0)
			{
				ConversationModule CM = Sim.GetModule<ConversationModule>();
				CM.StartConversation(this, Payload);
			}
		}

		public void GatherDependencies(Action<string, string, string> Callback)
		{
			// An unset conversation name adds no dependency.
			if (!string.IsNullOrEmpty(Conversation)) { Callback(Conversation + ".conv", null, null); }
		}
	}
}
