/*
 * Walks the Parent chain of operation definition elements to find the root, the enclosing
 * container or a rule element, where a rule element is one whose parent is a container sitting
 * directly under the root. Each walk stops at the first root it meets, so the root itself and
 * anything above it are never returned.
 */
using DataPlus.Engine.Operation.Interface;

namespace DataPlus.Engine.Helper
{
    public static class ElementExtensions
    {
        public static IOperationDefinitionContainer GetContainer(this IOperationDefinitionElement ruleElement)
        {
            return ruleElement?.Parent as IOperationDefinitionContainer;
        }

        public static IOperationDefinitionElement GetElement(this IOperationDefinitionElement ruleElement)
        {
            IOperationDefinitionElement ruleWalk = ruleElement;

            // The walk starts at the element itself, so a rule element returns itself; reaching
            // the root or a null parent ends the walk with null.
            while (ruleWalk != null && !(ruleWalk is IOperationDefinitionRoot))
            {
                if (ruleWalk.IsRuleElement())
                {
                    return ruleWalk;
                }

                ruleWalk = ruleWalk.Parent;
            }

            return null;
        }


        public static IOperationDefinitionElement GetLastElement(this IOperationDefinitionElement ruleElement)
        {
            IOperationDefinitionElement ruleLast = null;
            IOperationDefinitionElement ruleWalk = ruleElement;

            // Same walk as GetElement, but keeps the match farthest from the start instead of
            // returning the nearest.
            while (ruleWalk != null && !(ruleWalk is IOperationDefinitionRoot))
            {
                if (ruleWalk.IsRuleElement())
                {
                    ruleLast = ruleWalk;
                }

                ruleWalk = ruleWalk.Parent;
            }

            return ruleLast;
        }

        public static IOperationDefinitionRoot GetRootElement(this IOperationDefinitionElement ruleElement)
        {
            IOperationDefinitionElement ruleWalk = ruleElement;

            while (ruleWalk != null && !(ruleWalk is IOperationDefinitionRoot))
            {
                ruleWalk = ruleWalk.Parent;
            }

            return ruleWalk as IOperationDefinitionRoot;
        }

        public static bool IsRuleElement(this IOperationDefinitionElement ruleElement)
        {
            return ruleElement?.Parent is IOperationDefinitionContainer ruleTestContainer && ruleTestContainer.Parent is IOperationDefinitionRoot;
        }
    }
}
