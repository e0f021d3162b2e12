/*
 * A content pipeline step that rewrites map data before it is written out. Each editor polygon
 * attached to an entity record becomes a runtime polygon in the same slot. Its convex pieces are
 * then appended to the same attachment list. The input object is modified in place and returned.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Ralrarex.Data;

namespace DraveTo
{
    [ContentProcessor(DisplayName = "DraveTo.MapProcessor")]
    public class MapProcessor : ContentProcessor<MapData, MapData>
    {
        public override MapData Process(MapData input, ContentProcessorContext context)
        {
            // Iterate over the map elements looking for EntityRecords.
            foreach(MapElement element in input.Elements)
            {
                if (element is EntityRecord)
                {
                    EntityRecord entityRecord = element as EntityRecord;

                    // The count is taken before the loop, so the pieces appended below are not
                    // visited again by this loop.
                    int numAttachments = entityRecord.AttachedElements.Count;

                    for (int i = 0; i < numAttachments; i++)
                    {
                        // Convert all editor polygons into convex runtime polygons, maintaining their type.
                        if (entityRecord.AttachedElements[i] is EditorPolygon)
                        {
                            EditorPolygon editorPoly = entityRecord.AttachedElements[i] as EditorPolygon;

                            RuntimePolygon runtimePoly = editorPoly.GetRuntimePolygon();

                            // The whole polygon keeps its original index, so the list holds it
                            // followed, further on, by its pieces.
                            entityRecord.AttachedElements[i] = runtimePoly;

                            List<RuntimePolygon> decomposedPolys = new List<RuntimePolygon>();

                            RuntimePolygon.DecomposeConvex(runtimePoly, out decomposedPolys, 8);

                            // Copy over the original polygon data.
                            foreach (RuntimePolygon poly in decomposedPolys)
                            {
                                poly.Texture = runtimePoly.Texture;
                                poly.TextureScale = runtimePoly.TextureScale;
                                poly.Type = runtimePoly.Type;
                                poly.LineWidth = runtimePoly.LineWidth;
                                // The pieces inherit the texture, type, line width and loop
                                // settings of the whole polygon, but are flagged as decomposed and
                                // have DrawLine turned off.
                                poly.Decomposed = true;
                                poly.IsLoop = runtimePoly.IsLoop;
                                poly.DrawLine = false;

                                entityRecord.AttachedElements.Add(poly);
                            }

                        }
                    }
                }
            }

            return input;
        }
    }
}
