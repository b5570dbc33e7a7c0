/*
 * Builds the parts of the enhancement pipeline from a descriptor: a player chosen by dialect, an
 * HTTP end point with its own token processor, and a task that pairs the two. The token processor
 * fills templates from a row dictionary, which UpdateTokenSource swaps in before each use.
 * GenerateSourceMap parses the URL and payload templates with the same parser setting and maps
 * each token to a column. ResolveTokenColumn tries an exact name first and then falls back to
 * ColumnNameParser. MakeFocusedCellBlock copies only a chosen row range and column subset into a
 * new stage table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Stage;
using DataApp.Shared.Engine.Exchange.Stage.Extras;
using DataApp.Shared.Engine.Helper;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.DataEnhancement.Contract;
using DataPlus.Engine.DataEnhancement.EndPoint;
using DataPlus.Engine.DataEnhancement.Model;
using DataPlus.Engine.DataEnhancement.Player;
using DataPlus.Engine.DataEnhancement.Tasks;
using DataPlus.Engine.Exchange.Merge;

#pragma warning disable 1591

namespace DataPlus.Engine.DataEnhancement.Helper
{
    public static class ObjectFactory
    {
        internal static IPlayerTask CreatePlayerTask(
            EnhancementDescriptor enhancementDescriptor)
        {
            // The player is made from the dialect first, and the end point gets a freshly built
            // token processor of its own.
            IPlayer player = CreatePlayer(enhancementDescriptor.ExchangeDialect);

            return new PlayerTask(CreateEndPoint(enhancementDescriptor), player);
        }

        internal static IPlayer CreatePlayer(Dialect dialect)
        {
            switch (dialect)
            {
                case Dialect.JSON:
                    return new PlayerJSON();

                case Dialect.XLM:
                    return new PlayerXML();

                case Dialect.HTML:
                    return new PlayerHTML();

                // Any dialect without its own case falls back to the JSON player.
                default:
                    return new PlayerJSON();
            }
        }

        internal static EndPointHTTP CreateEndPoint(
            EnhancementDescriptor enhancementDescriptor)
        {
            return new EndPointHTTP(enhancementDescriptor, CreateProcessor());
        }

        /// <summary>
        /// Pairs the template parser with a column resolver, so tokens are filled from whatever row
        /// the resolver holds when substitution runs.
        /// </summary>
        internal static TokenProcessor CreateProcessor()
        {
            TokenParserDirectASP tokenParser =
                new TokenParserDirectASP(); 

            TokenResolverColumn tokenResolver =
                new TokenResolverColumn();

            TokenProcessor tokenProcessor =
                new TokenProcessor(
                    tokenParser,
                    tokenResolver);

            // Whitespace is kept as written, and GenerateSourceMap parses with the same setting,
            // so the token names used as map keys are parsed the same way as here.
            tokenParser.CleanWhiteSpace = false;

            return tokenProcessor;
        }

        /// <summary>
        /// Points the column resolver at a new row and returns the same processor for chaining.
        /// With any other resolver type the processor comes back untouched.
        /// </summary>
        internal static TokenProcessor UpdateTokenSource(
            this TokenProcessor tokenProcessor, 
            IDictionary<string, string> currentRow)
        {
            if (tokenProcessor.Resolver is TokenResolverColumn tokenResolver)
            {
                tokenResolver.Row = currentRow;
            }

            return tokenProcessor;
        }

        /// <summary>
        /// Every token that appears in either template becomes a key, and its value is the resolved
        /// column or null when nothing matches. A token that appears in both templates is stored
        /// once, because the second assignment writes the same lookup result under the same key.
        /// </summary>
        public static Dictionary<string, IDataColumn>
            GenerateSourceMap(
                IDataColumnCollection columnCollection,
                string requestUrlTemplate,
                string requestPayloadTemplate)
        {
            Dictionary<string, IDataColumn> tokenColumnMap = new Dictionary<string, IDataColumn>();

            ColumnNameParser columnNameParser = new ColumnNameParser();
            TokenParserDirectASP tokenParser = new TokenParserDirectASP();

            tokenParser.CleanWhiteSpace = false;

            if (!string.IsNullOrEmpty(requestUrlTemplate))
            {
                foreach (ParsedPart urlTokenPart in 
                         tokenParser.GetStringParts(requestUrlTemplate)
                            .Where(part =>
                                part.PartType == ParsedPart.Type.Token))
                {
                    tokenColumnMap[urlTokenPart.Content] =
                        ResolveTokenColumn(
                            columnCollection, 
                            columnNameParser, 
                            urlTokenPart.Content);
                }
            }

            if (!string.IsNullOrEmpty(requestPayloadTemplate))
            {
                foreach (ParsedPart payloadTokenPart in
                         tokenParser.GetStringParts(requestPayloadTemplate)
                             .Where(part =>
                                 part.PartType == ParsedPart.Type.Token))
                {
                    tokenColumnMap[payloadTokenPart.Content] =
                        ResolveTokenColumn(
                            columnCollection,
                            columnNameParser,
                            payloadTokenPart.Content);
                }
            }

            return tokenColumnMap;
        }

        /// <summary>
        /// An exact name match wins. Only when that fails and the parser accepts the name is it
        /// read as a positional or combinational reference. The final index is range-checked, so a
        /// name that cannot be resolved yields null.
        /// </summary>
        internal static IDataColumn ResolveTokenColumn(
            IDataColumnCollection columnCollection,
            ColumnNameParser nameParser, 
            string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return null;
            }

            int nColNdx =
                columnCollection.FindIndexByName(strName);

            if ((nColNdx == -1) &&
                nameParser.ProcessName(strName))
            {
                // Name was not found precisely and was interpreted as a code based column reference..

                switch (nameParser.ColumnDisposition)
                {
                    case ColumnNameParser.Disposition.Positional:
                        // Column numbers count from one, so a reference to column 3 becomes index
                        // 2.
                        nColNdx = nameParser.ColumnNumber - 1;
                        break;

                    case ColumnNameParser.Disposition.Combinational:
                        // A combinational reference is looked up again, this time by the column
                        // name the parser extracted.
                        nColNdx = columnCollection.FindIndexByName(nameParser.ColumnName);
                        break;
                }
            }

            if (columnCollection.IsIndexInRange(nColNdx))
            {
                return columnCollection[nColNdx];
            }

            return null;
        }

        /// <summary>
        ///     Reduce downloading/loading, immediately, fewer columns than necessary
        /// </summary>
        /// <param name="viewUpdate">Original dataset</param>
        /// <param name="mergedColumns">source set of columns for merged charactersitics</param>
        /// <param name="startRow">base row # (0..)</param>
        /// <param name="endRow">end row # (0..)</param>
        /// <param name="columnIDs">selected columns</param>
        /// <returns></returns>
        public static StageTable MakeFocusedCellBlock(StageTable viewUpdate,
            MergeColumnCollection mergedColumns,
            int startRow, int endRow,
            HashSet<uint> columnIDs)
        {
            // Only merged columns whose ID is in the selection are iterated, and only within the
            // given row range.
            CellIteratorStage cellIterator =
                new CellIteratorStage(viewUpdate,
                    mergedColumns.Where(col => columnIDs.Contains(col.ID)),
                    startRow, endRow);

            StageTable extractedCells = new StageTable();

            foreach (ICell cell in cellIterator.Cells())
            {
                // The cast to Cell is needed to read the row. The iterator's Column is then used
                // as the column of the cell just yielded.
                Cell editCell = (Cell)cell;

                extractedCells.AddCell(viewUpdate, editCell.Row, cellIterator.Column as DataColumn);
            }

            return extractedCells;
        }
    }
}
