/*
 * Zoom requests: step the font larger, step it smaller, or return to the base size.
 */
namespace DataPlus.Engine.Actions.Constant
{
    public enum ZoomDirection
    {
        In,
        Out,
        Reset
    }
}
