using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
	class AssignTexture : Operation
	{
		private Selection _Owner;
		private TexturedObject Owner;
		private int NewValue;
		private int OldValue;
		
		internal AssignTexture( Selection Owner, int NewValue )
		{
			this._Owner = Owner;
			this.NewValue = NewValue;
		}
					
		internal override ReturnCode Do( EditorState ES )
		{
			// Resolved on every Do so Undo acts on the object found at that time.
			Owner = ES.GetSelectionObject( _Owner ) as TexturedObject;
			if( Owner != null )
			{
				OldValue = Owner.GetTexture();
				// A negative index clears the texture instead of indexing the table.
				Owner.SetTexture( NewValue, ( NewValue >= 0 ) ? ES.TextureTable[ NewValue ] : null );
				// Nothing is pushed when the selection is not textured, so Undo never sees a null
				// Owner.
				return ReturnCode.AddToUndoStack;
			}
			return ReturnCode.DoNotAddToUndoStack;
		}
		
		internal override void Undo( EditorState ES )
		{
			Owner.SetTexture( OldValue, ( OldValue >= 0 ) ? ES.TextureTable[ OldValue ] : null );
		}
	}
}
