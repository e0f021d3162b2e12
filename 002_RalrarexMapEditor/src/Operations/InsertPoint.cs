/*
 * Inserts a new vertex at a local position into the polygon under the editor's current selection,
 * and removes it again on Undo. The vertex goes at the selected vertex's index when a vertex is
 * selected, and otherwise at index 0.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace Ralrarex.MapEditor.Operations
{
    class InsertPoint : Operation
    {
        private Selection Selected;
        private XnaVector2 Point; // local coordinates
        private EditorPolygon Polygon;
        private int InsertIndex;

        internal InsertPoint(Selection Selected, XnaVector2 Point)
        { this.Selected = Selected; this.Point = Point; Polygon = null; InsertIndex = 0; }

        #region Do and Undo

        internal override ReturnCode Do(EditorState ES)
        {
            // Get selected
            Polygon = ES.GetMiddleObject(ES.Selected) as EditorPolygon;
            if (Polygon == null)
                return ReturnCode.DoNotAddToUndoStack;
            if (Selected.Type == Selection.Types.Vertex) InsertIndex = Selected.BottomIndex;

            // Insert point
            Polygon.Insert(InsertIndex, new Vertex(Point));
            Polygon.ClearDecomposedCache();

            // done
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Removes by the index Do used.
            Polygon.RemoveAt(InsertIndex);
            Polygon.ClearDecomposedCache();
        }

        #endregion
    }
}
