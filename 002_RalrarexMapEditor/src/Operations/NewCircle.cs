/*
 * An undoable operation that attaches a new Circle to the entity named by a selection and then
 * selects that circle. If the selection does not resolve to an EntityRecord, Do returns
 * DoNotAddToUndoStack and nothing changes. Undo removes the circle by the index it was given, so
 * it relies on the attached-elements list being unchanged since Do.
 */
using Microsoft.Xna.Framework;
using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    class NewCircle : Operation
    {
        Selection Selected;
        Selection ItemAdded;
        Vector2 Position;
        EntityRecord Entity;

        // ---------------------------------------------------------------------------

        internal NewCircle(Selection Selected, Vector2 Position)
        {
            this.Selected = Selected;
            this.Position = Position;
        }

        // ---------------------------------------------------------------------------

        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(Selected) as EntityRecord;
            if (Entity == null)
            {
                return ReturnCode.DoNotAddToUndoStack;
            }

            Circle circle = new Circle();
            // The circle stores its position relative to the entity. With a click at (10,5) and
            // the entity at (8,2), the circle's position is (2,3).
            circle.Position = Position - Entity.GetPosition();
            Entity.AttachedElements.Add(circle);

            // The middle index is the last slot of the attached list, which is the circle just
            // added.
            ItemAdded = new Selection(Selection.Types.EntityElement, Selected.TopIndex, (ES.Map.Elements[Selected.TopIndex] as EntityRecord).AttachedElements.Count - 1, 0);
            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);
            return ReturnCode.AddToUndoStack;
        }

        // ---------------------------------------------------------------------------

        internal override void Undo(EditorState ES)
        {
            Entity.AttachedElements.RemoveAt(ItemAdded.MiddleIndex);
            ES.RebuildNode(ItemAdded.TopIndex);
            // After removal, the selection falls back to the owning entity as a map element.
            ES.SelectItem(new Selection(Selection.Types.MapElement, ItemAdded.TopIndex, 0, 0));
        }
    }
}
