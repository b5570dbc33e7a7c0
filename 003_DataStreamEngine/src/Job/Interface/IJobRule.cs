/*
 * A cloneable job rule element carrying its JobClass, Guid, external ID and name.
 */
using DataStream.Engine.Job.Constant;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	public interface IJobRule : IJobRuleElement, ICloneable
	{
		JobClass JobClass { get; }
		Guid ID { get; }
		string ExternalID { get; }
		string Name { get; }
	}
}
