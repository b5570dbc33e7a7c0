namespace DataPlus.WPFGUI.WindowView.Main.Interface
{
    /// <summary>
    /// The panel in the centre of the main window.
    /// </summary>
    public interface IPanelCenter
    {
    }

    /// <summary>
    /// A panel beside the centre of the main window.
    /// </summary>
    public interface ISubPanel
    {
    }
}
