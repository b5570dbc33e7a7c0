// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
namespace DataApp.Shared.Engine.Constant
{
    /// <summary>
    /// How an imported list meets the saved one.
    /// </summary>
    public enum ImportMergeMode
    {
        Replace,
        MergeUpdate
    }
}
