/*
 * Creates a component of a type chosen at run time, adds it to the selected entity and selects it.
 * Undo removes the component by index and selects the entity. Do fills the Entity and ItemAdded
 * fields that Undo reads.
 */
using System;
using Ralrarex.Data;
using DraveTo;

namespace Ralrarex.MapEditor.Operations
{
    class NewComponent : Operation
    {
        private Selection Selected;
        private Selection ItemAdded;
        private Type ComponentType;
        private EntityRecord Entity;

        internal NewComponent(Selection Selected, Type ComponentType)
        { this.Selected = Selected; this.ComponentType = ComponentType; }

        #region Do and Undo

        internal override ReturnCode Do(EditorState ES)
        {
            // get the entity to add to
            Entity = ES.GetTopObject(Selected) as EntityRecord;
            if (Entity == null)
                return ReturnCode.DoNotAddToUndoStack;
            // ComponentType needs a parameterless constructor for Activator.CreateInstance. A type
            // that is not an EntityComponent gives null here.
            EntityComponent c = Activator.CreateInstance (ComponentType) as EntityComponent ;
            Entity.AttachedElements.Add(c);
            // After it is added, the component is given a reference back to its entity.
            c.Me = Entity;

            // The entity is read again from the map list, and Count - 1 is the new component's
            // index.
            this.ItemAdded = new Selection(Selection.Types.EntityElement, Selected.TopIndex, (ES.Map.Elements[Selected.TopIndex] as EntityRecord).AttachedElements.Count - 1, 0);
            ES.RebuildNode(ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);
            // done
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            Entity.AttachedElements.RemoveAt(ItemAdded.MiddleIndex);
            // rebuild tree
            ES.RebuildNode(ItemAdded.TopIndex);
            // recreate selection list
            ES.SelectItem(new Selection(Selection.Types.MapElement, ItemAdded.TopIndex, 0, 0));
        }

        #endregion
    }
}
