/*
 * Defines the line-based script syntax that the parser turns into the _conversation tree. Each
 * statement is a keyword with at most one operand and ends with a newline. Comments run from // to
 * the end of the line, and a script is one or more lines, blank lines included. Labels and string
 * literals follow C# identifier and string rules.
 */
using Irony.Parsing;

namespace Conversation.Content
{
    [Language("Conv", "0.1", "Ralrarex Conversation Grammar")]
    public class Grammar : Irony.Parsing.Grammar
    {
        private TerminalSet _skipTokensInPreview;

        public Grammar()
        {
            _skipTokensInPreview = new TerminalSet();
            GrammarComments = @"";

            NonGrammarTerminals.Add(new CommentTerminal("SingleLineComment", "//",
                    "\r",
                    "\n",
                    "\u0085",
                    "\u2028",
                    "\u2029"
                ));

            IdentifierTerminal tLab = TerminalFactory.CreateCSharpIdentifier("label_decl");
            tLab.AstConfig.NodeType = typeof(_string);
            StringLiteral sString = TerminalFactory.CreateCSharpString("StringLiteral");
            sString.AstConfig.NodeType = typeof(_string);

            var pause = new NonTerminal("pause", typeof(_pause));
            var ngoto = new NonTerminal("goto", typeof(_goto));
            var disp = new NonTerminal("display", typeof(_display));
            var opt = new NonTerminal("option", typeof(_option));
            var choose = new NonTerminal("choose", typeof(_choose));
            var label = new NonTerminal("label", typeof(_label));
            var exit = new NonTerminal("exit", typeof(_exit));
            var clear = new NonTerminal("cleat", typeof(_clear));

            pause.Rule = "pause" + NewLine;
            ngoto.Rule = "goto" + tLab + NewLine;
            disp.Rule = "display" + sString + NewLine;
            // An option has no newline of its own: the goto it embeds ends the line, and that
            // goto's label becomes the option's target.
            opt.Rule = "option" + sString + ngoto;
            choose.Rule = "choose" + NewLine;
            label.Rule = tLab + ":" + NewLine;
            exit.Rule = "exit" + tLab + NewLine;
            clear.Rule = "clear" + NewLine;

            var line = new NonTerminal("line", typeof(_display));
            line.Rule = NewLine
                | pause
                | ngoto
                | disp
                | opt
                | choose
                | label
                | exit
                | clear;

            var convo = new NonTerminal("conversation", typeof(_conversation));
            convo.Rule = MakePlusRule(convo, line);
            Root = convo;

            // Marking line as transient drops it from the tree, so the conversation node's
            // children are the statements themselves.
            MarkTransient(line);

            // CreateAst builds the node types named above, and NewLineBeforeEOF supplies a final
            // newline so the last statement parses without one.
            this.LanguageFlags = LanguageFlags.CreateAst | LanguageFlags.NewLineBeforeEOF;
        }
    }
}
