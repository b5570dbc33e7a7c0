/*
 * Common base for output container rules. It fixes JobClass to OutputContainer and ClassName to
 * "Output Container", keeps both out of XML serialization, and passes the copy constructor on to
 * JobRule_Base.
 */
using System.Xml.Serialization;
using DataStream.Engine.Job.Constant;

namespace DataStream.Engine.Job.Rules.OutputContainer.Shared
{
    public abstract class RuleOutput_Base : JobRule_Base
    {
        #region Constructors and Destructor

        protected RuleOutput_Base()
        {
        }

        protected RuleOutput_Base(RuleOutput_Base ruleCopy)
        : base(ruleCopy)
        {

        }
        #endregion

        #region Base Overrides

        [XmlIgnore]
        public override JobClass JobClass => JobClass.OutputContainer;

        [XmlIgnore]
        public override string ClassName => "Output Container";

        #endregion
    }
}
