/*
 * Adds a textured chunk to the selected entity at a given world position, as an undoable step. Do
 * rejects a missing entity or a texture index outside the texture table. It then builds the chunk,
 * appends it, rebuilds the entity's tree node and selects it. Undo removes the chunk by its
 * recorded index and selects the entity.
 */
using System;
using System.Linq;
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Allows the addition of a new chunk to the world.
    /// </summary>
    class NewChunk : Operation
    {
        private Selection Selected;
        private Selection ItemAdded;
        private int Texture;
        private Vector2 Position;
        private EntityRecord Entity;

        internal NewChunk(Selection Selected, int Texture, Vector2 Position)
        {
            this.Selected = Selected;
            this.Texture = Texture;
            this.Position = Position;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(Selected) as EntityRecord;

            if (Entity == null) { return ReturnCode.DoNotAddToUndoStack; }

            if (Texture < 0 || Texture >= ES.TextureTable.Count)
            { return ReturnCode.DoNotAddToUndoStack; }

            Chunk Chunk = new Chunk();

            // The chunk's position is kept relative to the entity: a point at (150, 80) with the
            // entity at (100, 50) is stored as (50, 30).
            Chunk.Position = Position - ES.Map.Elements[Selected.TopIndex].GetPosition();
            Chunk.Texture = Texture;

            float Scale = ES._config.NewChunkScale;

            // The configured scale has a floor of 0.1, so a setting of 0.05 gives 0.1.
            if (Scale < 0.1f) { Scale = 0.1f; }

            Chunk.SetTexture(Texture, ES.TextureTable[Texture]);
            Chunk.Scale = Scale;
            Chunk.Angle = 0;
            Entity.AttachedElements.Add(Chunk);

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
