using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;

namespace Conversation.Content
{
    public class Compiler
    {
        public Dictionary<string, int> Labels = new Dictionary<string, int>();
        public List<string> Actors = new List<string>();
        public List<string> ExitPoints = new List<string>();
        public List<string> StringTable = new List<string>();

        public List<int> Code = new List<int>();

        public Conversation Compile(string Script)
        {
            Parser p = new Parser(new Grammar());
            // A parse with errors surfaces as a missing root or AST node, checked below.
            p.Parse(Script, "<script>");

            ParseTree t = p.Context.CurrentParseTree;

            // A null here means the script did not parse to a conversation.
            _conversation ast = t.Root == null ? null : t.Root.AstNode as _conversation;

            if (ast == null)
                throw new InvalidOperationException(string.Join("; ", t.ParserMessages.Select(m => m.Location + " " + m.Message).ToArray()));

            ast.Compile(this);
            Conversation conversation = new Conversation();
            // Actors is never filled in the shown code, so this array is always empty.
            conversation.Actors = Actors.ToArray();
            conversation.Code = Code.ToArray();
            conversation.ExitPoints = ExitPoints.ToArray();
            conversation.StringTable = StringTable.ToArray();

            return conversation;
        }
    }
}
