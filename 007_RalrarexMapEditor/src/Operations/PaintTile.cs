/*
 * Sets one tile of a tile grid to a new texture index, as an undoable step. The grid is looked up
 * again by top and middle index on each call. The previous texture is supplied by the caller
 * rather than read from the grid, and Undo writes that value back.
 */
using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Allows a tile in a tile grid to be changed to a different texture.
    /// </summary>
    class PaintTile : Operation
    {
        private Selection Selected;
        private int X;
        private int Y;
        private int Texture;
        private int OldTexture;

        internal PaintTile(Selection Selected, int X, int Y, int OldTexture, int NewTexture)
        {
            this.Selected = Selected;
            this.X = X;
            this.Y = Y;
            this.OldTexture = OldTexture;
            this.Texture = NewTexture;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            TileGrid Grid = ((ES.Map.Elements[Selected.TopIndex] as EntityRecord)
                .AttachedElements[Selected.MiddleIndex] as TileGrid);
            // Coordinates outside the grid leave it untouched and keep the step off the undo
            // stack; on a grid 4 tiles wide, an X of 4 is rejected.
            if (X < 0 || X >= Grid.Width) { return ReturnCode.DoNotAddToUndoStack; }
            if (Y < 0 || Y >= Grid.Height) { return ReturnCode.DoNotAddToUndoStack; }

            Grid[X, Y] = Texture;
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            ((ES.Map.Elements[Selected.TopIndex] as EntityRecord)
                .AttachedElements[Selected.MiddleIndex] as TileGrid)[X, Y] = OldTexture;
        }
    }
}
