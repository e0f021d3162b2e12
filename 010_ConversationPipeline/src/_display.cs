/*
 * Compiles a display statement into the Display opcode followed by the string-table index of its
 * text.
 */
using System;
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    public class _display : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            // Keeps only the string literal; the display keyword at index 0 is dropped.
            AddChild("", treeNode.ChildNodes[1]);
        }

        /// <summary>
        /// The text is added first, so Count - 1 is its index. For example, with 3 strings already
        /// stored, the new one gets index 3.
        /// </summary>
        public override void CompileFirstPass(Compiler context)
        {
            // Write into the stringtable.
            context.StringTable.Add(ChildNodes[0].AsString);

            // Write the 4 byte opcode.
            context.Code.Add((Int32)OpCode.Display);

            // Write the 4 byte id.
            context.Code.Add(context.StringTable.Count - 1);
        }
    }
}
