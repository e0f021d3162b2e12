using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DraveTo;
using Ralrarex.Renderer;
using Antioch.Base;

namespace Antioch
{
	/// <summary>
	/// The game: the engine's simulation of an episode with the game's modules, run one frame at a time.
	/// </summary>
	public class Game : IServiceProvider, IGraphicsDeviceService
	{
		public GraphicsDevice GraphicsDevice { get; private set; }
		public Simulation Sim;
		public GameStateModule GameState;
		public ConversationModule Conversations;
		BulletModule Bullets;
		ActionIconModule Icons;
		RenderContext RenderContext;
		EventBasedInput Input = new EventBasedInput();
		static readonly TimeSpan FrameTime = TimeSpan.FromSeconds(1 / 60.0);

		public Game(string ContentFolder, string Episode, string SaveFile)
		{
			// The episode's content holds the game's own assets too (Engine.Content/…, Antioch.Content/…).
			GraphicsDevice = new GraphicsDevice();
			Sim = new Simulation(this, new Settings { ContentDirectory = ContentFolder, Episode = Episode });
			ContentManager Content = Sim.EpisodeContent;
			RenderContext = new RenderContext(GraphicsDevice) { Renderer = new Ralrarex.Renderer.Renderer(GraphicsDevice, Content) };
			Sim.CameraModule.Init(new Vector2(800, 600), 8);
			Sim.AddModule(new ActorModule());
			GameState = new GameStateModule();
			Sim.AddModule(GameState);
			Sim.AddModule(new PlayerNavigationModule());
			Sim.AddModule(new UseActionModule());
			Icons = new ActionIconModule();
			Sim.AddModule(Icons);
			Sim.AddModule(new Base.Enemy.EnemyModule());
			Bullets = new BulletModule(Content);
			Sim.AddModule(Bullets);
			Conversations = new ConversationModule(GraphicsDevice, Content);
			Sim.AddModule(Conversations);

			Input.BindKey(Keys.Space, EventBasedInput.Buttons.A);
			Input.BindKey(Keys.X, EventBasedInput.Buttons.X);
			Input.BindKey(Keys.Y, EventBasedInput.Buttons.Y);
			Input.BindKeyStick(EventBasedInput.Sticks.Left, Keys.Up, Keys.Down, Keys.Left, Keys.Right);

			XmlSerializer Saves = new XmlSerializer(typeof(SaveableState));
			GameState.SaveAction = delegate(SaveableState State)
			{
				using (StreamWriter Writer = new StreamWriter(SaveFile)) Saves.Serialize(Writer, State);
			};
			if (File.Exists(SaveFile))
				using (StreamReader Reader = new StreamReader(SaveFile)) GameState.PreviousSavedGame = (SaveableState)Saves.Deserialize(Reader);

			Sim.BeginSimulation();
			GameState.InitiateGame(new SaveableState { MapName = Sim.LoadedEpisode.StartMap }, false);
		}

		public object GetService(Type ServiceType)
		{
			return ServiceType == typeof(IGraphicsDeviceService) ? this : null;
		}

		/// <summary>
		/// One frame with these keys held: waits out a map load and its autosave, then input, update
		/// and draw; a game over reloads the current chamber.
		/// </summary>
		public void Frame(Keys[] Held)
		{
			while (GameState.State == GameStateModule.States.Loading || GameState.State == GameStateModule.States.Autosave) Thread.Sleep(1);
			Keyboard.State = new KeyboardState(Held);
			Input.Update(new GameTime(FrameTime), PlayerIndex.One);

			GameState.UpdateLock.WaitOne();
			if (GameState.State != GameStateModule.States.Loading)
			{
				Icons.PreUpdate();
				Sim.GetModule<UseActionModule>().ClearUseAction();
				Sim.Update((float)FrameTime.TotalSeconds);
				GameState.Input(Input);
			}
			GameState.UpdateLock.ReleaseMutex();

			if (GameState.State != GameStateModule.States.Loading && Sim.MapHeader != null)
			{
				RenderContext.Renderer.BeginScene(Sim.CameraModule.Camera);
				Sim.Draw(RenderContext);
				Bullets.Draw(RenderContext);
				Icons.Draw(RenderContext);
				RenderContext.Renderer.EndScene();
				Conversations.Draw(RenderContext);
			}
			if (GameState.State == GameStateModule.States.GameOver) GameState.ReloadCurrentChamber();
		}
	}

	static class Program
	{
		/// <summary>
		/// Antioch.exe &lt;content folder&gt; &lt;episode&gt;: each line on standard input is one frame and
		/// names the keys held in it (Keys names, e.g. "Right Space"); the game ends with its input.
		/// The game is saved to Antioch.save.xml in the content folder.
		/// Each frame writes one line: frame, state, map, player position, health, save variables,
		/// the conversation's last lines and open choices.
		/// </summary>
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: Antioch.exe <content folder> <episode>");
				return 1;
			}
			Game Game = new Game(args[0], args[1], Path.Combine(args[0], "Antioch.save.xml"));
			string Line;
			for (int Frame = 1; (Line = Console.ReadLine()) != null; Frame++)
			{
				Game.Frame(Line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(K => (Keys)Enum.Parse(typeof(Keys), K)).ToArray());
				Ralrarex.Data.EntityRecord Player = Game.GameState.Player;
				SaveableState Save = Game.GameState.ActiveSaveState ?? Game.GameState.MapEnteredSaveState;
				Console.WriteLine("{0} {1} {2} {3} {4} {5} | {6} | {7}", Frame, Game.GameState.State, Save.MapName,
					Player == null ? "-" : Player.Position.X.ToString("0.0") + "," + Player.Position.Y.ToString("0.0"),
					Player == null || Player.GetComponent<Health>() == null ? "-" : Player.GetComponent<Health>().CurrentHealth.ToString(),
					string.Join(",", Save.Variables.Select(V => V.Key + "=" + V.Value).ToArray()),
					string.Join(" / ", Game.Conversations.SpeechBuffer.ToArray()), string.Join(" / ", Game.Conversations.Options.ToArray()));
			}
			return 0;
		}
	}
}
