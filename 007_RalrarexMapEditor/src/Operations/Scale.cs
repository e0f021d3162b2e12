/*
 * Scales a scalable item by a delta tied to a transformation tag, optionally snapping it
 * afterward, as an undoable step.
 */
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Allows the scale of scalables to be changed.
    /// </summary>
    class Scale : Operation
    {
        private object TransformationTag;
        private float Delta;
        private Scalable Scalable;
        private bool Snap;

        internal Scale(Scalable Scalable, float Delta, object Tag, bool Snap)
        {
            this.Scalable = Scalable;
            this.Delta = Delta;
            this.TransformationTag = Tag;
            this.Snap = Snap;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Scalable.ApplyScale(TransformationTag, Delta);

            if (Snap)
            {
                Scalable.Snap(Snapper.GetSnapper(ES));
            }
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Undo reapplies the scale for the same tag with a delta of 0 instead of the negated
            // delta.
            Scalable.ApplyScale(TransformationTag, 0f);
        }
    }
}
