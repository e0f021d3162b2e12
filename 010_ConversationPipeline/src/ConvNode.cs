/*
 * Base class for statement nodes; subclasses override either pass to append to or patch the
 * compiler's tables.
 */
using Irony.Ast;

namespace Conversation.Pipeline
{
    public class ConvNode : AstNode
    {
        public virtual void CompileFirstPass(Compiler context)
        {
            // No default.
        }

        public virtual void CompileSecondPass(Compiler context)
        {
            // No default.
        }
    }
}
