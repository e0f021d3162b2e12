using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DraveTo;


namespace Ralrarex.Data
{
	public interface MapElement
	{
		// Position
		Vector2 GetPosition();
		void SetPosition(Vector2 Position); // Direct Setter
		Vector2 GetWorldPosition();
		Selection.Types SelectionType();

		// Misc
		MapElement Clone();
		Vector2 GetDimensions();
		// Process
		void PostProcess(Vector2 Offset, MapData Data, Simulation Sim);

		// Script input enumeration
		int AssignInputIDs(int NextID);
		/// <summary>
		/// Takes the next free ID and returns the one after those this element used.
		/// </summary>
		int AssignTargetIDs(int NextID);
		void EnumerateTargets(List<InputTerminal> Inputs, List<ReferenceTarget> Targets);
		
		// Various initialization
		void PreProcess();
		void ClearAllIDs();

		// Special for importing projects, not really for everyday use.
		void GatherDependencies(Action<string, string, string> Callback);
	}

	/// <summary>
	/// An object that script reference terminals can point at by ID.
	/// </summary>
	public interface ReferenceTarget
	{
		int ReferenceID { get; set; }	// Identifier for referencing things like toggle vision, map bounds, and so on.
		Vector2 GetWorldPosition();
	}

	// Tintable interface
	public interface Tintable
	{
		void SetTint(Vector4 Tint);
		Vector4 GetTint();
	}

	// Scalable Interface
	// An item that we allow the user to directly scale.
	public interface Scalable
	{
		object PrepareToScale();
		void ApplyScale(object Tag, float Delta);   // When passing a magnitude instead of mouse delta, we're specifying our own transform direction
		void Snap(Snapper Snapper);
	}

	// Rotatable Interface
	// An item that we allow the user to directly rotate.
	public interface Rotatable
	{
		object PrepareToRotate();
		void ApplyRotation(object Tag, float Rotation);
		void Snap(Snapper Snapper);
	}

	public interface Translatable
	{
		object PrepareToTranslate();
		void ApplyTranslation(object Tag, Vector2 MouseDelta);
		void Snap(Snapper Snapper);
	}

	public interface TexturedObject
	{
		string Texture { get; set; }

		void SetTexture(string ID, Texture2D Texture);
	}

	public interface EditorDrawable
	{
		void Draw(int ID, EditorDrawData Context, SelectionType Selected);
	}

	// Fixes a condition where our translate, scale, and rotate all rely on multi-selection
	// which means that we also need to double "rotate" the position.
	public interface Snapper
	{
		Vector2 SnapPosition(Vector2 V);
		float SnapScale(float s);
		float SnapRotation(float r);
	}

	// Pseudo-pointers for our terminals
	public interface Terminal
	{
		void SetTarget(object obj);
		object GetTarget();
	}

	// An interface for reshaping things.
	public interface HasVerticies
	{
		int Count { get; }
		Ralrarex.Data.Vertex this[int _index] { get; set; }

		void ClearDecomposedCache();
	}
}
