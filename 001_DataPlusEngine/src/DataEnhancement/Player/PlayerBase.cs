/*
 * Shared base for players that parse one fetched response and collect one text value per requested
 * output path. A subclass's Process calls CheckBuffer with the number of outputs, AppendValue for
 * each match, and MakeReturn to build the result array. The StringBuilder buffers are kept and
 * reused from row to row.
 */
using System;
using System.IO;
using System.Text;
using DataPlus.Engine.DataEnhancement.Contract;

namespace DataPlus.Engine.DataEnhancement.Player
{
    abstract class PlayerBase : IPlayer
    {
        private StringBuilder[] _rowBuffer;

        public abstract string ContentType { get; }
        public abstract Func<string, string> ContentEncoder { get; }

        public abstract void Initialise();
        public abstract void Finalise();


        public abstract string[] ExtractPaths(string url, TextReader streamSource);

        public abstract string[] Process(string url, TextReader streamSource, string[] outputPaths);

        public abstract string FormatResult(string result);

        /// <summary>
        /// Allocates new buffers only when the current array is missing or too short, and otherwise
        /// empties each existing one; the array can stay longer than requestLength.
        /// </summary>
        protected void CheckBuffer(int requestLength)
        {
            if (_rowBuffer is null || _rowBuffer.Length < requestLength)
            {
                _rowBuffer = new StringBuilder[requestLength];
                for (int i = 0; i < _rowBuffer.Length; i++)
                {
                    _rowBuffer[i] = new StringBuilder();
                }
            }
            else
            {
                for (int i = 0; i < _rowBuffer.Length; i++)
                {
                    _rowBuffer[i].Length = 0;
                }
            }
        }

        /// <summary>
        /// Skips null or empty values and joins repeated values for one output with a line break,
        /// so "a" then "b" gives "a", newline, "b".
        /// </summary>
        protected void AppendValue(int outputIndex, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;

            var buffer = _rowBuffer[outputIndex];
            if (buffer.Length > 0)
                buffer.AppendLine();

            buffer.Append(value);
        }

        /// <summary>
        /// Copies each buffer and empties it. Indexes past the buffer array get an empty string, so
        /// the result always has requestLength entries.
        /// </summary>
        protected string[] MakeReturn(int requestLength)
        {
            string[] result = new string[requestLength];
            int index = 0;

            while (index < _rowBuffer.Length && index < requestLength)
            {
                result[index] = _rowBuffer[index].ToString();
                _rowBuffer[index].Length = 0;
                index++;
            }
            for (; index < result.Length; index++)
            {
                result[index] = string.Empty;
            }
            return result;
        }

    }
}
