/*
 * An undoable operation that adds one map element of a given type at a position. It registers the
 * element in the map, the element tree and the selection, then lets the type's initialization
 * attributes finish setting it up.
 */
using System;

using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor.Operations
{
    class NewMapElement : Operation
    {
        Vector2 Position;
        Type ElementType;

        Selection ItemAdded;

        public NewMapElement(Type Type, Vector2 Position)
        {
            ElementType = Type;
            this.Position = Position;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            // ElementType needs a public parameterless constructor and must derive from
            // MapElement; otherwise the as cast yields null and SetPosition throws.
            MapElement Element = Activator.CreateInstance(ElementType) as MapElement;
            Element.SetPosition(Position);

            ES.Map.Elements.Add(Element);
            // The new element is last, so its index is Count - 1, e.g. 4 when the map then holds
            // five elements.
            ItemAdded = new Selection(Element.SelectionType(), ES.Map.Elements.Count - 1, 0, 0);

            ES.AddNewMapElementToTree(Element, ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);

            object[] Attributes = ElementType.GetCustomAttributes(true);
            foreach (object Attribute in Attributes)
            {
                if (Attribute is EditorInitializationAttribute)
                {
                    (Attribute as EditorInitializationAttribute).Initialize_NewItem(Element, new EditorStateInterface(ES));
                }
            }

            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Removal is by the stored index, so operations done after this one must be undone
            // first for the element to still sit there.
            ES.Map.Elements.RemoveAt(ItemAdded.TopIndex);
            ES.RemoveMapElementFromTree(ItemAdded.TopIndex);
            ES.SelectItem(Selection.None); // Deselect old items
        }
    }
}
