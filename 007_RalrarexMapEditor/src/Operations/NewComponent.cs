using System;
using System.Linq;
using Ralrarex.Data;
using DraveTo;

namespace Ralrarex.MapEditor.Operations
{
	/// <program file="Operations/NewComponent.cs">
	/// <description>
	/// <para>This program implements the NewComponent operation, which is used to add new components to an entity.</para>
	/// </description>
	/// </program>
	
    internal class NewComponent : Operation
    {
    	#region Data Members
    	///<value>This selection holds the entity to which we are adding the component.</value>
    	private Selection Selected;
    	
    	///<value>This selection is set by the Do() method and used by the Undo() method. It is used to remove the correct component from the entity's internal list.</value>
    	private Selection ItemAdded;
    	
    	///<value>The type we are adding.</value>
    	private Type ComponentType;
    	
    	///<value>The entity to which we are adding the component.</value>
    	private EntityRecord Entity;
    	
    	#endregion
    	
    	#region Constructors and Init Methods
        internal NewComponent(Selection Selected, Type ComponentType)
    	{
    		this.Selected = Selected;
    		this.ComponentType = ComponentType;
    	}
    	#endregion
    	
    	#region Internal Methods
    	///<summary>
    	///<para>This method implements Operation.Do(), and adds the component to the entity.</para>
    	///</summary>
        internal override Operation.ReturnCode Do(EditorState ES)
    	{
    		// Anything other than an entity at the selection makes the operation a no-op that is
    		// kept off the undo stack.
    		Entity = ES.GetTopObject(Selected) as EntityRecord;
    		if (Entity == null)
    			return Operation.ReturnCode.DoNotAddToUndoStack;
    		
    		// Activator.CreateInstance needs a public parameterless constructor; if ComponentType
    		// is not an EntityComponent, the as cast yields null.
    		EntityComponent NewItem = Activator.CreateInstance(ComponentType) as EntityComponent;
    		Entity.AttachedElements.Add(NewItem);
    		// The back-reference is set after the add, so the component knows its owning entity
    		// from then on.
    		NewItem.Me = Entity;
    		
    		// The new component is last in the entity's list, so its middle index is Count - 1; an
    		// entity with two components before the add gives index 2.
    		ItemAdded = new Selection(Selection.Types.MiddleLevel, Selected.TopIndex, ((ES.Map.Elements[Selected.TopIndex] as EntityRecord).AttachedElements.Count - 1), 0);
    		
    		ES.RebuildNode(ItemAdded.TopIndex);
    		ES.SelectItem(ItemAdded);
    		return Operation.ReturnCode.AddToUndoStack;
    	}
    	
    	///<summary>
    	///<para>This method implements Operation.Undo(), and removes the component from the entity.</para>
    	///</summary>
        internal override void Undo(EditorState ES)
    	{
    		// Removal relies on the entity's list being unchanged since Do, so the component is
    		// still at the recorded index.
    		Entity.AttachedElements.RemoveAt(ItemAdded.MiddleIndex);
    		ES.RebuildNode(ItemAdded.TopIndex);
    		// After undo the owning entity itself is selected.
    		ES.SelectItem(new Selection(Selection.Types.TopLevel, ItemAdded.TopIndex, 0, 0));
    	}
    	#endregion
    }
}
