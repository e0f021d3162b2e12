/*
 * The TemplatedImport node imports a named map template once, at its own position, on its first
 * Fire. It keeps the single entity record found among the imported elements, and each Fire adds a
 * pre-created copy of that record to the simulation. Fresh clones get a TemplatedEntityData
 * component that points back to their creator. When a Recycle node is fired by such an entity, the
 * creator removes the entity from the simulation and stacks it, and later Fires reuse stacked
 * entities before cloning new ones.
 */
namespace DraveTo.Scripts
{
    using System;
    using System.Collections.Generic;
    using Ralrarex.Data;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// External element to track which template an entity generated from and what recycling function to call when it's deleted.
    /// </summary>
    public class TemplatedEntityData : EntityComponent
    {
        internal TemplatedImport Creator;
    }

    [Node]
    [Category("System")]
    /// <summary>
    /// Instantiates a specified template at the position of the scriptnode.
    /// </summary>
    public class TemplatedImport : ScriptNode
    {
        class TooManyEntitiesException : Exception
        {
        }

        MapData Template;
        bool TriedLoad = false;
        public string TemplateName { get; set; }
        EntityRecord Entity;
        TemplatedEntityData EntityData;

        /// <summary>
        /// ImportMap calls this for each imported element. A non-ScriptNode throws
        /// InvalidOperationException, which TryLoad lets escape. A second entity record throws
        /// TooManyEntitiesException, which TryLoad catches.
        /// </summary>
        void ElementHandler(MapElement Element)
        {
            if (!(Element is ScriptNode))
            {
                throw new InvalidOperationException();
            }
            if (Entity != null && Element is EntityRecord)
            {
                throw new TooManyEntitiesException();
            }
            EntityRecord AsEntity = Element as EntityRecord;
            if (AsEntity != null)
            {
                Entity = AsEntity;
            }
        }

        public TemplatedImport()
        {
            AddInput("Fire");
        }

        /// <summary>
        /// Runs the import at most once. After a failed load, Template stays null and every later
        /// Fire does nothing, as it does for a template that holds no entity record.
        /// </summary>
        void TryLoad()
        {
            if (TriedLoad)
            {
                return;
            }
            // This is set before the import so that a throwing import is not retried on later
            // Fires.
            TriedLoad = true;
            try
            {
                if (!Sim.ImportMap(out Template, TemplateName, Position, IsBaseMap: false, ElementHandler: ElementHandler))
                    return;
                Template.EnumerateTargets();
                // Every clone shares this one instance, so Recycle can reach this node through its
                // Creator.
                EntityData = new TemplatedEntityData() { Creator = this };
            }
            catch (TooManyEntitiesException)
            {
                // Entity may still hold the first record, but a null Template alone makes every
                // Fire skip.
                Template = null;
            }
        }

        /// <summary>
        /// This acts as a stack of entities handed back by Recycle: the last one recycled is reused
        /// first.
        /// </summary>
        List<EntityRecord> Recycled = new List<EntityRecord>();
        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            switch (InputID)
            {
                case 0:
                    if (!TriedLoad)
                    {
                        TryLoad();
                    }
                    // A template without an entity record loads fine but spawns nothing.
                    if (Template == null || Entity == null)
                    {
                        break;
                    }
                    EntityRecord ToAdd = null;
                    if (Recycled.Count > 0)
                    {
                        ToAdd = Recycled[Recycled.Count - 1];
                        Recycled.RemoveAt(Recycled.Count - 1);
                        // The reused entity is reset from the template record and marked
                        // PreCreated again before it is re-added.
                        ToAdd.Reset(Entity);
                        ToAdd.state = EntityRecord.State.PreCreated;
                    }
                    else
                    {
                        // A new clone is post-processed with a zero offset against the loaded
                        // template and initialized. It then gets the shared creator component.
                        ToAdd = Entity.Clone() as EntityRecord;
                        ToAdd.PostProcess(Vector2.Zero, Template, Sim);
                        Sim.InitializePrecreatedEntity(ToAdd, false);
                        ToAdd.AttachedElements.Add(EntityData);
                    }
                    Sim.AddPrecreatedEntity(ToAdd);
                    break;
            }
        }

        internal void Recycle(EntityRecord Entity)
        {
            Sim.RemovePrecreatedEntity(Entity);
            Recycled.Add(Entity);
        }
    }

    [Category("System")]
    [Node]
    public class Recycle : ScriptNode
    {
        public Recycle()
        {
            AddInput("Fire");
        }

        public override void FireTerminal(int InputID, ScriptPayload Payload)
        {
            switch (InputID)
            {
                case 0:
                    // Entities not spawned by a TemplatedImport have no such component and are
                    // ignored.
                    TemplatedEntityData EntityData = Payload.SenderRef.GetComponent<TemplatedEntityData>();
                    if (EntityData != null)
                    {
                        EntityData.Creator.Recycle(Payload.SenderRef);
                    }
                    break;
            }
        }
    }
}
