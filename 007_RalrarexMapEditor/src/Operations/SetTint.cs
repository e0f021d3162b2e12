/*
 * Replaces the tint of a tintable item with a new colour vector, as an undoable step.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Allows the color tint to be set on a specified tintable item.
    /// </summary>
    class SetTint : Operation
    {
        private Tintable Tintable;
        private Vector4 OldTint;
        private Vector4 NewTint;

        internal SetTint(Tintable Tintable, Vector4 NewValue)
        {
            this.Tintable = Tintable;
            this.NewTint = NewValue;
            // The old tint is read when the operation is built, not in Do, so Undo restores the
            // value from the time of construction.
            OldTint = Tintable.GetTint();
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Tintable.SetTint(NewTint);
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            Tintable.SetTint(OldTint);
        }
    }
}
