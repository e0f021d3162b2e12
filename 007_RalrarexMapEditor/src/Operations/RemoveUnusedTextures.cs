/*
 * An undoable cleanup that drops the map's unused texture names and rebuilds the loaded-texture
 * table to match. It snapshots both lists first so Undo can remap the map and restore the table.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Ralrarex.MapEditor.Operations
{
	class RemoveUnusedTextures : Operation
	{
		List<string> OldTextureList;
		List<Texture2D> OldTextureTable;

		internal override ReturnCode Do( EditorState EditorState )
		{
			OldTextureList = new List<string>( EditorState.Map.Textures );
			OldTextureTable = new List<Texture2D>( EditorState.TextureTable );
			EditorState.Map.RemoveUnusedTextures();

			List<Texture2D> TextureTable = new List<Texture2D>();
			foreach( string Tex in EditorState.Map.Textures )
			{
				// Each kept name is looked up by its old position: for old names [a,b,c] with b
				// unused, this picks table entries 0 and 2.
				int Index = OldTextureList.IndexOf( Tex );
				TextureTable.Add( EditorState.TextureTable[ Index ] );
			}

			EditorState.TextureTable = TextureTable;
			// The selection is cleared because texture indices may have shifted.
			EditorState.SelectedTexture = -1;

		    return ReturnCode.AddToUndoStack;
		}
									
		internal override void Undo( EditorState ES )
		{
			ES.Map.RemapTextures( OldTextureList );
			ES.TextureTable = OldTextureTable;
		}
	}
}
