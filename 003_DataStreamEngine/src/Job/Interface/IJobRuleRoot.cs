/*
 * Root of the job rule tree. It holds the file path, exposes paired EnterUndoBatch and
 * ExitUndoBatch calls, and enumerates all rules. It receives value-changing and container-change
 * notifications from elements, and resolves source containers, output containers and loggers by
 * Guid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	public interface IJobRuleRoot : IJobRuleElement
	{
		string FilePath { get; }

		bool EnterUndoBatch();
		bool ExitUndoBatch();

		IEnumerable<Rules.JobRule_Base> AllRules();

		void OnValueChanging(IJobRuleElement sender, string propertyName, object value);
		void OnContainerChange(IJobRuleContainer sender, WelmeLio.Core.Collections.Events.CollectionChangeAction changeAction, int intPosition);
		void OnContainerChange(IJobRuleContainer sender, WelmeLio.Core.Collections.Events.CollectionChangeAction changeAction, int intPosition, int intOtherIndex);

		IJobRuleElement ResolveSourceContainer(Guid containerId);
		IJobRuleElement ResolveOutputContainer(Guid containerId);
		IJobRuleElement ResolveOutputLogger(Guid? loggerId);
	}
}
