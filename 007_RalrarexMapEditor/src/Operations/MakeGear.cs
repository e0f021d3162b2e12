/*
 * Builds a gear-shaped polygon from the stored gear settings and attaches it to the entity under
 * the current selection, as an undoable step. The new element is appended and selected, and its
 * tree node is rebuilt. Undo removes it by the recorded index and selects the entity again.
 */
using System;
using System.Linq;
using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    class MakeGear : Operation
    {
        private Selection Selected;
        private Selection ItemAdded;
        private CreateGearProperties _settings;
        private EntityRecord Entity;

        internal MakeGear(Selection Selected, CreateGearProperties _settings)
        {
            this.Selected = Selected;
            this._settings = _settings;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(ES.Selected) as EntityRecord;
            if (Entity == null) { return ReturnCode.DoNotAddToUndoStack; }

            EditorPolygon EP = GearFactory.CreateGear(_settings.Radius, _settings.Teeth,
                _settings.TipPercentage, _settings.ToothDepth);
            EP.Reverse();

            Entity.AttachedElements.Add(EP);
            // The gear is appended last, so its index is the new count minus one; with two
            // elements already attached, the gear sits at index 2.
            ItemAdded = new Selection(Selection.Types.Element, Selected.TopIndex,
                Entity.AttachedElements.Count - 1, 0);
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
