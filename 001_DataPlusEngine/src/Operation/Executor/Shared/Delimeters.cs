/*
 * Holds the four delimiter characters of a text file definition, copied from a DelimitersRule at
 * construction, and converts them into a DelimeterSet. Subclasses add the options that apply only
 * to a source or only to an output.
 */
using WelmeLio.Core.TextTable.Shared;
using DataPlus.Engine.Operation.Definition.Shared;

namespace DataPlus.Engine.Operation.Executor.Shared
{
    public abstract class Delimeters
    {
        private char _fieldOpen;
        private char _fieldClose;
        private char _fieldSeparate;
        private char _escapeCharacter;

        internal Delimeters(DelimitersRule delimetersCopy)
        {
            _fieldOpen = delimetersCopy.FieldOpenChar;
            _fieldClose = delimetersCopy.FieldCloseChar;
            _fieldSeparate = delimetersCopy.FieldSeparateChar;
            _escapeCharacter = delimetersCopy.EscapeCharacterChar;
        }
        
        public char FieldOpen => _fieldOpen;
        public char FieldClose => _fieldClose;
        public char FieldSeparate => _fieldSeparate;
        public char EscapeCharacterChar => _escapeCharacter;

        /// <summary>
        /// Each call builds a new DelimeterSet from the stored characters, so changing the returned
        /// set does not change this object.
        /// </summary>
        public DelimeterSet ToTokenSet()
        {
            return new DelimeterSet
            {
                FieldOpen = _fieldOpen,
                FieldClose = _fieldClose,
                FieldSeparate = _fieldSeparate,
                EscapeCharacter = _escapeCharacter
            };
        }
        
    }
}
