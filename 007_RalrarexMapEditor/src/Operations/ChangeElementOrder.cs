/*
 * Moves the selected attached element of an entity one place up or down by swapping it with its
 * neighbour, and keeps a copy of the previous order so Undo can restore it. Moves that would leave
 * the list are refused without entering the undo stack.
 */
using System;
using System.Collections.Generic;

namespace Ralrarex.MapEditor.Operations
{
    class ChangeElementOrder : Operation
    {
        internal ChangeElementOrder(Engine.Selection Selected, Direction dir)
        {
            this.Selected = Selected;
            this.dir = dir; 
        }

        public enum Direction { Up, Down };
        Direction dir;
        Engine.Selection Selected;
        List<Data.EntityElement> StoredList;
        Data.EntityRecord Entity;
        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(Selected) as Data.EntityRecord;
            if (Entity == null)
                return ReturnCode.DoNotAddToUndoStack;
            // Down lowers the index, so it is refused at index 0; Up raises it, so it is refused
            // at the last index.
            if (Selected.MiddleIndex == 0 && dir == Direction.Down)
                return ReturnCode.DoNotAddToUndoStack;
            if (Selected.MiddleIndex == Entity.AttachedElements.Count - 1 && dir == Direction.Up)
                return ReturnCode.DoNotAddToUndoStack;
            
            // The copy is taken before the swap, and Undo puts this copy back as the entity's
            // list.
            StoredList = new List<Data.EntityElement>(Entity.AttachedElements);
            int newIndex = 0;
            switch (dir)
            {
                case  Direction.Up: 
                    newIndex = Selected.MiddleIndex + 1;
                    break;
                case Direction.Down:
                    newIndex = Selected.MiddleIndex - 1;
                    break;
            }
            var tmp = Entity.AttachedElements[Selected.MiddleIndex];
            // For example, with three elements and MiddleIndex 1 moving Up, elements 1 and 2 trade
            // places and the selection follows to index 2.
            Entity.AttachedElements[Selected.MiddleIndex] = Entity.AttachedElements[newIndex];
            Entity.AttachedElements[newIndex] = tmp;
            ES.RebuildNode(Selected.TopIndex);
            ES.SelectItem(new Engine.Selection(Selected.Type, Selected.TopIndex, newIndex, Selected.BottomIndex));
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // The stored list is put back before the node is rebuilt from it.
            Entity.AttachedElements = StoredList;
            ES.RebuildNode(Selected.TopIndex);
            ES.SelectItem(ES.Selected);
        }
    }
}
