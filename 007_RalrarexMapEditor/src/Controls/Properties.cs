using System.Windows.Forms;
using DraveTo;
using Ralrarex.Data;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Properties panel: a property grid on the selected object. After a value changes, the
    /// EditorInitializationAttributes of the object's type are told, the map is marked changed and
    /// redrawn. A texture name is picked from the loaded textures.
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
            ES.OnInvalidateMap += MapChanged;
            TextureEditor.InvokeTextureBrowser = BrowseTexture;
        }

        /// <summary>
        /// The chosen asset name, or Current when none is chosen. The choice is also the editor's
        /// selected texture, which new chunks take.
        /// </summary>
        private string BrowseTexture(string Current)
        {
            ListBox Names = new ListBox();
            foreach (string Name in ES.Textures)
            {
                Names.Items.Add(EditorState.GetAssetName(Name));
            }
            Names.SelectedItem = Current;
            if (ShowOKDialog(this, "Textures", Names) && Names.SelectedItem != null)
            {
                ES.SelectedTexture = (string)Names.SelectedItem;
                return ES.SelectedTexture;
            }
            return Current;
        }

        /// <summary>
        /// Shows Content in a dialog with an OK button (Make Gear's settings too); true when OK was
        /// pressed.
        /// </summary>
        internal static bool ShowOKDialog(Control Owner, string Title, Control Content)
        {
            Form Dialog = new Form();
            Dialog.Text = Title;
            Content.Dock = DockStyle.Fill;
            Button OK = new Button();
            OK.Text = "OK";
            OK.Dock = DockStyle.Bottom;
            OK.DialogResult = DialogResult.OK;
            Dialog.Controls.Add(Content);
            Dialog.Controls.Add(OK);
            return Dialog.ShowDialog(Owner) == DialogResult.OK;
        }

        private void SelectionChanged()
        {
            Grid.SelectedObject = ES.GetSelectionObject(ES.Selected);
        }

        /// <summary>
        /// The grid reads the values again whenever the map changes. Refresh selects the default
        /// row, so the row that was selected is selected again.
        /// </summary>
        private void MapChanged()
        {
            GridItem Row = Grid.SelectedGridItem;
            Grid.Refresh();
            Row = (Row != null && Grid.SelectedGridItem != null) ? Grid.SelectedGridItem.Parent.GridItems[Row.Label] : null;
            if (Row != null)
            {
                Row.Select();
            }
        }

        private void Grid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            object Element = Grid.SelectedObject;
            foreach (object Attribute in Element.GetType().GetCustomAttributes(typeof(EditorInitializationAttribute), true))
            {
                (Attribute as EditorInitializationAttribute).OnPropertyChange(Element, new EditorStateInterface(ES));
            }
            ES.Changes = true;
            ES.OnInvalidateMap();
        }
    }
}
