/*
 * Changes the line width of the polygon a selection refers to by a signed delta, as an undoable
 * step. Do resolves the selection each time it runs and records the width before and after the
 * change. Undo writes the recorded old width back onto that same polygon object.
 */
using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Border thickness can now be specified and changed for editor polygons.
    /// </summary>
    class ChangeLineWidth : Operation
    {
        private Selection _Owner;
        private EditorPolygon Owner;
        private float Delta;
        private float OldValue;
        private float NewValue;

        internal ChangeLineWidth(Selection Owner, float Delta)
        {
            this._Owner = Owner;
            this.Delta = Delta;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Owner = ES.GetSelectionObject(_Owner) as EditorPolygon;

            if (Owner != null)
            {
                OldValue = Owner.LineWidth;
                NewValue = OldValue + Delta;
                // Widths below 0.01 are raised to it, so a width of 0.5 with a delta of -1 gives
                // -0.5, which is stored as 0.01.
                if (NewValue < 0.01f) { NewValue = 0.01f; }
            }

            if (Owner == null) { return ReturnCode.DoNotAddToUndoStack; }

            Owner.LineWidth = NewValue;
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            Owner.LineWidth = OldValue;
        }
    }
}
