using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;

namespace Conversation.Pipeline
{
    /// <summary>
    /// Holds the tables for one compile; a fresh instance per script keeps labels and code from
    /// mixing.
    /// </summary>
    public class Compiler
    {
        public Conversation Compile(string Script)
        {
            // Create the parser.
            Parser MyParser = new Parser(new Grammar());

            // Run the parser.
            MyParser.Parse(Script, "<script>");

            // Get the syntax tree.
            ParseTree tree = MyParser.Context.CurrentParseTree;

            // Get the root node; a syntax error leaves the tree without one.
            _conversation Root = tree.Root == null ? null : tree.Root.AstNode as _conversation;
            // Throws when parsing gives no conversation root, such as after a syntax error.
            if (Root == null)
                throw new InvalidOperationException(string.Join("; ", tree.ParserMessages.Select(m => m.Location + " " + m.Message).ToArray()));

            // Run the data through the compiler.
            Root.Compile(this);

            // Create the conversation data structure.
            Conversation Conv = new Conversation();
            // The tables are copied into arrays after both passes have finished patching.
            Conv.Actors        = Actors.ToArray();
            Conv.Code          = Code.ToArray();
            Conv.ExitPoints    = ExitPoints.ToArray();
            Conv.StringTable   = StringTable.ToArray();

            // Return the conversation.
            return Conv;
        }

        // Tables 
        public Dictionary<string, int> Labels       = new Dictionary<string,int>();
        public List<string>            Actors       = new List<string>();
        public List<string>            ExitPoints   = new List<string>();
        public List<string>            StringTable  = new List<string>();
        /// <summary>
        /// Flat int stream: each opcode followed by its operands.
        /// </summary>
        public List<int>               Code         = new List<int>();
    }
}
