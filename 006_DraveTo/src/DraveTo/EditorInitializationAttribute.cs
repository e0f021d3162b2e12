/*
 * Base attribute whose three virtual hooks take an element and the editor state interface and do
 * nothing by default; InitializeTemplatedScript overrides them.
 */
using System;

namespace DraveTo
{
    [AttributeUsage(AttributeTargets.Class)]
    public class EditorInitializationAttribute : Attribute
    {
        public virtual void Initialize_NewItem(object Element, EditorStateInterface ESI)
        {
        }

        public virtual void Initialize_EditorLoad(object Element, EditorStateInterface ESI)
        {
        }

        public virtual void OnPropertyChange(object Element, EditorStateInterface ESI)
        {
        }
    }
}
