/*
 * Root AST node holding the statements in source order. Compile runs every statement's first pass
 * and then every statement's second pass. Splitting the work this way lets a goto or option refer
 * to a label that appears later in the script.
 */
using Irony.Parsing;
using Irony.Ast;

namespace Conversation.Pipeline
{
    public class _conversation : AstNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);

            foreach (ParseTreeNode child in treeNode.ChildNodes)
            {
                // Parse children with no AST node are left out, so every child kept here is a
                // ConvNode.
                if (child.AstNode != null)
                {
                    AddChild(string.Empty, child);
                }
            }

            AsString = "Conversation";
        }

        /// <summary>
        /// The first pass must finish across all lines before any second pass starts, because only
        /// then does Labels hold every target.
        /// </summary>
        public void Compile(Compiler context)
        {
            // Do the first pass.
            foreach (AstNode line in ChildNodes)
            {
                (line as ConvNode).CompileFirstPass(context);
            }

            // Do the second pass.
            foreach (AstNode line in ChildNodes)
            {
                (line as ConvNode).CompileSecondPass(context);
            }
        }
    }
}
