using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.Exchange.Merge;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataPlus.Engine.Operation.Executor.Helper
{
    
    public static class TableHelper
    {
        /// <summary>
        /// The row is added to the table before it is filled. Only the first min(columns, cells)
        /// positions are copied: extra cells are dropped and missing ones keep the row's defaults.
        /// </summary>
        public static void AddRow(this StageTableHeadless previewTable , SourceData rowData)
        {
            int index = 0;
            var rowStage = previewTable.CreateRow();
            previewTable.Rows.Add(rowStage);
            
            for(; index< previewTable.Columns.Count && index<rowData.Cells.Count; index++)
            {
                rowStage[index] = rowData.Cells[index];
            }
        }
        
        /// <summary>
        /// Every output column is added to the target, but only those also present in the source
        /// schema get a map entry. An output column listed twice and present in the source makes
        /// Dictionary.Add throw.
        /// </summary>
        public static Dictionary<DataColumn, DataColumn> AddColumns(this StageColumnCollection stageColumnsTarget, StageColumnCollection stageColumnsSource, List<MergeColumn> columnsOutput)
        {
            // Map target column index to the matching column in the source data
            var mapSourceTarget = new Dictionary<DataColumn, DataColumn>();
            
            for (int i = 0; i < columnsOutput.Count; i++)
            {
                // Clone column
                var columnSource = columnsOutput[i];
                var columnOutput = stageColumnsTarget.AddNewCopy(columnSource);
                if(stageColumnsSource.Contains(columnSource))
                {
                    // Set index so we can find the input column mapped to the output
                    mapSourceTarget.Add(columnSource, columnOutput);
                }
            }

            return mapSourceTarget;
        }

        public static void CopyRowData(
            StageColumnCollection stageColumnsSource,
            SourceData sourceData,
            Dictionary<DataColumn, DataColumn> mapSourceTarget,
            StageRow rowTarget)
        {
            // With 5 schema columns and 3 cells, only indexes 0 to 2 are read, so a short row
            // never indexes past Cells.
            int sourceCellCount = System.Math.Min(stageColumnsSource.Count, sourceData.Cells.Count);
            
            // Loop through each source column / cell sequentially and find the matching target column
            for ( int index=0; index< sourceCellCount;index++ )
            {
                // Get the column in the input data
                var columnSource = stageColumnsSource[index];
                
                // Source columns with no output column have no entry and are skipped.
                if( mapSourceTarget.TryGetValue( columnSource, out var targetColumn ))
                {
                    // found the matching output column. Transfer the value
                    rowTarget[targetColumn] = sourceData.Cells[index];
                }
            }
        }
    }
}
