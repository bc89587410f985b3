// Stand-in for ComponentFactory.Krypton.Navigator (no Krypton package is served here): the
// navigator is a TabControl and each page a TabPage whose TextTitle is its tab text.
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Navigator
{
    public class KryptonNavigator : TabControl { }

    public class KryptonPage : TabPage
    {
        public string TextTitle
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
