using System.Windows.Forms;
using DraveTo;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Properties panel: a property grid on the selected object. After a value changes, the
    /// EditorInitializationAttributes of the object's type are told and the map is redrawn.
    /// </summary>
    public class Properties : UserControl
    {
        internal PropertyGrid Grid = new PropertyGrid();

        EditorState ES;

        public Properties()
        {
            Grid.Dock = DockStyle.Fill;
            Grid.PropertyValueChanged += new PropertyValueChangedEventHandler(Grid_PropertyValueChanged);
            Controls.Add(Grid);
        }

        internal void SetEditorState(EditorState ES)
        {
            this.ES = ES;
            ES.OnSelection += SelectionChanged;
        }

        private void SelectionChanged()
        {
            Grid.SelectedObject = ES.GetSelectionObject(ES.Selected);
        }

        private void Grid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            object Element = Grid.SelectedObject;
            foreach (object Attribute in Element.GetType().GetCustomAttributes(typeof(EditorInitializationAttribute), true))
            {
                (Attribute as EditorInitializationAttribute).OnPropertyChange(Element, new EditorStateInterface(ES));
            }
            ES.OnInvalidateMap();
        }
    }
}
