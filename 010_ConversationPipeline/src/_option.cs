/*
 * Compiles an option into three ints: the Option opcode, the string-table index of its text, and
 * the code index of its target label.
 */
using System;
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    public class _option : ConvNode
    {
        /// <summary>
        /// Index of the target slot reserved in the first pass, which the second pass fills in.
        /// </summary>
        int InstPtr;
        
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            AddChild("", treeNode.ChildNodes[1]);
            // Only the goto's label child is taken, not the goto node itself, so no separate Goto
            // opcode is emitted for an option.
            AddChild("", treeNode.ChildNodes[2].ChildNodes[1]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Write into the stringtable.
            context.StringTable.Add(ChildNodes[0].AsString);

            // Write the 4 byte opcode.
            context.Code.Add((Int32)OpCode.Option);

            // Write the stringtable id.
            context.Code.Add(context.StringTable.Count - 1);

            // Save the label for second pass.
            InstPtr = context.Code.Count;
            // Placeholder target, because the label may be defined later in the script.
            context.Code.Add(0);
        }

        public override void CompileSecondPass(Compiler context)
        {
            // Write the label.
            if (!context.Labels.ContainsKey(ChildNodes[1].AsString))
                throw new InvalidOperationException();
            // A label still missing after all first passes is an error; otherwise the placeholder
            // gets the label's code index.
            context.Code[InstPtr] = context.Labels[ChildNodes[1].AsString];
        }
    }
}
