/*
 * Enumerations for editor selection state, label kinds, and left or right facing.
 */
namespace Ralrarex.Data
{
	public enum SelectionType
	{
		NotSelected,
		WorkingSet,
		Selected,
		MultiSelected,
	}

	public enum LabelType
	{
		Name,
		Output,
		Input,
		Reference,
	}

	public enum Facings
	{
		Left,
		Right,
	}
}
