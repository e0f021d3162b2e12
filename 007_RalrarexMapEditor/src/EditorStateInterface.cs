using DraveTo;

namespace Ralrarex.MapEditor
{
	/// <program file="_EditorStateInterface.cs">
	/// <description>
	/// <para>This program implements the methods in DraveTo.EditorStateInterface.</para>
	/// </description>
	/// </program>
	
    internal class EditorStateInterface : DraveTo.EditorStateInterface
    {
    	#region Data Members
    	///<value>A reference to the EditorState.</value>
    	private EditorState ES;
    	#endregion
    	
    	#region Constructors and Init Methods
    	internal EditorStateInterface(EditorState _es)
    	{
    		// This object holds no state of its own and reads the editor state on each call.
    		ES = _es;
    	}
    	#endregion
    	
    	#region Public Methods
    	///<summary>
    	///<para>This method implements DraveTo.EditorStateInterface.WorkingDirectory().</para>
    	///<returns>Ralrarex.MapEditor.EditorState.Directory.</returns>
    	///</summary>
    	public string WorkingDirectory()
    	{
    		// The directory is read when called, so it follows later changes to the editor state.
    		return ES.Directory;
    	}
    	#endregion
    }
    
}
