using System.Windows.Forms;

namespace BPGPconv
{
    /// <summary>
    /// The settings panel that the side menu slides in: a property grid that edits Config.Instance.
    /// </summary>
    public class MenuPanel : PropertyGrid
    {
        public MenuPanel()
        {
            this.Width = 320;
            this.ToolbarVisible = false;
            this.SelectedObject = Config.Instance;
        }
    }
}
