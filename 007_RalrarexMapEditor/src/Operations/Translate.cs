/*
 * Moves one or more translatable objects by a mouse delta, handing each object its own tag, and
 * optionally snaps each one afterwards. Undo reapplies each tag with a zero delta instead of
 * subtracting the delta.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    class TransformItem
    {
        /// <summary>
        /// Handed back unchanged to ApplyTranslation for its item.
        /// </summary>
        internal object TransformationTag;
        internal object Transformee;
    }
    class Translate : Operation
    {
        List<TransformItem> Transformees;
        Vector2 MouseDelta;
        bool Snap;
        internal Translate(Data.Translatable Translatable, Vector2 MouseDelta, object Tag, bool Snap)
        {
            Transformees = new List<TransformItem>();
            Transformees.Add(new TransformItem() { TransformationTag = Tag, Transformee = Translatable });
            this.MouseDelta = MouseDelta;
            this.Snap = Snap;
        }

        internal Translate(List<TransformItem> Transformees, Vector2 MouseDelta, bool Snap)
        {
            // Copies the list so later changes to the caller's list do not alter this operation;
            // the items themselves are shared.
            this.Transformees = new List<TransformItem>(Transformees);
            this.MouseDelta = MouseDelta;
            this.Snap = Snap;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            foreach (var item in Transformees)
            {
                (item.Transformee as Data.Translatable).ApplyTranslation(item.TransformationTag, MouseDelta);
                if(Snap)
                    (item.Transformee as Data.Translatable).Snap(Snapper.GetSnapper(ES));
            }
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            foreach (var item in Transformees)
            {
                (item.Transformee as Data.Translatable).ApplyTranslation(item.TransformationTag, Vector2.Zero);
            }
        }
    }
}
