// Stand-in for the older Irony AST base class (Irony.Ast.AstNode), over Irony 1.5.3: the parser
// creates each node and calls IAstNodeInit.Init, which passes the parse node on to the virtual
// Init that the grammars' node classes override.
using System.Collections.Generic;
using Irony.Parsing;

namespace Irony.Ast
{
    public class AstNode : IAstNodeInit
    {
        private List<AstNode> _childNodes = new List<AstNode>();

        public List<AstNode> ChildNodes
        {
            get { return _childNodes; }
        }

        public string AsString { get; protected set; }

        void IAstNodeInit.Init(AstContext context, ParseTreeNode parseNode)
        {
            Init(null, parseNode);
        }

        public virtual void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            treeNode.AstNode = this;
        }

        protected void AddChild(string role, ParseTreeNode child)
        {
            _childNodes.Add((AstNode)child.AstNode);
        }
    }
}
