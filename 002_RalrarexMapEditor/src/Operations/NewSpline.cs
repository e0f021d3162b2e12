/*
 * An undoable operation that attaches a new spline at the mouse to the selected entity and selects
 * it; undo detaches the spline and selects the entity again.
 */
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    class NewSpline : Operation
    {
        Selection Selected;
        Selection ItemAdded;

        internal NewSpline(Selection Selected)
        {
            this.Selected = Selected;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            EntityRecord Entity = ES.GetTopObject(Selected) as EntityRecord;

            // A selection that is not an entity leaves the map unchanged and keeps the operation
            // off the undo stack.
            if (Entity == null)
            {
                return ReturnCode.DoNotAddToUndoStack;
            }

            Vector2 EntityPosition = ES.Map.Elements[Selected.TopIndex].GetPosition();
            Spline Spline = new Spline();
            // Points are relative to the entity: with the entity at (10,10) and the mouse at
            // (15,12), they become (5,2), (9,2) and (9,6).
            Spline[0].Position = ES.RawMousePosition - EntityPosition;
            Spline[1].Position = ES.RawMousePosition - EntityPosition + new Vector2(4, 0);
            Spline[2].Position = ES.RawMousePosition - EntityPosition + new Vector2(4, 4);

            Entity.AttachedElements.Add(Spline);

            ItemAdded = new Selection(Selection.Types.EntityElement, Selected.TopIndex, Entity.AttachedElements.Count - 1, 0);

            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);

            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            (ES.Map.Elements[ItemAdded.TopIndex] as EntityRecord).AttachedElements.RemoveAt(ItemAdded.MiddleIndex);
            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(new Selection(Selection.Types.MapElement, ItemAdded.TopIndex, 0, 0));
        }
    }
}
