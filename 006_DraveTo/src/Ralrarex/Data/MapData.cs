/*
 * Holds a map's header and elements and resolves the links between them by numeric ID. PreProcess
 * numbers the inputs and reference targets of the elements from zero. EnumerateTargets rebuilds
 * the Inputs and Targets tables, which terminals index by those IDs. PostProcess runs
 * EnumerateTargets, lets each element resolve its links against this map, then empties Inputs.
 * Export numbers a chosen subset afresh and returns it as a separate map.
 */
using System;
using System.Collections.Generic;
using Ralrarex.Math;
using Microsoft.Xna.Framework;
using DraveTo;
using Microsoft.Xna.Framework.Content;

namespace Ralrarex.Data
{
    public class MapData
    {
        public MapHeader Header = new MapHeader();

        public List<MapElement> Elements = new List<MapElement>();

        /// <summary>
        /// Runtime-only lookup table, excluded from content serialization; it holds entries only
        /// between EnumerateTargets and ClearInputs.
        /// </summary>
        [ContentSerializerIgnore]
        public List<InputTerminal> Inputs = new List<InputTerminal>();

        [ContentSerializerIgnore]
        public List<ReferenceTarget> Targets = new List<ReferenceTarget>();

        /// <summary>
        /// A TargetID of -1 means unconnected and yields null; any other value indexes Inputs
        /// directly, so this lookup works only while PostProcess has the table filled.
        /// </summary>
        public InputTerminal GetOutputTarget(OutputTerminal Terminal)
        {
            if (Terminal.TargetID == -1)
                return null;
            return Inputs[Terminal.TargetID];
        }

        /// <summary>
        /// Targets, unlike Inputs, is not emptied at the end of PostProcess, so reference and
        /// anchor lookups still resolve after it.
        /// </summary>
        public ReferenceTarget GetReferenceTarget(ReferenceTerminal Terminal)
        {
            if (Terminal.TargetID == -1)
                return null;
            return Targets[Terminal.TargetID];
        }

        public ReferenceTarget GetAnchorTarget(Ralrarex.Data.Anchor Terminal)
        {
            if (Terminal.TargetID == -1)
                return null;
            return Targets[Terminal.TargetID];
        }

        public MapData()
        {
        }

        public MapData(MapData CopyFrom)
        {
            // Each element is added as its Clone rather than as the source instance.
            foreach (var E in CopyFrom.Elements)
                Elements.Add(E.Clone());
            Header = new MapHeader(CopyFrom.Header);
        }

        public void PostProcess(Simulation Sim, Vector2 PositionOffset, Action<MapElement> ElementCallback)
        {
            EnumerateTargets();

            foreach (var E in Elements)
            {
                // Elements see both Targets and Inputs here, before ClearInputs empties Inputs.
                E.PostProcess(PositionOffset, this, Sim);

                if (ElementCallback != null)
                    ElementCallback(E);
            }

            ClearInputs();
        }

        public void EnumerateTargets()
        {
            Inputs.Clear();
            Targets.Clear();

            foreach (var e in Elements)
                e.EnumerateTargets(Inputs, Targets);
        }

        public void ClearInputs()
        {
            Inputs.Clear();
        }

        public void PreProcess()
        {
            PreProcess(Elements);
        }

        private void PreProcess(List<MapElement> Elements)
        {
            // Each AssignInputIDs call is given the running counter and its return value replaces
            // it, so numbering continues across elements without restarting.
            int NextID = 0;
            foreach (var E in Elements)
            {
                NextID = E.AssignInputIDs(NextID);
            }

            // Target IDs form a separate sequence that starts again at zero.
            NextID = 0;
            foreach (var E in Elements)
            {
                NextID = E.AssignTargetIDs(NextID);
            }

            // Per-element PreProcess runs only after both numbering passes have finished over the
            // whole list.
            foreach (var E in Elements)
            {
                E.PreProcess();
            }
        }

        public void ClearAllIDs()
        {
            foreach (var E in Elements)
                E.ClearAllIDs();
        }

        public MapData Export(List<int> Indicies)
        {
            // IDs are cleared on every element of this map, not only on the exported ones, before
            // the subset is renumbered from zero.
            ClearAllIDs();

            List<MapElement> CopyElements = new List<MapElement>();
            foreach (var I in Indicies)
                CopyElements.Add(Elements[I]);

            PreProcess(CopyElements);

            // The temporary map shares CopyElements and this header; the copy constructor then
            // builds the result from clones of those elements and from a new header made from this
            // one.
            return new MapData(new MapData()
            {
                Elements = CopyElements,
                Header = Header
            });
        }
    }
}
