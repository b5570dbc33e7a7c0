
/*
 * Names the sub panel and super panel choices, each of which includes None.
 */
namespace DataPlus.WPFGUI.WindowView.Main.Constant
{
    public enum SubPanelType
    {
        None,
        DocumentProperties
    }

    public enum SuperPanelType
    {
        None,
        Navigation
    }
}
