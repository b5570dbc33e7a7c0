using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

using System.IO;

namespace DataPlus.Engine.Exchange.Merge
{
    /// <summary>
    /// A data column collection whose columns carry merge information.
    /// </summary>
    public class MergeColumnCollection : DataColumnCollection<MergeColumn>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeColumnCollection"/> class.
        /// </summary>
        public MergeColumnCollection() : base(new StageFactory())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeColumnCollection"/> class.
        /// </summary>
        /// <param name="previewDataColumns">The preview profile columns.</param>
        public MergeColumnCollection(DataColumnCollection<DataColumn> previewDataColumns) : base(new StageFactory(), previewDataColumns)
        {
        }

        #endregion Constructors

        #region Implementation

        /// <summary>
        /// Hands the base collection its column factory, so every column it creates, copies or
        /// reads is a MergeColumn.
        /// </summary>
        internal class StageFactory : IEntityFactory
        {

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner)
            {
                return new MergeColumn(columnsOwner);
            }

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column)
            {
                // Copying from another MergeColumn keeps its output action, so copied merge
                // settings are not lost.
                if (column is MergeColumn prvCopy)
                {
                    return new MergeColumn(columnsOwner, column, false) { OutputAction = prvCopy.OutputAction };
                }

                // Columns of any other type carry no merge action and start as Source. In both
                // branches, false is passed for newID.
                return new MergeColumn(columnsOwner, column, false) { OutputAction = MergeColumn.MergeType.Source };
            }

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader)
            {
                return new MergeColumn(columnsOwner, binaryReader);
            }
        }

        #endregion Implementation
    }
}
