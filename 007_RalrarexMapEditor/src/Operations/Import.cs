/*
 * Merges the elements of another map into the open map. The source is either an XML file read with
 * the XNA intermediate serializer or a MapData already in memory, which is copied. Do snapshots
 * the current element list, rewrites the imported texture names relative to the editor and loads
 * them, then post-processes the map. It then appends each element and adds it to the
 * multi-selection. Undo puts the snapshot list back and clears the selection. Any exception during
 * the import is written to the console, and the operation is kept off the undo stack.
 */
using System;
using System.Collections.Generic;
using Ralrarex.Data;
using System.Xml;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Microsoft.Xna.Framework;
using DraveTo;
using System.IO;

namespace Ralrarex.MapEditor.Operations
{
    class Import : Operation
    {
        private bool NeedsLoading;
        private string MapName;
        private List<MapElement> PreImport;
        private MapData Map;

        internal Import(string MapName)
        {
            this.MapName = MapName;
            NeedsLoading = true;
        }
        internal Import(MapData Data)
        {
            this.Map = new MapData(Data);
            NeedsLoading = false;
        }

        internal override ReturnCode Do(EditorState ES)
        {
            // This is a new list copy, so appending imported elements below does not alter the
            // snapshot that Undo restores.
            PreImport = new List<MapElement>(ES.Map.Elements);

            try
            {
                if (NeedsLoading)
                {
                    XmlReader Input;
                    Input = XmlReader.Create(MapName);
                    try { Map = IntermediateSerializer.Deserialize<MapData>(Input, MapName); }
                    finally { Input.Close(); }
                }

                // Built from MapData, MapName is never set: its textures are named from this
                // map's folder.
                string MapNameRelative = NeedsLoading ? Path.GetDirectoryName(MapName) : ES.Directory;

                List<string> NewList = new List<string>();
                foreach (string Texture in Map.Textures)
                {
                    NewList.Add(ES.GetRelativeResourceName(Path.Combine(MapNameRelative, Texture)));
                }
                Map.Textures = NewList;

                ES.LoadTexturesRelative(NewList);

                Map.PostProcess(null, 0, Vector2.Zero, null);

                ES.SelectItem(Selection.None);
                ES.MultiSelection.Clear();

                foreach (MapElement Element in Map.Elements)
                {
                    if (NeedsLoading && Element is EntityRecord)
                    {
                        EntityRecord Record = Element as EntityRecord;
                        foreach (EntityElement Attached in Record.AttachedElements)
                        {
                            if (Attached is TexturedObject)
                            {
                                TexturedObject Tex = Attached as TexturedObject;
                                int Index = Tex.GetTexture();

                                if (Index != -1)
                                {
                                    // The index refers to the imported map's texture table.
                                    // IndexOf maps it to the position of the same name in the open
                                    // map's table, and gives -1 if the name is absent there.
                                    string TexAddress = Map.Textures[Index];
                                    int NewIndex = ES.Map.Textures.IndexOf(TexAddress);

                                    Tex.SetTexture(NewIndex, null);
                                }
                            }
                        }
                    }

                    ES.Map.Elements.Add(Element);
                    ES.MultiSelection.Add(new Selection(Selection.Types.Entity,
                        ES.Map.Elements.Count - 1, 0, 0));
                    ES._RebuildTree();
                }

                return ReturnCode.AddToUndoStack;
            }
            catch (Exception e)
            {
                ES.OnConsoleOutput(e.Message);
            }

            return ReturnCode.DoNotAddToUndoStack;
        }

        internal override void Undo(EditorState ES)
        {
            ES.Map.Elements = PreImport;
            ES._RebuildTree();
            ES.SelectItem(Selection.None);
            ES.MultiSelection.Clear();
        }
    }
}
