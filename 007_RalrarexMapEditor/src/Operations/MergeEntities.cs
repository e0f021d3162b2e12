using System;
using System.Collections.Generic;
using System.Linq;
using Ralrarex.Data;
using DraveTo;
using System.Windows.Forms;

namespace Ralrarex.MapEditor.Operations
{
	/// <program file="Operations/MergeEntities.cs">
	/// <description>
	/// <para>This operation merges two entitys (EntityRecords) together. All of the components of one entity are copied over to the destination.</para>
	/// </description>
	/// </program>
	
    internal class MergeEntities : Operation
    {
    	#region Data Members
    		
    	///<value>This is the destination entity.</value>
    	private EntityRecord EntityA;
    	///<value>This is the source entity.</value>
    	private EntityRecord EntityB;
    	///<value>This is a list of the destination entity's components before the merge occured.</value>
    	private List<EntityElement> ElementsA;
    	///<value>This is a list of the source entity's components before the merge occured.</value>
    	private List<EntityElement> ElementsB;
    	
    	///<value>This is the destination entity's index within the map.</value>
    	private int EntityAIndex;
        ///<value>This is the source entity's index within the map.</value>
    	private int EntityBIndex;
    	#endregion
    	
    	#region Constructors and Init Methods
    	internal MergeEntities(EditorState ES)
    	{
    		if(ES.MultiSelection.Count == 2)
    		{
	    		EntityA = ES.GetTopObject(ES.MultiSelection[0]) as EntityRecord;
	    		EntityB = ES.GetTopObject(ES.MultiSelection[1]) as EntityRecord;
    		}
    		if(EntityA != null && EntityB != null)
    		{
    			// Copies taken before any change, so undo can restore both lists even though Do
    			// replaces EntityA's list.
    			ElementsA = new List<EntityElement>(EntityA.AttachedElements);
    			ElementsB = new List<EntityElement>(EntityB.AttachedElements);
    			
    			EntityAIndex = ES.MultiSelection[0].TopIndex;
    			EntityBIndex = ES.MultiSelection[1].TopIndex;
    		}
    	}
    	#endregion
    	
    	#region Internal Methods
    	///<summary>
    	///<para>This method implements Operation.Do(). It moves the components of the source entity into the destination entity and removes the source entity from the map. To undo, all these changes are reversed.</para>
    	///</summary>
        internal override Operation.ReturnCode Do(EditorState ES)
    	{
    		// The constructor leaves either entity null unless exactly two entity records were
    		// selected.
    		if(EntityA == null || EntityB == null)
    		{
    			MessageBox.Show("Select 2 (and only 2) entities.");
    			return Operation.ReturnCode.DoNotAddToUndoStack;
    		}
    		
    		// The merged list holds A's components first, then B's, in their original order.
    		List<EntityElement> Merged = new List<EntityElement>();
    		Merged.AddRange(ElementsA);
    		Merged.AddRange(ElementsB);
    		
    		// B's components are shifted by the offset between the two entity positions so they
    		// keep their place in the world when they belong to A.
    		foreach(EntityElement Item in ElementsB)
    		{
    			if(Item is Translatable)
    			{
    				Object State = (Item as Translatable).PrepareToTranslate();
    				(Item as Translatable).ApplyTranslation(State, EntityB.Position - EntityA.Position);
    			}
    		}
    		// Every component now points back to A, including those moved from B.
    		EntityA.AttachedElements = Merged;
    		foreach(EntityElement Item in EntityA.AttachedElements)
    			if(Item is EntityComponent)
    				(Item as EntityComponent).Me = EntityA;
    		
    		// Removing B shifts later map elements down by one; undo inserts B back at the same
    		// index.
    		ES.Map.Elements.RemoveAt(EntityBIndex);
    		ES.MultiSelection.Clear();
    		ES.SelectItem(Selection.None);
    		ES._RebuildTree();
    		ES.OnInvalidateMap();
    		return Operation.ReturnCode.AddToUndoStack;
    	}
    	
        internal override void Undo(EditorState ES)
    	{
    		// Undo restores the saved lists, then shifts B's components back by the opposite
    		// offset before handing them back to B.
    		EntityA.AttachedElements = ElementsA;
    		EntityB.AttachedElements = ElementsB;
    		foreach(EntityElement Item in ElementsB)
    		{
    			if(Item is Translatable)
    			{
    				Object State = (Item as Translatable).PrepareToTranslate();
    				(Item as Translatable).ApplyTranslation(State, EntityA.Position - EntityB.Position);
    			}
    		}
    		// Only B's components are re-pointed; A's components were never re-pointed away from
    		// A.
    		foreach(EntityElement Item in EntityB.AttachedElements)
    			if(Item is EntityComponent)
    				(Item as EntityComponent).Me = EntityB;
    		
    		ES.Map.Elements.Insert(EntityBIndex, EntityB);
    		ES.SelectItem(Selection.None);
    		ES._RebuildTree();
    		ES.OnInvalidateMap();
    	}
    	#endregion
    }
}
