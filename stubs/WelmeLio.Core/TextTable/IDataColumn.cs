// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    public interface IDataColumn
    {
        uint ID { get; }
        string Name { get; set; }
        int Ordinal { get; }
    }
}
