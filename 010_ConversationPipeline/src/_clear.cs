/*
 * Compiles a clear statement into the single Clear opcode, with no operands.
 */
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    public class _clear : ConvNode
    {
        public override void CompileFirstPass(Compiler context)
        {
            // Write the 4 byte opcode.
            context.Code.Add((int)OpCode.Clear);
        }
    }
}
