/*
 * Application entry point that creates the editor state and main window, registers a graphics
 * service on the window handle, starts a new map and runs the message loop.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace Ralrarex.MapEditor
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );

			EditorState InitialEditorState = new EditorState();

			DockingWindow Window = new DockingWindow();

			InitialEditorState.Services.AddService<IGraphicsDeviceService>( GraphicsDeviceService.AddRef( Window.Handle, 1, 1 ) );

			Window.SetEditorState( InitialEditorState );
			InitialEditorState.NewMap();
			Application.Run( Window );

			// Reached only after Application.Run returns, once the main window has closed.
			InitialEditorState.SaveConfig();
		}
	}
}
