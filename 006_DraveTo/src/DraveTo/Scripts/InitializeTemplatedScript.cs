/*
 * A templated script node stands in for a separate map of script nodes. In the editor,
 * InitializeTemplatedScript reads that map, sorts its TemplateInput, TemplateOutput and
 * TemplateReference nodes into three lists, and sizes this node's terminals to match. In a
 * simulation, PostProcess loads the template as content and rewires connections aimed at the
 * placeholder nodes onto this node's own targets. FireTerminal then forwards each input into the
 * matching TemplateInput. Only Clear empties the three lists, which these phases share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraveTo;
using Ralrarex.Data;
using System.IO;
using Microsoft.Xna.Framework;


namespace DraveTo.Scripts
{
    public class InitializeTemplatedScript : EditorInitializationAttribute
    {
        public override void Initialize_NewItem(object Element, EditorStateInterface ESI)
        {
            var Script = Element as TemplatedScript;
            // Any element that is not a TemplatedScript is rejected with InvalidProgramException,
            // so this hook belongs only on that class.
            if (Script == null) throw new InvalidProgramException();
            Script.Clear();

            // Clearing first matters: EditorInitialize appends to the template lists without
            // emptying them, so rebuilding without Clear would duplicate every entry.
            Initialize_EditorLoad(Element, ESI);
        }
        public override void Initialize_EditorLoad(object Element, EditorStateInterface ESI)
        {
            var Script = Element as TemplatedScript;
            if (Script == null) throw new InvalidProgramException();
            // Any exception from reading or initializing, including MustOnlyContainNodes, is
            // caught and discarded, and the node keeps whatever state it reached.
            try
            {
                // With no template name the node keeps its current terminals, which are empty
                // after Clear.
                if (string.IsNullOrEmpty(Script.TemplateName))
                    return;

                // Example: TemplateName "door" reads door.map from the editor's working directory.
                Script.Template = ESI.ReadMap(Path.Combine(ESI.WorkingDirectory(), Script.TemplateName + ".map"));

                Script.EditorInitialize();
            }
            catch(Exception)
            {
            }
        }
        /// <summary>
        /// Any property change, such as a new TemplateName, rebuilds the node from scratch.
        /// </summary>
        public override void OnPropertyChange(object Element, EditorStateInterface ESI)
        {
            Initialize_NewItem(Element, ESI);
        }
    }

    [InitializeTemplatedScript]
    [Node]
    [Category("Templated Script")]
    public class TemplatedScript : ScriptNode, MapElement
    {
        /// <summary>
        /// Raised by ElementHandler when the template holds an element that is not a ScriptNode;
        /// PostProcess catches it and drops the template.
        /// </summary>
        internal class MustOnlyContainNodes : Exception
        {
        }

        public string TemplateName { get; set; }
        public int Inputs { get; set; }
        /// <summary>
        /// EditorInitialize nulls this when it finishes. At run time, a null Template makes
        /// FireTerminal ignore all input.
        /// </summary>
        internal MapData Template;

        internal void Clear()
        {
            TemplateInputs.Clear();
            TemplateOutputs.Clear();
            TemplateReferences.Clear();

            ClearOutputs();
            ClearReferences();
            ClearInputs();

            Template = null;
            Inputs = 0;
        }

        /// <summary>
        /// Placeholders found in the template, in element order; an entry's index in its list is
        /// the matching terminal index on this node.
        /// </summary>
        private List<TemplateInput> TemplateInputs = new List<TemplateInput>();
        private List<TemplateOutput> TemplateOutputs = new List<TemplateOutput>();
        private List<TemplateReference> TemplateReferences = new List<TemplateReference>();

        /// <summary>
        /// Precondition: Template is set. Terminals are added or trimmed but not replaced, so
        /// connections on surviving indices are kept.
        /// </summary>
        internal void EditorInitialize()
        {
            foreach (var Element in Template.Elements)
            {
                ElementHandler(Element);
            }

            InputTerminalInfo.Clear();
            OutputTerminalInfo.Clear();
            ReferenceTerminalInfo.Clear();

            for (int i = 0; i < TemplateInputs.Count; ++i)
            {
                // Example: a template with 3 inputs on a node holding 1 input terminal adds
                // terminals with LocalID 1 and 2. The info entries are always rebuilt from the
                // template's names.
                if (i >= InputTerminals.Count)
                    InputTerminals.Add(new InputTerminal() { Me = this, LocalID = InputTerminals.Count});
                InputTerminalInfo.Add(new TerminalInfo(TemplateInputs[i].Name, null));
            }
            for (int i = 0; i < TemplateOutputs.Count; ++i)
            {
                if (i >= OutputTerminals.Count)
                    OutputTerminals.Add(new OutputTerminal());
                OutputTerminalInfo.Add(new TerminalInfo(TemplateOutputs[i].Name, null));
            }
            for (int i = 0; i < TemplateReferences.Count; ++i)
            {
                if (i >= ReferenceTerminals.Count)
                    ReferenceTerminals.Add(new ReferenceTerminal());
                ReferenceTerminalInfo.Add(new TerminalInfo(TemplateReferences[i].Name, null));
            }

            // Excess terminals are dropped from the end. With 3 template inputs and 5 terminals,
            // terminal 4 and then terminal 3 get ID -1 and are removed.
            while (TemplateInputs.Count < InputTerminals.Count)
            {
                InputTerminals[InputTerminals.Count - 1].ID = -1;
                InputTerminals.RemoveAt(InputTerminals.Count - 1);
            }
            while (TemplateOutputs.Count < OutputTerminals.Count) OutputTerminals.RemoveAt(OutputTerminals.Count - 1);
            while (TemplateReferences.Count < ReferenceTerminals.Count) ReferenceTerminals.RemoveAt(ReferenceTerminals.Count - 1);

            // Inputs keeps the count so that EnumerateTargets can recreate that many input
            // terminals later.
            Inputs = TemplateInputs.Count;
            Template = null;
        }

        private void ElementHandler(MapElement Element)
        {
            // Every element must be a ScriptNode; the first one that is not aborts processing with
            // MustOnlyContainNodes.
            if (Element is ScriptNode == false)
                throw new MustOnlyContainNodes();
            if (Element is TemplateInput)
            {
                TemplateInputs.Add(Element as TemplateInput);
            }
            if (Element is TemplateOutput)
            {
                TemplateOutputs.Add(Element as TemplateOutput);
            }
            if (Element is TemplateReference)
            {
                TemplateReferences.Add(Element as TemplateReference);
            }
        }
        /// <summary>
        /// Declared with new, so it runs only through a TemplatedScript-typed reference. It adds
        /// this.Inputs unnamed inputs before the base enumeration; the parameter named Inputs is
        /// the list argument.
        /// </summary>
        new public void EnumerateTargets(List<InputTerminal> Inputs, List<ReferenceTarget> Targets)
        {
            for (int i = 0; i < this.Inputs; ++i)
                AddInput("", null);
            base.EnumerateTargets(Inputs, Targets);
        }

        new public void PostProcess(Vector2 Offset, MapData Map, Simulation Sim)
        {
            base.PostProcess(Offset, Map, Sim);

            // Without a simulation nothing is loaded, so Template stays null and the node ignores
            // input.
            if (Sim == null) return;
            try {
                // Here TemplateName is a content asset name, not the .map path used in the editor.
                // A missing asset leaves the node inert.
                Template = new MapData(Sim.EpisodeContent.Load<MapData>(TemplateName));
            } catch(Microsoft.Xna.Framework.Content.ContentLoadException)
            {
                Template = null; return;
            }

            try
            {
                // ElementHandler and this node's Position are handed to the template's
                // PostProcess; a non-node element nulls Template.
                Template.PostProcess(Sim, Position, ElementHandler);
            }
            catch (MustOnlyContainNodes)
            {
                Template = null; return;
            }

            // If the terminal counts set in the editor no longer match the template, the rewiring
            // below is skipped. Template stays set, so inputs still forward.
            if (TemplateOutputs.Count != OutputTerminals.Count) 
                return;
            
            if (TemplateReferences.Count != ReferenceTerminals.Count) 
                return;



            foreach (var Element in Template.Elements)
            {
                // Node is never null here, because ElementHandler already rejected non-nodes.
                ScriptNode Node = Element as ScriptNode;
                // A reference that points at the c-th TemplateReference is redirected to whatever
                // this node's c-th reference terminal targets.
                foreach (var Referer in Node.ReferenceTerminals)
                {
                    for (int c = 0; c < TemplateReferences.Count; ++c)
                    {
                        if (Referer.Target == TemplateReferences[c])
                        {
                            Referer.Target = ReferenceTerminals[c].Target;
                        }
                    }
                }
                // An output aimed at the c-th TemplateOutput's input is redirected to this node's
                // c-th output target, so signals leave the template directly.
                foreach (var Outputter in Node.OutputTerminals)
                {
                    for (int c = 0; c < TemplateOutputs.Count; ++c)
                    {
                        if (Outputter.Target == TemplateOutputs[c].InputTerminals[0])
                        {
                            Outputter.Target = OutputTerminals[c].Target;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// InputID i fires output 0 of the i-th TemplateInput, entering the template graph;
        /// out-of-range IDs are ignored.
        /// </summary>
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            if (Template == null) return;
            if (InputID >= TemplateInputs.Count) return;
            TemplateInputs[InputID].OutputTerminals[0].Fire(Payload);
        }

    }
}
