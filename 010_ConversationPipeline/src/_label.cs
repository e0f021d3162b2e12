/*
 * Records where each label points in the code. It emits no code of its own.
 */
using System;
using System.Linq;
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    public class _label : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            AddChild("", treeNode.ChildNodes[0]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Save the label in the table.
            if (context.Labels.ContainsKey(ChildNodes[0].AsString))
                throw new InvalidOperationException();
            // The label maps to Code.Count, which is the index of the next int written. If the
            // code holds 5 ints, the label points at 5, the next statement's opcode.
            context.Labels.Add(ChildNodes[0].AsString, context.Code.Count);
        }
    }
}
