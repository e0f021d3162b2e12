/*
 * Removes selected map elements, entity elements or polygon vertices, and puts them back on Undo.
 * Each selection is wrapped in an Item, which also keeps the object it pointed at. Do sorts the
 * items by Selection's ordering and works from the last to the first, while Undo reinserts from
 * the first to the last, so each insert mirrors a removal in reverse. Both end by clearing the
 * selection and rebuilding the whole tree.
 */
using System;
using System.Collections.Generic;
using DraveTo;
using Ralrarex.Data;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace Ralrarex.MapEditor.Operations
{
    class Delete : Operation
    {
        private List<Item> ToDelete = new List<Item>();

        public Delete(Selection What)
        {
            // Selections of type None are skipped. If nothing is left, Do only clears the
            // selection and rebuilds the tree.
            if (What.Type != Selection.Types.None)
                ToDelete.Add(new Item() { _object = What });
        }

        public Delete(Selection What, List<Selection> MultiWhat)
        {
            if (What.Type != Selection.Types.None)
                ToDelete.Add(new Item() { _object = What });
            // MultiWhat entries come after What, and duplicates are not filtered out here.
            foreach (Selection s in MultiWhat)
            {
                if (s.Type != Selection.Types.None)
                    ToDelete.Add(new Item() { _object = s });
            }
        }

        internal override ReturnCode Do(EditorState ES)
        {
            ToDelete.Sort();

            for (int i = ToDelete.Count - 1; i >= 0; i--)
            {
                Selection _object = ToDelete[i]._object;
                object o = ES.GetSelectionObject(_object);
                // The removed instance is kept so Undo can insert that same object again.
                ToDelete[i].StoredObject = o;

                // remove bindings in script
                if (o is MapElement)
                   (o as MapElement).ClearAllIDs();

                // remove object itself
                switch (_object.Type)
                {
                    case Selection.Types.MapElement:
                        ES.Map.Elements.RemoveAt(_object.TopIndex);
                        break;
                    case Selection.Types.EntityElement:
                        (ES.Map.Elements[_object.TopIndex] as EntityRecord).AttachedElements.RemoveAt(_object.MiddleIndex);
                        break;
                    case Selection.Types.Vertex:
                        EditorPolygon Polygon = ES.GetMiddleObject(_object) as EditorPolygon;
                        if (Polygon == null)
                            return ReturnCode.DoNotAddToUndoStack;
                        Polygon.RemoveAt(_object.BottomIndex);
                        Polygon.ClearDecomposedCache();
                        break;
                    // Any other selection type ends Do without an undo entry.
                    default: // abort
                        return ReturnCode.DoNotAddToUndoStack;
                }
            }

            ES.SelectItem(Selection.None);
            ES._RebuildTree();

            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            for (int i = 0; i < ToDelete.Count; i++)
            {
                Selection _object = ToDelete[i]._object;
                object o = ToDelete[i].StoredObject;
                // add object itself
                switch (_object.Type)
                {
                    case Selection.Types.MapElement:
                        ES.Map.Elements.Insert(_object.TopIndex, (MapElement)o);
                        break;
                    case Selection.Types.EntityElement:
                        (ES.Map.Elements[_object.TopIndex] as EntityRecord).AttachedElements.Insert(_object.MiddleIndex, (EntityElement)o);
                        break;
                    case Selection.Types.Vertex:
                        (ES.GetMiddleObject(_object) as EditorPolygon).Insert(_object.BottomIndex, (Vertex)o);
                        (ES.GetMiddleObject(_object) as EditorPolygon).ClearDecomposedCache();
                        break;
                }
            }

            ES.SelectItem(Selection.None);
            ES._RebuildTree();
        }

        #region // hold the object in the list to sort upon deconstruction

        /// <summary>
        /// Pairs a selection with the object removed for it. Equality, hash and ordering all go to
        /// the Selection, so ToDelete.Sort orders items by their selections.
        /// </summary>
        private class Item : IComparable<Item>
        {
            internal Selection _object;
            internal object StoredObject;

            public override int GetHashCode()
            {
                return _object.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Item)) return false;
                // Compares with Selection's == operator.
                return (this._object == (obj as Item)._object);
            }

            #region IComparable<Item> Members

            public int CompareTo(Item other)
            {
                return _object.CompareTo(other._object);
            }

            #endregion
        }

        #endregion
    }
}
