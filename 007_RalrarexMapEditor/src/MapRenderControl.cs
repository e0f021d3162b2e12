/*
 * Draws the editor's map each frame and turns mouse and key input into editing operations. GDCDraw
 * renders every map element, the selections, any link-drag line and the grid inside one renderer
 * scene. It then draws queued screen-space labels with a sprite batch and clears them. Mouse down
 * picks an interaction mode from the held modifier keys and the current selection, and stores it
 * in InputState. Mouse moves apply a live preview or move the drag line. Mouse up, or a selection
 * change, commits the result through EditorState.PerformOperation. SetEditorState loads icons
 * through the ContentManager that GDCInitialize creates, so it needs GDCInitialize to have run
 * first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Ralrarex.Data;
using DraveTo.Renderer;
using DraveTo;
using Ralrarex.Renderer;
using Ralrarex.SpriteBatchExtensions;
using Ralrarex.MapEditor.Operations;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// Our graphics control for rendering the map.
    /// </summary>
    public class MapRenderControl : GraphicsDeviceControl
    {

        /// <summary>
        /// The renderer that's dedicated to this control.
        /// </summary>
        private Renderer.Renderer Renderer;

        /// <summary>
        /// Our editor state, which we use to know what we have access to.
        /// </summary>
        private EditorState EditorState;

        /// <summary>
        /// Loaded in GDCInitialize; the point and line textures are also handed to RenderContext,
        /// and BorderTexture frames the pointing labels.
        /// </summary>
        private Texture2D PointTexture;
        private Texture2D LineTexture;
        private Texture2D BorderTexture;

        /// <summary>
        /// Our font for labeling things.
        /// </summary>
        private SpriteFont LabelFont;

        /// <summary>
        /// Created in GDCInitialize with the "Content" root; every texture, the font and all icons
        /// are loaded through it.
        /// </summary>
        private ContentManager Content;

        /// <summary>
        /// Draws labels in screen pixels after the world scene has ended.
        /// </summary>
        private SpriteBatch SpriteBatch;

        /// <summary>
        /// Shared with DrawData as its renderer; its Map and Color are reassigned during each draw.
        /// </summary>
        private RenderContext RenderContext;

        /// <summary>
        /// A camera separate from EditorState.Camera. It receives right-button presses and releases
        /// and every mouse move, while drawing and label projection use EditorState.Camera.
        /// </summary>
        private Camera Camera = new Camera();

        /// <summary>
        /// Current interaction mode. It starts as Idle, the enum's first value, and is set by the
        /// _Begin methods and BeginTerminalDrag.
        /// </summary>
        private InputStates InputState;

        /// <summary>
        /// Set on every mouse move during a transform. EndTransform commits an operation only when
        /// it is true, so a click with no drag records nothing.
        /// </summary>
        private bool Changes = false;

        /// <summary>
        /// The dragged output terminal. Only the source matching InputState is read on mouse up.
        /// </summary>
        private OutputTerminal SourceTerminal;

        private ReferenceTerminal SourceReference;

        private Anchor SourceAnchor;

        /// <summary>
        /// World position of the dragged terminal or anchor; the drag line starts here.
        /// </summary>
        private Vector2 TerminalSourcePosition;

        /// <summary>
        /// Follows the mouse in world space by adding each move's delta.
        /// </summary>
        private Vector2 TerminalDragEndpoint;

        /// <summary>
        /// Where the drag line is drawn to. It is snapped to the nearest target when that target
        /// lies within 2 units, and otherwise equals TerminalDragEndpoint.
        /// </summary>
        private Vector2 TerminalDragVisualEndpoint;

        /// <summary>
        /// Colour of the link-drag line.
        /// </summary>
        private Vector4 HiliteColor = Color.Gold.ToVector4();

        private Vector4 Gray = Color.Gray.ToVector4();

        private Vector4 Blue = Color.DarkSlateBlue.ToVector4();

        private Vector4 Red = Color.IndianRed.ToVector4();

        private Vector4 White = Color.WhiteSmoke.ToVector4();

        /// <summary>
        /// Opaque value from PrepareToTranslate, PrepareToScale or PrepareToRotate. It is passed
        /// back unchanged to every Apply call and to the committed operation, and is cleared after
        /// commit.
        /// </summary>
        private object TransformationTag;

        private object ObjectBeingTransformed;

        /// <summary>
        /// Total of all mouse deltas since the transform began. The Apply methods receive this
        /// running total, not the per-move step.
        /// </summary>
        private Vector2 MouseDelta;

        /// <summary>
        /// Attaches the editor state, sets up its camera and loads the icons.
        /// </summary>
        public void SetEditorState(EditorState EditorState)
        {
            // The editor state must be attached before any mouse handler or draw does anything
            // useful, because each of them reads it.
            this.EditorState = EditorState;

            // The viewport starts at the control's current size; MapRenderControl_SizeChanged
            // keeps it in step afterwards.
            EditorState.Camera = new DraveTo.Renderer.Camera(new Microsoft.Xna.Framework.Vector2(Size.Width, Size.Height));
            EditorState.Camera.zoom = 8f;
            // Any map invalidation repaints this control.
            EditorState.OnInvalidateMap += Invalidate;

            // Each icon key is both the asset name and the lookup key. The loop replaces the value
            // under every existing key with the texture loaded from that key, so the key set and
            // the count stay the same.
            for (int x = 0; x < EditorState.Icons.Count; x++)
            {
                EditorState.Icons[EditorState.Icons.ElementAt(x).Key] = Content.Load<Texture2D>(EditorState.Icons.ElementAt(x).Key);
            }
            // Adds the "noicon" fallback texture, loaded from the asset of the same name.
            EditorState.Icons["noicon"] = Content.Load<Texture2D>("noicon");

            // A selection change ends any transform in progress; see SelectionChanged.
            EditorState.OnSelection += SelectionChanged;
        }

        /// <summary>
        /// A label queued for one frame. Position is already in screen pixels because AddLabel
        /// projects it.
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
        /// The list of labels to render on screen.
        /// </summary>
        private List<ScreenLabel> Labels = new List<ScreenLabel>();

        /// <summary>
        /// The set of data to draw our world.
        /// </summary>
        private EditorDrawData DrawData = new EditorDrawData();

        public MapRenderControl()
        {
            InitializeComponent();

            // Lets elements queue labels while they draw. Those labels are drawn later in the same
            // GDCDraw, after the scene ends.
            DrawData.AddLabel += this.AddLabel;
        }

        protected override void GDCInitialize()
        {
            // Uses the control's service provider so the content manager can reach the graphics
            // device.
            Content = new ContentManager(Services);
            Content.RootDirectory = "Content";

            Renderer = new Renderer.Renderer(GraphicsDevice, Content);
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            PointTexture = Content.Load<Texture2D>("point");
            LineTexture = Content.Load<Texture2D>("line");
            LabelFont = Content.Load<SpriteFont>("label");
            BorderTexture = Content.Load<Texture2D>("border");

            // Collects the device, renderer and textures that elements draw with through DrawData.
            // "_point" supplies the solid point texture.
            RenderContext = new RenderContext(GraphicsDevice);
            RenderContext.Renderer = Renderer;
            RenderContext.LineTexture = LineTexture;
            RenderContext.PointTexture = PointTexture;
            RenderContext.SolidPointTexture = Content.Load<Texture2D>("_point");
            // Base initialization runs after all of this control's resources exist.
            base.GDCInitialize();
        }
        
        private Vector2 IntermediatePosition = Vector2.Zero;
        
        /// <summary>
        /// Called by DrawData during a draw, and by MapRenderControl_MouseMove while dragging to a
        /// terminal.
        /// </summary>
        private void AddLabel(string Text, Vector2 Position, LabelType Type)
        {
            // Projects from world space to screen space when the label is queued, so the label
            // uses the camera as it was at that moment.
            Position = EditorState.Camera.Project(Position);

            ScreenLabel NewLabel = new ScreenLabel(Text, Position, Type);
            Labels.Add(NewLabel);
        }

        /// <summary>
        /// <>
        /// NOTE:
        /// _ALWAYS_
        /// CALL
        /// BASE.GDCDRAW
        /// </>
        /// </summary>
        protected override void GDCDraw()
        {
            // While loading holds the lock, the whole frame is skipped, including clearing Labels
            // and the base call.
            if (EditorState.LoadingLock > 0)
                return;

            try
            {

                GraphicsDevice.Clear(Color.Black);
                // Refreshed every frame because the map, icons, texture table and config flags can
                // change between frames.
                RenderContext.Map = EditorState.Map;

                DrawData.Renderer = RenderContext;
                DrawData.Map = EditorState.Map;
                DrawData.Icons = EditorState.Icons;
                DrawData.TextureTable = EditorState.TextureTable;
                DrawData.DrawDecomposedPolygons = EditorState._config.ShowDecomposedPolygons;
                DrawData.DrawTexturedPolygons = EditorState._config.DrawTexturedPolygons;

                // Everything up to EndScene is drawn in world coordinates through
                // EditorState.Camera.
                Renderer.BeginScene(EditorState.Camera);
                {
                    // Draw that map.
                    for (int x = 0; x < EditorState.Map.Elements.Count; x++)
                    {
                        (EditorState.Map.Elements[x] as EditorDrawable).Draw(x, DrawData, SelectionType.Unselected);
                    }

                    // Selections are drawn after all elements, so their highlighted drawing lies
                    // on top of the plain one.
                    DrawSelection(EditorState.Selected, SelectionType.ActiveSelection);

                    foreach (var v in EditorState.MultiSelection)
                    {
                        DrawSelection(v, SelectionType.MultiSelect);
                    }

                    // The highlight line is drawn only during the three link-drag modes.
                    if (InputState == InputStates.DraggingTerminal || InputState ==  InputStates.DraggingReference || InputState == InputStates.DraggingAnchorReference)
                    {
                        RenderContext.Color = HiliteColor;
                        // The line runs from the terminal or anchor to the snapped or free
                        // endpoint, with width 0.3.
                        RenderContext.DrawLine(TerminalSourcePosition, TerminalDragVisualEndpoint, 0.3f);
                        
                    }

                    if (EditorState._config.ShowGrid)
                    {
                        Vector4 GridColor = Color.DarkSalmon.ToVector4();
                        // Grid drawn at one-third opacity.
                        GridColor.W = 0.33f;
                        RenderContext.Color = GridColor;
                        // The final argument shrinks as the camera zooms in; at zoom 8 it is
                        // 0.125.
                        RenderContext.DrawGrid(Vector2.Zero, Vector2.UnitX * EditorState._config.GridSpacing.X, Vector2.UnitY * EditorState._config.GridSpacing.Y, EditorState._config.GridSize, 1f / EditorState.Camera.zoom);

                    }

                }

                Renderer.EndScene();



                // No transform matrix is given, so label positions are raw screen pixels.
                SpriteBatch.Begin();
                foreach (ScreenLabel Label in Labels)
                {
                    // Measured at the font's native size; the scaled values below follow the zoom.
                    Vector2 Dimentions = LabelFont.MeasureString(Label.Text);
                    // At zoom 8 the scale is 0.5, so text measuring 40×16 becomes 20×8 on screen.
                    Vector2 ScaledDimentions = Dimentions * EditorState.Camera.zoom / 16.0f;
                    // Gap between the anchor point and the label box; at zoom 8 it is 4 pixels.
                    float ScaledSpacing = (8 * EditorState.Camera.zoom / 16.0f);
                    switch (Label.Type)
                    {
                        // Centred on the point, with no border.
                        case LabelType.FollowingCursor:
                            SpriteBatch.DrawString(
                                LabelFont,
                                Label.Text,
                                Label.Position,
                                Color.White,
                                0,
                                Dimentions/2.0f,
                                EditorState.Camera.zoom / 16.0f,
                                SpriteEffects.None,
                                0);
                            break;
                        // The box ends ScaledSpacing left of the point, with 2 px horizontal and 1
                        // px vertical padding. At zoom 8, with 40×16 text at (100,50), the box is
                        // 24×10 at (74,45).
                        case LabelType.PointingRight:
                            SpriteBatch.BorderExplodeBlit(BorderTexture,(int)(Label.Position.X - ScaledDimentions.X - 2 - ScaledSpacing), (int)(Label.Position.Y - ScaledDimentions.Y / 2.0f - 1), (int)(ScaledDimentions.X + 4), (int)(ScaledDimentions.Y + 2), 2, 2, true);
                            // The right-middle origin puts the end of the text ScaledSpacing left
                            // of the point.
                            SpriteBatch.DrawString(
                                LabelFont,
                                Label.Text,
                                Label.Position + new Vector2(-ScaledSpacing,0),
                                Color.White,
                                0,
                                new Vector2(Dimentions.X,Dimentions.Y/2),
                                EditorState.Camera.zoom / 16.0f,
                                SpriteEffects.None,
                                0);
                            break;
                        // Mirrors PointingRight: the box begins ScaledSpacing right of the point.
                        case LabelType.PointingLeft:
                            SpriteBatch.BorderExplodeBlit(BorderTexture, (int)(Label.Position.X + ScaledSpacing - 2), (int)(Label.Position.Y - ScaledDimentions.Y / 2.0f - 1), (int)(ScaledDimentions.X + 4), (int)(ScaledDimentions.Y + 2), 2, 2, true);
                            // The left-middle origin starts the text at the box's inner edge.
                            SpriteBatch.DrawString(
                                LabelFont,
                                Label.Text,
                                Label.Position + new Vector2(ScaledSpacing, 0),
                                Color.White,
                                0,
                                new Vector2(0, Dimentions.Y / 2),
                                EditorState.Camera.zoom / 16.0f,
                                SpriteEffects.None,
                                0);
                            break;
                        // The text is rotated, so the box's width and height swap. It sits above
                        // the point and ends ScaledSpacing short of it.
                        case LabelType.PointingDown:
                            SpriteBatch.BorderExplodeBlit(BorderTexture, (int)(Label.Position.X - ScaledDimentions.Y / 2.0f - 1), (int)(Label.Position.Y - ScaledDimentions.X - 2 - ScaledSpacing), (int)(ScaledDimentions.Y + 2), (int)(ScaledDimentions.X + 4), 2, 2, true);
                            // A quarter-turn rotation with the text-end origin makes the text run
                            // downward and end just above the point.
                            SpriteBatch.DrawString(
                                LabelFont,
                                Label.Text,
                                Label.Position + new Vector2(0, -ScaledSpacing),
                                Color.White,
                                90 * MathHelper.Pi / 180.0f,
                                new Vector2(Dimentions.X, Dimentions.Y / 2),
                                EditorState.Camera.zoom / 16.0f,
                                SpriteEffects.None,
                                0);
                            break;
                        default:
                            // Caught by the handler below, which skips Labels.Clear and the base
                            // call for this frame.
                            throw new InvalidProgramException();
                    }
                    
                }
                SpriteBatch.End();


                // Each label lasts one frame, so producers must queue it again before each draw.
                Labels.Clear();
                base.GDCDraw();
            }

            catch (Exception e)
            {
                // Reports the failure to the editor console with the message and stack trace
                // between dashed separators, instead of letting the exception leave the paint.
                EditorState.OnConsoleOutput(e.Message + "\r\n-------------------------------------\r\n" + e.StackTrace + "\r\n-------------------------------------\r\n");
                // Unwinds the scene and matrix state that the failed draw left open, so the next
                // GDCDraw can begin a new scene.
                Renderer.ForceEndAll();
                RenderContext.CleanMatrixStack();
            }

        }

        /// <summary>
        /// Redraws one selection with highlighting. Owner is the top-level object; MiddleIndex and
        /// BottomIndex pick the part inside it. Any selection type not listed in the switch draws
        /// nothing.
        /// </summary>
        private void DrawSelection(Selection Selected, SelectionType Type)
        {
            Object Owner = EditorState.GetTopObject(Selected);
            switch (Selected.Type)
            {
               // A whole map element is drawn again in the given selection style.
               case Selection.Types.MapElement:
                    (Owner as EditorDrawable).Draw(Selected.TopIndex, DrawData, Type);
                    break;
               // The whole dynamic is drawn as Selected only for the active selection.
               // Multi-selected entries draw just their anchor highlight.
               case Selection.Types.Dynamic:
                    Dynamic dyn = Owner as Dynamic;
                    if (Type == SelectionType.ActiveSelection)
                        dyn.Draw(Selected.TopIndex, DrawData, SelectionType.Selected);
                    dyn.DrawSelectedAnchor(DrawData, Selected.MiddleIndex, Type);
                    break;
                // Same pattern for an attachment of an entity record.
                case Selection.Types.EntityRecordAttachment:
                    if (Type == SelectionType.ActiveSelection)
                        (Owner as EditorDrawable).Draw(Selected.TopIndex, DrawData, SelectionType.Selected);
                    (Owner as EntityRecord).DrawSelectedAttachment(DrawData, Selected.MiddleIndex, Type);
                    break;
                // Same pattern for a single vertex inside an attachment, addressed by MiddleIndex
                // and BottomIndex.
                case Selection.Types.EntityRecordAttachmentVertex:
                    if (Type == SelectionType.ActiveSelection)
                        (Owner as EditorDrawable).Draw(Selected.TopIndex, DrawData, SelectionType.Selected);
                    (Owner as EntityRecord).DrawVertexSelection(DrawData, Selected.MiddleIndex, Selected.BottomIndex, Type);
                    break;
            }
        }

        private void MapRenderControl_SizeChanged(object sender, EventArgs e)
        {
            // Before SetEditorState there is no camera to update; SetEditorState reads Size
            // itself.
            if (EditorState != null)
            {
                EditorState.Camera.viewportDimensions.X = Size.Width;
                EditorState.Camera.viewportDimensions.Y = Size.Height;
            }
        }

        /// <summary>
        /// Lets repeated clicks cycle through overlapping items under the cursor.
        /// </summary>
        private Selection FindNextSelection(Vector2 MousePosition, Selection StartAt)
        {
            // First see if anything lies under the mouse.
            List<Selection> Elements = EditorState.GetElementStack(MousePosition);
            // With nothing under the cursor, the result is Selection.None.
            if (Elements.Count == 0)
                return Selection.None;

            // IndexOf gives -1 when StartAt is not in the stack, so the top item (index 0) is
            // chosen. With stack [A,B,C]: from B the result is C, and from C the index 3 wraps to
            // A.
            int CurrentIndex = Elements.IndexOf(StartAt) + 1;
            if (CurrentIndex >= Elements.Count)
                CurrentIndex = 0;
            return Elements[CurrentIndex];
        }

        private void SelectionChanged()
        {
            // Commits a pending transform before the selection moves on.
            if (InputState != InputStates.Idle)
                EndTransform();
        }

        /// <summary>
        /// Commits the current transform as an operation when anything moved, then returns to Idle.
        /// The link-drag modes have no case here, so they are just reset to Idle without an
        /// operation.
        /// </summary>
        private void EndTransform()
        {
            switch (InputState)
            {
                case InputStates.Translating:
                    if (Changes)
                        _EndTranslate();
                    break;
                case InputStates.Rotating:
                    if (Changes)
                        _EndRotate();
                    break;
                case InputStates.Scaling:
                    if (Changes)
                        _EndScale();
                    break;
                case InputStates.MultiSelectTranslate:
                    if (Changes)
                        _EndMultiSelectTranslate();
                    break;
            }

            // Reset on every path so the next mode starts fresh.
            Changes = false;
            InputState = InputStates.Idle;
        }

        /// <summary>
        /// One entry per translatable multi-selected object, paired with the tag captured when the
        /// move began.
        /// </summary>
        List<TransformItem> MultiSelectTransforms = new List<TransformItem>();

        private void _BeginMultiselectTranslate()
        {
            MultiSelectTransforms.Clear();

            foreach (Selection Select in EditorState.MultiSelection)
            {
                // Resolves the selection to its most specific object, such as a vertex or an
                // attachment.
                object Owner = EditorState.GetSelectionObject(Select);
                // Objects that cannot be translated are skipped without notice.
                if (Owner as Translatable != null)
                {
                    object Tag = (Owner as Translatable).PrepareToTranslate();
                    // A vertex tag is given the polygon found by re-addressing the same top and
                    // middle indices at the attachment level.
                    if (Owner is Vertex)
                    {
                        var VTag = Tag as VertexTranslateTag;
                        VTag.Owner = EditorState.GetSelectionObject(new Selection(Selection.Types.EntityRecordAttachment, Select.TopIndex, Select.MiddleIndex, 0)) as EditorPolygon;
                    }


                    MultiSelectTransforms.Add(new TransformItem() { TransformationTag = Tag, Transformee = Owner as Translatable });
                }
            }

            // Enters the mode only if something can move; otherwise InputState is unchanged and
            // mouse moves do nothing.
            if (MultiSelectTransforms.Count > 0)
            {
                MouseDelta = Vector2.Zero;

                InputState = InputStates.MultiSelectTranslate;
            }
            
        }

        private void _EndMultiSelectTranslate()
        {
            // One Translate operation covers every item with the total delta. The Control key
            // state at release is passed along.
            EditorState.PerformOperation(new Translate(MultiSelectTransforms, MouseDelta, (Control.ModifierKeys & Keys.Control) > 0));

            // Cleared so that a later move starts with no stale items.
            MultiSelectTransforms.Clear();
        }

        private void _BeginTranslate()
        {
            object Selected = EditorState.GetSelectionObject(EditorState.Selected);
            Translatable Trans = Selected as Translatable;
            
           
            // If the selection cannot be translated, nothing happens and InputState is unchanged.
            if(Trans != null)
            {
                InputState = InputStates.Translating;

                // Captures the starting state before any ApplyTranslation call changes the object.
                TransformationTag = Trans.PrepareToTranslate();
                MouseDelta = Vector2.Zero;
                ObjectBeingTransformed = Trans;

                // Same polygon lookup as in _BeginMultiselectTranslate, built from the active
                // selection's indices.
                if (Trans is Vertex)
                {
                    VertexTranslateTag Tag = TransformationTag as VertexTranslateTag;
                    Tag.Owner = EditorState.GetSelectionObject(new Selection(Selection.Types.EntityRecordAttachment, EditorState.Selected.TopIndex, EditorState.Selected.MiddleIndex, 0)) as EditorPolygon;
                    
                }
            }
        }

        private void _EndTranslate()
        {
             // The operation receives the object, the total delta, the starting tag and whether
             // Control is held at release.
             EditorState.PerformOperation(
                new Translate(
                            (ObjectBeingTransformed as Translatable),
                            MouseDelta,
                            TransformationTag,
                            (Control.ModifierKeys & Keys.Control) > 0));

             // Cleared so that later code cannot reuse a committed tag.
             TransformationTag = null;
             ObjectBeingTransformed = null;
        }

        private void _BeginScale()
        {
            object Selected = EditorState.GetSelectionObject(EditorState.Selected);
            Scalable Scale = Selected as Scalable;

            // If the selection cannot be scaled, nothing happens.
            if (Scale != null)
            {
                InputState = InputStates.Scaling;

                TransformationTag = Scale.PrepareToScale();
                MouseDelta = Vector2.Zero;
                ObjectBeingTransformed = Scale;
            }
        }

        private void _EndScale()
        {
            // Only the vertical part of the accumulated delta drives scaling.
            EditorState.PerformOperation(
               new Scale(
                           (ObjectBeingTransformed as Scalable),
                           MouseDelta.Y,
                           TransformationTag,
                           (Control.ModifierKeys & Keys.Control) > 0));

            TransformationTag = null;
            ObjectBeingTransformed = null;
        }

        private void _BeginRotate()
        {
            object Selected = EditorState.GetSelectionObject(EditorState.Selected);
            Rotatable Rot = Selected as Rotatable;

            // If the selection cannot be rotated, nothing happens.
            if (Rot != null)
            {
                InputState = InputStates.Rotating;

                TransformationTag = Rot.PrepareToRotate();
                ObjectBeingTransformed = Rot;
                MouseDelta = Vector2.Zero;
            }
        }

        private void _EndRotate()
        {
            // Uses the vertical total, which MapRenderControl_MouseMove builds at one tenth of the
            // raw mouse motion.
            EditorState.PerformOperation(
               new Rotate(
                           (ObjectBeingTransformed as Rotatable),
                           MouseDelta.Y,
                           TransformationTag,
                           (Control.ModifierKeys & Keys.Control) > 0));

            ObjectBeingTransformed = null;
            TransformationTag = null;
        }

        /// <summary>
        /// Engages in a terminal-link-creation drag.
        /// </summary>
        private void BeginTerminalDrag()
        {
            // A drag starts only from the active selection. If nothing under the cursor matches,
            // InputState is unchanged.
            object Selected = EditorState.GetSelectionObject(EditorState.Selected);
            
            // For a script node, output terminals are tested first, then reference terminals.
            if (Selected is ScriptNode)
            {
                ScriptNode Node = Selected as ScriptNode;
               
                // Test out terminals first.
                for (var x = 0; x < Node.OutputTerminals.Count; x++)
                {
                    Vector2 Offset = Node.GetOutputOffset(x);

                    // Hit test of the raw mouse position against a 1×1 item at the terminal's
                    // world position.
                    if(EditorState.PointInItem(new Vector2(1,1), Node.GetWorldPosition()+Offset,EditorState.RawMousePosition))
                    {
                        SourceTerminal = Node.OutputTerminals[x];
                        TerminalSourcePosition = Node.GetWorldPosition() + Offset;
                        TerminalDragEndpoint = EditorState.RawMousePosition;
                        TerminalDragVisualEndpoint = EditorState.RawMousePosition;
                        // Pushes x past the end, so the loop stops at the first hit; the
                        // lowest-index terminal under the cursor wins.
                        x = Node.OutputTerminals.Count;
                        InputState = InputStates.DraggingTerminal;
                    }

                }

                // Reference terminals are tried only when no output terminal was hit.
                if (InputState != InputStates.DraggingTerminal)
                {
                    for (var x = 0; x < Node.ReferenceTerminals.Count; x++)
                    {
                        Vector2 Offset = Node.GetReferenceOffset(x);

                        if (EditorState.PointInItem(new Vector2(1, 1), Node.GetWorldPosition() + Offset, EditorState.RawMousePosition))
                        {
                            SourceReference = Node.ReferenceTerminals[x];
                            TerminalSourcePosition = Node.GetWorldPosition()+ Offset;
                            TerminalDragEndpoint = EditorState.RawMousePosition;
                            TerminalDragVisualEndpoint = EditorState.RawMousePosition;
                            // Stops at the first hit, as above.
                            x = Node.ReferenceTerminals.Count;
                            InputState = InputStates.DraggingReference;
                        }
                    }
                }
            }
            else if (Selected is Anchor)
            {
                Anchor Anchor = Selected as Anchor;
                // An anchor drag starts only when the mouse is over the anchor's own position.
                if (EditorState.PointInItem(new Vector2(1,1), Anchor.Position, EditorState.RawMousePosition))
                {
                    SourceAnchor = Anchor;
                    TerminalSourcePosition = Anchor.Position;
                    TerminalDragEndpoint = EditorState.RawMousePosition;
                    TerminalDragVisualEndpoint = EditorState.RawMousePosition;
                    InputState = InputStates.DraggingAnchorReference;
                }
            }

        }

        /// <summary>
        /// The interaction modes. The three Dragging states draw the link line; EndTransform
        /// commits the other four non-idle states.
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

        private void MapRenderControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Input is ignored until SetEditorState has run.
            if (EditorState == null)
                return;

            // Updates the world-space mouse position before any hit test reads RawMousePosition.
            EditorState.CalculateMousePosition(new Vector2(e.X, e.Y));

            if (e.Button == MouseButtons.Right)
            {
                // The right button is passed to the camera.
                Camera.MouseDown(e, EditorState);
            }
            else if (e.Button == MouseButtons.Left)
            {
                // With a multi-selection, Shift moves every selected object and a plain click
                // cycles the selection. Control and Alt do nothing special here.
                if (EditorState.MultiSelection.Count > 0)
                {
                    
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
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
                    // Single selection: Shift+Control scales, Shift translates, Control rotates,
                    // Alt does special actions, and a plain click cycles the selection.
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        {
                            _BeginScale();
                        }
                        else
                        {
                            _BeginTranslate();
                        }
                    }
                    else if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        _BeginRotate();
                    }
                    else if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
                    {

                        // Special actions.
                        EntityRecord Record = EditorState.GetTopObject(EditorState.Selected) as EntityRecord;

                        // The middle-level object of the selection decides which special action
                        // runs.
                        object TargetMiddle = EditorState.GetMiddleObject(EditorState.Selected);
                        if (TargetMiddle is EditorPolygon)
                        {
                            // Converts the click into the record's local space by subtracting its
                            // position, then snaps it before inserting a polygon point there.
                            Vector2 Position = EditorState.RawMousePosition - Record.Position;
                            Position = EditorState.SnapToGrid(Position);
                            EditorState.PerformOperation(new InsertPoint(EditorState.Selected, Position));
                        }
                        else if (TargetMiddle is TileGrid)
                        {
                            // Paint that tile.
                            TileGrid Grid = TargetMiddle as TileGrid;
                            int CellX, CellY;
                            // The cell lookup uses the same record-local position.
                            Grid.CellAt(EditorState.RawMousePosition - Record.Position, out CellX, out CellY);

                            // Clicks outside the grid are ignored. With Width 10, CellX 10 is
                            // rejected.
                            if (CellX < 0 || CellX >= Grid.Width)
                                return;

                            if (CellY < 0 || CellY >= Grid.Height)
                                return;

                            // The operation receives the tile's current value as well as the new
                            // texture.
                            EditorState.PerformOperation(new PaintTile(EditorState.Selected, CellX, CellY, Grid[CellX,CellY], EditorState.SelectedTexture));

                        }
                        else
                        {
                            // Start a link edit.
                            BeginTerminalDrag();
                        }
                        
                    }
                    else
                    {
                        // No modifier keys: cycle to the next item under the cursor.
                        EditorState.SelectItemEx(FindNextSelection(EditorState.RawMousePosition, EditorState.Selected));
                    }
                }
            }
        }

        private void MapRenderControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (EditorState == null)
                return;

            // Refreshes the mouse position before any drag endpoint is used.
            EditorState.CalculateMousePosition(new Vector2(e.X, e.Y));

            if (e.Button == MouseButtons.Right)
            {
                // Right-button release goes only to the camera and never ends a transform.
                Camera.MouseUp(e);
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (InputState == InputStates.DraggingTerminal)
                {
                    // The mode resets before the operation runs.
                    InputState = InputStates.Idle;
                    string Junk;
                    // The terminal name is not needed here; the call also rewrites the visual
                    // endpoint to the nearest terminal.
                    InputTerminal InTarget = FindClosestInputTerminal(TerminalDragEndpoint,out TerminalDragVisualEndpoint, out Junk);

                    Vector2 Line = TerminalDragVisualEndpoint - TerminalDragEndpoint;

                    // A drop more than 2 units from the nearest terminal gives a null target. With
                    // the terminal at (10,0), a drop at (11,1) is about 1.41 away and connects,
                    // but (13,0) is 3 away and gives null.
                    if (Line.Length() > 2)
                        InTarget = null;

                    // Records the source, its old target and the new target, which may be null.
                    EditorState.PerformOperation(new TerminalTargetChanged(SourceTerminal, SourceTerminal.Target, InTarget));
                    
                }
                else if(InputState == InputStates.DraggingReference)
                {
                    InputState = InputStates.Idle;
                    MapElement Target = FindClosestReferenceTarget(TerminalDragEndpoint,out TerminalDragVisualEndpoint);

                    Vector2 Line = TerminalDragVisualEndpoint - TerminalDragEndpoint;
                    

                    if (Line.Length() > 2)
                        Target = null;

                    // Same rule for a reference terminal, with the nearest map element as the
                    // target.
                    EditorState.PerformOperation(new TerminalTargetChanged(SourceReference, SourceReference.Target, Target));
                }
                else if (InputState == InputStates.DraggingAnchorReference)
                {
                    InputState = InputStates.Idle;
                    MapElement Target = FindClosestReferenceTarget(TerminalDragEndpoint, out TerminalDragVisualEndpoint);

                    if ((TerminalDragVisualEndpoint - TerminalDragEndpoint).Length() > 2)
                        Target = null;

                    // Same rule for an anchor's reference.
                    EditorState.PerformOperation(new TerminalTargetChanged(SourceAnchor, SourceAnchor.Target, Target));
                }
                else
                {
                    // Any other active mode is committed through EndTransform.
                    if (InputState != InputStates.Idle)
                        EndTransform();
                }
            }
        }
        private void MapRenderControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (EditorState == null)
                return;
            // Records whether Control is held on every move, whatever the mode.
            EditorState.CtrlHeld = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            // Refreshes the positions before EditorState.MouseDelta and RawMousePosition are read
            // below.
            EditorState.CalculateMousePosition(new Vector2(e.X, e.Y));
            // The camera sees every move, in every mode.
            Camera.MouseMove(e, EditorState);

            switch (InputState)
            {
                case InputStates.Translating:
                    // Adds this move's delta, then applies the running total from the original
                    // tag.
                    MouseDelta += EditorState.MouseDelta;
                    (ObjectBeingTransformed as Translatable).ApplyTranslation(
                        TransformationTag, MouseDelta);

                    // With Control held, the object is snapped after each application.
                    if ((Control.ModifierKeys & Keys.Control) > 0)
                        ((ObjectBeingTransformed as Translatable)).Snap(Operations.Snapper.GetSnapper(EditorState));

                    Changes = true;
                    break;
                // Each item gets the same total delta, applied from its own tag.
                case InputStates.MultiSelectTranslate:
                    MouseDelta += EditorState.MouseDelta;
                    foreach (var Item in MultiSelectTransforms)
                    {
                        (Item.Transformee as Translatable).ApplyTranslation(
                            Item.TransformationTag, MouseDelta);

                        if ((Control.ModifierKeys & Keys.Control) > 0)
                            ((Item.Transformee as Translatable)).Snap(Operations.Snapper.GetSnapper(EditorState));
                    }
                    Changes = true;
                    break;
                case InputStates.Scaling:
                    Changes = true;
                    // Scaling follows the vertical total only.
                    MouseDelta += EditorState.MouseDelta;
                    (ObjectBeingTransformed as Scalable).ApplyScale(
                        TransformationTag, MouseDelta.Y);
                    if((Control.ModifierKeys & Keys.Control) > 0)
                        ((ObjectBeingTransformed as Scalable)).Snap(Operations.Snapper.GetSnapper(EditorState));
                    break;
                case InputStates.Rotating:
                    Changes = true;
                    // Rotation accumulates a tenth of each delta, so a move of 30 in MouseDelta.Y
                    // adds 3.
                    MouseDelta += EditorState.MouseDelta/10;
                    (ObjectBeingTransformed as Rotatable).ApplyRotation(TransformationTag, MouseDelta.Y);
                    if ((Control.ModifierKeys & Keys.Control) > 0)
                        ((ObjectBeingTransformed as Rotatable)).Snap(Operations.Snapper.GetSnapper(EditorState));
                    break;
                case InputStates.DraggingTerminal:
                    // The endpoint follows the mouse; the visual endpoint is then snapped or
                    // reset.
                    TerminalDragEndpoint += EditorState.MouseDelta;
                    string Label = "";
                    InputTerminal Target = FindClosestInputTerminal(TerminalDragEndpoint,out TerminalDragVisualEndpoint, out Label);
                    // Within 2 units the line snaps to the terminal, and a label naming it is
                    // queued for the next draw. Otherwise the line follows the cursor.
                    if (Target != null && (TerminalDragVisualEndpoint - TerminalDragEndpoint).Length() < 2)
                    { 
                        AddLabel(Label, TerminalDragVisualEndpoint, LabelType.PointingRight);
                    }
                    else
                        TerminalDragVisualEndpoint = TerminalDragEndpoint;
                    break;
                case InputStates.DraggingReference:
                    TerminalDragEndpoint += EditorState.MouseDelta;
                    MapElement RefTarget= FindClosestReferenceTarget(TerminalDragEndpoint,out TerminalDragVisualEndpoint);
                    // Reference drags snap the same way but queue no label.
                    if (RefTarget != null && (TerminalDragVisualEndpoint - TerminalDragEndpoint).Length() < 2)
                    {
                    
                    }
                    else
                        TerminalDragVisualEndpoint = TerminalDragEndpoint;
                    break;
                case InputStates.DraggingAnchorReference:
                    TerminalDragEndpoint += EditorState.MouseDelta;
                    MapElement RefTargetA = FindClosestReferenceTarget(TerminalDragEndpoint, out TerminalDragVisualEndpoint);
                    if (RefTargetA != null && (TerminalDragVisualEndpoint - TerminalDragEndpoint).Length() < 2)
                    {
                    
                    }
                    else
                        TerminalDragVisualEndpoint = TerminalDragEndpoint;
                    break;


            }
            // Repaints after every move so previews, the drag line and any queued label appear.
            EditorState.OnInvalidateMap();
        }

        /// <summary>
        /// Searches the map for the closest input terminal to a point.
        /// </summary>
        /// <param name="Point">World-space coordinate.</param>
        /// <param name="Position">position of the InputTerminal.</param>
        /// <param name="TerminalName">The name of the terminal found.</param>
        private InputTerminal FindClosestInputTerminal(Vector2 Point, out Vector2 Position, out string TerminalName)
        {
            Position = Vector2.Zero;
            TerminalName = "";
            float closest_dist = 0;
            InputTerminal closest = null;
            for (int x = 0; x < EditorState.Map.Elements.Count; x++)
            {
                MapElement Element = EditorState.Map.Elements[x];
                ScriptNode Node = Element as ScriptNode;
                if (Node != null)
                {
                    for (int z = 0; z < Node.InputTerminals.Count; z++)
                    {
                        InputTerminal Target = Node.InputTerminals[z];
                        // The offset comes from the terminal's LocalID, while the name comes from
                        // InputTerminalInfo at loop index z.
                        Vector2 TPos = Node.GetWorldPosition() + Node.GetInputOffset(Target.LocalID);

                        float Dist = (TPos - Point).Length();

                        // The first candidate is always taken, then only strictly closer ones, so
                        // ties keep the earlier terminal.
                        if (closest == null || Dist < closest_dist)
                        {
                            closest_dist = Dist;
                            closest = Target;
                            Position = TPos;
                            TerminalName = Node.InputTerminalInfo[z].Name;
                        }
                    }
                    // This test sits inside the ScriptNode branch, so attached elements are
                    // searched only for elements that are both a ScriptNode and an EntityRecord.
                    if (Element is EntityRecord)
                    {
                        foreach (EntityElement EElement in (Element as EntityRecord).AttachedElements)
                        {
                            // Attached elements that are not script nodes have no terminals to
                            // offer.
                            if (EElement as ScriptNode == null)
                                continue;

                           ScriptNode ScrNode = EElement as ScriptNode;

                           for (int z = 0; z < ScrNode.InputTerminals.Count; z++)
                           {
                               InputTerminal Target = ScrNode.InputTerminals[z];
                               Vector2 TPos = ScrNode.GetWorldPosition() + ScrNode.GetInputOffset(Target.LocalID);

                               float Dist = (TPos - Point).Length();

                               if (closest == null || Dist < closest_dist)
                               {
                                   closest_dist = Dist;
                                   closest = Target;
                                   Position = TPos;
                                   TerminalName = ScrNode.InputTerminalInfo[z].Name;
                               }
                           }
                        }
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// Finds the closest reference target.
        /// </summary>
        /// <param name="Position">Position of the target</param>
        private MapElement FindClosestReferenceTarget(Vector2 Point, out Vector2 Position)
        {
            Position = Vector2.Zero;
            MapElement closest = null;
            float closest_dist = 0;
            foreach (MapElement Element in EditorState.Map.Elements)
            {
                float Dist = (Element.GetPosition() - Point).Length();

                // As in FindClosestInputTerminal, ties keep the earlier element.
                if (closest == null || Dist < closest_dist)
                {
                    closest_dist = Dist;
                    Position = Element.GetPosition();
                    closest = Element;
                }
            }
            return closest;
        }


        private void MapRenderControl_MouseEnter(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Handled keys return true so they are not processed further. keyData includes modifiers,
        /// so Control+Delete, for example, does not match Keys.Delete.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete)
            {
                // Delete receives both the active selection and the multi-selection.
                EditorState.PerformOperation(new Delete(EditorState.Selected, EditorState.MultiSelection));
                return true;
            }

            if (keyData == Keys.OemOpenBrackets)
            {
                // The opening bracket widens lines by 0.1 and the closing bracket narrows them by
                // 0.1.
                EditorState.PerformOperation(new ChangeLineWidth(EditorState.Selected, 0.1f));
                return true;
            }

            if (keyData == Keys.OemCloseBrackets)
            {
                EditorState.PerformOperation(new ChangeLineWidth(EditorState.Selected, -0.1f));
                return true;
            }

            if (keyData == Keys.A)
            {
                // Assigns the editor's currently chosen texture to the selection.
                EditorState.PerformOperation(new AssignTexture(EditorState.Selected, EditorState.SelectedTexture));
                return true;
            }

            if (keyData == Keys.Up)
            {
                // Moves the selected element one step in element order; Down moves it the other
                // way.
                EditorState.PerformOperation(new ChangeElementOrder(EditorState.Selected, ChangeElementOrder.Direction.Up));
                return true;
            }

            if (keyData == Keys.Down)
            {
                EditorState.PerformOperation(new ChangeElementOrder(EditorState.Selected, ChangeElementOrder.Direction.Down));
                return true;
            }

            if (keyData == Keys.Space)
            {
                // With nothing selected, Space is consumed and does nothing.
                if (EditorState.Selected.Type == Selection.Types.None)
                    return true;

                // Space toggles the active selection's membership in the multi-selection.
                if (EditorState.MultiSelection.Contains(EditorState.Selected))
                    EditorState.MultiSelection.Remove(EditorState.Selected);
                else
                    EditorState.MultiSelection.Add(EditorState.Selected);
                return true;
            }

            if (keyData == Keys.Escape)
            {
                // Escape clears only the multi-selection; the active selection stays.
                EditorState.MultiSelection.Clear();
                return true;
            }

            
            // Every other key goes to the default handling.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only during explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MapRenderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Name = "MapRenderControl";
            this.Size = new System.Drawing.Size(513, 343);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MapRenderControl_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MapRenderControl_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MapRenderControl_MouseUp);
            this.SizeChanged += new System.EventHandler(this.MapRenderControl_SizeChanged);
            this.MouseEnter += new System.EventHandler(this.MapRenderControl_MouseEnter);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
