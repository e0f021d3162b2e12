/*
 * Compiles an actor statement into the Actor opcode followed by the string-table index of the
 * actor name.
 */
using System;
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    public class _actor : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            // Child 1 is the string literal; child 0 is the actor keyword.
            AddChild("", treeNode.ChildNodes[1]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Write the 4 byte opcode.
            context.Code.Add((Int32)OpCode.Actor);

            // Write the 4 byte id.
            string ActorName = ChildNodes[0].AsString;
            // The name is appended even if it is already present, so a repeated actor gets a new
            // entry and a new index.
            context.StringTable.Add(ActorName);
            context.Code.Add(context.StringTable.Count - 1);
        }
    }
}
