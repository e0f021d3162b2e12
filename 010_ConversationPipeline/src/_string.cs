/*
 * Leaf node for identifiers and string literals, exposing the token's value through AsString.
 */
using Irony.Ast;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    public class _string : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            // For string literals this is the token's value; for identifiers it is the name.
            AsString = treeNode.Token.ValueString;
        }
    }
}
