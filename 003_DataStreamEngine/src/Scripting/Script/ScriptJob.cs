/*
 * Exposes and overrides the configurable locations of job rules as name/value pairs keyed
 * "ExternalID.VariableName". ListVariables walks the rules from JobRules.AllRules and yields
 * current directory paths and SQL Server names for the rule types it recognises. ApplyVariables
 * takes such pairs back, splits each key into an ID and a variable name, finds the first rule with
 * that ID and lets ApplyVariable write the value onto it. Keys that do not split, unknown IDs and
 * unsupported names are skipped and not counted, so the returned count is the number of
 * assignments that took effect.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using DataStream.Engine.Job;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using System.Linq;
using DataStream.Engine.Job.Rules;

namespace DataStream.Engine.Scripting.Script
{
    public static class ScriptJob
    {
        /// <summary>
        /// Lazily flattens the pairs of every rule; a rule type with no recognised variables
        /// contributes nothing.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> ListVariables(JobRules jobRules)
        {
            foreach(JobRule_Base jobRule in jobRules.AllRules())
            {
                foreach(KeyValuePair<string ,string> variablePair in ListVariables(jobRule))
                    yield return variablePair;
            }
        }
        /// <summary>
        /// The type checks are independent ifs rather than else-ifs, so a rule matching several of
        /// these types would yield the pairs of each.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> ListVariables(IJobRule jobRule)
        {
            if(jobRule is RuleSource_Directory sourceDirectory)
                yield return new KeyValuePair<string, string>(jobRule.ExternalID + ".SourceLocation", sourceDirectory.DirectoryPath);

            if(jobRule is RuleOutput_Directory outputDirectory)
                yield return new KeyValuePair<string, string>(jobRule.ExternalID + ".OutputLocation", outputDirectory.DirectoryPath);

            if(jobRule is RuleOutput_SQLServer outputSQLServer)
            {
                yield return new KeyValuePair<string, string>(jobRule.ExternalID + ".ServerName", outputSQLServer.ServerName);
                yield return new KeyValuePair<string, string>(jobRule.ExternalID + ".DatabaseName", outputSQLServer.DataBaseName);
            }
        }

        public static int ApplyVariables(JobRules jobRules, IEnumerable<KeyValuePair<string, string>> enumVariables)
        {
            int iChanged = 0;
            // The ID part stops at the first dot because dots are not in its character class, so
            // "Out1.OutputLocation" gives ID "Out1" and name "OutputLocation", while "A.B.C" gives
            // ID "A" and name "B.C".
            Regex regExSplitter = new Regex(@"(?<id>[\w\d_-]+)\.(?<var>.*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            foreach (KeyValuePair<string, string> keyValue in enumVariables)
            {
                var match = regExSplitter.Match(keyValue.Key);

                // Keys with no dot, such as a bare "ServerName", fail to match and are silently
                // ignored.
                if (match.Success == true)
                {
                    string strExternalID = match.Groups["id"].Value;
                    string strVariableName = match.Groups["var"].Value;

                    // FirstOrDefault yields null when no rule's ExternalID equals the parsed ID,
                    // and ApplyVariable then returns false so nothing is counted; with duplicate
                    // IDs only the first rule is changed. AllRules is enumerated again for every
                    // pair.
                    if (ApplyVariable(jobRules.AllRules().FirstOrDefault((rule) => rule.ExternalID == strExternalID), strVariableName, keyValue.Value) == true)
                        iChanged++;
                }
            }

            return iChanged;
        }


        /// <summary>
        /// Apply a variable to a rule as 'overide'.
        /// </summary>
        /// <param name="jobRule">Rule to process</param>
        /// <param name="variableName">The name the rule will look for.</param>
        /// <param name="variableValue">The value that will be applied to the rule.</param>
        public static bool ApplyVariable(IJobRule jobRule, string variableName, string variableValue)
        {
            // A null rule is what ApplyVariables passes for an unmatched ID, and it counts as no
            // change.
            if (jobRule == null)
                return false;

            // Source directories accept only "SourceLocation"; any other name falls through the
            // remaining checks to false.
            if (jobRule is RuleSource_Directory sourceDirectory && variableName == "SourceLocation")
            {
                sourceDirectory.DirectoryPath = variableValue;
                return true;
            }

            // HTTP request sources have nothing that can be overridden here.
            if (jobRule is RuleSource_HTTPRequest)
                return false;

            if (jobRule is RuleOutput_Directory outputDirectory)
            {
                if (variableName == "OutputLocation")
                {
                    outputDirectory.DirectoryPath = variableValue;
                    return true;
                }

                return false;
            }

            if (jobRule is RuleOutput_SQLServer outputSQLServer)
            {
                // Names are compared exactly; the key "DatabaseName" maps to the DataBaseName
                // property, the same spelling ListVariables emits.
                switch (variableName)
                {
                    case "ServerName":
                        outputSQLServer.ServerName = variableValue;
                        return true;

                    case "DatabaseName":
                        outputSQLServer.DataBaseName = variableValue;
                        return true;

                    default:
                        return false;

                }
            }

            return false;
        }
    }

}
