/*
 * Dialects a data enhancement can work in: JSON, XLM or HTML.
 */
namespace DataPlus.Engine.DataEnhancement.Constant
{
    public enum Dialect
    {
        JSON,
        XLM,
        HTML
    }
}
