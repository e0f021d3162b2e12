/*
 * Rotates a rotatable item by a delta tied to a transformation tag, optionally snapping it
 * afterward, as an undoable step.
 */
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Operation class for rotating a rotatable by a specified amount.
    /// </summary>
    class Rotate : Operation
    {
        private object TransformationTag;
        private float RotationDelta;
        private Rotatable Rotatable;
        private bool Snap;

        internal Rotate(Rotatable Rotatable, float RotationDelta, object Tag, bool Snap)
        {
            this.Rotatable = Rotatable;
            this.RotationDelta = RotationDelta;
            this.TransformationTag = Tag;
            this.Snap = Snap;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Rotatable.ApplyRotation(TransformationTag, RotationDelta);

            if (Snap)
            {
                // The snapper is fetched from the editor state at the time Do runs.
                Rotatable.Snap(Snapper.GetSnapper(ES));
            }
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Undo does not negate the delta; it reapplies the rotation for the same tag with a
            // delta of 0.
            Rotatable.ApplyRotation(TransformationTag, 0);
        }
    }
}
