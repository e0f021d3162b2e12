using System;
using System.Collections.Generic;
using System.Linq;
using DraveTo;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using System.Threading;
using Ralrarex.Data;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Antioch.Base
{
    /// <summary>
    /// Describes a State whose information needs to survive saving and loading.
    /// </summary>
    public struct SaveableState
    {
        public string MapName;
        public string SpawnPoint;
    }

    public class GameStateModule : Module
    {
        public enum States
        {
            Running,
            Loading,
            Autosave,
            GameOver
        }

        /// <summary>
        /// Only the top receiver gets input; conversations and cutscenes push their own receivers
        /// on top and pop them when done.
        /// </summary>
        Stack<InputReceiver> Receivers = new Stack<InputReceiver>();

        public Mutex UpdateLock = new Mutex();

        States _State = States.Running;

        public States State
        {
            get { return this._State; }
            // Every assignment, even of the same state, resets StateDuration to zero.
            set
            {
                this._State = value;
                this.StateDuration = 0;
            }
        }

        public float StateDuration { get; private set; }

        EntityRecord _player;
        EntityRecord _cameraFocus;

        public DraveTo.Renderer.Camera Camera;

        public EntityRecord Player
        {
            get { return this._player; }
            set
            {
                this._player = value;
                // The callback runs only when a non-null player is assigned; clearing the player
                // does not raise it.
                if (value != null && this.PlayerCreated != null)
                    this.PlayerCreated();
            }
        }        
        public Action PlayerCreated;
        public EntityRecord CameraFocus
        {
            get { return this._cameraFocus; }
            set
            {
                this._cameraFocus = value;
            }
        }

        public InputReceiver InputReceiver
        {
            // Throws on an empty stack; the input methods below check Count before using it.
            get { return this.Receivers.Peek(); }
        }

        public void PushReceiver(InputReceiver Receiver)
        {
            this.Receivers.Push(Receiver);
        }

        public void PopReceiver()
        {
            this.Receivers.Pop();
        }

        public void InputAction(Actions action)
        {
            if (this.Receivers.Count == 0)
                return;

            this.InputReceiver.Action(this, action);
        }

        public void InputStick(Vector2 delta, EventBasedInput.EventTypes type, TimeSpan duration)
        {
            if (this.Receivers.Count == 0)
                return;

            this.InputReceiver.Stick(this, delta, type, duration);
        }

        private string _newMapName;
        private string _nodeToFire;

        public SaveableState SaveState = new SaveableState();

        public bool AutosaveEnabled = false;

        public Action<SaveableState> SaveAction;
        public Action LoadAction;
        public SaveableState ContinueState;

        public override void BeginSimulation()
        {
            this.Receivers.Clear();
            // Make ready!
        }

        public override void Update(float ElapsedSeconds)
        {
            this.StateDuration += ElapsedSeconds;

            // Follow the camera focus, if we have one
            if (this.CameraFocus != null)
            {
                // The double minus yields focus plus offset, which shrinks toward zero as the
                // camera centres; moving 10% of it each frame eases in. With an error of 50 units,
                // the camera moves 5.
                Vector2 _newpos = this.CameraFocus.Position - -this.Camera.offset;
                _newpos *= 0.1f;

                this.Camera.offset -= _newpos;

                float _newang = Ralrarex.Math.Angle.Delta(-this.Camera.rotation, Ralrarex.Math.Angle.Normalize(this.CameraFocus.Angle));

                this.Camera.rotation -= _newang * 0.1f;
            }
        }

        private bool PendingMapChange = false;

        /// <summary>
        /// Loads the new map on a worker thread; while one load is pending, further requests are
        /// dropped.
        /// </summary>
        public void BeginChangeMap(string newMapName, string NodeToFire)
        {
            // Already have a pending change? Don't spawn yet another thread.
            if (this.PendingMapChange == true)
                return;

            this.PendingMapChange = true;

            // Get ready to leave...
            // Create a new execution thread!
            Thread NewThread = new Thread(this.ChangeMapThreadFunc);
            // Both names are stored before the thread starts so the worker always reads this
            // request's values.
            this._newMapName = newMapName;
            this._nodeToFire = NodeToFire;

            this.UpdateLock.WaitOne();
            {
                this.State = States.Loading;
                NewThread.Start();
            }
            this.UpdateLock.ReleaseMutex();
        }

        void ChangeMapThreadFunc()
        {
            // Holds the lock while the simulation is torn down and rebuilt, so code sharing
            // UpdateLock does not run against a half-reset simulation.
            this.UpdateLock.WaitOne();

            // Start making the new Simulation
            this.State = States.Loading;

            // EndSimulation then BeginSimulation runs every module's BeginSimulation, which also
            // empties the input receiver stack.
            this.Sim.EndSimulation();
            this.Sim.BeginSimulation();
           
            this.UpdateLock.ReleaseMutex();

            // The fields are set directly, so PlayerCreated is not raised for this clearing.
            this._player = null;
            this._cameraFocus = null;

            // The import runs outside the lock; a map change requested by a node fired during
            // import or by the Goto node is dropped, as the change is still pending.
            ScriptNode main = this.Sim.ImportMap(this._newMapName, Vector2.Zero, this._nodeToFire, true);
            GC.Collect();


            // Save to memory...
            this.SaveState.MapName = this._newMapName;

            // The save captures MapName; SpawnPoint is only whatever was set in SaveState before.
            if (this.AutosaveEnabled)
            {
                this.State = States.Autosave;

                if (this.SaveAction != null)
                    this.SaveAction(this.SaveState);
            }

            // Fire the Goto node
            ScriptModule sm = this.Sim.GetModule<ScriptModule>();
            if (sm != null)
            {
                sm.FireTerminal(new InputTerminal() { Me = main, LocalID = 0 }, ScriptPayload.Empty);
            }

            this.UpdateLock.WaitOne();
            // Running is set under the lock so the switch out of Loading is seen together with the
            // finished map; only then may script nodes request another change.
            this.State = States.Running;
            this.PendingMapChange = false;
            this.UpdateLock.ReleaseMutex();
        }

        /// <summary>
        /// Restarts the current map, resetting it to its spawn state.
        /// </summary>
        public void ReloadCurrentChamber()
        {
            // Reloads using the last requested map and node, so it needs an earlier map change to
            // have set them.
            this.BeginChangeMap(this._newMapName, this._nodeToFire);
        }

        /// <summary>
        /// Loads values from a SaveState and attempts to resume the game.
        /// </summary>
        /// <exception cref="System.InvalidProgramException">Calling this method on a game
        /// that does not support saved games.</exception>.
        public void ContinueGame()
        {
            if (this.LoadAction == null)
                throw new InvalidProgramException("Game does not support save games.");

            // LoadAction is expected to fill ContinueState before it is used below.
            this.LoadAction();

            this.BeginChangeMap(this.ContinueState.MapName, this.ContinueState.SpawnPoint);
        }
    }
}
