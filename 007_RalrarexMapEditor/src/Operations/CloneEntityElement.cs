/*
 * Duplicates one element attached to an entity and appends the copy to that entity's own list, as
 * an undoable step. Do records where the copy lands, so Undo can remove it and move the selection
 * back to the entity.
 */
using System;
using System.Linq;
using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    class CloneEntityElement : Operation
    {
        private Selection Selected;
        private Selection ItemAdded;
        private EntityRecord Entity;

        internal CloneEntityElement(Selection Selected)
        {
            this.Selected = Selected;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(Selected) as EntityRecord;

            if (Entity == null) { return ReturnCode.DoNotAddToUndoStack; }

            EntityElement Element = Entity.AttachedElements[Selected.MiddleIndex];

            EntityElement Clone = Element.Clone();

            // The middle index is read before Add, so the count at that moment is the copy's
            // index: with three elements attached, the clone lands at index 3.
            ItemAdded = new Selection(Selection.Types.Element, Selected.TopIndex,
                Entity.AttachedElements.Count, 0);

            Entity.AttachedElements.Add(Clone);

            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);

            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            Entity.AttachedElements.RemoveAt(ItemAdded.MiddleIndex);
            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(new Selection(Selection.Types.Entity, ItemAdded.TopIndex, 0, 0));
        }
    }
}
