// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Stage;
using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    /// <summary>
    /// An open source: its columns, then its rows one at a time.
    /// </summary>
    public interface ISource : IDisposable
    {
        StageColumnCollection OpenSchema();

        bool FetchRow(SourceData sourceData);

        /// <summary>
        /// what the source hands to its target (the encoding it read)
        /// </summary>
        NameValueBagObject ValueBag { get; }
    }
}

namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    public interface ITarget
    {
        void Open(StageColumnCollection columns);

        void WriteRow(StageColumnCollection columns, StageRow row);

        /// <summary>
        /// finishes the target; without commit (the failure path) what was written is discarded
        /// </summary>
        void Close(StageColumnCollection columns, bool commit = true);
    }
}

namespace DataApp.Shared.Engine.Exchange.Delimited
{
    internal static class DelimitedBag
    {
        internal const string Encoding = "Encoding";
        internal const string SkippedLines = "SkippedLines";

        /// <summary>
        /// the code page named for a Custom encoding, else null
        /// </summary>
        internal static Encoding CodePage(TextFileEncoding.EncodingSupported? encoding, string encodingSpecific)
        {
            if (encoding != TextFileEncoding.EncodingSupported.Custom || string.IsNullOrWhiteSpace(encodingSpecific))
                return null;

            System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return System.Text.Encoding.GetEncoding(encodingSpecific.Trim());
        }
    }

    /// <summary>
    /// Reads a delimited text file (in the named code page of a Custom encoding): lines to skip, a header row (else "Column n" names), fields opened and closed
    /// by the open and close characters (which may differ), the escape character (the close character doubled
    /// when they are the same), cells cut at the maximum size.
    /// </summary>
    internal class DelimitedFileSource : ISource
    {
        private readonly string _path;
        private readonly CSVSourceInstance _instance;
        private readonly ILogTarget _logTarget;
        private readonly DelimeterSet _tokens;
        private readonly StringBuilder _cell = new StringBuilder();
        private StreamReader _reader;
        private List<string> _pendingRow;
        private bool _cutReported;

        internal DelimitedFileSource(string path, CSVSourceInstance instance, ILogTarget logTarget)
        {
            _path = path;
            _instance = instance;
            _logTarget = logTarget;
            _tokens = instance.Tokens ?? DelimeterSet.CreateCSV();
        }

        public NameValueBagObject ValueBag { get; } = new NameValueBagObject();

        public StageColumnCollection OpenSchema()
        {
            Encoding encoding = DelimitedBag.CodePage(_instance.Encoding, _instance.EncodingSpecific);
            if (encoding == null && _instance.Encoding.HasValue)
            {
                encoding = TextFileEncoding.CreateEncoding(_instance.Encoding.Value, false);
            }
            else if (encoding == null)
            {
                TextFileEncoding.EncodingSupported detected = TextFileEncoding.DetectFileEncoding(_path, TextFileEncoding.EncodingSupported.Custom);
                encoding = detected == TextFileEncoding.EncodingSupported.Custom
                    ? TextFileEncoding.CreateEncoding(TextFileEncoding.EncodingSupported.UTF8, false)
                    : TextFileEncoding.CreateEncoding(detected, true);
            }
            _reader = new StreamReader(_path, encoding, true);
            ValueBag[DelimitedBag.Encoding] = encoding;

            List<string> skipped = new List<string>();
            for (int line = 0; line < _instance.LinesToSkip && _reader.Peek() != -1; line++)
                skipped.Add(_reader.ReadLine());
            ValueBag[DelimitedBag.SkippedLines] = skipped;

            StageColumnCollection columns = new StageColumnCollection();
            List<string> first = ReadRecord();
            if (first == null)
                return columns;

            for (int index = 0; index < first.Count; index++)
            {
                string name = _instance.HasHeader ? first[index].Trim() : string.Empty;
                columns.Add(name.Length > 0 ? name : "Column " + (index + 1), null);
            }
            if (!_instance.HasHeader)
                _pendingRow = first;
            return columns;
        }

        public bool FetchRow(SourceData sourceData)
        {
            List<string> record = _pendingRow ?? ReadRecord();
            _pendingRow = null;
            sourceData.Cells.Clear();
            if (record == null)
                return false;

            sourceData.Cells.AddRange(record);
            return true;
        }

        public void Dispose()
        {
            _reader?.Dispose();
            _reader = null;
        }

        /// <summary>
        /// the next record's cells, blank lines passed over; null at the end of the file
        /// </summary>
        private List<string> ReadRecord()
        {
            while (_reader != null && _reader.Peek() != -1)
            {
                List<string> cells = new List<string>();
                int next;
                do
                {
                    next = ReadCell();
                    cells.Add(Cut(_cell.ToString()));
                }
                while (next == _tokens.FieldSeparate && _tokens.FieldSeparate != '\0');

                if (next == '\r' && _reader.Peek() == '\n')
                    _reader.Read();
                if (cells.Count > 1 || cells[0].Length > 0)
                    return cells;
            }
            return null;
        }

