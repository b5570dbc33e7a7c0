/*
 * Navigates the parent chain of job rule elements. A job rule element here is a node whose parent
 * is a container whose own parent is a root. Every lookup walks upward from the given node and
 * stops at the first root or at a null parent.
 */
using DataStream.Engine.Job.Interface;

namespace DataStream.Engine.Job.Helper
{
    public static class ElementExtensions
    {
        public static IJobRuleContainer GetContainer(this IJobRuleElement ruleElement)
        {
            return ruleElement?.Parent as IJobRuleContainer;
        }
        /// <summary>
        /// Checks the starting node first, then its ancestors, and returns the nearest match; it
        /// gives null when the walk reaches a root or runs out of parents before finding one.
        /// </summary>
        public static IJobRuleElement GetElement(this IJobRuleElement ruleElement)
        {
            var parent = ruleElement;
            while ((parent != null) && (parent is not IJobRuleRoot))
            {
                if (parent.IsJobRuleElement())
                {
                    return parent;
                }
                parent = parent.Parent;
            }
            return null;
        }
        /// <summary>
        /// Unlike GetElement, this keeps walking after a match, so the match nearest the root wins.
        /// </summary>
        public static IJobRuleElement GetLastElement(this IJobRuleElement ruleElement)
        {
            // Search for the last element
            IJobRuleElement jobRuleElement = null;
            var parent = ruleElement;
            while ((parent != null) && (parent is not IJobRuleRoot))
            {
                if (parent.IsJobRuleElement())
                {
                    jobRuleElement = parent;
                }
                parent = parent.Parent;
            }
            return jobRuleElement;
        }
        /// <summary>
        /// Returns null when ruleElement is null or when the chain ends without reaching a root.
        /// </summary>
        public static IJobRuleRoot GetRootElement(this IJobRuleElement ruleElement)
        {
            var parent = ruleElement;
            while ((parent != null) && (parent is not IJobRuleRoot))
            {
                parent = parent.Parent;
            }
            return parent as IJobRuleRoot;
        }

        public static bool IsJobRuleElement(this IJobRuleElement ruleElement)
        {
            // Job Rules are children of the container object
            if (ruleElement?.Parent is IJobRuleContainer containerElement)
            {
                if (containerElement.Parent is IJobRuleRoot rootElement)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
