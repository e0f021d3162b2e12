/*
 * Merges two multi-selected entities: B's elements are shifted by the difference of the two
 * positions, moved into A, and B is removed from the map. The constructor copies both element
 * lists and map indexes when the operation is created. Do and Undo rebuild the lists from those
 * copies as a whole. Undo restores both lists, shifts B's elements back by the opposite offset and
 * reinserts B at its old index.
 */
using System.Collections.Generic;
using Ralrarex.Data;
using DraveTo;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace Ralrarex.MapEditor.Operations
{
    class MergeEntities : Operation
    {
        private EntityRecord EntityA, EntityB;
        private List<EntityElement> ElementsA, ElementsB;
        private int EntityAIndex, EntityBIndex;

        internal MergeEntities(EditorState ES)
        {
            // If there are not exactly two selections, both entity fields stay null, and Do then
            // shows a message box.
            if (ES.MultiSelection.Count == 2)
            {
                EntityA = ES.GetTopObject(ES.MultiSelection[0]) as EntityRecord;
                EntityB = ES.GetTopObject(ES.MultiSelection[1]) as EntityRecord;
            }
            if (EntityA != null && EntityB != null)
            {
                ElementsA = new List<EntityElement>(EntityA.AttachedElements);
                ElementsB = new List<EntityElement>(EntityB.AttachedElements);
                EntityAIndex = ES.MultiSelection[0].TopIndex;
                EntityBIndex = ES.MultiSelection[1].TopIndex;
            }
        }

        internal override ReturnCode Do(EditorState ES)
        {
            if (EntityA == null || EntityB == null)
            {
                System.Windows.Forms.MessageBox.Show("Select 2 (and only 2) entities.");
                return ReturnCode.DoNotAddToUndoStack;
            }

            // translate B
            foreach (EntityElement x in ElementsB)
            {
                if (x is Translatable)
                {
                    // The offset is B.Position - A.Position; with B at (10,0) and A at (4,0), each
                    // translatable element of B is moved by (6,0).
                    object State = (x as Translatable).PrepareToTranslate();
                    (x as Translatable).ApplyTranslation(State, EntityB.Position - EntityA.Position);
                }
            }

            // merge and remove
            EntityA.AttachedElements.Clear();
            EntityA.AttachedElements.AddRange(ElementsA);
            EntityA.AttachedElements.AddRange(ElementsB);
            // Uses the index recorded at construction.
            ES.Map.Elements.RemoveAt(EntityBIndex);

            // clear multiselection
            ES.MultiSelection.Clear();

            // rebuild tree
            ES.SelectItem(Selection.None);
            ES._RebuildTree();

            ES.OnInvalidateMap();

            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // out with the new
            EntityA.AttachedElements.Clear();
            EntityA.AttachedElements.AddRange(ElementsA);
            EntityB.AttachedElements.Clear();
            EntityB.AttachedElements.AddRange(ElementsB);

            // translate B back
            foreach (EntityElement x in ElementsB)
            {
                if (x is Translatable)
                {
                    object State = (x as Translatable).PrepareToTranslate();
                    (x as Translatable).ApplyTranslation(State, EntityA.Position - EntityB.Position);
                }
            }

            // add back
            ES.Map.Elements.Insert(EntityBIndex, EntityB);

            // recreate selection list
            ES.SelectItem(Selection.None);
            ES._RebuildTree();

            ES.OnInvalidateMap();
        }
    }
}
