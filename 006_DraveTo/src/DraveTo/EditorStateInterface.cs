/*
 * Interface giving the editor's working directory and reading maps by name.
 */
using Ralrarex.Data;

namespace DraveTo
{
	public interface EditorStateInterface
	{
		string WorkingDirectory();
		MapData ReadMap(string name);
	}
}
