/*
 * An undoable operation that attaches a new Circle to the selected entity, rebuilds that entity's
 * node and selects the circle. Undo removes the circle and selects the entity again.
 */
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
	class NewCircle : Operation
	{
		private Selection Selected;
		private Selection ItemAdded;
		private int Texture;
		private Vector2 Position;
		private EntityRecord Entity;
		
		internal NewCircle( Selection Selected, int Texture, Vector2 Position )
		{
			this.Selected = Selected;
			this.Texture = Texture;
			this.Position = Position;
		}
		
		internal override ReturnCode Do( EditorState ES )
		{
			Entity = ES.GetTopObject( Selected ) as EntityRecord;
			if( Entity == null )
			{
				return ReturnCode.DoNotAddToUndoStack;
			}
						
			Circle NewCircle = new Circle();
			// Stored relative to the entity: a click at (100,50) on an entity at (80,40) gives
			// (20,10).
			NewCircle.Position = Position - Entity.GetPosition();
			Entity.AttachedElements.Add( NewCircle );
			
			// The new circle is the last attached element, so an entity that already had two
			// elements gets middle index 2.
			ItemAdded = new Selection( Selection.Types.Item, Selected.TopIndex, (ES.Map.Elements[ Selected.TopIndex ] as EntityRecord).AttachedElements.Count - 1, 0 );
			
			ES.RebuildNode( ItemAdded.TopIndex );
			ES.SelectItem( ItemAdded );
			
			return ReturnCode.AddToUndoStack;
		}
		
		internal override void Undo( EditorState ES )
		{
			// This depends on undo running in reverse order, so the circle still sits at the
			// recorded index.
			Entity.AttachedElements.RemoveAt( ItemAdded.MiddleIndex );
			ES.RebuildNode( ItemAdded.TopIndex );
			ES.SelectItem( new Selection( Selection.Types.Entity, ItemAdded.TopIndex, 0, 0 ) );
		}
	}
}
