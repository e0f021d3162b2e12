/*
 * An undoable change of a terminal's target. It stores both the old and new target objects. Do
 * applies the new one and always asks to be put on the undo stack. Undo puts back the old target
 * that was passed in, not one read from the terminal.
 */
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Operations
{
    class TerminalTargetChanged : Operation
    {
        Terminal Terminal;
        object OldTarget;
        object NewTarget;

        // ---------------------------------------------------------------------------

        internal TerminalTargetChanged(Terminal Terminal, object OldTarget, object NewTarget)
        {
            this.Terminal = Terminal;
            this.OldTarget = OldTarget;
            this.NewTarget = NewTarget;
        }

        // ---------------------------------------------------------------------------

        internal override ReturnCode Do(EditorState ES)
        {
            Terminal.SetTarget(NewTarget);
            return ReturnCode.AddToUndoStack;
        }

        // ---------------------------------------------------------------------------

        internal override void Undo(EditorState ES)
        {
            Terminal.SetTarget(OldTarget);
        }
    }
}
