/*
 * Swaps one element attached to the selected entity with its neighbour in the entity's element
 * list, as an undoable editor operation. Do finds the entity from the selection and refuses moves
 * past either end. It then copies the whole list, swaps two slots, rebuilds that entity's tree
 * node and selects the element at its new place. Undo puts the copied list back instead of
 * swapping again, so it depends on the Entity and StoredList fields set by the last Do that
 * changed something.
 */
using System;
using System.Collections.Generic;
using DraveTo;
using Ralrarex.Data;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace Ralrarex.MapEditor.Operations
{
    class ChangeElementOrder : Operation
    {
        public enum Direction
        {
            Up, Down
        }
        private Direction dir;

        private Selection Selected;
        private List<EntityElement> StoredList;
        private EntityRecord Entity;

        internal ChangeElementOrder(Selection Selected, Direction dir) 
        { 
            this.Selected = Selected;
            this.dir = dir;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            // get the entity to reorder
            Entity = ES.GetTopObject(Selected) as EntityRecord;
            if (Entity == null)
                return ReturnCode.DoNotAddToUndoStack;
            // Down moves toward index 0 and Up toward the end, so with three elements index 0
            // can't go Down and index 2 can't go Up; both return without touching the list.
            if ((Selected.MiddleIndex == 0) && (dir == Direction.Down))
                return ReturnCode.DoNotAddToUndoStack;
            if ((Selected.MiddleIndex == Entity.AttachedElements.Count - 1) && (dir == Direction.Up))
                return ReturnCode.DoNotAddToUndoStack;

            // This copy is taken before the swap, and Undo restores the whole order from it.
            StoredList = new List<EntityElement>(Entity.AttachedElements);
            int newIndex = 0;
            switch (dir)
            {
                case Direction.Down:
                    newIndex = Selected.MiddleIndex - 1;
                    break;
                case Direction.Up:
                    newIndex = Selected.MiddleIndex + 1;
                    break;
            }
            EntityElement temp = Entity.AttachedElements[Selected.MiddleIndex];
            Entity.AttachedElements[Selected.MiddleIndex] = Entity.AttachedElements[newIndex];
            Entity.AttachedElements[newIndex] = temp;

            ES.RebuildNode(Selected.TopIndex);
            // Only the middle index changes, so the moved element stays selected at its new
            // position.
            ES.SelectItem (new Selection(Selected.Type, Selected.TopIndex, newIndex, Selected.BottomIndex));

            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Don't worry about the index here
            Entity.AttachedElements.Clear();
            Entity.AttachedElements.AddRange(StoredList);

            // rebuild tree
            ES.RebuildNode(Selected.TopIndex);

            // recreate selection list
            ES.SelectItem(ES.Selected);
        }
    }
}
