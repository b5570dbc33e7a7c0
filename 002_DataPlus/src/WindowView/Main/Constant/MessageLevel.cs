/*
 * Lists message severities from None through Information, Success and Warning to Error.
 */
namespace DataPlus.WPFGUI.WindowView.Main.Constant
{
    public enum MessageLevel
    {
        None,
        Information,
        Success,
        Warning,
        Error
    }
}
