/*
 * Defines the AST node types that Irony builds from the grammar, each able to emit its statement
 * into a Compiler. The root runs two passes over its statement children. The first pass appends
 * opcodes and operands to Code, records label positions, fills the string and exit tables, and
 * leaves zero placeholders for jump targets. The second pass patches those placeholders from
 * Labels, so a goto or option may name a label defined later in the script.
 */
using System;
using System.Linq;
using Irony.Parsing;
using Irony.Ast;

namespace Conversation.Content
{
    public class _conversation : AstNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);

            // Children without an AST node are skipped, so only statements reach the compile
            // passes.
            foreach (ParseTreeNode ch in treeNode.ChildNodes)
                if (ch.AstNode != null)
                    base.AddChild(string.Empty, ch);

            base.AsString = "Conversation";
        }

        public void Compile(Compiler context)
        {
            // Every label must be in Labels before any jump is resolved, so all first passes
            // finish before any second pass starts.
            foreach (AstNode node in base.ChildNodes)
                (node as ConvNode).CompileFirstPass(context);

            foreach (AstNode node in base.ChildNodes)
                (node as ConvNode).CompileSecondPass(context);
        }
    }

    public class ConvNode : AstNode
    {
        public virtual void CompileFirstPass(Compiler context)
        {

        }

        public virtual void CompileSecondPass(Compiler context)
        {

        }
    }

    public class _string : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            // Serves identifiers and string literals alike; other nodes read AsString as a label
            // name or as display text.
            base.AsString = treeNode.Token.ValueString;
        }
    }

    public class _display : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            base.AddChild("", treeNode.ChildNodes[1]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Each display appends its own entry, even for repeated text, and the operand is that
            // entry's index; with two strings already stored, it emits Display, 2.
            context.StringTable.Add(ChildNodes[0].AsString);

            context.Code.Add((int)OpCode.Display);
            context.Code.Add(context.StringTable.Count - 1);
        }
    }

    public class _pause : ConvNode
    {
        public override void CompileFirstPass(Compiler context)
        {
            context.Code.Add((int)OpCode.Pause);
        }
    }

    public class _choose : ConvNode
    {
        public override void CompileFirstPass(Compiler context)
        {
            context.Code.Add((int)OpCode.Choose);
        }
    }

    public class _clear : ConvNode
    {
        public override void CompileFirstPass(Compiler context)
        {
            context.Code.Add((int)OpCode.Clear);
        }
    }

    public class _goto : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            base.AddChild("", treeNode.ChildNodes[1]);
        }

        private int InstPtr;
        public override void CompileFirstPass(Compiler context)
        {
            context.Code.Add((int)OpCode.Goto);
            // Remembers the operand slot for the second pass; for example, with Code holding 2
            // words, Goto lands at index 2 and the placeholder at index 3.
            InstPtr = context.Code.Count;
            context.Code.Add(0);
        }

        public override void CompileSecondPass(Compiler context)
        {
            if (!context.Labels.ContainsKey(ChildNodes[0].AsString))
                throw new InvalidOperationException();
            // Label values are Code indexes, so a script of start:, then display "x", then goto
            // start compiles to Display, 0, Goto, 0.
            context.Code[InstPtr] = context.Labels[ChildNodes[0].AsString];
        }
    }

    public class _label : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            base.AddChild("", treeNode.ChildNodes[0]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Redefining a label throws. A label emits no code itself; it records the index of the
            // next instruction written.
            if (context.Labels.ContainsKey(ChildNodes[0].AsString))
                throw new InvalidOperationException();
            context.Labels.Add(ChildNodes[0].AsString, context.Code.Count);
        }
    }

    public class _option : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            base.AddChild("", treeNode.ChildNodes[1]);
            // The third child is the embedded goto, and that node's second child is the target
            // label, stored here as child 1.
            base.AddChild("", treeNode.ChildNodes[2].ChildNodes[1]);
        }

        private int InstPtr;
        /// <summary>
        /// Emits three words: Option, the text's string index, and the target, which stays 0 until
        /// the second pass.
        /// </summary>
        public override void CompileFirstPass(Compiler context)
        {
            context.StringTable.Add(ChildNodes[0].AsString);
            context.Code.Add((int)OpCode.Option);
            context.Code.Add(context.StringTable.Count - 1);

            InstPtr = context.Code.Count;
            context.Code.Add(0);
        }

        public override void CompileSecondPass(Compiler context)
        {
            if (!context.Labels.ContainsKey(ChildNodes[1].AsString))
                throw new InvalidOperationException();
            context.Code[InstPtr] = context.Labels[ChildNodes[1].AsString];
        }
    }

    public class _exit : ConvNode
    {
        public override void Init(ParsingContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            base.AddChild("", treeNode.ChildNodes[1]);
        }

        public override void CompileFirstPass(Compiler context)
        {
            // Exit names are deduplicated: the first use of a name appends it, and later uses
            // reuse its index, so two exit done lines both emit Exit, 0 when done came first.
            int ExitPoint = context.ExitPoints.FindIndex(name => name == ChildNodes[0].AsString);
            if (ExitPoint == -1)
            {
                ExitPoint = context.ExitPoints.Count;
                context.ExitPoints.Add(ChildNodes[0].AsString);
            }

            context.Code.Add((int)OpCode.Exit);
            context.Code.Add(ExitPoint);
        }
    }
}
