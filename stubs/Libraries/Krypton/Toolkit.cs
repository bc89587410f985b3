// Stand-in for ComponentFactory.Krypton.Toolkit (no Krypton package is served here): thin
// subclasses of the Windows Forms controls, and a palette that only holds the values the form
// sets. No renderer is rebuilt.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    /// <summary>
    /// None of these types change what is drawn: KryptonForm, KryptonPanel and KryptonDataGridView
    /// are unchanged Windows Forms controls, and palette fields set by the form are stored but
    /// never read, whereas real Krypton paints its controls from these palette values.
    /// </summary>
    public enum InheritBool { Inherit, True, False }

    public class KryptonForm : Form { }

    public class KryptonPanel : Panel { }

    public class KryptonDataGridView : DataGridView { }

    public class KryptonManager : Component { }

    public class KryptonContextMenuItem { }

    public class KryptonContextMenuItems { }

    public class KryptonLabel : Label
    {
        public readonly PaletteContent StateCommon = new PaletteContent();

        public KryptonLabel()
        {
            StateCommon.ShortText.Font = Font;
        }
    }

    public class PaletteColors
    {
        public Color Color1;
        public Color Color2;
    }

    public class PaletteBorder : PaletteColors
    {
        public InheritBool Draw;
    }

    public class PaletteText
    {
        public Color Color1;
        public Font Font;
    }

    public class PaletteContent
    {
        public readonly PaletteText ShortText = new PaletteText();
    }

    public class PaletteDouble
    {
        public readonly PaletteColors Back = new PaletteColors();
        public readonly PaletteBorder Border = new PaletteBorder();
    }

    public class PaletteTriple : PaletteDouble
    {
        public readonly PaletteContent Content = new PaletteContent();
    }

    public class PaletteStates
    {
        public readonly PaletteTriple StateCommon = new PaletteTriple(), StateActive = new PaletteTriple(),
            StatePressed = new PaletteTriple(), StateTracking = new PaletteTriple(), StateSelected = new PaletteTriple();
    }

    public class PaletteFormStyles
    {
        public readonly PaletteStates FormMain = new PaletteStates(), FormCommon = new PaletteStates();
    }

    public class PaletteButtonStyles
    {
        public readonly PaletteStates ButtonFormClose = new PaletteStates(), ButtonForm = new PaletteStates(),
            ButtonCommon = new PaletteStates(), ButtonInputControl = new PaletteStates(), ButtonButtonSpec = new PaletteStates();
    }

    public class PaletteTabStyles
    {
        public readonly PaletteStates TabCommon = new PaletteStates();
    }

    public class PaletteContextMenuState
    {
        public readonly PaletteDouble ItemHighlight = new PaletteDouble();
    }

    public class PaletteContextMenu
    {
        public readonly PaletteContextMenuState StateHighlight = new PaletteContextMenuState();
    }

    public class PaletteGrip
    {
        public Color GripLight;
    }

    public class PaletteToolMenuStatus
    {
        public readonly PaletteGrip Grip = new PaletteGrip();
    }

    public class KryptonPalette : Component
    {
        public readonly PaletteFormStyles FormStyles = new PaletteFormStyles();
        public readonly PaletteButtonStyles ButtonStyles = new PaletteButtonStyles();
        public readonly PaletteContextMenu ContextMenu = new PaletteContextMenu();
        public readonly PaletteTabStyles TabStyles = new PaletteTabStyles();
        public readonly PaletteToolMenuStatus ToolMenuStatus = new PaletteToolMenuStatus();
    }
}
