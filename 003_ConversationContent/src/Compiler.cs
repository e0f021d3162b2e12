/*
 * Turns conversation script text into a Conversation made of integer code and its tables. Compile
 * parses the script with the Grammar and requires the root AST node to be a _conversation. That
 * tree then appends instructions, labels, strings and exit names to this instance's public lists,
 * which are copied into arrays. The lists are not cleared first, so a second call on the same
 * instance appends to what the first call left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;

namespace Conversation.Content
{
    public class Compiler
    {
        /// <summary>
        /// Maps each label name to the Code index it marks; it is filled in the first pass and read
        /// in the second to patch jump targets.
        /// </summary>
        public Dictionary<string, int> Labels = new Dictionary<string, int>();
        public List<string> Actors = new List<string>();
        public List<string> ExitPoints = new List<string>();
        public List<string> StringTable = new List<string>();

        public List<int> Code = new List<int>();

        public Conversation Compile(string Script)
        {
            Parser parser = new Parser(new Grammar());
            parser.Parse(Script, "<script>");

            ParseTree tree = parser.Context.CurrentParseTree;

            _conversation ast = tree.Root == null ? null : tree.Root.AstNode as _conversation;

            // A failed parse leaves no usable root, so every parser message, with its location,
            // goes into the exception text.
            if (ast == null)
                throw new InvalidOperationException(string.Join("; ", tree.ParserMessages.Select(m => m.Location + " " + m.Message).ToArray()));

            ast.Compile(this);
            Conversation conversation = new Conversation();
            // Actors is never filled, so this array is always empty.
            conversation.Actors = Actors.ToArray();
            conversation.Code = Code.ToArray();
            conversation.ExitPoints = ExitPoints.ToArray();
            conversation.StringTable = StringTable.ToArray();

            return conversation;
        }
    }
}
