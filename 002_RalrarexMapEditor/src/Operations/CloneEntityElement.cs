/*
 * Appends a copy of the selected entity element to the end of its entity's attached-element list
 * and selects the copy. Undo removes that copy by its recorded index and then selects the entity
 * itself.
 */
using System;
using System.Linq;
using Ralrarex.Data;
using DraveTo;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace Ralrarex.MapEditor.Operations
{
    class CloneEntityElement : Operation
    {
        private Selection Selected;
        private Selection ItemAdded;
        private EntityRecord Entity;

        internal CloneEntityElement(Selection Selected)
        { this.Selected = Selected; }

        #region Do and Undo

        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(Selected) as EntityRecord;
            if (Entity == null)
                return ReturnCode.DoNotAddToUndoStack;

            EntityElement old = Entity.AttachedElements[Selected.MiddleIndex];
            EntityElement copy = old.Clone();

            // Count is read before Add, so it is the copy's index once appended; with 4 elements
            // the copy lands at index 4.
            this.ItemAdded = new Selection(Selection.Types.EntityElement, Selected.TopIndex, Entity.AttachedElements.Count, 0);
            Entity.AttachedElements.Add(copy);

            // rebuild and select
            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);

            // done
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Removal is by position, so this expects the list to be as Do left it.
            Entity.AttachedElements.RemoveAt(ItemAdded.MiddleIndex);
            // rebuild tree
            ES.RebuildNode(ItemAdded.TopIndex);
            // recreate selection list
            ES.SelectItem(new Selection(Selection.Types.MapElement, ItemAdded.TopIndex, 0, 0));
        }

        #endregion
    }
}
