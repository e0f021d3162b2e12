/*
 * Creates a map element of a given type at a position, appends it to the map and the tree, and
 * selects it. Any EditorInitializationAttribute on the type then initializes it. Undo removes it
 * again by its stored index.
 */
using System;
using Microsoft.Xna.Framework;
using DraveTo;

namespace Ralrarex.MapEditor.Operations
{
    class NewMapElement: Operation
    {
        Vector2 Position;
        Type ElementType;
        Selection ItemAdded;
        public NewMapElement(Type Type, Vector2 Position)
        {
            this.ElementType = Type;
            this.Position = Position;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            // The type needs a parameterless constructor and must derive from MapElement, or
            // Element is null and the next line throws.
            var Element = Activator.CreateInstance(ElementType) as Data.MapElement;
            Element.SetPosition(Position);
            ES.Map.Elements.Add(Element);
            ItemAdded = new Selection(Element.SelectionType(), ES.Map.Elements.Count - 1);
            ES.AddNewMapElementToTree(Element, ItemAdded.TopIndex);
            ES.SelectItem(ItemAdded);
            object[] Attributes = ElementType.GetCustomAttributes(true);
            foreach (var attribute in Attributes)
            {
                if (attribute is EditorInitializationAttribute)
                    (attribute as EditorInitializationAttribute).Initialize_NewItem(Element, new EditorStateInterface(ES));
            }
            return ReturnCode.AddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            // Relies on the element still sitting at the index it was appended at.
            ES.Map.Elements.RemoveAt(ItemAdded.TopIndex);
            ES.RemoveMapElementFromTree(ItemAdded.TopIndex);
            ES.SelectItem(Selection.None);
        }
    }
}
