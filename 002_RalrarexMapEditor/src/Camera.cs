/*
 * Turns mouse drags on the map view into camera moves: a drag with no modifier keys pans, and a
 * Ctrl-drag zooms. MouseDown saves the drag start point and the camera's offset or zoom at that
 * moment, then picks a mode. Each MouseMove recomputes the camera from those saved values and asks
 * for a map redraw. MouseUp returns to idle, so calls are expected in down, move, up order, and
 * moves while idle change nothing.
 */
using System;
using Microsoft.Xna.Framework;
using System.Windows.Forms;

namespace Ralrarex.MapEditor
{
    class Camera
    {
        enum InputStates
        {
            Idle,
            Pan,
            Zoom
        }

        /// <summary>
        /// Any other modifier combination on MouseDown leaves this unchanged, so such a drag
        /// neither pans nor zooms.
        /// </summary>
        InputStates InputState = InputStates.Idle;
        Vector2 DragStart;

        /// <summary>
        /// Snapshots taken on MouseDown; every move is measured from them rather than from the
        /// previous move, so small errors never build up.
        /// </summary>
        Vector2 OldOffset;
        float OldZoom;

        // ---------------------------------------------------------------------------

        public void MouseDown(MouseEventArgs Args, EditorState EditorState)
        {
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                OldZoom = EditorState.Camera.zoom;
                DragStart = new Vector2(Args.X, Args.Y);
                InputState = InputStates.Zoom;
            }
            else if (Control.ModifierKeys == Keys.None)
            {
                OldOffset = EditorState.Camera.offset;
                DragStart = new Vector2(Args.X, Args.Y);
                InputState = InputStates.Pan;
            }
        }

        // ---------------------------------------------------------------------------

        public void MouseMove(MouseEventArgs Args, EditorState EditorState)
        {
            switch (InputState)
            {
                case InputStates.Idle:
                    break;
                case InputStates.Pan:
                    // Reset to the starting offset and add the whole drag since MouseDown, so the
                    // offset is not added to on every event. Dividing by zoom turns pixels into
                    // world units: a 40 px drag right at zoom 4 moves offset.X by 10.
                    EditorState.Camera.offset = OldOffset;
                    Vector2 diff = (new Vector2(Args.X, Args.Y) - DragStart) / EditorState.Camera.zoom;
                    diff.Y = -diff.Y;                                                                               // Remove this if we decide to flip vertically.
                    EditorState.Camera.offset += diff;

                    EditorState.OnInvalidateMap();
                    break;
                case InputStates.Zoom:
                    Vector2 delta = new Vector2(Args.X, Args.Y) - DragStart;
                    float length = delta.Length();

                    // Zoom change is the drag distance, made negative when the pointer has moved
                    // below the start. For example, a 100 px drag straight up from zoom 2 gives
                    // 100 * 0.01 = 1, so zoom becomes 3. The result is clamped to 1..16.
                    if (delta.Y > 0.0f) length *= -1.0f;
                    length = length * 0.01f;

                    EditorState.Camera.zoom = OldZoom + length;
                    if (EditorState.Camera.zoom < 1.0f) EditorState.Camera.zoom = 1.0f;
                    if (EditorState.Camera.zoom > 16.0f) EditorState.Camera.zoom = 16.0f;

                    EditorState.OnInvalidateMap();
                    break;
                default:
                    throw new InvalidProgramException();
            }
        }

        // ---------------------------------------------------------------------------
        
        public void MouseUp(MouseEventArgs Args)
        {
            InputState = InputStates.Idle;
        }
    }
}
