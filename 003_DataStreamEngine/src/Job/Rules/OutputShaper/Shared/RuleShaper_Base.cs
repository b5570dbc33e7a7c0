using DataStream.Engine.Job.Constant;



namespace DataStream.Engine.Job.Rules.OutputShaper.Shared
{
    /// <summary>
    /// Base for every output-shaper rule. JobClass and ClassName are fixed by the type rather than
    /// stored. They carry XmlIgnore, so XML serialization neither writes nor reads them, and
    /// subclasses inherit both values unchanged.
    /// </summary>
    public abstract class RuleShaper_Base :
        JobRule_Base
    {
        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleShaper_Base"/> class.
        /// </summary>
        protected RuleShaper_Base()
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleShaper_Base"/> class.
        /// </summary>
        /// <param name="ruleCopy">The rule copy.</param>
        protected RuleShaper_Base(RuleShaper_Base ruleCopy) : 
            base(ruleCopy)
        { }
        #endregion


        #region JobRule_Base - Properties/Methods . . .
        /// <summary>
        /// Gets the <see cref="JobClass"/>.
        /// </summary>
        /// <value>The job class.</value>
        [System.Xml.Serialization.XmlIgnore]
        public override JobClass JobClass { get { return JobClass.OutputShaper; } }



        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <value>The name of the class.</value>
        [System.Xml.Serialization.XmlIgnore]
        public override string ClassName { get { return "Output Shaper"; } }
        #endregion
    }
}
