/*
 * Severity levels for messages, in ascending order from none up to error.
 */
namespace DataPlus.Engine.Actions.Shared.Constant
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
