using System.Collections.Generic;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using Ralrarex.Math;

namespace DraveTo
{
	/// <summary>
	/// A module that allows you to keep entities around when we don't need them.
	/// </summary>
	public class RecycledEntityModule : Module
	{
		List<EntityRecord> Recycled = new List<EntityRecord>();
		List<EntityRecord> _entities = new List<EntityRecord>();
		protected _ListWrapper<EntityRecord> Entities;

		public RecycledEntityModule()
		{
			Entities = new _ListWrapper<EntityRecord>(_entities);
		}

		protected virtual void SetupEntity(EntityRecord Entity)
		{
			// Add whatever you want to your entity.
		}

		/// <summary>
		/// Reuses the most recently recycled entity first. Only brand-new entities go through
		/// SetupEntity and initialization.
		/// </summary>
		protected EntityRecord SpawnEntity()
		{
			EntityRecord Rec = null;
			if (Recycled.Count > 0)
			{
				Rec = Recycled[Recycled.Count - 1];
				Recycled.RemoveAt(Recycled.Count - 1);
			}
			else
			{
				Rec = new EntityRecord();
				Rec.Sim = Sim;
				SetupEntity(Rec);
				Sim.InitializePrecreatedEntity(Rec, true);
			}
			_entities.Add(Rec);
			Sim.AddPrecreatedEntity(Rec);
			return Rec;
		}

		/// <summary>
		/// A recycled entity is removed from the simulation but not destroyed, and it keeps its
		/// state for reuse.
		/// </summary>
		protected void RecycleEntity(EntityRecord Entity)
		{
			Sim.RemovePrecreatedEntity(Entity);
			Recycled.Add(Entity);
			_entities.Remove(Entity);
		}

		/// <summary>
		/// Destroys both live and recycled entities before clearing the lists.
		/// </summary>
		public override void EndSimulation()
		{
			// We have to be a little more careful shutting down with
			// so many new entities.
			for (int i = 0; i < _entities.Count; i++)
			{
				Sim.DestroyPrecreatedEntity(_entities[i]);
			}

			for (int i = 0; i < Recycled.Count; i++)
			{
				Sim.DestroyPrecreatedEntity(Recycled[i]);
			}

			Recycled.Clear();
			_entities.Clear();

			base.EndSimulation();
		}

		/// <summary>
		/// A read-only view that lets subclasses index live entities without changing the list.
		/// </summary>
		protected class _ListWrapper<T>
			where T : class
		{
			private List<T> _data;
			internal _ListWrapper(List<T> data)
			{
				_data = data;
			}

			public T this[int index]
			{
				get
				{
					return _data[index];
				}
			}

			public int Count
			{
				get
				{
					return _data.Count;
				}
			}
		}
	}
}