        /// <summary>
        /// reads a cell into the buffer; returns the character that ended it (separator, line end, or -1)
        /// </summary>
        private int ReadCell()
        {
            char open = _tokens.FieldOpen, close = _tokens.FieldClose, escape = _tokens.EscapeCharacter;
            _cell.Length = 0;

            int character = _reader.Read();
            if (open != '\0' && character == open)
            {
                while ((character = _reader.Read()) != -1)
                {
                    if (escape != '\0' && character == escape && escape == close)
                    {
                        if (_reader.Peek() != close)
                            break;
                        character = _reader.Read();
                    }
                    else if (escape != '\0' && character == escape)
                    {
                        if ((character = _reader.Read()) == -1)
                            break;
                    }
                    else if (character == close)
                    {
                        break;
                    }
                    _cell.Append((char)character);
                }
                character = _reader.Read();
            }

            while (character != -1 && character != '\r' && character != '\n' && (character != _tokens.FieldSeparate || _tokens.FieldSeparate == '\0'))
            {
                if (escape != '\0' && character == escape && escape != open && _reader.Peek() != -1)
                    character = _reader.Read();
                _cell.Append((char)character);
                character = _reader.Read();
            }
            return character;
        }

        private string Cut(string cell)
        {
            if (_instance.MaxCellSize <= 0 || cell.Length <= _instance.MaxCellSize)
                return cell;

            if (!_cutReported)
            {
                _cutReported = true;
                _logTarget?.WriteWarning("Cells longer than " + _instance.MaxCellSize + " characters were cut in '" + _path + "'", nameof(DelimitedFileSource));
            }
            return cell.Substring(0, _instance.MaxCellSize);
        }
    }

    /// <summary>
    /// Writes a delimited text file (its folder created when asked): a header row, fields surrounded when they need it (or always), the close
    /// and escape characters escaped, line breaks in cells written in the cell separator's format.
    /// </summary>
    internal class DelimitedFileTarget : ITarget
    {
        private readonly string _path;
        private readonly CSVTargetInstanceDescriptor _instance;
        private readonly NameValueBagObject _valueBag;
        private readonly ILogTarget _logTarget;
        private readonly DelimeterSet _tokens;
        private readonly bool _createFolder;
        private StreamWriter _writer;

        internal DelimitedFileTarget(string path, bool createFolder, CSVTargetInstanceDescriptor instance, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            _path = path;
            _createFolder = createFolder;
            _instance = instance;
            _valueBag = valueBag;
            _logTarget = logTarget;
            _tokens = instance.Tokens ?? DelimeterSet.CreateCSV();
        }

        public void Open(StageColumnCollection columns)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(_path));
            if (_createFolder && !string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            _writer = new StreamWriter(_path, false, CreateEncoding()) { NewLine = LineEnd(_instance.LineSeperator) };

            if (_instance.KeepSkippedLines && _valueBag?[DelimitedBag.SkippedLines] is List<string> skipped)
                skipped.ForEach(_writer.WriteLine);

            List<string> names = new List<string>();
            foreach (DataColumn column in columns)
                names.Add(column.Name);
            WriteRecord(names);
        }

        public void WriteRow(StageColumnCollection columns, StageRow row)
        {
            List<string> cells = new List<string>();
            foreach (DataColumn column in columns)
                cells.Add(row[column]);
            WriteRecord(cells);
        }

        public void Close(StageColumnCollection columns, bool commit = true)
        {
            if (_writer == null)
                return;

            if (commit && _instance.AppendExtraLine)
                _writer.WriteLine();
            _writer.Dispose();
            _writer = null;

            if (!commit)
            {
                File.Delete(_path);
                _logTarget?.WriteWarning("The output '" + _path + "' was not finished and has been removed", nameof(DelimitedFileTarget));
            }
        }

        private Encoding CreateEncoding()
        {
            if (_instance.UseSourceEncoding && _valueBag?[DelimitedBag.Encoding] is Encoding sourceEncoding)
                return sourceEncoding;

            return DelimitedBag.CodePage(_instance.Encoding, _instance.EncodingSpecific) ?? TextFileEncoding.CreateEncoding(_instance.Encoding, false);
        }

        private void WriteRecord(List<string> cells)
        {
            string cellLineEnd = LineEnd(_instance.CellSeperator);
            for (int index = 0; index < cells.Count; index++)
            {
                if (index > 0 && _tokens.FieldSeparate != '\0')
                    _writer.Write(_tokens.FieldSeparate);

                string cell = (cells[index] ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", cellLineEnd);
                _writer.Write(Encode(cell));
            }
            _writer.WriteLine();
        }

        private string Encode(string cell)
        {
            char open = _tokens.FieldOpen, close = _tokens.FieldClose, escape = _tokens.EscapeCharacter;
            bool surround = open != '\0' && (_instance.AlwaysSurround || NeedsSurround(cell));
            StringBuilder field = new StringBuilder(cell.Length + 2);
            if (surround)
                field.Append(open);

            foreach (char character in cell)
            {
                bool special = surround
                    ? character == close || (character == escape && escape != close)
                    : character == _tokens.FieldSeparate || character == escape || character == '\n' || character == '\r';
                if (special && escape != '\0')
                    field.Append(escape);
                field.Append(character);
            }

            if (surround)
                field.Append(close);
            return field.ToString();
        }

        private bool NeedsSurround(string cell)
        {
            foreach (char character in cell)
            {
                if (character == '\r' || character == '\n' || character == _tokens.FieldOpen || character == _tokens.FieldClose
                    || (character == _tokens.FieldSeparate && _tokens.FieldSeparate != '\0') || (character == _tokens.EscapeCharacter && _tokens.EscapeCharacter != '\0'))
                    return true;
            }
            return cell.Length > 0 && (char.IsWhiteSpace(cell[0]) || char.IsWhiteSpace(cell[cell.Length - 1]));
        }

        private static string LineEnd(LineBreak.Format format) => format == LineBreak.Format.CRLF ? "\r\n" : "\n";
    }
}
