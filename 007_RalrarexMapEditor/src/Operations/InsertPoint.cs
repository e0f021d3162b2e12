/*
 * Inserts a new vertex at a given point into the polygon under the current editor selection, as an
 * undoable step. Do remembers the insertion index so that Undo removes that same vertex. Both Do
 * and Undo clear the polygon's decomposed cache after changing it.
 */
using System;
using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    /// <summary>
    /// Allows the addition of a line to an existing shape.
    /// </summary>
    class InsertPoint : Operation
    {
        private Selection Selected;
        private Vector2 Point;
        private EditorPolygon Polygon;
        private int InsertIndex;

        internal InsertPoint(Selection Selected, Vector2 Point)
        {
            this.Selected = Selected;
            this.Point = Point;
            Polygon = null;
            InsertIndex = 0;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            Polygon = ES.GetMiddleObject(ES.Selected) as EditorPolygon;

            if (Polygon == null) { return ReturnCode.DoNotAddToUndoStack; }

            // Only a line selection moves the insertion point to its bottom index; any other
            // selection type inserts at index 0.
            if (Selected.Type == Selection.Types.Line)
            { InsertIndex = Selected.BottomIndex; }

            Polygon.Insert(InsertIndex, new Vertex(Point));
            Polygon.ClearDecomposedCache();
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            Polygon.RemoveAt(InsertIndex);
            Polygon.ClearDecomposedCache();
        }
    }
}
