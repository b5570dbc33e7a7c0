/*
 * Declares two empty marker interfaces that have no members to implement.
 */
namespace DataPlus.WPFGUI.WindowView.Main.Interface
{
    public interface IPanelCenter
    {
    }

    public interface ISubPanel
    {
    }
}
