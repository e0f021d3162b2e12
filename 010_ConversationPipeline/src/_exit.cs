using System;
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    /// <summary>
    /// Leaves through a named exit; equal names share one id.
    /// </summary>
    public class _exit : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            AddChild("", treeNode.ChildNodes[1]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Save the exit point if it is new.
            int Id = context.ExitPoints.FindIndex(delegate(string name) { return name == ChildNodes[0].AsString; });
            if (Id == -1)
            {
                Id = context.ExitPoints.Count;
                context.ExitPoints.Add(ChildNodes[0].AsString);
            }

            // Write the 4 byte opcode.
            context.Code.Add((Int32)OpCode.Exit);

            // Write the 4 byte exit id.
            context.Code.Add(Id);
        }
    }
}
