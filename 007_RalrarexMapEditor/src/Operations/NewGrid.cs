/*
 * Adds a tile grid of a given width and height to the selected entity, with every tile set to one
 * texture index, as an undoable step. Do builds and fills the grid, places it relative to the
 * entity, appends it and selects it. Undo removes it by its recorded index and selects the entity.
 */
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Allows the addition of a new tile grid to the world.
    /// </summary>
    class NewGrid : Operation
    {
        private Selection Selected;
        private Selection ItemAdded;
        private int Width;
        private int Height;
        private int Texture;
        private Vector2 Position;
        private EntityRecord Entity;

        internal NewGrid(Selection Selected, int Width, int Height, int Texture, Vector2 Position)
        {
            this.Selected = Selected;
            this.Width = Width;
            this.Height = Height;
            this.Texture = Texture;
            this.Position = Position;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Entity = ES.GetTopObject(Selected) as EntityRecord;

            if (Entity == null) { return ReturnCode.DoNotAddToUndoStack; }

            TileGrid Grid = new TileGrid(Width, Height);

            // Every cell is filled, so a 3 by 2 grid sets six tiles; the texture index is stored
            // exactly as given.
            for (int TileX = 0; TileX < Width; TileX++)
            {
                for (int TileY = 0; TileY < Height; TileY++)
                {
                    Grid[TileX, TileY] = Texture;
                }
            }

            // The position is stored relative to the entity's position, so a grid placed at (40,
            // 40) under an entity at (10, 0) gets (30, 40).
            Grid.Position = Position - ES.Map.Elements[Selected.TopIndex].GetPosition();
            Grid.Scale = Width;
            Grid.Angle = 0;

            Entity.AttachedElements.Add(Grid);

            // The new grid is last in the entity's list, so its index is the count minus one.
            ItemAdded = new Selection(Selection.Types.Element, Selected.TopIndex,
                (ES.Map.Elements[Selected.TopIndex] as EntityRecord).AttachedElements.Count - 1, 0);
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
