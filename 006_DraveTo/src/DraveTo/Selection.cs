/*
 * Identifies an editor selection by its kind and up to three indices, compared by value. Equality
 * checks all four fields, while hashing and ordering use only the indices.
 */
using System;
using Ralrarex.Data;

namespace DraveTo
{
public class Selection : IComparable<Selection>
{
	public enum Types
	{
		None,
		MapElement,
		EntityElement,
		Vertex,
		Anchor,
	}
	public Types Type;
	public int TopIndex;
	public int MiddleIndex;
	public int BottomIndex;

	/// <summary>
	/// A new instance on each read; it still equals any other None by value.
	/// </summary>
	public static Selection None { get { return new Selection(Types.None, 0, 0, 0); } }

	public Selection(Types _type, int _Top, int _Middle, int _Bottom)
	{
		Type = _type;
		TopIndex = _Top;
		MiddleIndex = _Middle;
		BottomIndex = _Bottom;
	}

	/// <summary>
	/// Both operands are read directly, so comparing with null throws.
	/// </summary>
	public static bool operator==(Selection a, Selection b)
	{
		if (a.Type != b.Type) return false;
		if (a.TopIndex != b.TopIndex) return false;
		if (a.MiddleIndex != b.MiddleIndex) return false;
		if (a.BottomIndex != b.BottomIndex) return false;
		return true;
	}

	public static bool operator != (Selection a, Selection b)
	{
		if (a.Type != b.Type) return true;
		if (a.TopIndex != b.TopIndex) return true;
		if (a.MiddleIndex != b.MiddleIndex) return true;
		if (a.BottomIndex != b.BottomIndex) return true;
		return false;
	}

	public override int GetHashCode()
	{
		// Example: top 1, middle 2, bottom 3 gives 16777216 + 512 + 3 = 16777731. Type is left
		// out, so kinds that share indices share a hash.
		return (TopIndex << 24) + (MiddleIndex << 8) + BottomIndex;
	}

	public override bool Equals(object obj)
	{
		if(!(obj is Selection)) return false;

		return this == (obj as Selection);
	}

	/// <summary>
	/// Type is not compared, so selections of different kinds at the same indices sort as equal.
	/// </summary>
	public int CompareTo(Selection other)
	{
		// Ordering follows the top, then the middle, then the bottom index, as the hash value
		// above does for small indices.
		if (TopIndex != other.TopIndex) return TopIndex.CompareTo(other.TopIndex);
		if (MiddleIndex != other.MiddleIndex) return MiddleIndex.CompareTo(other.MiddleIndex);
		return BottomIndex.CompareTo(other.BottomIndex);
	}
}
}
