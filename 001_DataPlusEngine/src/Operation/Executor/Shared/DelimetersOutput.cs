/*
 * Extends the shared delimiter characters with options for writing an output text file. These
 * cover whether every field is surrounded, whether skipped lines are kept, and how the encoding is
 * chosen: either taken from the source or set from a configured encoding plus an extra encoding
 * string. All values are copied from a DelimitersRuleOutput once, at construction.
 */
using WelmeLio.Core.Text.TextFile;
using DataPlus.Engine.Operation.Definition.Shared;

namespace DataPlus.Engine.Operation.Executor.Shared
{
    public class DelimetersOutput : Delimeters
    {
        private bool _alwaysSurroundField;
        private bool _keepSkippedLines;
        private bool _useSourceEncoding;
        private TextFileEncoding.EncodingSupported _fileEncoding;
        private string _encodingSpecific;

        internal DelimetersOutput(DelimitersRuleOutput delimetersCopy) : base(delimetersCopy)
        {
            _alwaysSurroundField = delimetersCopy.AlwaysSurroundField;
            _keepSkippedLines = delimetersCopy.KeepSkippedLines;
            _useSourceEncoding = delimetersCopy.UseSourceEncoding;
            _fileEncoding = delimetersCopy.Encoding;
            _encodingSpecific = delimetersCopy.EncodingSpecific;
        }
    
        public bool AlwaysSurroundField => _alwaysSurroundField;
        public bool KeepSkippedLines => _keepSkippedLines;
        public bool UseSourceEncoding => _useSourceEncoding;
        public TextFileEncoding.EncodingSupported Encoding => _fileEncoding;
        public string EncodingSpecific => _encodingSpecific;
    }
}
