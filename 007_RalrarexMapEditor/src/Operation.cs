namespace Ralrarex.MapEditor
{
    /// <summary>
    /// One undoable change to the map. EditorState.PerformOperation runs Do and keeps the
    /// operation on the undo stack when Do asks for it; UndoOperation runs Undo on the most
    /// recent one.
    /// </summary>
    internal abstract class Operation
    {
        internal enum ReturnCode
        {
            AddToUndoStack,
            DoNotAddToUndoStack
        }

        internal abstract ReturnCode Do(EditorState ES);

        internal abstract void Undo(EditorState ES);
    }
}
