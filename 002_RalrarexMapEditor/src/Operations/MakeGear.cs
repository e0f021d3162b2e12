/*
 * Builds a gear-shaped polygon from the given settings, adds it to the selected entity's elements
 * and selects it. Undo removes it by index and selects the entity.
 */
using System;
using System.Linq;
using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework;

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
            // get the entity to add to
            Entity = ES.GetTopObject(ES.Selected) as EntityRecord;
            if (Entity == null)
                return ReturnCode.DoNotAddToUndoStack;
            EditorPolygon p = GearFactory.CreateGear(_settings.Radius, _settings.Teeth, _settings.TipPercentage, _settings.ToothDepth);
            // The vertex order of the generated outline is reversed before it is attached.
            p.Reverse();
            Entity.AttachedElements.Add(p);
            // Count - 1 after Add is the index of the gear just appended.
            this.ItemAdded = new Selection(Selection.Types.EntityElement, Selected.TopIndex, Entity.AttachedElements.Count - 1, 0);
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
    }
}
