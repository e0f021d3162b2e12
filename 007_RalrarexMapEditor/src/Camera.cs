using System;
using Ralrarex.Data;
using Microsoft.Xna.Framework;

namespace Ralrarex.MapEditor
{
	/// <program file="_Camera.cs">
	/// <description>
	/// <para>This program contains input-handling for the Map View's camera.</para>
	/// </description>
	/// </program>
	
    internal class Camera
    {
    	#region Data Members
    	///<value>An enumeration of possible states the camera's input can be in.</value>
    	private enum InputStates
    	{
    		Idle,
    		Pan,
    		Zoom,
    	};
    	
    	///<value> The states of the camera's input </value>
    	private Camera.InputStates InputState;
    	///<value> Mouse location when the user clicks a mouse button </value>
    	private Vector2 DragStart;
    	///<value> Stores the offset of the camera before any movements were made </value>
    	private Vector2 OldOffset;
    	///<value> Stores the zoom of the camera before any movements were made </value>
    	private float OldZoom;
    	#endregion
    	
    	#region Public Methods
    	///<summary>
    	///<para> This method handles a mouse down event. This method pans the camera if no modifier key is held; it zooms the camera if the Control key is held</para>
		///<params>
		///<param name="Args"> System.Windows.Forms.MouseEventArgs sent in by the MapView's OnMouseDown Event </param>
		///<param name="EditorState"> EditorState sent in by the MapView's OnMouseDown Event </param>
		///</params>
    	///</summary>    	
    	public void MouseDown(System.Windows.Forms.MouseEventArgs Args, EditorState EditorState)
    	{
    		// Control with any other modifiers still starts a zoom; a pan starts only when no
    		// modifier is held. Any other combination leaves the input state unchanged.
    		if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
            {
                // The starting zoom and mouse position are kept so each move is measured from the
                // press, not from the last move.
                OldZoom = EditorState.Camera.zoom;
                DragStart.X = Args.X;
                DragStart.Y = Args.Y;
                InputState = Camera.InputStates.Zoom;
                
            }
            else if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.None)
            {
                OldOffset = EditorState.Camera.offset;
                DragStart.X = Args.X;
                DragStart.Y = Args.Y;
                InputState = Camera.InputStates.Pan;
            }
    	}
    	
    	///<summary>
    	///<para> This method handles a mouse move event. An action is performed depending on which input state the mouse is in - if set to InputStates.Zoom it zooms the camera; if set to InputStates.Pan it pans the camera.</para>
		///<params>
		///<param name="Args"> System.Windows.Forms.MouseEventArgs sent in by the MapView's OnMouseMove Event </param>
		///<param name="EditorState"> EditorState sent in by the MapView's OnMouseMove Event </param>
		///</params>
    	///</summary> 
    	public void MouseMove(System.Windows.Forms.MouseEventArgs Args, EditorState EditorState)
    	{
    		switch(InputState)
            {
            	///<remarks>If the user is panning, then the offset is set to be
                ///the old offset plus the mouse location minus the drag start.
                ///The difference is divided by the current zoom and the y (up) offset
                ///is inverted. The final position in the world is then known. 
                ///It is currently equal to the Old Offset + the difference in mouse position.</remarks>
            	case InputStates.Pan:
                	// The pan is recomputed from the saved offset on every move, so errors do not
                	// build up across mouse events.
                	EditorState.Camera.offset = OldOffset;
                	// Dividing by zoom turns screen pixels into world units; a 40 pixel drag at
                	// zoom 4 moves the view 10 units.
                	Vector2 Pos = (new Vector2(Args.X, Args.Y) - DragStart) / EditorState.Camera.zoom;
                	// Screen Y grows downward while world Y grows upward, hence the sign flip.
                	Pos.Y *= -1;
                	EditorState.Camera.offset += Pos;
                	EditorState.OnInvalidateMap();
                    break;
               ///<remarks>Zooming is calculated similarly as the panning : a scale factor is calculated
                ///by the Pythagorean's theoreum (the difference in X squared plus the
                ///difference in Y squared; the length of the hypotenuese of the right
                ///triangle represents the new scale factor).
                ///Then zoom is set to the old zoom + the scale factor. It is constrained between
                ///a minimum and a maximum.</remarks>
                case InputStates.Zoom:
                	Vector2 Drag = new Vector2(Args.X, Args.Y) - DragStart;
                    float Scale = Drag.Length();
                    // Dragging down zooms out and dragging up zooms in; the distance alone sets
                    // the size of the change.
                    if(Drag.Y > 0) Scale *= -1;
                    // Each 100 pixels of drag changes zoom by 1; a 300 pixel drag upward from zoom
                    // 2 gives 5.
                    Scale *= .01f;
                    EditorState.Camera.zoom = OldZoom + Scale;
                    // Zoom is clamped to the range 1 to 16, which also keeps the pan division away
                    // from zero.
                    if (EditorState.Camera.zoom < 1f)
                        EditorState.Camera.zoom = 1f;
                    if (EditorState.Camera.zoom > 16f)
                        EditorState.Camera.zoom = 16f;
                    EditorState.OnInvalidateMap();
                break;
                case InputStates.Idle:
                break;
                default:
                	// Only reachable if InputState holds a value outside the enumeration.
                	throw new InvalidProgramException();
            }
    	}
    	
    	///<summary>
    	///<para> This method sets the input state to Idle. It is called when the user lifts up a mouse button.</para>
		///<params>
		///<param name="Args"> System.Windows.Forms.MouseEventArgs sent in by the MapView's OnMouseUp Event </param>
		///</params>
    	///</summary> 
    	public void MouseUp(System.Windows.Forms.MouseEventArgs Args)
    	{
    		// Any button release ends the drag, so later moves change nothing until the next
    		// press.
    		InputState = Camera.InputStates.Idle;
    	}
    	#endregion
    }
}
