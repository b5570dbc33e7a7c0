/*
 * Extends the shared delimiter characters with options for reading a source text file: the number
 * of lines to skip, whether the first row is a header, the maximum cell size and an optional
 * encoding. All of them are copied from a DelimitersRuleSource at construction.
 */
using WelmeLio.Core.Text.TextFile;
using DataPlus.Engine.Operation.Definition.Shared;

namespace DataPlus.Engine.Operation.Executor.Shared
{
    public class DelimetersSource : Delimeters
    {
        private int _linesToSkip;
        private bool _firstRowIsHeader;
        private int _maxCellSize;
        /// <summary>
        /// Null means the definition gives no encoding.
        /// </summary>
        private TextFileEncoding.EncodingSupported? _fileEncoding;
        
        public DelimetersSource(DelimitersRuleSource delimetersCopy) : base(delimetersCopy)
        {
            _linesToSkip = delimetersCopy.LinesToSkip;
            _firstRowIsHeader = delimetersCopy.FirstRowIsHeader;
            _maxCellSize = delimetersCopy.MaxCellSize;
            _fileEncoding = delimetersCopy.Encoding;
        }

        public int LinesToSkip => _linesToSkip;
        public bool FirstRowIsHeader => _firstRowIsHeader;
        public int MaxCellSize => _maxCellSize;
        public TextFileEncoding.EncodingSupported? Encoding => _fileEncoding;
    }
}
