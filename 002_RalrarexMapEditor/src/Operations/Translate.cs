/*
 * An undoable move of one or more Translatable objects by a mouse delta, each with an opaque tag
 * that is passed back to its ApplyTranslation.
 */
using System;
using System.Collections.Generic;

using DraveTo;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    class TransformItem
    {
        /// <summary>
        /// Passed unchanged to ApplyTranslation on both Do and Undo.
        /// </summary>
        internal Object TransformationTag;
        internal Object Transformee;
    }

    class Translate : Operation
    {
        List<TransformItem> Transformees;
        Vector2 MouseDelta;

        bool Snap;

        internal Translate(Translatable Translatable, Vector2 MouseDelta, Object Tag, bool Snap)
        {
            Transformees = new List<TransformItem>();
            Transformees.Add(new TransformItem { TransformationTag = Tag, Transformee = Translatable });

            this.MouseDelta = MouseDelta;
            this.Snap = Snap;
        }

        internal Translate(List<TransformItem> Transformees, Vector2 MouseDelta, bool Snap)
        {
            // The list is copied, so the caller may change its own list afterwards; the
            // TransformItem objects themselves are shared.
            this.Transformees = new List<TransformItem>(Transformees);
            this.MouseDelta = MouseDelta;
            this.Snap = Snap;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            foreach (TransformItem Item in Transformees)
            {
                (Item.Transformee as Translatable).ApplyTranslation(Item.TransformationTag, MouseDelta);

                // Snapping follows each item's translation and uses the shared editor Snapper.
                if (Snap)
                {
                    (Item.Transformee as Translatable).Snap(Snapper.GetSnapper(ES));
                }
            }

            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Undo calls ApplyTranslation again with the same tag and a zero delta, without
            // snapping.
            foreach (TransformItem Item in Transformees)
            {
                (Item.Transformee as Translatable).ApplyTranslation(Item.TransformationTag, Vector2.Zero);
            }
        }
    }
}
