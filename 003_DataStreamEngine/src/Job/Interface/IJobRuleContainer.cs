/*
 * Ordered, index-based collection of job rule elements that is itself an element, with insert,
 * removal, lookup and move by offset.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	public interface IJobRuleContainer : IJobRuleElement
	{
		int Count { get; }
		IJobRuleElement this[int index] { get; }
		void RemoveAt(int index);
		void Insert(int index, IJobRuleElement ruleElement);
		int IndexOf(IJobRuleElement ruleElement);
		void MoveItem(int index, int offset);
	}
}
