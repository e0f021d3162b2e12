/*
 * Runs a loaded map: it owns the entity list, the modules (physics, script, animation, camera) and
 * the episode's content manager. Map import hands each element to a handler that queues entities
 * and joints. Update commits queued creations, joints and destructions at the start of the next
 * tick, then updates modules in the order they were added. Draw paints the background texture and
 * then the entity layers. BeginSimulation and EndSimulation bracket a run and forward to every
 * module.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using Ralrarex.Data;
using Ralrarex.Renderer;
namespace DraveTo
{
	class EntityListSearcher : TweakableCollectionSearch
	{
		/// <summary>
		/// Returns the first entity whose name compares equal to Key, or null when none matches.
		/// </summary>
		public object Search(object Collection, string Key)
		{
			foreach (EntityRecord E in Collection as List<EntityRecord>)
				if (String.Compare(E.Name, Key) == 0)
					return E;
			return null;
		}
	}
	public class Simulation
	{
		public Settings settings;

		List<Module> Modules = new List<Module>();
		AnimationModule AnimationModule = new AnimationModule();
		public CameraModule CameraModule = new CameraModule();

		[TweakableCollection("Entities", typeof(EntityListSearcher))]
		public List<EntityRecord> Entities;

		[Tweakable("debug_physics")]
		public bool DebugPhysics;

		[Tweakable("debug_nav")]
		public bool DebugNavigation;

		public EpisodeContentManager EpisodeContent { get; private set; }
		MapData RawMap;
		public List<MapElement> Elements;

		public MapHeader MapHeader;

		public bool SupressPhysics;

		/// <summary>
		/// Creations and destructions requested during a tick are buffered and only applied at the
		/// start of the next Update, so Entities is not changed while modules iterate it.
		/// </summary>
		BufferedList<EntityRecord> _created = new BufferedList<EntityRecord>(), _destroyed = new BufferedList<EntityRecord>();
		BufferedList<Dynamic> _createdJoints = new BufferedList<Dynamic>();

		public Episode LoadedEpisode { get; private set; }

		public int TickCount;

		/// <summary>
		/// Clears out the scene.
		/// </summary>
		public void EndSimulation()
		{
			// Pre-created entities are skipped here because their teardown goes through
			// DestroyPrecreatedEntity.
			for (int i = 0; i < Entities.Count; i++)
			{
				if (Entities[i].state == EntityRecord.State.PreCreated)
					continue;
				Entities[i].Destroy();
			}
			Entities.Clear();
			Elements.Clear();
			// Fresh buffers drop anything still queued, so nothing from this run is committed into
			// the next one.
			_created = new BufferedList<EntityRecord>();
			_destroyed = new BufferedList<EntityRecord>();
			_createdJoints = new BufferedList<Dynamic>();
			foreach (Module m in Modules)
			{
				m.EndSimulation();
			}
		}

		public void BeginSimulation()
		{
			TickCount = 0;
			SupressPhysics = false;
			foreach (Module m in Modules)
			{
				m.BeginSimulation();
			}
		}

		string GetAssetName(string FileName)
		{
			// Keeps the text before the first dot, e.g. "level1.xnb" gives "level1". A name
			// without a dot makes IndexOf return -1 and Substring throw.
			return FileName.Substring(0, FileName.IndexOf('.'));
		}

		public void DefaultElementHandler(MapElement Element)
		{
			// An entity is marked Limbo and queued for the next Update. Each attached chunk with a
			// non-empty Effect is offered to every module.
			if (Element is EntityRecord)
			{
				(Element as EntityRecord).state = EntityRecord.State.Limbo;
				_created.Add(Element as EntityRecord);

				foreach (EntityElement E in (Element as EntityRecord).AttachedElements)
				{
					Chunk C = E as Chunk;
					if (C != null && C.Effect != null && C.Effect.Length > 0)
						foreach (Module m in Modules)
							m.EffectChunk(C, Element as EntityRecord);
				}
			}
			// Joints are queued separately so Update creates them after that tick's new entities
			// have been added.
			if (Element is Dynamic)
				_createdJoints.Add(Element as Dynamic);
		}

		public bool ImportMap(out MapData Import, string MapName, Vector2 Offset, bool IsBaseMap, Action<MapElement> ElementHandler)
		{
			Import = null;
			// A missing or unloadable map returns false with Import left null, and nothing else
			// changes.
			try { Import = new MapData(EpisodeContent.Load<MapData>(MapName)); }
			catch (Microsoft.Xna.Framework.Content.ContentLoadException)
			{
				return false;
			}

			if (IsBaseMap)
				RawMap = Import;

			Import.PostProcess(this, Offset, ElementHandler);
			if (IsBaseMap)
			{
				MapHeader = Import.Header;
				// Only the direction of gravity is kept. A zero vector stays zero, for no gravity.
				if (MapHeader.Gravity.LengthSquared() > 0) MapHeader.Gravity = Vector2.Normalize(MapHeader.Gravity);
			}
			return true;
		}

		public Simulation(IServiceProvider Services, Settings settings)
		{
			this.settings = settings;

			Entities = new List<EntityRecord>();
			Elements = new List<MapElement>();

			EpisodeContent = new EpisodeContentManager(Services, settings.ContentDirectory, settings.Episode);
			LoadedEpisode = EpisodeContent.Module;

			// The order of these calls fixes the order modules update in and which module
			// GetModule finds first.
			AddModule(new PhysicsModule(settings));
			AddModule(new ScriptModule());
			AddModule(AnimationModule);
			AddModule(CameraModule);
		}

		public void AddModule(Module NewModule)
		{
			Modules.Add(NewModule);
			NewModule.Sim = this;
		}

		public T GetModule<T>() where T : class
		{
			// Matches by type in the order modules were added and returns the first hit, or null
			// if none matches.
			foreach (Module m in Modules)
				if (m is T)
					return m as T;
			return null;
		}

		public void DrawEntity(EntityRecord E, RenderContext RenderContext)
		{
			if (E.Hidden || !E.Enabled) return;
			// The rotation is applied before the translation, so attached elements turn about the
			// entity's origin and then move to its position.
			RenderContext.PushMatrix(Matrix.CreateRotationZ(E.Angle) * Matrix.CreateTranslation(E.Position.X, E.Position.Y, 0));


			// Elements are drawn last to first, so the first attached element ends up painted on
			// top.
			for (int i = E.AttachedElements.Count - 1; i >= 0; i--)
			{
				RenderContext.Color = Vector4.One;
				var C = E.AttachedElements[i] as Chunk;
				if (C != null)
				{
					// Chunks with an effect are not drawn here, because DefaultElementHandler
					// hands them to the modules instead. The sprite width is Scale times
					// AspectRatio; e.g. scale 2 and ratio 1.5 give a size of 3 by 2.
					if (C.Effect == null || C.Effect.Length == 0)
					{
						RenderContext.Color = C.Tint;
						RenderContext.DrawSprite(EpisodeContent.GetTexture(C.Texture), C.Position, new Vector2(C.Scale * C.AspectRatio, C.Scale), C.Angle, C.Flip, C.BlendMode == Chunk._BlendMode.Add);
					}
				}
				// Colour is reset to white after each kind of element so one element's tint does
				// not leak onto the next.
				RenderContext.Color = Vector4.One;

				var P = E.AttachedElements[i] as EditorPolygon;
				if (P != null)
				{
					if (P.Type == EditorPolygon.Types.Draw || P.Type == EditorPolygon.Types.Both)
					{
						RenderContext.Color = P.Color;
						RenderContext.DrawRuntimePolygon(P, EpisodeContent.GetTexture(P.Texture), false);
					}
				}

				var Ccir = E.AttachedElements[i] as Circle;
				if (Ccir != null)
				{
					if (Ccir.Type == Circle.Types.Draw || Ccir.Type == Circle.Types.Both)
					{
						RenderContext.Color = Ccir.Color;
						RenderContext.DrawCircle(Ccir);
					}
				}

				var S = E.AttachedElements[i] as Spline;
				if (S != null)
					RenderContext.DrawSpline(S, EpisodeContent.GetTexture(S.Texture));
				var L = E.AttachedElements[i] as Line;
				if (L != null)
					RenderContext.DrawElementLine(L, EpisodeContent.GetTexture(L.Texture));
			}
			RenderContext.PopMatrix();
		}

		public void Draw(RenderContext RenderContext)
		{
			var Back = EpisodeContent.GetTexture(MapHeader.BackgroundTexture);
			if (Back != null)
				RenderContext.Renderer.DrawFullScreenQuad(Back, MapHeader.BackgroundScale);

			for (int i = 0; i < Entities.Count; i++)
			{
				EntityRecord E = Entities[i];
				if (E.DrawDepth == EntityRecord._DrawDepth.BackGround)
					DrawEntity(E, RenderContext);
			}
			for (int i = 0; i < Entities.Count; i++)
			{
				EntityRecord E = Entities[i];
				if (E.DrawDepth == EntityRecord._DrawDepth.MiddleGround)
					DrawEntity(E, RenderContext);
			}
			// Animations are drawn after middle-ground entities and before foreground ones.
			AnimationModule.Draw(RenderContext);
			for (int i = 0; i < Entities.Count; i++)
			{
				EntityRecord E = Entities[i];
				if (E.DrawDepth == EntityRecord._DrawDepth.ForeGround)
					DrawEntity(E, RenderContext);
			}
		}

		public void Update(float ElapsedSeconds)
		{
			TickCount++;
			PhysicsModule Physics = GetModule<PhysicsModule>();

			// Swap makes everything queued since the last tick readable. Anything queued while
			// this loop runs lands in the other list and waits for the next Update.
			_created.Swap();
			for (int i = 0; i < _created.Count; i++)
			{
				// Pre-created entities were initialised by InitializePrecreatedEntity, so they are
				// only added to the list here.
				if (_created[i].state != EntityRecord.State.PreCreated)
				{
					_created[i].Initialize(EpisodeContent);
					_created[i].state = EntityRecord.State.Initialized;
				}
				Entities.Add(_created[i]);
			}
			_created.ClearFront();

			_createdJoints.Swap();
			for (int i = 0; i < _createdJoints.Count; i++)
				Physics.CreateJoint(_createdJoints[i]);
			_createdJoints.ClearFront();

			_destroyed.Swap();
			// Null entries are skipped. Pre-created entities are removed from Entities without
			// Destroy, so they can be added back later.
			for (int i = 0; i < _destroyed.Count; i++)
			{
				EntityRecord E = _destroyed[i];
				if (E == null)
					continue;
				if (E.state != EntityRecord.State.PreCreated)
				{
					E.Destroy();
					E.state = EntityRecord.State.Dead;
				}
				Entities.Remove(E);
			}
			_destroyed.ClearFront();

			// Modules update only after all queued changes are applied, so they see this tick's
			// entity list.
			foreach (Module m in Modules)
				m.Update(ElapsedSeconds);
		}

		public void DestroyEntity(EntityRecord E)
		{
			_destroyed.Add(E);
		}
		public void AddPrecreatedEntity(EntityRecord E)
		{
			E.SetActive(true);
			_created.Add(E);
		}
		public void RemovePrecreatedEntity(EntityRecord E)
		{
			E.SetActive(false);
			_destroyed.Add(E);
		}

		/// <summary>
		/// Marks the entity PreCreated, so a later AddPrecreatedEntity adds it without Update
		/// initialising it again. PostProcess resolves it against the base map with no offset.
		/// </summary>
		public void InitializePrecreatedEntity(EntityRecord E, bool PostProcess)
		{
			if (PostProcess)
				E.PostProcess(Vector2.Zero, RawMap, this);
			E.Initialize(EpisodeContent);
			E.state = EntityRecord.State.PreCreated;
		}

		public void DestroyPrecreatedEntity(EntityRecord E)
		{
			E.Destroy();
		}
	}
}
