/*
 * Streams a JSON response node by node and works only on string nodes, using their dotted path
 * from the node stack. Reading stops early once more than 10000 nodes, of any type, have been
 * read. That means at most 10001 reads, so very large documents are cut short. The player keeps no
 * parser state between calls, so Initialise and Finalise do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Helper;
using WelmeLio.Core.Text.Serialisation.JSON.Input;
using WelmeLio.Core.Text.Serialisation.JSON.Output;
using WelmeLio.Core.Text.Serialisation.JSON.Parser;

namespace DataPlus.Engine.DataEnhancement.Player
{
    class PlayerJSON : PlayerBase
    {
        public override string ContentType => "application/json"; // MIME 

        public override Func<string, string> ContentEncoder => FormatterHelper.EncodeJSONString;

        public override void Initialise()
        {
        }

        public override void Finalise()
        {
        }


        /// <summary>
        /// Returns each distinct, non-empty path that holds a string value; numbers, booleans and
        /// nulls are left out.
        /// </summary>
        public override string[] ExtractPaths(string url, TextReader streamSource)
        {
            HashSet<string> pathSet;
            JSONIterator iteratorJSON = new JSONIterator(streamSource);
            int iIterCount = 0;

            pathSet = new HashSet<string>();

            while (iteratorJSON.Read())
            {
                if (iteratorJSON.Node.Type == NodeType.STRING)
                {
                    string path = iteratorJSON.NodeStack.Path;
                    if (!string.IsNullOrEmpty(path))
                    {
                        pathSet.Add(path);
                    }
                }
                iIterCount++;
                if (iIterCount > 10000)
                    break;
            }
            return pathSet.ToArray();
        }

        /// <summary>
        /// Tests each string node against every output path with a wildcard match. One node can
        /// feed several outputs, and several matches for one output are joined by line breaks
        /// through AppendValue.
        /// </summary>
        public override string[] Process(string url, TextReader streamSource, string[] outputPaths)
        {
            JSONIterator iteratorJSON = new JSONIterator(streamSource);
            int iIterCount = 0;

            CheckBuffer(outputPaths.Length);
            while (iteratorJSON.Read())
            {
                if (iteratorJSON.Node.Type == NodeType.STRING)
                {
                    int j;
                    string path = iteratorJSON.NodeStack.Path;
                    for (j = 0; j < outputPaths.Length; j++)
                    {
                        if (path.IsWildcardMatch(outputPaths[j], true))
                        {
                            AppendValue(j, iteratorJSON.Node.Value);
                        }
                    }
                }
                iIterCount++;
                if (iIterCount > 10000)
                    break;
            }

            return MakeReturn(outputPaths.Length);
        }

        public override string FormatResult(string result)
        {
            return JSON.Format(result, null);
        }

    }
}
