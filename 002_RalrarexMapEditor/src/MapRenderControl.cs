/*
 * Draws the map held by an EditorState into an XNA graphics control and turns mouse and key input
 * into editor operations. GDCInitialize loads content and builds the shared RenderContext. Each
 * GDCDraw then draws either a preview of entity records by depth or the full editor view: every
 * element, selection overlays, the drag line, the grid and finally screen-space labels. A left
 * mouse-down picks an InputStates mode from the modifier keys, mouse moves apply live changes from
 * an accumulated MouseDelta, and mouse-up or a selection change commits the result through
 * EditorState.PerformOperation. SetEditorState must run before the first draw, because drawing
 * reads EditorState without a null check.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DraveTo.Renderer;
using Ralrarex.Data;
using DraveTo;
using Ralrarex.Renderer;
using Ralrarex.SpriteBatchExtensions;
using Ralrarex.MapEditor.Operations;
using DraveTo.Scripts;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// A render control that owns the drawing resources and the transient drag and transform state
    /// for one editor view.
    /// </summary>
    public class MapRenderControl : GraphicsDeviceControl
    {
        /// <summary>
        /// Built in GDCInitialize; it brackets each frame with BeginScene and EndScene and is reset
        /// by ForceEndAll after a failed frame.
        /// </summary>
        Renderer.Renderer Renderer;
        ContentManager Content;

        /// <summary>
        /// Set by SetEditorState; it supplies the map, camera, selection, mouse position and
        /// operation queue for every handler.
        /// </summary>
        EditorState EditorState;

        /// <summary>
        /// Loaded in GDCInitialize; BorderTexture frames the terminal labels, while the other two
        /// are handed to RenderContext for its drawing.
        /// </summary>
        Texture2D PointTexture, LineTexture, BorderTexture;
        SpriteFont LabelFont;
        SpriteBatch SpriteBatch;

        /// <summary>
        /// A single instance reused every frame; GDCDraw gives it the current map and hands it to
        /// DrawData as its renderer.
        /// </summary>
        RenderContext RenderContext;

        /// <summary>
        /// Replaces the editor camera with one sized to this control and starts it at zoom 8, which
        /// makes labels draw at 8/16 = 0.5 scale. It subscribes Invalidate to OnInvalidateMap so
        /// any map change repaints the control, and SelectionChanged to OnSelection so selecting
        /// elsewhere ends an active transform.
        /// </summary>
        public void SetEditorState(EditorState EditorState)
        {
            this.EditorState = EditorState;
            EditorState.Camera = new DraveTo.Renderer.Camera(new Vector2(Size.Width, Size.Height));

            EditorState.Camera.zoom = 8;
            EditorState.OnInvalidateMap += Invalidate;
            EditorState.OnSelection += SelectionChanged;
        }

        /// <summary>
        /// A separate camera object from EditorState.Camera; it receives the right-button mouse
        /// events together with the EditorState.
        /// </summary>
        Camera Camera = new Camera();

        /// <summary>
        /// Colour of the line drawn from a dragged terminal or anchor to its current endpoint.
        /// </summary>
        Vector4 HiliteColor = Color.Gold.ToVector4();
        Vector4 Gray = Color.Gray.ToVector4();
        Vector4 Blue = Color.DarkSlateBlue.ToVector4();
        Vector4 Red = Color.IndianRed.ToVector4();
        Vector4 White = Color.WhiteSmoke.ToVector4();

        /// <summary>
        /// Screen-space labels queued during a frame by AddLabel and drawn with SpriteBatch after
        /// the scene; the editor view clears the list once it has drawn them.
        /// </summary>
        List<ScreenLabel> Labels = new List<ScreenLabel>();

        /// <summary>
        /// Shared drawing context for EditorDrawable.Draw calls; GDCDraw refreshes its map,
        /// content, renderer and menu flags at the start of every frame.
        /// </summary>
        EditorDrawData DrawData = new EditorDrawData();

        /// <summary>
        /// InitializeComponent builds the context menu and hooks the mouse and size handlers;
        /// routing DrawData.AddLabel lets element drawing queue labels here.
        /// </summary>
        public MapRenderControl()
        {
            InitializeComponent();
            DrawData.AddLabel += AddLabel;
        }

        /// <summary>
        /// Current interaction mode; it starts as Idle. MouseMove dispatches on it, and
        /// EndTransform or MouseUp returns it to Idle.
        /// </summary>
        InputStates InputState;

        Vector2 IntermediatePosition = Vector2.Zero;
        /// <summary>
        /// Mouse-down picks the mode: Shift selects Translating, Shift+Ctrl selects Scaling and
        /// Ctrl selects Rotating. Alt on a script node terminal or an anchor selects one of the
        /// Dragging modes, and Shift while a multi-selection exists selects MultiSelectTranslate.
        /// </summary>
        private enum InputStates
        {
            Idle,
            Translating,
            Scaling,
            Rotating,
            DraggingTerminal,
            DraggingReference,
            DraggingAnchorReference,
            MultiSelectTranslate
        }
        /// <summary>
        /// Set by any mouse move during a transform. EndTransform records an operation only when it
        /// is true, so a click with no movement adds nothing.
        /// </summary>
        bool Changes;
        /// <summary>
        /// Only the field matching the drag mode is filled: an output terminal for
        /// DraggingTerminal, a reference terminal for DraggingReference, an anchor for
        /// DraggingAnchorReference.
        /// </summary>
        OutputTerminal SourceTerminal;
        ReferenceTerminal SourceReference;
        Anchor SourceAnchor;
        /// <summary>
        /// Required target type for reference and anchor drags, passed to CheckType when searching
        /// for targets.
        /// </summary>
        Type SourceTerminalType;
        /// <summary>
        /// The source position is the fixed world start of the drag line. The drag endpoint follows
        /// the mouse in world units, and the visual endpoint snaps to the nearest target when it
        /// lies within 2 units.
        /// </summary>
        Vector2 TerminalSourcePosition, TerminalDragEndpoint, TerminalDragVisualEndpoint;
        /// <summary>
        /// Opaque state returned by PrepareToTranslate, PrepareToScale or PrepareToRotate. It is
        /// passed back to every Apply call and then to the committing operation.
        /// </summary>
        object TransformationTag;

        object ObjectBeingTransformed;

        /// <summary>
        /// Total mouse movement since the transform began, reset to zero at each begin, so every
        /// Apply call receives the offset from the starting state rather than one step.
        /// </summary>
        Vector2 MouseDelta;
        /// <summary>
        /// One entry per translatable item in the multi-selection, holding its tag and the object
        /// it moves.
        /// </summary>
        List<TransformItem> MultiSelectTransforms = new List<TransformItem>();


        /// <summary>
        /// Content loads through a ContentManager on the control's Services. The renderer and
        /// textures are created before RenderContext so they can be handed to it, and
        /// base.GDCInitialize runs last.
        /// </summary>
        protected override void GDCInitialize()
        {
            Content = new ContentManager(Services);
            this.Renderer = new Renderer.Renderer(GraphicsDevice, Content);
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            PointTexture = Content.Load<Texture2D>("Editor.Content/point");
            LineTexture = Content.Load<Texture2D>("Editor.Content/line");
            LabelFont = Content.Load<SpriteFont>("Editor.Content/label");
            BorderTexture = Content.Load<Texture2D>("Editor.Content/border");


            RenderContext = new RenderContext(GraphicsDevice);
            RenderContext.Renderer = Renderer;
            RenderContext.LineTexture = LineTexture;
            RenderContext.PointTexture = PointTexture;
            RenderContext.SolidPointTexture = Content.Load<Texture2D>("Editor.Content/_point");

            base.GDCInitialize();
        }

        /// <summary>
        /// Converts a world position to screen coordinates with the camera as it is when the label
        /// is queued, then stores the label for the next SpriteBatch pass.
        /// </summary>
        private void AddLabel(string Text, Vector2 Position, LabelType Type)
        {
            Position = EditorState.Camera.Project(Position);
            ScreenLabel l = new ScreenLabel(Text, Position, Type);

            Labels.Add(l);
        }

        /// <summary>
        /// A label already placed in screen pixels; Type picks its alignment and border in GDCDraw.
        /// </summary>
        private struct ScreenLabel
        {
            public Vector2 Position;
            public string Text;
            public LabelType Type;
            public ScreenLabel(string Text, Vector2 Position, LabelType Type)
            {
                this.Text = Text;
                this.Position = Position;
                this.Type = Type;
            }
        }

        /// <summary>
        /// Draws one entity in its runtime look, skipping hidden or disabled entities. The matrix
        /// rotates by E.Angle and then translates to E.Position, so attached elements are given in
        /// entity space. Elements are walked from last to first, which leaves index 0 drawn on top.
        /// </summary>
        public void TruePreview_DrawEntity(EntityRecord E, RenderContext RenderContext)
        {
            if (E.Hidden || !E.Enabled)
            {
                return;
            }
            
            // Every push is matched by the PopMatrix at the end; if a draw throws in between,
            // GDCDraw's catch cleans the matrix stack.
            RenderContext.PushMatrix(Matrix.CreateRotationZ(E.Angle) * Matrix.CreateTranslation(E.Position.X, E.Position.Y, 0));

            for (int i = E.AttachedElements.Count - 1; i >= 0; i--)
            {
                // Resetting the colour per element stops one element's tint from carrying over to
                // the next.
                RenderContext.Color = Vector4.One;
                if (E.AttachedElements[i] is Chunk)
                {
                    Chunk c = E.AttachedElements[i] as Chunk;
                    // Chunks with an Effect name are not drawn in the preview. Plain chunks get
                    // size (Scale × AspectRatio, Scale); for example, Scale 2 with AspectRatio 1.5
                    // draws 3 by 2, and additive blending is used when BlendMode is Add.
                    if (c.Effect == null || c.Effect.Length == 0)
                    {
                        RenderContext.Color = c.Tint;

                        RenderContext.DrawSprite(EditorState.GetTexture(c.Texture), c.Position, new Vector2(c.Scale * c.AspectRatio, c.Scale),
                            c.Angle, c.Flip, c.BlendMode == Chunk._BlendMode.Add);
                    }
                }

                // Reset again before the other type checks. The checks are independent ifs rather
                // than else-ifs, so each element is tested against every type.
                RenderContext.Color = Vector4.One;
                if (E.AttachedElements[i] is EditorPolygon)
                {
                    EditorPolygon p = E.AttachedElements[i] as EditorPolygon;
                    // Only polygons and circles that are drawn appear in the preview.
                    if (p.Type == EditorPolygon.Types.Draw || p.Type == EditorPolygon.Types.Both)
                    {
                        RenderContext.Color = p.Color;
                        RenderContext.DrawRuntimePolygon(p, EditorState.GetTexture(p.Texture), false);
                    }
                }

                if (E.AttachedElements[i] is Circle)
                {
                    Circle c = E.AttachedElements[i] as Circle;
                    if(c.Type == Circle.Types.Draw || c.Type == Circle.Types.Both)
                    {
                        RenderContext.Color = c.Color;
                        RenderContext.DrawCircle(c);
                    }
                }

                // Splines and lines are drawn whatever their type. Colour is still white for them,
                // because the checks above change it only for their own types.
                if (E.AttachedElements[i] is Spline)
                {
                    Spline l = E.AttachedElements[i] as Spline;
                    RenderContext.DrawSpline(l, EditorState.GetTexture(l.Texture));
                }

                if(E.AttachedElements[i] is Ralrarex.Data.Line)
                {
                    Ralrarex.Data.Line l = E.AttachedElements[i] as Ralrarex.Data.Line;
                    RenderContext.DrawElementLine(l, EditorState.GetTexture(l.Texture));
                }
            }
            
            RenderContext.PopMatrix();
        }


        /// <summary>
        /// Does nothing while EditorState.LoadingLock is above zero. Any exception in a frame is
        /// reported to the console output, and the renderer and matrix stack are reset so the next
        /// frame starts clean.
        /// </summary>
        protected override void GDCDraw()
        {
            if(EditorState.LoadingLock > 0)
            {
                return;
            }
            
            

            try
            {
                GraphicsDevice.Clear(Color.Black);
                // The context menu check states are copied into DrawData each frame, so toggling
                // an item takes effect on the next repaint.
                RenderContext.Map = EditorState.Map;
                DrawData.Renderer = RenderContext;
                DrawData.Map = EditorState.Map;
                DrawData.Content = EditorState.Content;
                DrawData.DrawDecomposedPolygons = showDecomposedToolStripMenuItem.Checked;
                DrawData.DrawTexturedPolygons = showTexturedPolygonsToolStripMenuItem.Checked;
                DrawData.DrawSpriteOutlines = showSpriteOutlinesToolStripMenuItem.Checked;

                // The preview draws only EntityRecords, in three passes: BackGround, then MiddleGround,
                // then ForeGround. Within each depth, map order is kept.
                if (truePreviewToolStripMenuItem.Checked)
                {
                    Renderer.BeginScene(EditorState.Camera);

                    // The background quad is drawn before any entity so it sits behind them all; a
                    // missing texture simply skips it.
                    Texture2D t = EditorState.GetTexture(EditorState.Map.Header.BackgroundTexture);
                    if (t != null)
                    {
                        RenderContext.Renderer.DrawFullScreenQuad(t, EditorState.Map.Header.BackgroundScale);
                    }

                    for (int i = 0; i < EditorState.Map.Elements.Count; i++)
                    {
                        if (EditorState.Map.Elements[i] is EntityRecord)
                        {
                            EntityRecord e = EditorState.Map.Elements[i] as EntityRecord;

                            if (e.DrawDepth == EntityRecord._DrawDepth.BackGround)
                            {
                                TruePreview_DrawEntity(e, RenderContext);
                            }
                        }
                    }

                    for (int i = 0; i < EditorState.Map.Elements.Count; i++)
                    {
                        if (EditorState.Map.Elements[i] is EntityRecord)
                        {
                            EntityRecord e = EditorState.Map.Elements[i] as EntityRecord;

                            if (e.DrawDepth == EntityRecord._DrawDepth.MiddleGround)
                            {
                                TruePreview_DrawEntity(e, RenderContext);
                            }
                        }
                    }

                    for (int i = 0; i < EditorState.Map.Elements.Count; i++)
                    {
                        if (EditorState.Map.Elements[i] is EntityRecord)
                        {
                            EntityRecord e = EditorState.Map.Elements[i] as EntityRecord;

                            if (e.DrawDepth == EntityRecord._DrawDepth.ForeGround)
                            {
                                TruePreview_DrawEntity(e, RenderContext);
                            }
                        }
                    }
                    
                    Renderer.EndScene();
                }
                else
                {
                    // The editor view draws every element unselected, then draws selection
                    // overlays over it, then the drag line and grid, and ends the scene before the
                    // screen-space label pass.
                    Renderer.BeginScene(EditorState.Camera);

                    // Each map element is cast to EditorDrawable and given its index in the list;
                    // selected items are drawn a second time afterwards by DrawSelection.
                    for (int i = 0; i < EditorState.Map.Elements.Count; i++)
                    {
                        (EditorState.Map.Elements[i] as EditorDrawable).Draw(i, DrawData, SelectionType.NotSelected);
                    }

                    // The primary selection is drawn before the multi-selection overlays.
                    DrawSelection(EditorState.Selected, SelectionType.Selected);
                    foreach (Selection i in EditorState.MultiSelection)
                    {
                        DrawSelection(i, SelectionType.MultiSelected);
                    }

                    // The same line serves all three drag modes, from the source to the snapped or
                    // raw endpoint, at width 0.3.
                    if (InputState == InputStates.DraggingTerminal || InputState == InputStates.DraggingReference || InputState == InputStates.DraggingAnchorReference)
                    {
                        RenderContext.Color = HiliteColor;
                        RenderContext.DrawLine(TerminalSourcePosition, TerminalDragVisualEndpoint, 0.3F);
                    }

                    // A translucent DarkSalmon grid (alpha 0.33). It centres on the selected
                    // entity when the selection lies inside an entity rather than being a whole
                    // map element, and on the world origin otherwise. The last argument is 1/zoom,
                    // which is 0.125 at zoom 8.
                    if (showGridToolStripMenuItem.Checked)
                    {
                        Vector4 Color = Microsoft.Xna.Framework.Color.DarkSalmon.ToVector4();
                        Color.W = 0.33F;
                        RenderContext.Color = Color;
                        EntityRecord Record = EditorState.GetTopObject(EditorState.Selected) as EntityRecord;
                        Vector2 Position = Vector2.Zero;
                        if (Record != null && EditorState.Selected.Type != Selection.Types.MapElement)
                        {
                            Position = Record.Position;
                        }

                        RenderContext.DrawGrid(Position, Vector2.UnitX * EditorState._config.GridSpacing.X, Vector2.UnitY * EditorState._config.GridSpacing.Y, EditorState._config.GridSize, 1 / EditorState.Camera.zoom);
                    }

                    // The scene must end before SpriteBatch.Begin so the labels draw in screen
                    // pixels over the finished scene.
                    Renderer.EndScene();

                    SpriteBatch.Begin();

                    // Labels scale with zoom/16. For a text measuring 40×16 at zoom 8: RealSize is
                    // 20×8 and Pad is 4. An Output label's border then starts at X−26, is 24 wide
                    // and 10 tall, and its right-aligned text ends 4 pixels left of the point.
                    foreach (ScreenLabel L in Labels)
                    {
                        Vector2 Size = LabelFont.MeasureString(L.Text);
                        Vector2 RealSize = Size * EditorState.Camera.zoom / 16;
                        float Pad = 8 * EditorState.Camera.zoom / 16;
                        switch (L.Type)
                        {
                            case LabelType.Name:
                                SpriteBatch.DrawString(LabelFont, L.Text, L.Position, Color.White, 0, Size / 2, EditorState.Camera.zoom / 16, SpriteEffects.None, 0);
                                break;

                            case LabelType.Output:
                                SpriteBatchExtensions.DrawBorderExtension.BorderExplodeBlit(SpriteBatch, BorderTexture, (int)(L.Position.X - RealSize.X - 2 - Pad), (int)(L.Position.Y - RealSize.Y / 2 - 1), (int)(RealSize.X + 4), (int)(RealSize.Y + 2), 2, 2, true);
                                SpriteBatch.DrawString(LabelFont, L.Text, L.Position + new Vector2(-Pad, 0), Color.White, 0, new Vector2(Size.X, Size.Y / 2), EditorState.Camera.zoom / 16, SpriteEffects.None, 0);
                                break;

                            // Input labels mirror Output ones: the text is left-aligned and starts
                            // Pad to the right of the point.
                            case LabelType.Input:
                                SpriteBatchExtensions.DrawBorderExtension.BorderExplodeBlit(SpriteBatch, BorderTexture, (int)(L.Position.X + Pad - 2), (int)(L.Position.Y - RealSize.Y / 2 - 1), (int)(RealSize.X + 4), (int)(RealSize.Y + 2), 2, 2, true);
                                SpriteBatch.DrawString(LabelFont, L.Text, L.Position + new Vector2(Pad, 0), Color.White, 0, new Vector2(0, Size.Y / 2), EditorState.Camera.zoom / 16, SpriteEffects.None, 0);
                                break;

                            // Reference labels are rotated a quarter turn, so the border swaps
                            // width and height and the text runs upward, ending Pad above the
                            // point.
                            case LabelType.Reference:

                                SpriteBatchExtensions.DrawBorderExtension.BorderExplodeBlit(SpriteBatch, BorderTexture, (int)(L.Position.X - RealSize.Y / 2 - 1), (int)(L.Position.Y - RealSize.X - 2 - Pad), (int)(RealSize.Y + 2), (int)(RealSize.X + 4), 2, 2, true);
                                SpriteBatch.DrawString(LabelFont, L.Text, L.Position + new Vector2(0, -Pad), Color.White, MathHelper.PiOver2, new Vector2(Size.X, Size.Y / 2), EditorState.Camera.zoom / 16, SpriteEffects.None, 0);
                                break;
                        }



                    }
                    SpriteBatch.End();
                    // Cleared after drawing so each frame's labels are queued afresh.
                    Labels.Clear();
                }

                base.GDCDraw();
            }
            catch (Exception e)
            {
                // The message and stack trace go to the editor console. ForceEndAll and
                // CleanMatrixStack then drop any open scene or leftover pushed matrices from the
                // failed frame.
                EditorState.OnConsoleOutput(e.Message + "\r\n-------------------------------------\r\n" + e.StackTrace + "\r\n-------------------------------------\r\n");
                Renderer.ForceEndAll();
                RenderContext.CleanMatrixStack();
            }
        }

        /// <summary>
        /// Draws one selection according to its Type. For the primary selection of an anchor,
        /// entity element or vertex, the owning top object is also redrawn as WorkingSet.
        /// Multi-selected entries get only the highlight of their sub-part, and a None selection
        /// draws nothing.
        /// </summary>
        private void DrawSelection(Selection Selected, SelectionType Type)
        {
            object Owner = EditorState.GetTopObject(Selected);
            switch (Selected.Type)
            {
                case Selection.Types.None:
                    return;

                case Selection.Types.MapElement:
                    (Owner as EditorDrawable).Draw(Selected.TopIndex, DrawData, Type);
                    break;

                // For anchors the top object is treated as a Dynamic; MiddleIndex picks the anchor
                // to highlight.
                case Selection.Types.Anchor:
                    Dynamic Dyn = Owner as Dynamic;
                    if (Type == SelectionType.Selected)
                    {
                        Dyn.Draw(Selected.TopIndex, DrawData, SelectionType.WorkingSet);
                    }
                    Dyn.DrawSelectedAnchor(DrawData, Selected.MiddleIndex, Type);


                    break;

                case Selection.Types.EntityElement:
                    if (Type == SelectionType.Selected)
                    {
                        (Owner as EditorDrawable).Draw(Selected.TopIndex, DrawData, SelectionType.WorkingSet);
                    }
                    (Owner as EntityRecord).DrawSelectedAttachment(DrawData, Selected.MiddleIndex, Type);
                    break;

                // Vertex selections use MiddleIndex for the attached element and BottomIndex for
                // the vertex within it.
                case Selection.Types.Vertex:
                    if (Type == SelectionType.Selected)
                    {
                        (Owner as EditorDrawable).Draw(Selected.TopIndex, DrawData, SelectionType.WorkingSet);
                    }
                    (Owner as EntityRecord).DrawVertexSelection(DrawData, Selected.MiddleIndex, Selected.BottomIndex, Type);
                    break;
            }
        }

        /// <summary>
        /// Keeps the editor camera's viewport equal to the control size; ignored until
        /// SetEditorState has run.
        /// </summary>
        private void MapRenderControl_SizeChanged(object sender, EventArgs e)
        {
            if (EditorState != null)
            {
                EditorState.Camera.viewportDimensions.X = Size.Width;
                EditorState.Camera.viewportDimensions.Y = Size.Height;
            }
        }
        /// <summary>
        /// Cycles through the items stacked under the mouse. With stack [A, B, C]: StartAt B
        /// returns C, StartAt C wraps to A, and a StartAt not under the mouse gives IndexOf −1, so
        /// the result is A. Repeated clicks at one spot therefore step through overlapping items,
        /// and an empty stack returns Selection.None.
        /// </summary>
        private Selection FindNextSelection(Vector2 MousePosition, Selection StartAt)
        {
            List<Selection> Stack = EditorState.GetElementStack(MousePosition);
            if (Stack.Count == 0)
            {
                return Selection.None;
            }
            int NextCounter = Stack.IndexOf(StartAt);
            NextCounter++;
            if (NextCounter >= Stack.Count)
            {
                NextCounter = 0;
            }


            return Stack[NextCounter];
        }
        /// <summary>
        /// Raised through EditorState.OnSelection; it commits any transform in progress before the
        /// mode is reset.
        /// </summary>
        private void SelectionChanged()
        {
            if (InputState != InputStates.Idle)
            {
                EndTransform();
            }
        }


        /// <summary>
        /// Commits the current transform with its End method, but only if the mouse moved. Drag
        /// modes have no case here, so they return to Idle without an operation. Changes and
        /// InputState are reset in every case.
        /// </summary>
        private void EndTransform()
        {
            switch (InputState)
            {
                case InputStates.Translating:
                    if (Changes)
                    {
                        _EndTranslate();
                    }
                    break;
                case InputStates.Rotating:
                    if (Changes)
                    {
                        _EndRotate();
                    }
                    break;
                case InputStates.Scaling:
                    if (Changes)
                    {
                        _EndScale();
                    }
                    break;
                    case InputStates.MultiSelectTranslate:
                    if (Changes)
                    {
                        _EndMultiSelectTranslate();
                    }
                    break;
            }
            Changes = false;
            InputState = InputStates.Idle;
        }


        /// <summary>
        /// Selections that are not Translatable are skipped. A selected vertex gets the polygon or
        /// line at the same top and middle index as its owner. If nothing is translatable, the state
        /// stays Idle.
        /// </summary>
        private void _BeginMultiselectTranslate()
        {
            MultiSelectTransforms.Clear();
            foreach (Selection sel in EditorState.MultiSelection)
            {
                object Owner = EditorState.GetSelectionObject(sel);
                Translatable t = Owner as Translatable;
                if (t != null)
                {
                    object TranslationTag = t.PrepareToTranslate();
                    if (t is Vertex)
                    {
                        VertexTranslateTag vtt = TranslationTag as VertexTranslateTag;
                        vtt.Owner = EditorState.GetSelectionObject(new Selection(Selection.Types.EntityElement, sel.TopIndex, sel.MiddleIndex, 0)) as HasVerticies;
                    }

                    MultiSelectTransforms.Add(new TransformItem() { TransformationTag = TranslationTag, Transformee = t });
                }
            }

            if (MultiSelectTransforms.Count > 0)
            {
                // Only entered when at least one item is translatable; the delta is zeroed so the
                // movement is measured from this click.
                MouseDelta = Vector2.Zero;
                InputState = InputStates.MultiSelectTranslate;
            }
        }

        /// <summary>
        /// All items are committed as one Translate with the shared MouseDelta; the Control state
        /// at release is passed as the last argument, the same key that snaps during moves.
        /// </summary>
        private void _EndMultiSelectTranslate()
        {
            EditorState.PerformOperation(new Operations.Translate(MultiSelectTransforms, MouseDelta, (ModifierKeys & Keys.Control) > 0));
            MultiSelectTransforms.Clear();
        }
        /// <summary>
        /// Enters Translating only if the selected object is Translatable; otherwise the mode stays
        /// Idle and mouse moves change nothing.
        /// </summary>
        private void _BeginTranslate()
        {
            object Owner = EditorState.GetSelectionObject(EditorState.Selected);
            Data.Translatable Translatee = Owner as Data.Translatable;
            if (Translatee != null)
            {
                InputState = InputStates.Translating;
                TransformationTag = Translatee.PrepareToTranslate();
                MouseDelta = Vector2.Zero;
                ObjectBeingTransformed = Translatee;

                // A vertex's tag needs the element holding its vertices. That element is looked up
                // by building an EntityElement selection with the same top and middle index.
                if (Translatee is Data.Vertex)
                {
                    VertexTranslateTag tag = TransformationTag as VertexTranslateTag;
                    tag.Owner = EditorState.GetSelectionObject(new Selection(Selection.Types.EntityElement, EditorState.Selected.TopIndex, EditorState.Selected.MiddleIndex, 0)) as HasVerticies;
                }
            }
        }

        private void _EndTranslate()
        {

            EditorState.PerformOperation(new Operations.Translate(ObjectBeingTransformed as Data.Translatable, MouseDelta, TransformationTag, (ModifierKeys & Keys.Control) > 0));
            TransformationTag = null;
            ObjectBeingTransformed = null;
        }

        /// <summary>
        /// Scaling uses only the vertical part of MouseDelta, both live in MouseMove and when
        /// committed in _EndScale.
        /// </summary>
        private void _BeginScale()
        {
            object Owner = EditorState.GetSelectionObject(EditorState.Selected);
            Data.Scalable Scalee = Owner as Data.Scalable;
            if (Scalee != null)
            {
                InputState = InputStates.Scaling;
                TransformationTag = Scalee.PrepareToScale();
                MouseDelta = Vector2.Zero;
                ObjectBeingTransformed = Scalee;
            }
        }

        private void _EndScale()
        {
            EditorState.PerformOperation(new Operations.Scale(ObjectBeingTransformed as Data.Scalable, MouseDelta.Y, TransformationTag, (ModifierKeys & Keys.Control) > 0));
            TransformationTag = null;
            ObjectBeingTransformed = null;
        }

        /// <summary>
        /// Rotation also reads MouseDelta.Y, which MouseMove accumulates at one tenth of the mouse
        /// motion.
        /// </summary>
        private void _BeginRotate()
        {
            object Owner = EditorState.GetSelectionObject(EditorState.Selected);
            Data.Rotatable Rotatee = Owner as Data.Rotatable;
            if (Rotatee != null)
            {
                InputState = InputStates.Rotating;
                TransformationTag = Rotatee.PrepareToRotate();
                ObjectBeingTransformed = Rotatee;
                MouseDelta = Vector2.Zero;
            }
        }

        private void _EndRotate()
        {
            EditorState.PerformOperation(new Operations.Rotate(ObjectBeingTransformed as Data.Rotatable, MouseDelta.Y, TransformationTag, (ModifierKeys & Keys.Control) > 0));
            ObjectBeingTransformed = null;
            TransformationTag = null;
        }

        /// <summary>
        /// Hit-tests the mouse against the selected script node's output terminals first, then its
        /// reference terminals, or against the selected anchor's position, each with a 1×1 item
        /// size. The first hit records the source, the required target type and the drag start,
        /// then sets the drag mode. If nothing is hit, the mode is unchanged.
        /// </summary>
        private void BeginTerminalDrag()
        {

            object Owner = EditorState.GetSelectionObject(EditorState.Selected);
            if (Owner is Data.ScriptNode)
            {
                Data.ScriptNode Thing = Owner as Data.ScriptNode;
                List<Data.OutputTerminal> Outputs = Thing.OutputTerminals;
                for (int i = 0; i < Outputs.Count; i++)
                {
                    Vector2 Offset = Thing.GetOutputOffset(i);
                    Vector2 WorldPos = Thing.GetWorldPosition();
                    if (EditorState.PointInItem(new Vector2(1), WorldPos + Offset, EditorState.RawMousePosition))
                    {
                        SourceTerminal = Outputs[i];
                        SourceTerminalType = Thing.OutputTerminalInfo[i].Type;
                        TerminalSourcePosition = WorldPos + Offset;
                        TerminalDragEndpoint = EditorState.RawMousePosition;
                        TerminalDragVisualEndpoint = EditorState.RawMousePosition;
                        // Setting i to the count ends the loop at the first terminal hit.
                        i = Outputs.Count;
                        InputState = InputStates.DraggingTerminal;
                    }
                }

                if (InputState != InputStates.DraggingTerminal)
                {
                    List<Data.ReferenceTerminal> References = Thing.ReferenceTerminals;
                    for (int i = 0; i < References.Count; i++)
                    {
                        Vector2 Offset = Thing.GetReferenceOffset(i);
                        Vector2 WorldPos = Thing.GetWorldPosition();
                        if (EditorState.PointInItem(new Vector2(1), WorldPos + Offset, EditorState.RawMousePosition))
                        {
                            SourceReference = References[i];
                            SourceTerminalType = Thing.ReferenceTerminalInfo[i].Type;
                            TerminalSourcePosition = WorldPos + Offset;
                            TerminalDragEndpoint = EditorState.RawMousePosition;
                            TerminalDragVisualEndpoint = EditorState.RawMousePosition;
                            i = References.Count;
                            InputState = InputStates.DraggingReference;
                        }
                    }
                }
            }
            else if (Owner is Data.Anchor)
            {
                Data.Anchor Thing = Owner as Data.Anchor;
                if (EditorState.PointInItem(new Vector2(1), Thing.Position, EditorState.RawMousePosition))
                {
                    SourceAnchor = Thing;
                    // Anchors accept any target that CheckType allows for MapElement.
                    SourceTerminalType = typeof(MapElement);
                    TerminalSourcePosition = Thing.Position;
                    TerminalDragEndpoint = EditorState.RawMousePosition;
                    TerminalDragVisualEndpoint = EditorState.RawMousePosition;
                    InputState = InputStates.DraggingAnchorReference;
                }
            }
        }

        /// <summary>
        /// The mouse position is recalculated first because every branch below reads
        /// RawMousePosition. The right button goes to the camera and starts tracking whether a drag
        /// happens. The left button starts a mode or cycles the selection, depending on modifiers
        /// and on whether a multi-selection exists.
        /// </summary>
        private void MapRenderControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (EditorState != null)
            {
                EditorState.CalculateMousePosition(new Vector2(e.X, e.Y));
                if (e.Button == MouseButtons.Right)
                {
                    Camera.MouseDown(e, EditorState);
                    RightMouseDragged = false;

                }
                else if (e.Button == MouseButtons.Left)
                {
                    if (EditorState.MultiSelection.Count > 0)
                    {
                        if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                        {
                            _BeginMultiselectTranslate();
                        }
                        else
                        {
                            EditorState.SelectItemEx(FindNextSelection(EditorState.RawMousePosition, EditorState.Selected));
                        }
                    }
                    else
                    {
                        if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                        {

                            // Shift+Ctrl is tested inside the Shift branch, so it scales rather
                            // than falling through to the Ctrl-only rotate.
                            if ((ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                _BeginScale();
                            }
                            else
                            {
                                _BeginTranslate();
                            }
                        }
                        else if ((ModifierKeys & Keys.Control) == Keys.Control)
                        {
                            _BeginRotate();
                        }
                        else if ((ModifierKeys & Keys.Alt) == Keys.Alt) //Add a vertex
                        {
                            // With Alt held: a selected polygon gets a new point at the snapped
                            // mouse position. A selected line vertex gets a new line from that
                            // vertex to the snapped mouse. Both positions are first converted into
                            // the entity's local space. Anything else starts a terminal or anchor
                            // drag.
                            EntityRecord ER = EditorState.GetTopObject(EditorState.Selected) as EntityRecord;
                            object Inner = EditorState.GetMiddleObject(EditorState.Selected);
                            bool DidSomething = false;
                            if (ER != null)
                            {
                                Vector2 LocalPos = ER.TransformToLocalSpace(EditorState.RawMousePosition);
                                if (Inner is EditorPolygon)
                                {

                                    EditorState.PerformOperation(new Operations.InsertPoint(EditorState.Selected, EditorState.SnapToGrid(LocalPos)));
                                    DidSomething = true;

                                }
                                else if (Inner is Data.Line && EditorState.Selected.Type == Selection.Types.Vertex)
                                {
                                    Data.Line Ln = Inner as Data.Line;
                                    Vector2 From = Ln[EditorState.Selected.BottomIndex].Position;
                                    Vector2 To = EditorState.SnapToGrid(LocalPos);
                                    EditorState.PerformOperation(new Operations.NewLine(EditorState.Selected, From, To));
                                    DidSomething = true;
                                }

                            }


                            if (!DidSomething)
                            {
                                BeginTerminalDrag();
                            }
                        }
                        else
                        {
                            EditorState.SelectItemEx(FindNextSelection(EditorState.RawMousePosition, EditorState.Selected));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A right-button release opens the context menu only when no mouse move happened since the
        /// right button went down. A left-button release finishes a terminal, reference or anchor
        /// drag, or commits an active transform.
        /// </summary>
        private void MapRenderControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (EditorState != null)
            {
                EditorState.CalculateMousePosition(new Vector2(e.X, e.Y));
                if (e.Button == MouseButtons.Right)
                {
                    Camera.MouseUp(e);
                    if (!RightMouseDragged)
                    {
                        contextMenuStrip1.Show(PointToScreen(e.Location));
                    }
                }
                else if (e.Button == MouseButtons.Left)
                {
                    // The mode is reset before the search. If the nearest input terminal is more
                    // than 2 units from the drop point, the target is set to null instead. For
                    // example, a terminal 1.5 units away connects, while one 3 units away clears
                    // the link.
                    if (InputState == InputStates.DraggingTerminal)
                    {
                        InputState = InputStates.Idle;
                        string Name;
                        InputTerminal ITT = FindClosestInputTerminal(TerminalDragEndpoint, out TerminalDragVisualEndpoint, out Name);
                        Vector2 Diff = TerminalDragVisualEndpoint - TerminalDragEndpoint;
                        if (Diff.Length() > 2)
                        {
                            ITT = null;
                        }
                        // The operation receives both the current target and the new one, which
                        // may be null.
                        EditorState.PerformOperation(new TerminalTargetChanged(SourceTerminal, SourceTerminal.Target, ITT));
                    }
                    else if (InputState == InputStates.DraggingReference)
                    {
                        InputState = InputStates.Idle;
                        ReferenceTarget ITT = FindClosestReferenceTarget(TerminalDragEndpoint, out TerminalDragVisualEndpoint, SourceTerminalType);
                        Vector2 Diff = TerminalDragVisualEndpoint - TerminalDragEndpoint;
                        if (Diff.Length() > 2)
                        {
                            ITT = null;
                        }
                        EditorState.PerformOperation(new TerminalTargetChanged(SourceReference, SourceReference.Target, ITT));

                    }
                    else if (InputState == InputStates.DraggingAnchorReference)
                    {
                        InputState = InputStates.Idle;
                        ReferenceTarget ITT = FindClosestReferenceTarget(TerminalDragEndpoint, out TerminalDragVisualEndpoint, SourceTerminalType);
                        Vector2 Diff = TerminalDragVisualEndpoint - TerminalDragEndpoint;
                        if (Diff.Length() > 2)
                        {
                            ITT = null;
                        }
                        EditorState.PerformOperation(new TerminalTargetChanged(SourceAnchor, SourceAnchor.Target, ITT));
                    }
                    else if (InputState != InputStates.Idle)
                    {
                        EndTransform();
                    }


                }
            }
        }

        /// <summary>
        /// Each move updates CtrlHeld and the mouse position, then lets the camera see the event
        /// and marks the right button as dragged. It applies the active mode and ends with
        /// OnInvalidateMap, which repaints the control through the Invalidate subscription.
        /// </summary>
        private void MapRenderControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (EditorState != null)
            {
                EditorState.CtrlHeld = (ModifierKeys & Keys.Control) == Keys.Control;
                EditorState.CalculateMousePosition(new Vector2(e.X, e.Y));
                Camera.MouseMove(e, EditorState);
                RightMouseDragged = true;
                switch (InputState)
                {
                    case InputStates.Idle:
                        //Just drag the camera around
                        break;

                    case InputStates.Translating:
                        // The object is re-derived from its starting state with the total delta;
                        // with Control held, it is snapped after each apply.
                        MouseDelta += EditorState.MouseDelta;
                        (ObjectBeingTransformed as Translatable).ApplyTranslation(TransformationTag, MouseDelta);
                        if ((ModifierKeys & Keys.Control) > 0)
                        {
                            (ObjectBeingTransformed as Translatable).Snap(Operations.Snapper.GetSnapper(EditorState));
                        }
                        Changes = true;
                        break;

                    case InputStates.MultiSelectTranslate:
                        MouseDelta += EditorState.MouseDelta;
                        foreach (TransformItem i in MultiSelectTransforms)
                        {
                            (i.Transformee as Translatable).ApplyTranslation(i.TransformationTag, MouseDelta);
                            if ((ModifierKeys & Keys.Control) > 0)
                            {
                                (i.Transformee as Translatable).Snap(Operations.Snapper.GetSnapper(EditorState));
                            }
                        }                        
                        Changes = true;
                        break;

                    case InputStates.Scaling:

                        Changes = true;
                        MouseDelta += EditorState.MouseDelta;
                        (ObjectBeingTransformed as Scalable).ApplyScale(TransformationTag, MouseDelta.Y);
                        if ((ModifierKeys & Keys.Control) > 0)
                        {
                            (ObjectBeingTransformed as Scalable).Snap(Operations.Snapper.GetSnapper(EditorState));
                        }
                        break;

                    case InputStates.Rotating:
                        Changes = true;
                        // Divided by 10 so a 50-unit vertical move adds 5 to MouseDelta.Y.
                        MouseDelta += EditorState.MouseDelta / 10;
                        (ObjectBeingTransformed as Rotatable).ApplyRotation(TransformationTag, MouseDelta.Y);
                        if ((ModifierKeys & Keys.Control) > 0)
                        {
                            (ObjectBeingTransformed as Rotatable).Snap(Operations.Snapper.GetSnapper(EditorState));
                        }
                        break;
                    // The drag endpoint follows the raw mouse. The visible end snaps to the
                    // nearest input terminal only when it is closer than 2 units, and the
                    // terminal's name is then queued as an Output label.
                    case InputStates.DraggingTerminal:

                        TerminalDragEndpoint += EditorState.MouseDelta;
                        string TermName = "";
                        InputTerminal ITT = FindClosestInputTerminal(TerminalDragEndpoint, out TerminalDragVisualEndpoint, out TermName);
                        
                        if (ITT == null || (TerminalDragVisualEndpoint - TerminalDragEndpoint).Length() >= 2)
                        {
                            TerminalDragVisualEndpoint = TerminalDragEndpoint;
                        }
                        else
                        {
                            AddLabel(TermName, TerminalDragVisualEndpoint, LabelType.Output);
                        }
                        break;

                    case InputStates.DraggingReference:

                        TerminalDragEndpoint += EditorState.MouseDelta;

                        ReferenceTarget RT = FindClosestReferenceTarget(TerminalDragEndpoint, out TerminalDragVisualEndpoint, SourceTerminalType);

                        if (RT == null || (TerminalDragVisualEndpoint - TerminalDragEndpoint).Length() >= 2)
                        {
                            TerminalDragVisualEndpoint = TerminalDragEndpoint;
                        }

                        break;

                    case InputStates.DraggingAnchorReference:
                        TerminalDragEndpoint += EditorState.MouseDelta;

                        ReferenceTarget RT2 = FindClosestReferenceTarget(TerminalDragEndpoint, out TerminalDragVisualEndpoint, SourceTerminalType);

                        if (RT2 == null || (TerminalDragVisualEndpoint - TerminalDragEndpoint).Length() >= 2)
                        {
                            TerminalDragVisualEndpoint = TerminalDragEndpoint;
                        }
                        break;

                }
                EditorState.OnInvalidateMap();
            }
        }
        /// <summary>
        /// Searches input terminals on top-level script nodes and on script nodes attached to
        /// entity records, and returns the nearest one at any distance. With no terminals it
        /// returns null, Position zero and an empty name. On equal distances the first one found
        /// wins, because the comparison is strict.
        /// </summary>
        private InputTerminal FindClosestInputTerminal(Vector2 Point, out Vector2 Position, out string TerminalName)
        {
            Position = Vector2.Zero;
            TerminalName = "";
            float BestDist = 0;
            InputTerminal Best = null;

            for (int i = 0; i < EditorState.Map.Elements.Count; i++)
            {
                MapElement E = EditorState.Map.Elements[i];
                ScriptNode N = E as ScriptNode;

                if (N != null)
                {
                    for (int j = 0; j < N.InputTerminals.Count; j++)
                    {
                        InputTerminal T = N.InputTerminals[j];
                        Vector2 TerminalPosition = N.GetWorldPosition() + N.GetInputOffset(T.LocalID);
                        float Dist = (TerminalPosition - Point).Length();
                        if (Best == null || Dist < BestDist)
                        {
                            BestDist = Dist;
                            Best = T;
                            Position = TerminalPosition;
                            TerminalName = N.InputTerminalInfo[j].Name;
                        }
                    }
                }

                EntityRecord R = E as EntityRecord;

                if(R != null)
                {
                    foreach(EntityElement El in R.AttachedElements)
                    {
                        ScriptNode N2 = El as ScriptNode;
                        if (N2 != null)
                        {
                            for (int j = 0; j < N2.InputTerminals.Count; j++)
                            {
                                InputTerminal T = N2.InputTerminals[j];
                                Vector2 TerminalPosition = N2.GetWorldPosition() + N2.GetInputOffset(T.LocalID);
                                float Dist = (TerminalPosition - Point).Length();
                                if (Best == null || Dist < BestDist)
                                {
                                    BestDist = Dist;
                                    Best = T;
                                    Position = TerminalPosition;
                                    TerminalName = N2.InputTerminalInfo[j].Name;
                                }
                            }
                        }
                    }
                }
            }

            return Best;
        }

        /// <summary>
        /// True when no type is required, when A is B or derives from or implements it, or when A
        /// is TemplateReference, which matches any required type.
        /// </summary>
        private bool CheckType(Type A, Type B)
        {
            return B == null || B.IsAssignableFrom(A) || A == typeof(TemplateReference);
        }

        /// <summary>
        /// Like FindClosestInputTerminal, but over ReferenceTarget elements that pass CheckType.
        /// Top-level elements are measured from GetPosition, and elements attached to entity
        /// records from GetWorldPosition.
        /// </summary>
        private ReferenceTarget FindClosestReferenceTarget(Vector2 Point, out Vector2 Position, Type TargetType)
        {
            Position = Vector2.Zero;
            ReferenceTarget Best = null;
            float BestDist = 0;

            foreach (MapElement E in EditorState.Map.Elements)
            {
                if (E is ReferenceTarget && CheckType(E.GetType(), TargetType))
                {
                    float Dist = (E.GetPosition() - Point).Length();
                    if (Best == null || Dist < BestDist)
                    {
                        BestDist = Dist;
                        Position = E.GetPosition();
                        Best = E as ReferenceTarget;
                    }

                }

                if (E is EntityRecord)
                {
                    foreach (EntityElement EE in (E as EntityRecord).AttachedElements)
                    {
                        if (EE is ReferenceTarget && CheckType(EE.GetType(), TargetType))
                        {
                            float Dist = ((EE as ReferenceTarget).GetWorldPosition() - Point).Length();
                            if (Best == null || Dist < BestDist)
                            {
                                BestDist = Dist;
                                Position = (EE as ReferenceTarget).GetWorldPosition();
                                Best = EE as ReferenceTarget;
                            }
                        }

                    }
                }

            }

            return Best;

        }

        private void MapRenderControl_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Disposes the menu container, then the content and sprite batch, before the base control
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Content and SpriteBatch exist once GDCInitialize has run.
            if (disposing && (Content != null))
            {
                Content.Unload();
                SpriteBatch.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu with five check items that toggle on click. Grid, sprite
        /// outlines and textured polygons start checked; true preview and decomposed start
        /// unchecked. Then it hooks the size and mouse handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.truePreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showGridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDecomposedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showSpriteOutlinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showTexturedPolygonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.truePreviewToolStripMenuItem,
            this.showGridToolStripMenuItem,
            this.showDecomposedToolStripMenuItem,
            this.showSpriteOutlinesToolStripMenuItem,
            this.showTexturedPolygonsToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(205, 136);
            // 
            // truePreviewToolStripMenuItem
            // 
            this.truePreviewToolStripMenuItem.CheckOnClick = true;
            this.truePreviewToolStripMenuItem.Name = "truePreviewToolStripMenuItem";
            this.truePreviewToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.truePreviewToolStripMenuItem.Text = "True Preview";
            // 
            // showGridToolStripMenuItem
            // 
            this.showGridToolStripMenuItem.Checked = true;
            this.showGridToolStripMenuItem.CheckOnClick = true;
            this.showGridToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showGridToolStripMenuItem.Name = "showGridToolStripMenuItem";
            this.showGridToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.showGridToolStripMenuItem.Text = "Show Grid";
            // 
            // showDecomposedToolStripMenuItem
            // 
            this.showDecomposedToolStripMenuItem.CheckOnClick = true;
            this.showDecomposedToolStripMenuItem.Name = "showDecomposedToolStripMenuItem";
            this.showDecomposedToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.showDecomposedToolStripMenuItem.Text = "Show Decomposed";
            // 
            // showSpriteOutlinesToolStripMenuItem
            // 
            this.showSpriteOutlinesToolStripMenuItem.Checked = true;
            this.showSpriteOutlinesToolStripMenuItem.CheckOnClick = true;
            this.showSpriteOutlinesToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showSpriteOutlinesToolStripMenuItem.Name = "showSpriteOutlinesToolStripMenuItem";
            this.showSpriteOutlinesToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.showSpriteOutlinesToolStripMenuItem.Text = "Show Sprite Outlines";
            // 
            // showTexturedPolygonsToolStripMenuItem
            // 
            this.showTexturedPolygonsToolStripMenuItem.Checked = true;
            this.showTexturedPolygonsToolStripMenuItem.CheckOnClick = true;
            this.showTexturedPolygonsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showTexturedPolygonsToolStripMenuItem.Name = "showTexturedPolygonsToolStripMenuItem";
            this.showTexturedPolygonsToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.showTexturedPolygonsToolStripMenuItem.Text = "Show Textured Polygons";
            // 
            // MapRenderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Name = "MapRenderControl";
            this.Size = new System.Drawing.Size(613, 485);
            this.SizeChanged += new System.EventHandler(this.MapRenderControl_SizeChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MapRenderControl_MouseDown);
            this.MouseEnter += new System.EventHandler(this.MapRenderControl_MouseEnter);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MapRenderControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MapRenderControl_MouseUp);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The menu items' Checked states are read on every GDCDraw to choose the view and the
        /// DrawData flags.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem truePreviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showGridToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showDecomposedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showSpriteOutlinesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showTexturedPolygonsToolStripMenuItem;
        System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Cleared on right mouse-down and set by any mouse move, so even a one-pixel move
        /// suppresses the context menu.
        /// </summary>
        private bool RightMouseDragged;
        /// <summary>
        /// keyData is compared exactly, so a key combined with modifiers falls through to the base
        /// handler. Delete removes the selection and multi-selection, '[' and ']' change line width
        /// by +0.1 and −0.1, Up and Down reorder the element, and Escape clears the
        /// multi-selection. Returning true marks a key as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete)
            {
                EditorState.PerformOperation(new Delete(EditorState.Selected, EditorState.MultiSelection));
                return true;
            }
            else if (keyData == Keys.OemOpenBrackets)
            {
                EditorState.PerformOperation(new ChangeLineWidth(EditorState.Selected, .1f));
                return true;
            }
            else if (keyData == Keys.OemCloseBrackets)
            {
                EditorState.PerformOperation(new ChangeLineWidth(EditorState.Selected, -.1f));
                return true;
            }
            else if (keyData == Keys.Up)
            {
                EditorState.PerformOperation(new ChangeElementOrder(EditorState.Selected, ChangeElementOrder.Direction.Up));
                return true;
            }
            else if (keyData == Keys.Down)
            {
                EditorState.PerformOperation(new ChangeElementOrder(EditorState.Selected, ChangeElementOrder.Direction.Down));
                return true;
            }
            else if (keyData == Keys.Space)
            {
                // Space toggles the primary selection in and out of the multi-selection, and does
                // nothing when nothing is selected.
                if (EditorState.Selected.Type == Selection.Types.None)
                {
                    return true;
                }
                if (EditorState.MultiSelection.Contains(EditorState.Selected))
                {
                    EditorState.MultiSelection.Remove(EditorState.Selected);
                }
                else
                {
                    EditorState.MultiSelection.Add(EditorState.Selected);
                }
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                EditorState.MultiSelection.Clear();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
