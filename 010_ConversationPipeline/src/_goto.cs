using System;
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    /// <summary>
    /// Jump to a label: opcode plus a code offset patched in the second pass.
    /// </summary>
    public class _goto : ConvNode
    {
        /// <summary>
        /// Index in Code of the placeholder that CompileSecondPass overwrites.
        /// </summary>
        int InstPtr;

        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            AddChild("", treeNode.ChildNodes[1]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Write the 4 byte opcode.
            context.Code.Add((Int32)OpCode.Goto);

            // Reserve the location, filled in on the second pass.
            InstPtr = context.Code.Count;
            // Zero placeholder keeps later offsets right before the target is known.
            context.Code.Add(0);
        }

        public override void CompileSecondPass(Compiler context)
        {
            // Write the location value for this label.
            if (!context.Labels.ContainsKey(ChildNodes[0].AsString))
                throw new InvalidOperationException();
            // An unknown label throws before anything is written.
            context.Code[InstPtr] = context.Labels[ChildNodes[0].AsString];
        }
    }
}
