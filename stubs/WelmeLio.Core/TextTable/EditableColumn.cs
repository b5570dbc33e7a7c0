// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    /// <summary>
    /// A column of an editable text store, known by its ID.
    /// </summary>
    public class Column
    {
        public uint ID { get; set; }
    }
}
