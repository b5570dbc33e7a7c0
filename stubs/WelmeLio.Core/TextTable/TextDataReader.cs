// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser
{
    public interface ICellParser
    {
        /// <summary>
        /// reads the next row's cells; false at the end of the text
        /// </summary>
        bool ParseRow(TextReader reader, List<string> cells);
    }

    /// <summary>
    /// Reads a text a row at a time through a cell parser.
    /// </summary>
    public class TextDataReader : IDisposable
    {
        private readonly TextReader _reader;
        private readonly ICellParser _cellParser;
        private readonly List<string> _cells = new List<string>();
        private bool _headerPending;

        public TextDataReader(TextReader reader, ICellParser cellParser, bool firstRowHeader)
        {
            _reader = reader;
            _cellParser = cellParser;
            _headerPending = firstRowHeader;
        }

        public int FieldCount => _cells.Count;

        public string this[int index] => _cells[index];

        public bool Read()
        {
            if (_headerPending)
            {
                _headerPending = false;
                if (!_cellParser.ParseRow(_reader, _cells))
                    return false;
            }
            return _cellParser.ParseRow(_reader, _cells);
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    using WelmeLio.Core.TextTable.TableReader.TabularParser;

    /// <summary>
    /// One cell a line: the whole line.
    /// </summary>
    public class CellParserLine : ICellParser
    {
        public bool ParseRow(TextReader reader, List<string> cells)
        {
            cells.Clear();
            string line = reader.ReadLine();
            if (line == null)
                return false;

            cells.Add(line);
            return true;
        }
    }
}
