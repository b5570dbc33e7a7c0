using System.Windows.Controls.Primitives;

namespace DataPlus.WPFGUI.WindowView.Main.Control
{
    /// <summary>
    /// Shows the operations that are queued or running, and those that just ended.
    /// </summary>
    public partial class Popup_CurrentProcess : Popup
    {
        public Popup_CurrentProcess()
        {
            InitializeComponent();
        }
    }
}
