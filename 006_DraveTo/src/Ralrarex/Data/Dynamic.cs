/*
 * Describes a map element that joins physics bodies, holding a position, a list of anchor points
 * and the runtime joint. Before saving, PreProcess turns each anchor's target into an ID; after
 * loading, PostProcess shifts positions by an offset and asks the map to resolve anchors back to
 * targets. The Joint field is not serialized and nothing here assigns it. As a ReferenceTarget the
 * dynamic takes one ID from AssignTargetIDs, which lets script nodes such as ToggleMotor reach its
 * joint.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Box2D.XNA;

using DraveTo;

namespace Ralrarex.Data
{
    //A dynamic is an element that joins bodies together in the simulation.
    public class Dynamic : MapElement, EditorDrawable, Translatable, ReferenceTarget
    {
        //Its strange that dynamics work well with reference targeting. Because they are not an entity, but inherit reference names, referencing a dynamic dynamically returns a joint.
        public static Body GetEntityBody(ReferenceTarget Element)
        {
            // Returns the body of the element's Physics component, or null when the element is not
            // an EntityRecord or has no such component.
            EntityRecord Tester = Element as EntityRecord;
            if (Tester == null) return null;

            Physics PhysHandle = Tester.GetComponent<Physics>();
            if (PhysHandle == null) return null;

            return PhysHandle.PhysicsBody;
        }

        /// <summary>
        /// Runtime joint only; the content serializer skips it, so a freshly loaded dynamic holds
        /// null here until other code sets it.
        /// </summary>
        [ContentSerializerIgnore]
        internal Joint Joint;

        public static Joint GetJoint(ReferenceTarget Element)
        {
            Dynamic Tester = Element as Dynamic;
            if (Tester == null) return null;

            return Tester.Joint;
        }

        //figuring out how big to draw the dynamic.
        public Vector2 GetDimensions()
        {
            // Fixed 2 by 2 size, matching the box Draw makes from Position minus and plus (1, 1).
            return new Vector2(2, 2);
        }

        //the position is the position of the element connecting to the body, not the actual body.

        public Vector2 Position
        {
            get;
            set;
        }

        //the reference ID identifies this dynamic as a reference target.
        [ContentSerializerIgnore]
        public int ReferenceID
        {
            get;
            set;
        }

        //should the bodies connected by the joint collide with each other?
        public bool ConnectedCollide
        {
            get;
            set;
        }

        protected void AddAnchor()
        {
            Anchors.Add(new Anchor());
        }

        public List<Anchor> Anchors = new List<Anchor>();
        public Dynamic()
        {
            // -1 marks an ID not yet handed out by AssignTargetIDs; ClearAllIDs returns to it.
            ReferenceID = -1;
            ConnectedCollide = false;
        }

        // Each joint type builds its definition; null means PhysicsModule makes no joint.
        public virtual JointDef GetJointDef()
        {
            return null;
        }

        public void DrawSelectedAnchor(EditorDrawData Context, int Anchor, SelectionType Type)
        {
            Context.Renderer.Color = EditorDrawData.DrawColor(Type);
            Context.Renderer.DrawPoint(Anchors[Anchor].Position);
        }

        public void Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            Context.Renderer.Color = EditorDrawData.DrawColor(Selected);
            if (Selected == Ralrarex.Data.SelectionType.NotSelected)
            {
                // The type name label appears only when unselected; when selected, each anchor
                // gets its index label instead.
                Context.AddLabel(ID.ToString() + " " + this.GetType().Name, Position, LabelType.Name);
            }
            Context.Renderer.DrawBox(Position - new Vector2(1, 1), Position + new Vector2(1, 1), 0.1f);
            for (int i = 0; i < Anchors.Count; i++)
            {
                Anchor Anch = Anchors[i];
                Context.Renderer.DrawPoint(Anch.Position);
                Context.Renderer.DrawLine(Anch.Position, Position, 0.2f);
                if (Anch.Target != null)
                {
                    // A second line links the anchor to its attached target, so both the dynamic's
                    // centre and what each anchor holds are visible.
                    Context.Renderer.DrawLine(Anch.Position, Anch.Target.GetWorldPosition(), 0.2f);
                }
                if (Selected != Ralrarex.Data.SelectionType.NotSelected)
                    Context.AddLabel(i.ToString(), Anch.Position, LabelType.Output);
            }
        }

        public void GatherDependencies(Action<string, string, string> Callback)
        {
        }

        public Vector2 GetPosition()
        {
            return Position;
        }

        public void SetPosition(Vector2 Pos)
        {
            Position = Pos;
        }

        public Selection.Types SelectionType()
        {
            return Selection.Types.MapElement;
        }

        public Vector2 GetWorldPosition()
        {
            return Position;
        }

        public MapElement Clone()
        {
            // Activator needs a public parameterless constructor on every subclass. Reflection
            // copies each public readable and writable property, including subclass settings and
            // ReferenceID; Anchors is a field, so the copy gets its own list, rebuilt below from
            // Anchor.Clone results.
            Dynamic NewClone = (Dynamic)Activator.CreateInstance(GetType());
            foreach (System.Reflection.PropertyInfo Property in GetType().GetProperties())
            {
                if (Property.CanRead && Property.CanWrite) Property.SetValue(NewClone, Property.GetValue(this, null), null);
            }

            NewClone.Anchors.Clear();
            foreach (Anchor A in Anchors)
            {
                NewClone.Anchors.Add(A.Clone());
            }
            
            return NewClone;
        }

        public void PostProcess(Vector2 Offset, MapData Data, Simulation Sim)
        {
            // Offset moves the dynamic and every anchor together; each anchor target is then
            // looked up from the map, the counterpart of the TargetID stored in PreProcess.
            Position += Offset;
            foreach (Anchor A in Anchors)
            {
                A.Position += Offset;
                A.Target = Data.GetAnchorTarget(A);
            }
        }

        public int AssignInputIDs(int NextID)
        {
            // A dynamic has no input terminals, so the counter passes through unchanged.
            return NextID;
        }

        public int AssignTargetIDs(int NextID)
        {
            // Takes exactly one ID: with NextID 7, ReferenceID becomes 7 and 8 is returned for the
            // next element.
            ReferenceID = NextID;
            return NextID + 1;
        }

        public void ClearAllIDs()
        {
            ReferenceID = -1;
        }

        public void EnumerateTargets(List<InputTerminal> Inputs, List<ReferenceTarget> Targets)
        {
            Targets.Add(this);
        }

        public void PreProcess()
        {
            // Stores each anchor target's ReferenceID, or -1 when unattached, so PostProcess can
            // rebuild the link; targets must already hold IDs from AssignTargetIDs for the stored
            // value to mean anything.
            foreach (Anchor A in Anchors)
            {
                if (A.Target == null) A.TargetID = -1;
                else A.TargetID = A.Target.ReferenceID;
            }
        }

        Object Translatable.PrepareToTranslate()
        {
            return Position;
        }

        void Translatable.ApplyTranslation(Object Tag, Vector2 MouseDelta)
        {
            // Tag is the position captured when the drag began, so the delta is applied to that
            // start point rather than accumulated; only Position moves, anchor positions stay
            // where they are.
            Vector2 OldPosition = (Vector2)Tag;

            Position = OldPosition + MouseDelta;
        }

        void Translatable.Snap(Snapper Snapper)
        {
            Position = Snapper.SnapPosition(Position);
        }
    }
}
