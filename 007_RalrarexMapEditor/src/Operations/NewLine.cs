/*
 * Do appends a copy of the selected line, or a new line, with the given ends to the selected
 * entity and selects it. Undo removes the line by the index kept in ItemAdded, so later additions
 * must be undone first, which the undo stack's order gives.
 */
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Adds a line between two points in entity-local coordinates to the selected entity, drawn
    /// like the selected line if a line is selected, and selects it.
    /// </summary>
    class NewLine : Operation
    {
        Selection Selected;
        Selection ItemAdded;
        Vector2 From, To;
        EntityRecord Entity;

        internal NewLine(Selection Selected, Vector2 From, Vector2 To)
        {
            this.Selected = Selected;
            this.From = From;
            this.To = To;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(Selected) as EntityRecord;
            Line Source = ES.GetMiddleObject(Selected) as Line;
            // Without an entity nothing changes and the step is not kept for undo.
            if (Entity == null)
            {
                return ReturnCode.DoNotAddToUndoStack;
            }

            Line Line = Source == null ? new Line() : new Line(Source);
            Line[0].Position = From;
            Line[1].Position = To;
            Entity.AttachedElements.Add(Line);

            // The line was appended, so its index is Count - 1; with three elements already
            // attached it lands at 3.
            ItemAdded = new Selection(Selection.Types.EntityElement, Selected.TopIndex, Entity.AttachedElements.Count - 1, 0);
            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            Entity.AttachedElements.RemoveAt(ItemAdded.MiddleIndex);
            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(Selected);
        }
    }
}
