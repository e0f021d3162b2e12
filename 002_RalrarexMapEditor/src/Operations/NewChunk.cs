/*
 * Creates a textured chunk at a clicked local position, attaches it to the selected entity and
 * selects it. Undo removes the chunk by index and selects the entity.
 */
using System;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using Ralrarex.Data;
using DraveTo;

namespace Ralrarex.MapEditor.Operations
{
    class NewChunk : Operation
    {
        private Selection Selected;
        private Selection ItemAdded;
        private XnaVector2 Position; // local coordinates
        private EntityRecord Entity;

        internal NewChunk(Selection Selected, XnaVector2 Position)
        { this.Selected = Selected; this.Position = Position; }

        #region Do and Undo

        internal override ReturnCode Do(EditorState ES)
        {
            // get the entity to add to
            Entity = ES.GetTopObject(Selected) as EntityRecord;
            if (Entity == null)
                return ReturnCode.DoNotAddToUndoStack;
            Chunk c = new Chunk();
            // Subtracting the element's position gives an offset from it; a click at (100,50) with
            // the element at (80,40) gives (20,10).
            c.Position = Position - ES.Map.Elements[Selected.TopIndex].GetPosition();
            // The configured scale is clamped to at least 0.1, so 0 or a negative value becomes
            // 0.1.
            float new_scale = ES._config.NewChunkScale;
            if (new_scale < 0.1f) new_scale = 0.1f;
            // The chunk gets both the selected texture key and the texture looked up from it.
            c.SetTexture(ES.SelectedTexture, ES.GetTexture(ES.SelectedTexture));
            c.Scale = new_scale;
            c.Angle = 0.0f;
            Entity.AttachedElements.Add(c);

            // Count - 1 after Add is the index of the new chunk.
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

        #endregion
    }
}
