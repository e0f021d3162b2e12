/*
 * Defines the script language for the Irony parser. Each statement sits on its own line and maps
 * to an AST node class that compiles it. The root is one or more lines, each of which is blank or
 * one statement. With AST creation turned on, the parser builds a _conversation whose children are
 * the statement nodes, ready for the compiler's two passes.
 */
using Irony.Parsing;

namespace Conversation.Pipeline
{
    [Language("Conv", "0.1", "Ralrarex Conversation Grammar")]
    public class Grammar : Irony.Parsing.Grammar
    {
        TerminalSet _skipTokensInPreview = new TerminalSet();

        public Grammar()
            : base()
        {
            GrammarComments = @"";

            // Text from // to the end of a line is skipped as a comment and never reaches the
            // productions.
            this.NonGrammarTerminals.Add(new CommentTerminal("SingleLineComment", "//", "\r", "\n", "\u0085", "\u2028", "\u2029"));

            /////////////////
            // Terminals
            /////////////////
            var label_decl = TerminalFactory.CreateCSharpIdentifier("label_decl");
            // Label names become _string nodes, so goto, exit and label nodes can read the name
            // through AsString.
            label_decl.AstConfig.NodeType = typeof(_string);

            var StringLiteral = TerminalFactory.CreateCSharpString("StringLiteral");
            // Quoted text also becomes a _string node, so its AsString is the token's value
            // string.
            StringLiteral.AstConfig.NodeType = typeof(_string);

            /////////////////
            // Non Terminals
            /////////////////
            NonTerminal pause   = new NonTerminal("pause", typeof(_pause));
            NonTerminal _goto   = new NonTerminal("goto", typeof(_goto));
            NonTerminal display = new NonTerminal("display", typeof(_display));
            NonTerminal option  = new NonTerminal("option", typeof(_option));
            NonTerminal choose  = new NonTerminal("choose", typeof(_choose));
            NonTerminal label   = new NonTerminal("label", typeof(_label));
            NonTerminal exit    = new NonTerminal("exit", typeof(_exit));
            NonTerminal clear   = new NonTerminal("clear", typeof(_clear));
            NonTerminal actor   = new NonTerminal("actor", typeof(_actor));


            /////////////////
            // Production
            /////////////////
            pause.Rule      = ToTerm("pause") + NewLine;
            _goto.Rule      = ToTerm("goto") + label_decl + NewLine;
            display.Rule    = ToTerm("display") + StringLiteral + NewLine;
            // An option ends with a whole goto production, so its line ends with that goto's
            // newline and its parse node has three children, the last being the goto node.
            option.Rule     = ToTerm("option") + StringLiteral + _goto;
            choose.Rule     = ToTerm("choose") + NewLine;
            // A label is a bare identifier followed by a colon, with no keyword in front.
            label.Rule      = label_decl + ":" + NewLine;
            exit.Rule       = ToTerm("exit") + label_decl + NewLine;
            clear.Rule      = ToTerm("clear") + NewLine;
            actor.Rule      = ToTerm("actor") + StringLiteral + NewLine;

            // The node type given here is never built, because line is marked transient below.
            var line       = new NonTerminal("line",
                typeof(_display));
            line.Rule       = NewLine 
                            | pause 
                            | _goto 
                            | display 
                            | option
                            | choose
                            | label
                            | exit
                            | clear
                            | actor;


            var conversation = new NonTerminal("conversation", typeof(_conversation));
            // Plus rule: one or more lines, so a script with no lines fails to parse.
            conversation.Rule = MakePlusRule(conversation, line);
            Root = conversation;
            // Transient lines are replaced by their single child, so the conversation's children
            // are the statement nodes themselves.
            MarkTransient(line);



            //////////////////

            LanguageFlags = LanguageFlags.CreateAst
                          | LanguageFlags.NewLineBeforeEOF; 
        }
    }
}
