using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

using System.IO;

namespace DataPlus.Engine.Exchange.Merge
{
    /// <summary>
    /// A data column that carries a merge output action.
    /// </summary>
    public class MergeColumn : DataColumn
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeColumn"/> class.
        /// </summary>
        /// <param name="columnsOwner">The profile.</param>
        public MergeColumn(IDataColumnCollection columnsOwner) : base(columnsOwner)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeColumn"/> class.
        /// </summary>
        /// <param name="columnsOwner">The profile.</param>
        /// <param name="colCopy">The col copy.</param>
        /// <param name="newID">if set to <c>true</c> [new ID].</param>
        public MergeColumn(IDataColumnCollection columnsOwner, IColumnEx colCopy, bool newID) : base(columnsOwner, colCopy, newID)
        {

        }

        /// <summary>
        /// Builds the column from the reader through the base; OutputAction is not set here, so it
        /// stays Source until assigned.
        /// </summary>
        public MergeColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader) : base(columnsOwner, binaryReader)
        {

        }

        #endregion

        #region Enums

        /// <summary>
        /// Source is the first member, so it is the default value and any column whose action is
        /// never assigned reports Source.
        /// </summary>
        public enum MergeType
        {

            Source,
            PlusNew,
            PlusOverlay
        }

        #endregion Enums

        #region Properties

        /// <summary>
        /// Not set by any constructor; only the property setter or the collection's factory assigns
        /// it.
        /// </summary>
        private MergeType _outputAction;
        public MergeType OutputAction
        {
            get => _outputAction;
            set => _outputAction = value;
        }

        #endregion Properties
    }
}
