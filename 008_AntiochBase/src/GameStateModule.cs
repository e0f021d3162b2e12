using System;
using System.Collections.Generic;
using System.Linq;
using DraveTo;
using Ralrarex.Data;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Antioch.Base
{
	/// <summary>
	/// Handles everything about game state that matters to gameplay. Level scripting state, player health, player supply.
	/// Player location in map, level locations.
	/// </summary>
	public class GameStateModule : Module
	{
		#region States

		/// <summary>
		/// Each assignment of State resets StateDuration, even when assigning the same value.
		/// </summary>
		public enum States { Running, Loading, Autosave, GameOver }
		private States _State;
		public States State
		{
			get { return _State; }
			set
			{
				_State = value;
				StateDuration = 0;
			}
		}

		/// <summary>
		/// Seconds we've been in our current state.
		/// </summary>
		public float StateDuration { get; private set; }

		#endregion

		/// <summary>
		/// The current save state of the game against which we return on reset.
		/// </summary>
		public SaveableState ActiveSaveState;

		/// <summary>
		/// Save state obtained at the time we entered the current map.
		/// </summary>
		public SaveableState MapEnteredSaveState;

		/// <summary>
		/// True if we should autosave every time we enter a new map.
		/// </summary>
		public bool AutosaveEnabled;

		/// <summary>
		/// Called to abstract the actual saving of the game into platform-specific code.
		/// A CLR event was never defined for this because it feels like it shouldn't be one (not a real "event"), and
		/// an event also can not be passed to threads cleanly. I know, I know C++. But sometimes this is a hack.
		/// </summary>
		public Action<SaveableState> SaveAction;

		/// <summary>
		/// State from previous save call.
		/// </summary>
		public SaveableState PreviousSavedGame;

		/// <summary>
		/// The player object.
		/// </summary>
		public EntityRecord Player { get; set; }

		/// <summary>
		/// A mutex for making critical changes in the update loop.
		/// </summary>
		public Mutex UpdateLock = new Mutex();


		/// <summary>
		/// Initialize the game. Load a save state.
		/// </summary>
		/// <param name="gameState">State from which to start.</param>
		/// <param name="Autosave">Should we autosave while the game is running?</param>
		public void InitiateGame(SaveableState gameState, bool Autosave)
		{
			// A copy is taken so later map changes don't alter the caller's save state.
			MapEnteredSaveState = new SaveableState(gameState);
			ActiveSaveState = null; // Rebuilt from gameState, not from the game being left.
			AutosaveEnabled = Autosave;

			BeginChangeMap(MapEnteredSaveState.MapName, MapEnteredSaveState.NodeToFire);
		}

		//=================================================================================================================
		// Core - Input
		//=================================================================================================================
		#region Input

		/// <summary>
		/// Stack of input modes. We update the one on the head.
		/// </summary>
		private Stack<InputMode> ModeStack = new Stack<InputMode>();
		/// <summary>
		/// Throws when the stack is empty. Input checks Count before using it.
		/// </summary>
		private InputMode CurrentInputMode { get { return ModeStack.Peek(); } }

		/// <summary>
		/// Switches to a particular input mode.
		/// </summary>
		/// <param name="Mode">Mode to switch to.</param>
		public void PushInputMode(InputMode Mode)
		{
			ModeStack.Push(Mode);
		}

		/// <summary>
		/// Pops an input mode.
		/// </summary>
		public void PopInputMode()
		{
			// Throws on an empty stack. BeginSimulation leaves a NullInputMode at the bottom.
			ModeStack.Pop();
		}

		/// <summary>
		/// Passes input to the input mode on the head of our stack.
		/// </summary>
		/// <param name="Input">Input to pass.</param>
		public void Input(EventBasedInput Input)
		{
			if (ModeStack.Count > 0) { CurrentInputMode.Update(Input, Sim); }
		}
		
		#endregion

		public override void BeginSimulation()
		{
			// Each simulation restart drops every pushed mode, so the player's mode must be pushed
			// again after a map load.
			ModeStack.Clear();
			PushInputMode(new NullInputMode());
		}

		/// <summary>
		/// Updates the duration we've been playing.
		/// </summary>
		/// <param name="ElapsedSeconds">Time that's passed.</param>
		public override void Update(float ElapsedSeconds)
		{
			// Durations are in seconds, unlike the tick counters the states use.
			StateDuration += ElapsedSeconds;
		}


		//=================================================================================================================
		// Chamber loading/unloading
		//=================================================================================================================
		private bool PendingMapChange = false;

		public void BeginChangeMap(string newMapName, string NodeToFire)
		{
			// Requests made while a load is pending are dropped, not queued.
			if (PendingMapChange) { return; } // Only one change in process at a time.

			// We have the heavy lifting of loading the map take place on a thread. That doesn't seem very dangerous,
			// since as long as the content loading modules are thread-safe, nothing should break.
			PendingMapChange = true;
			// The thread reads ActiveSaveState, so the fields are set below before it starts.
			Thread NewThread = new Thread(ChangeMapThreadFunc);

			// Update ActiveSaveState.
			if (ActiveSaveState == null) { ActiveSaveState = new SaveableState(MapEnteredSaveState); }
			// When ActiveSaveState is null, it is rebuilt from the entry state before the new
			// destination is written in, so other saved data carries over.
			ActiveSaveState.MapName = newMapName;
			ActiveSaveState.NodeToFire = NodeToFire;

			// Save the current save state to the state we entered this map with.
			MapEnteredSaveState.CopyFrom(ActiveSaveState);

			// Mark now and begin the thread, since we don't want to blow up our simulation any more.
			// We make the whole thing quick so we don't have someone who executes change map a bunch of times
			// spawning 99 million threads. That should wait for the mutex, which can occur because the
			// others are still working.
			UpdateLock.WaitOne();
			// Loading is set under the lock, so the update loop doesn't see a half-changed state.
			State = States.Loading;
			NewThread.Start();
			UpdateLock.ReleaseMutex();
		}

		private void ChangeMapThreadFunc()
		{
			// Begin the change by shutting down and starting up the simulation.
			UpdateLock.WaitOne(); // <--- In case the change is started from inside an update loop. Safe changes only.
			State = States.Loading;
			Sim.EndSimulation();
			Sim.BeginSimulation();
			UpdateLock.ReleaseMutex();
			// The old player entity no longer belongs to the restarted simulation. The new map
			// must set Player again.
			Player = null;

			// Open the map.
			ScriptNode NodeToFire = null;
			MapData Map = null;
			// The element handler records the script node named NodeToFire while the map is
			// imported. When the import fails, it falls back to "MainMenu" without that lookup.
			if (!Sim.ImportMap(out Map, ActiveSaveState.MapName, Vector2.Zero, true, (MapElement Element) =>
				{
					Sim.DefaultElementHandler(Element);
					if (Element is ScriptNode && (Element as ScriptNode).Name == ActiveSaveState.NodeToFire) { NodeToFire = Element as ScriptNode; }
				}))
			{
				// Failed to import map. Import the MainMenu map, that's our sane default.
				Sim.ImportMap(out Map, "MainMenu", Vector2.Zero, true, Sim.DefaultElementHandler);
			}
			// A full collection clears the old map's garbage before play resumes.
			GC.Collect();

			// Autosave.
			if (AutosaveEnabled)
			{
				State = States.Autosave;
				// Saves the map-entry state, which BeginChangeMap has just synced with the
				// destination.
				if (SaveAction != null) { SaveAction(MapEnteredSaveState); }
				PreviousSavedGame = new SaveableState(MapEnteredSaveState);
			}

			// Fire entry terminal.
			ScriptModule SMod = Sim.GetModule<ScriptModule>();
			// NodeToFire stays null when no node matched the name.
			if (SMod != null) { SMod.FireTerminal(new InputTerminal { Me = NodeToFire, LocalID = 0 }, new ScriptPayload(), 0); }

			UpdateLock.WaitOne();
			State = States.Running;
			// Cleared only once the map is in, so a request made while it imports is dropped.
			PendingMapChange = false;
			UpdateLock.ReleaseMutex();
		}

		/// <summary>
		/// Reloads the chamber from the state we entered it with.
		/// </summary>
		public void ReloadCurrentChamber()
		{
			// Clearing the active state makes BeginChangeMap rebuild it from the entry state,
			// which discards progress made in this chamber.
			ActiveSaveState = null; // Change save state back to "sane default".
			BeginChangeMap(MapEnteredSaveState.MapName, MapEnteredSaveState.NodeToFire);
		}

		/// <summary>
		/// Transitions the game into the "game over" state and drops the active save state.
		/// </summary>
		public void Gameover()
		{
			// Dropping ActiveSaveState makes the next map change start again from
			// MapEnteredSaveState.
			State = States.GameOver;
			ActiveSaveState = null;
		}
	}
}
