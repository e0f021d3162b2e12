/*
 * Defines the entity record, a script node that owns a list of attached elements and passes each
 * lifecycle step on to them. Editor passes such as ID assignment, target enumeration, pre and post
 * processing, cloning and drawing first run the ScriptNode behaviour for the entity, then visit
 * the elements in list order. At runtime Initialize and Destroy run every element and then fire
 * the OnSpawned and OnDestroyed outputs. Reset restores properties and components from another
 * record and pushes position and angle into the Physics body. ElementList keeps each element it
 * adds pointed at the owning record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Box2D.XNA;

using Ralrarex.Renderer;
using DraveTo;

namespace Ralrarex.Data
{
    //A search class that finds components in an element list by name.
    class ComponentListSearcher : TweakableCollectionSearch
    {
        /// <summary>
        /// Finds the first EntityComponent whose Name matches str ignoring case; non-component
        /// elements are skipped and null means no match.
        /// </summary>
        public object Search(object Collection, string str)
        {
            foreach (EntityElement E in Collection as List<EntityElement>)
            {
                EntityComponent Component = E as EntityComponent;
                if (Component != null && String.Compare(Component.Name, str, true) == 0)
                {
                    return Component;
                }
            }
            return null;
        }
    }

    //An element list is just a list of components with a fancy little add method.
    public class ElementList : List<EntityElement>
    {
        /// <summary>
        /// Not serialized: the parameterless constructor leaves it null, and
        /// EntityRecord.PostProcess sets it after loading.
        /// </summary>
        [ContentSerializerIgnore]
        internal EntityRecord Owner;

        /// <summary>
        /// Sets the owner before storing the element. Because this hides List.Add rather than
        /// overriding it, the owner is set only when the call is made through an ElementList
        /// reference.
        /// </summary>
        public new void Add(EntityElement E)
        {
            E.SetOwner(this.Owner);
            base.Add(E);
        }

        /// <summary>
        /// Routes each element through Add so every one gets its owner set.
        /// </summary>
        public void AddRange(IEnumerable<EntityElement> Range)
        {
            foreach (EntityElement E in Range)
            {
                Add(E);
            }
        }

        internal ElementList(EntityRecord Owner)
        {
            this.Owner = Owner;
        }

        public ElementList()
        {

        }
    }

    //an entity is the basic unit of a script. once instanced, it is accessible as a target by all of its inputs and outputs.
    //internally, the entity holds the render depth, initial position/angle, entity attachments, and its current state.
    public class EntityRecord : ScriptNode, EditorDrawable, MapElement, ReferenceTarget
    {
        /// <summary>
        /// Exposes the list as the Components collection for tweaking, searched by name with
        /// ComponentListSearcher.
        /// </summary>
        [TweakableCollection("Components", typeof(ComponentListSearcher))]
        public ElementList AttachedElements;

        //does not appear in the map editor.
        public bool Hidden
        {
            get;
            set;
        }

        [ContentSerializerIgnore]
        public State state
        {
            get;
            internal set;
        }

        //draw depth of the entity (whether it should appear infront or behind other entities)
        //also distinct from entity element draw orders.
        public enum _DrawDepth
        {
            BackGround,
            MiddleGround,
            ForeGround
        }

        [ContentSerializer(Optional=true)]
        public _DrawDepth DrawDepth
        {
            get;
            set;
        }

        public Facings Facing
        {
            get;
            set;
        }

        public float Angle
        {
            get;
            set;
        }

        //transforms
        public Vector2 TransformToWorldSpace(Vector2 V)
        {
            // Rotates V about the local origin by Angle, then adds Position. With Angle π/2,
            // Position (10, 0) and V (1, 0), the rotation gives (0, 1) and the result is (10, 1).
            return Vector2.Transform(V, Matrix.CreateRotationZ(Angle)) + Position;
        }

        public Vector2 TransformToLocalSpace(Vector2 V)
        {
            // Exact inverse of TransformToWorldSpace: subtract Position first, then rotate by
            // -Angle, so (10, 1) maps back to (1, 0) in that example.
            V -= Position;
            return Vector2.Transform(V, Matrix.CreateRotationZ(-Angle));
        }

        public new void GatherDependencies(Action<string, string, string> Callback)
        {
            foreach (EntityElement E in AttachedElements)
            {
                    // Only elements that are also MapElements report dependencies; the entity
                    // itself adds none.
                    if(E is MapElement) (E as MapElement).GatherDependencies(Callback);
            }
        }

        public new Selection.Types SelectionType()
        {
            return Selection.Types.MapElement;
        }

        public new MapElement Clone()
        {
            // base.Clone copies properties only; the attached element list is a field, so the
            // clone starts out with its own empty list.
            EntityRecord NewClone = (EntityRecord)base.Clone();
            foreach (EntityElement Element in AttachedElements)
            {
                // Adding through the clone's ElementList sets each element clone's owner to the
                // new record.
                NewClone.AttachedElements.Add(Element.Clone());
            }
            return NewClone;
        }

        public new int AssignInputIDs(int NextID)
        {
            // Entity inputs are numbered first, then those of attached script nodes in list order,
            // keeping the IDs contiguous.
            NextID = base.AssignInputIDs(NextID);
            foreach (EntityElement Element in AttachedElements)
            {
                if (Element is ScriptNode) NextID = (Element as ScriptNode).AssignInputIDs(NextID);
            }
            return NextID;
        }

        public new int AssignTargetIDs(int NextID)
        {
            // The entity takes the first ID and each ReferenceTarget element the next one: with
            // NextID 10 and elements [target, non-target, target], the entity gets 10, the two
            // targets 11 and 12, and 13 is returned.
            ReferenceID = NextID;
            NextID++;
            foreach (EntityElement Element in AttachedElements)
            {
                if (Element is ReferenceTarget)
                {
                    (Element as ReferenceTarget).ReferenceID = NextID;
                    NextID++;
                }
            }
            return NextID;
        }

        public new void EnumerateTargets(List<InputTerminal> Inputs, List<ReferenceTarget> Targets)
        {
            base.EnumerateTargets(Inputs, Targets);
            foreach (EntityElement Element in AttachedElements)
            {
                // Script node elements add themselves and their inputs; other reference targets
                // are added directly, so each element appears once.
                if (Element is ScriptNode) (Element as ScriptNode).EnumerateTargets(Inputs, Targets);
                else if (Element is ReferenceTarget) Targets.Add(Element as ReferenceTarget);
            }
        }


        public new void PreProcess()
        {
            base.PreProcess();
            foreach (EntityElement Element in AttachedElements)
            {
                // Script node elements store their terminal IDs; polygon elements refresh their
                // decomposed cache instead.
                if (Element is ScriptNode) (Element as ScriptNode).PreProcess();
                else if (Element is EditorPolygon) (Element as EditorPolygon).UpdateDecomposedCache();
            }
        }

        public new void ClearAllIDs()
        {
            // Script node elements also clear their input IDs; every reference target element is
            // then reset to -1.
            base.ClearAllIDs();
            foreach (EntityElement Element in AttachedElements)
            {
                if (Element is ScriptNode) (Element as ScriptNode).ClearAllIDs();
                if (Element is ReferenceTarget)
                {
                    (Element as ReferenceTarget).ReferenceID = -1;
                }
            }
        }

        public new void PostProcess(Vector2 Offset, MapData Map, Simulation Sim)
        {
            // Only the entity moves by Offset; components receive Vector2.Zero because their
            // positions are relative to the entity, as the translation pushed in Draw shows.
            base.PostProcess(Offset, Map, Sim);

            // Reattaches the owner that serialization does not keep; every element gets SetOwner,
            // while only components run PostProcess.
            AttachedElements.Owner = this;
            foreach (EntityElement Element in AttachedElements)
            {
                Element.SetOwner(this);
                EntityComponent Component = Element as EntityComponent;
                if (Component != null) Component.PostProcess(Vector2.Zero, Map, Sim);
            }
        }

        //other script nodes can fire into the entityrecord's inputs, like a script node.
        //In addition, entityrecords have outputs that fire when they are initialized and when they are destroyed.
        public EntityRecord()
            : base()
        {
            // Output order matters: index 0 is OnSpawned, fired by Initialize, and index 1 is
            // OnDestroyed, fired by Destroy.
            AttachedElements = new ElementList(this);
            AddOutput("OnSpawned", null);
            AddOutput("OnDestroyed", null);
            state = State.Limbo;
            DrawDepth = _DrawDepth.MiddleGround;
        }

        public T GetComponent<T>() where T : class
        {
            // Linear scan returning the first element assignable to T, in list order; null when
            // none matches.
            for (int i = 0; i < AttachedElements.Count; i++)
            {
                if (AttachedElements[i] is T) return AttachedElements[i] as T;
            }
            return null;
        }

        public void Initialize(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            for (int i = 0; i < AttachedElements.Count; i++)
            {
                AttachedElements[i].Initialize(this, Content);
            }
        
            // OnSpawned fires only after every element has been initialized, with a payload
            // created from this record.
            OutputTerminals[0].Fire(ScriptPayload.CreatePayload(this));
        }

        public override void SetActive(bool Active)
        {
            // Activation reaches only EntityComponent elements; other attached elements are left
            // as they are.
            Enabled = Active;
            for (int i = 0; i < AttachedElements.Count; i++)
            {
                if (AttachedElements[i] is EntityComponent)
                {
                    (AttachedElements[i] as EntityComponent).SetActive(Active);
                }
            }
        }

        public void Destroy()
        {
            for (int i = 0; i < AttachedElements.Count; i++)
            {
                AttachedElements[i].Destroy();
            }
            // OnDestroyed fires only after all elements have been destroyed.
            OutputTerminals[1].Fire(ScriptPayload.CreatePayload(this));
        }

        //entities use the script node's Draw function, but there are some special cases for drawing attached elements.
        public void DrawSelectedAttachment(EditorDrawData Context, int ID, SelectionType Type)
        {
            // Attachments are stored relative to the entity, so drawing pushes a translation by
            // Position, with no rotation, and pops it afterwards.
            Context.Renderer.PushMatrix(Matrix.CreateTranslation(Position.X, Position.Y, 0.0f));
            (AttachedElements[ID] as EditorDrawable).Draw(ID, Context, Type);
            Context.Renderer.PopMatrix();
        }

        public void DrawVertexSelection(EditorDrawData Context, int PolyID, int VertexID, SelectionType Type)
        {
            // The polygon is drawn in the working-set colour, its vertices in that same current
            // colour, and then VertexID is redrawn in the colour for Type; PolyID must index a
            // drawable element and VertexID a valid vertex.
            Context.Renderer.PushMatrix(Matrix.CreateTranslation(Position.X, Position.Y, 0.0f));
            (AttachedElements[PolyID] as EditorDrawable).Draw(PolyID, Context, Ralrarex.Data.SelectionType.WorkingSet);

            HasVerticies DrawPoly = AttachedElements[PolyID] as HasVerticies;
            if (DrawPoly != null)
            {
                for (int i = 0; i < DrawPoly.Count; i++)
                {
                    Context.Renderer.DrawPoint(DrawPoly[i].Position);
                }
                Context.Renderer.Color = EditorDrawData.DrawColor(Type);
                Context.Renderer.DrawPoint(DrawPoly[VertexID].Position);
            }
            Context.Renderer.PopMatrix();
        }

    
        //Entities draw themselves, then all the attachments, set to draw with the working-set color if they were selected.
        //any attached components are connected to the entity by a line.
        public new void Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            base.Draw(ID, Context, Selected);
            Context.Renderer.PushMatrix(Matrix.CreateTranslation(Position.X, Position.Y, 0.0f));
            SelectionType AttachmentType = Ralrarex.Data.SelectionType.NotSelected;
            // Selected or WorkingSet entities show their attachments as WorkingSet, MultiSelected
            // stays MultiSelected, and any other state leaves them unselected.
            if(Selected == Ralrarex.Data.SelectionType.Selected || Selected == Ralrarex.Data.SelectionType.WorkingSet) AttachmentType = Ralrarex.Data.SelectionType.WorkingSet;
            if(Selected == Ralrarex.Data.SelectionType.MultiSelected) AttachmentType = Ralrarex.Data.SelectionType.MultiSelected;

            // Drawn from last to first, so element 0 is drawn last, over the others.
            for (int Index = AttachedElements.Count-1; Index >= 0; Index--)
            {
                (AttachedElements[Index] as EditorDrawable).Draw(Index, Context, AttachmentType);
            }
            for (int Index = 0; Index < AttachedElements.Count; Index++)
            {
                if (AttachedElements[Index] is EntityComponent)
                {
                    // Lines start at Vector2.Zero, which is the entity's own position under the
                    // pushed translation.
                    Context.Renderer.DrawLine(Vector2.Zero, (AttachedElements[Index] as EntityComponent).GetPosition(), 0.2f);
                }
            }

            Context.Renderer.PopMatrix();
        }

        public void Reset(EntityRecord To)
        {
            // Copies all public read/write properties from To, including Position and Angle, then
            // resets components pair by pair at matching indexes up to the shorter list; pairs
            // where either side is not a component are skipped.
            CopyProperties(To);
            for (int i = 0; i < AttachedElements.Count && i < To.AttachedElements.Count; i++)
            {
                EntityComponent Component = AttachedElements[i] as EntityComponent;
                EntityComponent ToComponent = To.AttachedElements[i] as EntityComponent;
                if (Component != null && ToComponent != null) Component.Reset(ToComponent);
            }
            Physics My = this.GetComponent<Physics>();
            if(My != null && My.PhysicsBody != null)
            {
                // Pushes the restored position and angle into the physics body so the simulation
                // matches the record.
                My.PhysicsBody.Position = this.Position;
                My.PhysicsBody.Rotation = this.Angle;
            }
        }

        //Entity record's state enum.
        public enum State
        {
            Limbo,
            Initialized,
            Dead,
            PreCreated
        }
    }
}
