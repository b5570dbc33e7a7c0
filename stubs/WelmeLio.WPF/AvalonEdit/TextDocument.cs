// Stand-in for the ICSharpCode.AvalonEdit library, which is not served here: only the members this project calls.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// An editable text: every change (replacing a span of it) raises Changed, with where and how much, then
    /// TextChanged.
    /// </summary>
    public class TextDocument
    {
        private readonly UndoStack _undoStack = new UndoStack();
        private string _text = string.Empty;

        public event EventHandler<DocumentChangeEventArgs> Changed;

        public event EventHandler TextChanged;

        public string Text
        {
            get { return _text; }
            set { Replace(0, _text.Length, value); }
        }

        /// <summary>
        /// how many changes the editors showing the document keep to undo
        /// </summary>
        public UndoStack UndoStack => _undoStack;

        public void Insert(int offset, string text)
        {
            Replace(offset, 0, text);
        }

        /// <summary>
        /// replaces the length characters at offset with the text
        /// </summary>
        public void Replace(int offset, int length, string text)
        {
            text = text ?? string.Empty;
            if (length == 0 && text.Length == 0)
            {
                return;
            }

            _text = _text.Substring(0, offset) + text + _text.Substring(offset + length);
            Changed?.Invoke(this, new DocumentChangeEventArgs(offset, length, text.Length));
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A change of a document: at Offset, RemovalLength characters became InsertionLength characters.
    /// </summary>
    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, int removalLength, int insertionLength)
        {
            Offset = offset;
            RemovalLength = removalLength;
            InsertionLength = insertionLength;
        }

        public int Offset { get; }

        public int RemovalLength { get; }

        public int InsertionLength { get; }
    }

    /// <summary>
    /// The undo settings of a document: SizeLimit is how many changes can be undone (0: none).
    /// </summary>
    public class UndoStack
    {
        public int SizeLimit { get; set; } = int.MaxValue;
    }
}
