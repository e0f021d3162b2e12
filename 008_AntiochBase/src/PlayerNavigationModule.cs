/*
 * Keeps the registry of player navigation nodes and answers overlap queries against them.
 * FindCollidingNodes tests a box against each node's world box, marks the hits and passes them to
 * a callback. Draw renders every node and the last searched box and then clears the marks. A node
 * therefore shows as touched only if a query hit it since the previous Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DraveTo;
using Ralrarex.Math;
using Ralrarex.Renderer;
using Box2D.XNA;

namespace Antioch.Base
{
    public class PlayerNavigationModule : Module
    {
        private List<PlayerNavigationNode> Nodes = new List<PlayerNavigationNode>();
        /// <summary>
        /// Holds the box from the latest FindCollidingNodes call, kept only so Draw can show it.
        /// </summary>
        private OBB SearchBox;
        
        #region Module Implementation
        public override void EndSimulation()
        {
            Nodes.Clear();
        }
        #endregion

        internal void AddNode(PlayerNavigationNode Node)
        {
            Nodes.Add(Node);
        }

        internal void RemoveNode(PlayerNavigationNode Node)
        {
            Nodes.Remove(Node);
        }

        /// <summary>
        /// Returns the number of hits; Callback may be null when only the count is needed.
        /// </summary>
        internal int FindCollidingNodes(OBB OBB, Action<PlayerNavigationNode> Callback)
        {
            SearchBox = OBB;
            int Count = 0;
            foreach (PlayerNavigationNode Node in Nodes)
            {
                if (OBB.Intersect(Node.GetWorldOBB(), OBB))
                {
                    Node.TouchedThisFrame = true;
                    if (Callback != null)
                        Callback(Node);
                    Count++;
                }
            }

            return Count;
        }

        public void Draw(Ralrarex.Renderer.RenderContext RenderContext)
        {
            foreach (PlayerNavigationNode Node in Nodes)
            {
                if (Node.TouchedThisFrame)
                    RenderContext.Color = Color.Red.ToVector4();
                else
                    RenderContext.Color = Color.White.ToVector4(); 
                
                Vector2 Point = Node.Me.TransformToWorldSpace(Node.Position);

                RenderContext.DrawOBB(Node.GetWorldOBB(), 0.1f);

                RenderContext.Color = Color.Gold.ToVector4();
                float Angle = Ralrarex.Math.Angle.Normalize(Node.Angle + Node.Me.Angle);
                Matrix RotMatrix = Matrix.CreateRotationZ(Angle);
                // The facing tick is 4 units long: at a combined angle of 0 it runs from the node
                // point 4 units along +Y.
                Vector2 Facing = Vector2.Transform(new Vector2(0, 4), RotMatrix);
                
                RenderContext.DrawLine(Point, Point + Facing, 0.2f);

                Node.TouchedThisFrame = false;
            }

            RenderContext.Color = Color.White.ToVector4();
            RenderContext.DrawOBB(SearchBox, 0.2f);
        }
     }
}
