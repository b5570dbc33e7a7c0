/*
 * Builds and checks external IDs for job rules. Strings are stripped down to word characters,
 * digits, underscores and hyphens. Uniqueness is tested by scanning all rules under the root with
 * an ordinal, case-sensitive comparison.
 */
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using System;
using System.Text.RegularExpressions;

namespace DataStream.Engine.Job.Helper
{
    public static class ExternalIDHelper
    {
        public const string CHARS_ALLOWED = @"\w\d_-";
        /// <summary>
        /// The negated class matches any single character outside the allowed set, so Replace
        /// removes it: "Order #1.csv" becomes "Order1csv", and MakeID turns that into "ORDER1CSV".
        /// A null source throws from Regex.Replace.
        /// </summary>
        private static readonly Regex s_reClean = new Regex(@"[^" + CHARS_ALLOWED + @"]");

        public static string CleanID(string strSource)
        {
            strSource = s_reClean.Replace(strSource, string.Empty);
            return strSource;
        }
        public static string MakeID(string strSource)
        {
            strSource = s_reClean.Replace(strSource, string.Empty).ToUpper();
            return strSource;
        }
        public static string FindNextID(this IJobRuleRoot jobRuleRoot, IJobRuleElement callingRule, string externalID)
        {
            externalID = CleanID(externalID);

            string strNextID;
            int nextIndex = 2;

            strNextID = externalID;
            // Tries the cleaned ID first, then appends a counter starting at 02: if "Sales" is
            // taken it tries "Sales-02", then "Sales-03". With a null root or a null calling rule,
            // IsIDUsed is false, so the cleaned ID comes back as is.
            while (jobRuleRoot.IsIDUsed(callingRule, strNextID))
            {
                strNextID = $"{externalID}-{nextIndex++:00}";
            }
            return strNextID;
        }
        public static bool IsIDUsed(this IJobRuleRoot jobRuleRoot, IJobRuleElement callingRule, string externalID)
        {

            if (jobRuleRoot == null)
            {
                return false;
            }
            if (callingRule == null)
            {
                return false;
            }

            foreach (var ruleElement in jobRuleRoot.AllRules())
            {
                // exclude callingRule
                if ((ruleElement != callingRule) && ruleElement.HasExternalID() && string.Equals(ruleElement.ExternalID, externalID, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        public static JobRule_Base FindIDRule(this IJobRuleRoot jobRuleRoot, string externalID)
        {

            if (jobRuleRoot == null)
            {
                return null;
            }

            foreach (var ruleElement in jobRuleRoot.AllRules())
            {
                if (string.Equals(ruleElement.ExternalID, externalID, StringComparison.Ordinal))
                {
                    return ruleElement;
                }
            }

            return null;
        }
    }
}
