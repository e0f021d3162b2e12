/*
 * An undoable texture assignment on the selected object that records the previous texture name so
 * Undo can restore it.
 */
using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
	class AssignTexture : Operation
	{
		private Selection _Owner;
		private TexturedObject Owner;
		private string NewValue;
		private string OldValue;
		
		internal AssignTexture( Selection Owner, string NewValue )
		{
			this._Owner = Owner;
			this.NewValue = NewValue;
		}
					
		internal override ReturnCode Do( EditorState ES )
		{
			Owner = ES.GetSelectionObject( _Owner ) as TexturedObject;
			// A selection that isn't a TexturedObject changes nothing and stays off the undo
			// stack.
			if( Owner != null )
			{
				OldValue = Owner.Texture;
				// A null name, or one that no loaded texture has, passes a null texture.
				Owner.SetTexture( NewValue, ES.GetTexture( NewValue ) );
				return ReturnCode.AddToUndoStack;
			}
			return ReturnCode.DoNotAddToUndoStack;
		}
		
		internal override void Undo( EditorState ES )
		{
			// Undo reuses the object captured by Do instead of resolving the selection again.
			Owner.SetTexture( OldValue, ES.GetTexture( OldValue ) );
		}
	}
}
