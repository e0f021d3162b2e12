/*
 * Defines the base node of the map's script graph. Each node owns three kinds of terminals,
 * outputs, inputs and references, and each list is paired index for index with a TerminalInfo list
 * of names and types. Links are held as object references while editing. AssignInputIDs and
 * AssignTargetIDs number inputs and targets, PreProcess copies those numbers into the terminals
 * for saving, and PostProcess asks the map to turn them back into objects and attaches the
 * simulation. At runtime incoming messages arrive through FireTerminal, which subclasses override,
 * and the editor draws the node as a box with coloured terminal points and curved connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Reflection;

using Ralrarex.Renderer;
using Engine = DraveTo;

namespace Ralrarex.Data
{
    //A base node for script nodes.
    //All script nodes have a defined amount of ports, each defining an input, output, or a reference.
    //references are what the node wants to manipulate.
    public class ScriptNode : MapElement, EditorDrawable, Translatable, ReferenceTarget
    {
        //Every script node has a reference to the simulation.
        [ContentSerializerIgnore]
        public Engine.Simulation Sim;

        //let's get some properties!
        public string Name
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }
        /// <summary>
        /// Set by AssignTargetIDs and reset to -1 by ClearAllIDs; reference terminals pointing at
        /// this node store this value.
        /// </summary>
        [ContentSerializerIgnore]
        public int ReferenceID { get; set; } //reference terminals use the target's ReferenceID.

        //Terminals are defined thusly.
        public List<OutputTerminal> OutputTerminals = new List<OutputTerminal>();
        /// <summary>
        /// Input terminals are not serialized; they exist only as created by AddInput, normally in
        /// constructors.
        /// </summary>
        [ContentSerializerIgnore]
        public List<InputTerminal> InputTerminals = new List<InputTerminal>();

        public List<ReferenceTerminal> ReferenceTerminals = new List<ReferenceTerminal>();

        /// <summary>
        /// Parallel to the terminal lists, with entry i naming terminal i. These lists are not
        /// serialized either, so they come from the constructor's Add calls.
        /// </summary>
        [ContentSerializerIgnore]
        public List<TerminalInfo> OutputTerminalInfo = new List<TerminalInfo>(), InputTerminalInfo = new List<TerminalInfo>(), ReferenceTerminalInfo = new List<TerminalInfo>();

        public ScriptNode()
        {
            Enabled = true;
        }

        /// <summary>
        /// Virtual so that EntityRecord can pass activation on to its components.
        /// </summary>
        public virtual void SetActive(bool Active)
        {
            Enabled = Active;
        }

        public Vector2 Position
        {
            get;
            set;
        }

        public void GatherDependencies(Action<string, string, string> Callback)
        {
        }

        public Vector2 GetWorldPosition()
        {
            return _getWorldPosition();
        }

        /// <summary>
        /// Hook behind GetWorldPosition, which places labels and terminal points; subclasses can
        /// put the node somewhere other than Position.
        /// </summary>
        protected virtual Vector2 _getWorldPosition()
        {
            return Position;
        }

        public Vector2 GetPosition()
        {
            return Position;
        }

        public void SetPosition(Vector2 Pos)
        {
            Position = Pos;
        }

        public Engine.Selection.Types SelectionType()
        {
            return Engine.Selection.Types.MapElement;
        }

        //Assigns input ID's and returns the next available NextID.
        public int AssignInputIDs(int NextID)
        {
            // Numbers inputs consecutively: with NextID 4 and two inputs they get 4 and 5, and 6
            // is returned.
            foreach (InputTerminal Input in InputTerminals)
            {
                Input.ID = NextID;
                NextID++;
            }
            return NextID;
        }

        public int AssignTargetIDs(int NextID)
        {
            // Each node takes exactly one reference ID.
            ReferenceID = NextID;
            return NextID + 1;
        }

        public void ClearAllIDs()
        {
            // -1 marks an unassigned ID.
            foreach (InputTerminal Input in InputTerminals)
            {
                Input.ID = -1;
            }
            ReferenceID = -1;
        }

        public void EnumerateTargets(List<InputTerminal> Inputs, List<ReferenceTarget> Targets)
        {
            // Adds this node as a reference target and every input as a possible output target.
            Targets.Add(this);
            foreach (InputTerminal Input in InputTerminals)
            {
                Inputs.Add(Input);
            }
        }

        //Back up target IDs into target terminals.
        public void PreProcess()
        {
            foreach (OutputTerminal Output in OutputTerminals)
            {
                // Outputs store the global ID of the linked input and references the linked
                // target's ReferenceID, with -1 when unlinked; these values are only meaningful
                // after AssignInputIDs and AssignTargetIDs have run.
                if (Output.Target == null)
                    Output.TargetID = -1;
                else
                    Output.TargetID = Output.Target.ID;
            }
            foreach (ReferenceTerminal Reference in ReferenceTerminals)
            {
                if (Reference.Target == null)
                    Reference.TargetID = -1;
                else
                    Reference.TargetID = Reference.Target.ReferenceID;
            }
        }

        //Restore terminal references
        public void PostProcess(Vector2 Offset, MapData Map, Engine.Simulation Sim)
        {
            // Keeps the simulation for the node's later use.
            this.Sim = Sim;

            Position += Offset;

            foreach (OutputTerminal Output in OutputTerminals)
            {
                // The map rebuilds each link from the IDs stored in PreProcess.
                Output.Target = Map.GetOutputTarget(Output);
            }

            foreach (ReferenceTerminal Reference in ReferenceTerminals)
            {
                Reference.Target = Map.GetReferenceTarget(Reference);
            }

            // Unnamed nodes take their type name; an empty name is kept as it is.
            if (Name == null)
                Name = this.GetType().Name;
        }

        //reinitialize the terminals.
        public MapElement Clone()
        {
            // Activator calls the parameterless constructor, which already adds the subclass's
            // terminals, so each list is cleared before the copies are added, avoiding doubled
            // terminals.
            ScriptNode NewClone = (ScriptNode)Activator.CreateInstance(this.GetType());

            NewClone.OutputTerminals.Clear();
            foreach (OutputTerminal Output in OutputTerminals)
            {
                NewClone.OutputTerminals.Add(new OutputTerminal(Output));
            }

            NewClone.InputTerminals.Clear();
            foreach (InputTerminal Input in InputTerminals)
            {
                // Each copied input is built with the clone passed in, not this node.
                NewClone.InputTerminals.Add(new InputTerminal(NewClone, Input));
            }

            NewClone.ReferenceTerminals.Clear();
            foreach (ReferenceTerminal Reference in ReferenceTerminals)
            {
                NewClone.ReferenceTerminals.Add(new ReferenceTerminal(Reference));
            }

            // These are new lists, but the TerminalInfo entries themselves are shared with the
            // original.
            NewClone.OutputTerminalInfo  = new List<TerminalInfo>(OutputTerminalInfo);
            NewClone.InputTerminalInfo   = new List<TerminalInfo>(InputTerminalInfo);
            NewClone.ReferenceTerminalInfo = new List<TerminalInfo>(ReferenceTerminalInfo);

            // Copies every public read/write property, including Name, Enabled, Position and
            // ReferenceID as well as subclass settings; fields such as Sim are not copied.
            foreach (PropertyInfo Property in GetType().GetProperties())
            {
                if (Property.CanRead && Property.CanWrite) Property.SetValue(NewClone, Property.GetValue(this, null), null);
            }

            return NewClone;
        }

        public void CopyProperties(ScriptNode From)
        {
            // Reads through this node's property list, so From must be of this node's type or a
            // subtype; otherwise GetValue throws.
            foreach (PropertyInfo Property in GetType().GetProperties())
            {
                if (Property.CanRead && Property.CanWrite) Property.SetValue(this, Property.GetValue(From, null), null);
            }
        }

        //The following methods wrap terminals into standard information nodes stored in a list.
        public void AddOutput(string Name, Type Type = null)
        {
            // The info entry and the terminal are added together to keep both lists the same
            // length, because Draw indexes the info list by terminal index.
            OutputTerminalInfo.Add(new TerminalInfo(Name, Type));
            OutputTerminals.Add(new OutputTerminal());
        }

        public void AddInput(string Name, Type Type = null)
        {
            InputTerminalInfo.Add(new TerminalInfo(Name, Type));
            // LocalID is the input's index within this node; Draw uses it to find where a
            // connection lands on the target node.
            InputTerminals.Add(new InputTerminal() { Me = this, LocalID = InputTerminals.Count });
        }

        public void AddReference(string Name, Type Type = null)
        {
            ReferenceTerminalInfo.Add(new TerminalInfo(Name, Type));
            ReferenceTerminals.Add(new ReferenceTerminal());
        }

        public void ClearOutputs()
        {
            OutputTerminalInfo.Clear();
            OutputTerminals.Clear();
        }
        public void ClearInputs()
        {
            InputTerminalInfo.Clear();
            // IDs are reset before removal, so a terminal still held elsewhere reads as
            // unassigned.
            foreach (InputTerminal I in InputTerminals)
            {
                I.ID = -1;
            }
            InputTerminals.Clear();
        }
        public void ClearReferences()
        {
            ReferenceTerminals.Clear();
            ReferenceTerminalInfo.Clear();
        }
        //the actual message receiver. Specific scripts that want to know inputs override this.
        public virtual void FireTerminal(int InputID, ScriptPayload Payload)
        {
        }

        //useful functions for the terminal display.
        public Vector2 GetInputOffset(int Index)
        {
            // Inputs sit on the left edge, spaced evenly from top to bottom. With two inputs and
            // one output the size is (5, 3), so input 0 lands at (-2.5, 0.5) and input 1 at (-2.5,
            // -0.5).
            Vector2 Dimensions = GetDimensions();
            Vector2 BufferZone = new Vector2(-Dimensions.X / 2.0f, Dimensions.Y / 2.0f);
            BufferZone.Y -= (Index + 1) * (Dimensions.Y / (InputTerminals.Count + 1));
            return BufferZone;
        }

        public Vector2 GetOutputOffset(int Index)
        {
            Vector2 Dimensions = GetDimensions();
            // Same spacing as the inputs, but on the right edge and divided by the output count.
            Vector2 BufferZone = new Vector2(Dimensions.X / 2.0f, Dimensions.Y / 2.0f);
            BufferZone.Y -= (Index + 1) * (Dimensions.Y / (OutputTerminals.Count + 1));
            return BufferZone;
        }

        public Vector2 GetReferenceOffset(int Index)
        {
            Vector2 Dimensions = GetDimensions();
            // References run along the top edge from right to left: with five references and width
            // 5, X goes 1.67, 0.83, 0, -0.83, -1.67.
            Vector2 BufferZone = new Vector2(Dimensions.X / 2.0f, Dimensions.Y / 2.0f);
            BufferZone.X -= (Index + 1) * (Dimensions.X / (ReferenceTerminals.Count + 1));
            return BufferZone;
        }

        public Vector2 GetDimensions()
        {
            // Width is the reference count but at least 5; height is one more than the larger of
            // the input and output counts, but at least 3.
            return new Vector2(System.Math.Max(ReferenceTerminals.Count, 5), System.Math.Max(System.Math.Max(InputTerminals.Count + 1, OutputTerminals.Count + 1), 3));
        }

        public void DrawConnection(RenderContext Context, Vector2 P0, Vector2 P1, Vector2 P2, Vector2 P3)
        {
            List<Vector2> Points = new List<Vector2>();

            // Samples Engine.Bezier.Point at 21 parameters from 0 to 1 in steps of 0.05 and joins
            // them with 20 line segments.
            int NumDivisions = 20;

            float DistanceBetweenPoints = 1.0f / NumDivisions;

            for (int i = 0; i <= NumDivisions; i++)
            {
                Points.Add(Engine.Bezier.Point(P0, P1, P2, P3, DistanceBetweenPoints * i));
            }

            for (int i = 1; i < Points.Count; i++)
            {
                Context.DrawLine(Points[i - 1], Points[i], 0.2f);
            }
        }

        //Draw inputs, outputs, and references as little lines. The reference terminal also draws some lines showing what it's bound to.
        //Draw the node box.
        public void Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            Context.Renderer.PushMatrix(Matrix.CreateTranslation(Position.X, Position.Y, 0.0f));

            if (Selected == Ralrarex.Data.SelectionType.NotSelected)
            {

                String StringToShow = "";
                if (Name != null && Name.Length != 0) StringToShow = Name;
                else StringToShow = GetType().Name;

                // The label shows the ID, a line break, then Name, or the type name when Name is
                // null or empty.
                Context.AddLabel(ID.ToString() + "\n" + StringToShow, GetWorldPosition(), LabelType.Name);
            }
            Context.Renderer.Color = EditorDrawData.DrawColor(Selected);
            Vector4 TempColor = Context.Renderer.Color;
            // The box is filled at 25% opacity, then outlined at full opacity in the same colour.
            TempColor.W = 0.25f;
            Context.Renderer.Color = TempColor;
            Context.Renderer.DrawSprite(Context.Renderer.SolidTexture, Vector2.Zero, GetDimensions(), 0.0f, false, false);

            TempColor.W = 1.0f;
            Context.Renderer.Color = TempColor;
            Context.Renderer.DrawBox(-GetDimensions() / 2, GetDimensions() / 2, 0.1f);

            Context.Renderer.PopMatrix();

            if (Selected == Ralrarex.Data.SelectionType.NotSelected)
            {
                // Terminals are drawn under a clean identity matrix using world positions, and
                // only for unselected nodes.
                Context.Renderer.PushCleanMatrix(Matrix.Identity);
                Context.Renderer.Color = Color.Green.ToVector4();
                for (int i = 0; i < OutputTerminals.Count; i++)
                {
                    Context.Renderer.DrawPoint(GetWorldPosition() + GetOutputOffset(i));
                    if (OutputTerminals[i].Target != null)
                    {
                        
                        Vector2 P0 = GetOutputOffset(i) + GetWorldPosition();
                        Vector2 P3 = OutputTerminals[i].Target.Me.GetWorldPosition() + OutputTerminals[i].Target.Me.GetInputOffset(OutputTerminals[i].Target.LocalID);
                        // Control points 4 units right of the output and 4 units left of the input
                        // make the curve leave and enter horizontally.
                        Vector2 P1 = P0 + new Vector2(4, 0);
                        Vector2 P2 = P3 + new Vector2(-4, 0);

                        DrawConnection(Context.Renderer, P0, P1, P2, P3);
                    }
                }

                Context.Renderer.Color = Color.Yellow.ToVector4();
                for (int i = 0; i < ReferenceTerminals.Count; i++)
                {
                    Context.Renderer.DrawPoint(GetWorldPosition() + GetReferenceOffset(i));
                    if (ReferenceTerminals[i].Target != null)
                    {
                        Vector2 P0 = GetReferenceOffset(i) + GetWorldPosition();
                        Vector2 P3 = ReferenceTerminals[i].Target.GetWorldPosition();
                        // Reference curves leave 4 units along +Y and end directly on the target's
                        // world position.
                        Vector2 P1 = P0 + new Vector2(0, 4);
                        Vector2 P2 = P3;

                        DrawConnection(Context.Renderer, P0, P1, P2, P3);
                    }
                }

                Context.Renderer.Color = Color.Red.ToVector4();
                for (int i = 0; i < InputTerminals.Count; i++)
                {
                    Context.Renderer.DrawPoint(GetWorldPosition() + GetInputOffset(i));
                }
                Context.Renderer.PopMatrix();
            }

            // Terminal name labels appear only in the plain Selected state, not in WorkingSet or
            // MultiSelected.
            if (Selected == Ralrarex.Data.SelectionType.Selected)
            {
                for (int i = 0; i < OutputTerminals.Count; i++)
                {
                    Context.AddLabel(OutputTerminalInfo[i].Name, GetWorldPosition() + GetOutputOffset(i), LabelType.Output);
                }

                for (int i = 0; i < ReferenceTerminals.Count; i++)
                {
                    Context.AddLabel(ReferenceTerminalInfo[i].Name, GetWorldPosition() + GetReferenceOffset(i), LabelType.Reference);
                }

                for (int i = 0; i < InputTerminals.Count; i++)
                {
                    Context.AddLabel(InputTerminalInfo[i].Name, GetWorldPosition() + GetInputOffset(i), LabelType.Input);
                }
            }
        }

        //Kind of painful to write, but necessary, because we need to translate this.Position while connected.
        Object Translatable.PrepareToTranslate()
        {
            return Position;
        }

        void Translatable.ApplyTranslation(Object Tag, Vector2 MouseDelta)
        {
            // Tag holds the start position, so the delta is measured from where the drag began.
            Vector2 OldPosition = (Vector2)Tag;

            Position = OldPosition + MouseDelta;
        }

        void Translatable.Snap(Snapper Snapper)
        {
            Position = Snapper.SnapPosition(Position);
        }
    }
}
