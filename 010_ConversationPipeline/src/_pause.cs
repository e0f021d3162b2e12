/*
 * Compiles a pause statement into the single Pause opcode, with no operands.
 */
using System;
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    public class _pause : ConvNode
    {
        public override void CompileFirstPass(Compiler context)
        {
            // Write the 4 byte opcode.
            context.Code.Add((Int32)OpCode.Pause);
        }
    }
}
