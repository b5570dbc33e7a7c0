// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataApp.Shared.Engine.DataClean
{
    /// <summary>
    /// A cleaner document: its identity and cleaning steps, saved as JSON. It has changed when it differs
    /// from what was last loaded or saved. (No cleaning engine: nothing in the project applies a cleaner.)
    /// </summary>
    public class DataCleanRules
    {
        private string _savedState;

        private DataCleanRules()
        {
            ID = Guid.NewGuid();
        }

        public Guid ID { get; private set; }

        public List<string> Steps { get; } = new List<string>();

        public bool HasChanged()
        {
            return !string.Equals(_savedState, Encode(this), StringComparison.Ordinal);
        }

        public static DataCleanRules CreateNew(bool enableUndo)
        {
            DataCleanRules rules = new DataCleanRules();
            rules._savedState = Encode(rules);
            return rules;
        }

        /// <summary>
        /// the cleaner in the text, null when the text is not one
        /// </summary>
        public static DataCleanRules FromString(string text)
        {
            try
            {
                DataCleanRules rules;
                using (TextReader reader = new StringReader(text ?? string.Empty))
                    rules = JSON.DecodeFrom<DataCleanRules>(reader);
                if (rules != null)
                    rules._savedState = Encode(rules);
                return rules;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string ToString(DataCleanRules rules, bool resetChanges)
        {
            string text = Encode(rules);
            if (resetChanges)
                rules._savedState = text;
            return text;
        }

        public static DataCleanRules FromFile(string fileName)
        {
            return FromString(File.ReadAllText(fileName, Encoding.UTF8));
        }

        public static void ToFile(string fileName, DataCleanRules rules, bool resetChanges)
        {
            File.WriteAllText(fileName, ToString(rules, resetChanges), Encoding.UTF8);
        }

        private static string Encode(DataCleanRules rules)
        {
            StringBuilder builder = new StringBuilder();
            using (TextWriter writer = new StringWriter(builder))
                JSON.EncodeTo(rules, writer);
            return builder.ToString();
        }
    }
}

namespace DataApp.Shared.Engine.DataClean.Macro
{
    public static class CleanerCreation
    {
        /// <summary>
        /// gives a new cleaner its default steps
        /// </summary>
        public static void InitialiseNew(DataCleanRules rules)
        {
            rules.Steps.Add("Trim White Space");
            rules.Steps.Add("Remove Empty Rows");
        }
    }
}
