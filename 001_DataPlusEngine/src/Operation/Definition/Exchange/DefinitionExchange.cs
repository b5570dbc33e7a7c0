/*
 * Holds the settings of an exchange operation: a source file name with its delimiter rule, an
 * output file name with its delimiter rule, and a list of output columns. Changing the source file
 * name empties the column list. CanExecute passes only when columns exist, the two names are
 * non-empty and differ ignoring case, and the source file exists. Clone and CreateOperation build
 * a deep copy and an executor from this definition.
 */
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Engine.Operation.Executor.Exchange;
using DataPlus.Engine.Operation.Executor.Shared;
using DataPlus.Engine.Operation.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DataPlus.Engine.Operation.Definition.Exchange
{
    public class DefinitionExchange : OperationElement_Base
    {
        #region Fields

        /// <summary>
        /// The rule objects and the column list are created once with this definition as their
        /// owner, so their change notifications reach it.
        /// </summary>
        private readonly DelimitersRuleSource _delimitersSourceSource;
        private readonly DelimitersRuleOutput _delimitersOutput;
        private readonly ColumnRefCollection _columnsOutput;

        /// <summary>
        /// Never null: both setters turn null into an empty string.
        /// </summary>
        private string _fileNameSource = string.Empty;
        private string _fileNameOutput = string.Empty;

        #endregion

        #region Construction

        public DefinitionExchange(IOperationDefinitionElement ruleElement)
            : base(ruleElement)
        {
            _delimitersSourceSource = new DelimitersRuleSource(this);
            _delimitersOutput = new DelimitersRuleOutput(this);
            _columnsOutput = new ColumnRefCollection(this);
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copy constructor: the rules and columns are rebuilt with the new instance as owner
        /// instead of being shared, while the base copy keeps the same parent.
        /// </summary>
        internal DefinitionExchange(DefinitionExchange ruleCopy)
            : base(ruleCopy)
        {
            _fileNameSource = ruleCopy._fileNameSource;
            _delimitersSourceSource = new DelimitersRuleSource(this, ruleCopy._delimitersSourceSource);
            _fileNameOutput = ruleCopy._fileNameOutput;
            _delimitersOutput = new DelimitersRuleOutput(this, ruleCopy._delimitersOutput);
            _columnsOutput = new ColumnRefCollection(this, ruleCopy._columnsOutput);
        }

        #endregion

        #region Properties

        public string FileNameSource
        {
            get { return _fileNameSource; }
            set
            {
                // Turning null into empty lets CanExecute's empty-name check cover both cases.
                value = string.IsNullOrEmpty(value) ? string.Empty : value;
                // The columns are cleared only when the setter reports a real change, so setting
                // the same name again keeps them.
                if (SetAndNotifyChanging(ref _fileNameSource, value, nameof(FileNameSource), NotifyBeforeChange, NotifyAfterChange))
                    _columnsOutput.Clear();
            }
        }

        public DelimitersRuleSource DelimitersSourceSource => _delimitersSourceSource;

        /// <summary>
        /// Gets or sets the location to write the output file.
        /// </summary>
        public string FileNameOutput
        {
            get { return _fileNameOutput; }
            set
            {
                value = string.IsNullOrEmpty(value) ? string.Empty : value;
                SetAndNotifyChanging(ref _fileNameOutput, value, nameof(FileNameOutput), NotifyBeforeChange, NotifyAfterChange);
            }
        }

        public DelimitersRuleOutput DelimetersOutput => _delimitersOutput;

        /// <summary>
        /// Not written by XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public ColumnRefCollection ColumnsOutput => _columnsOutput;

        #endregion

        #region OperationElement_Base Members

        public override bool CanExecute()
        {
            if (_columnsOutput.Count == 0)
                return false;

            // The set is case-insensitive, so "Data.csv" and "data.CSV" collapse into one entry
            // and Count is 1, which fails. An empty name also fails.
            HashSet<string> setNames = new HashSet<string>(new string[] { _fileNameSource, _fileNameOutput }, StringComparer.CurrentCultureIgnoreCase);
            if ((setNames.Count != 2) || (setNames.Contains(string.Empty)))
                return false;

            // The file-system check runs last, after the cheaper in-memory checks.
            return File.Exists(_fileNameSource);
        }

        public override object Clone()
        {
            return new DefinitionExchange(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call returns a new executor bound to the given context and to this definition.
        /// </summary>
        public ExecutorExchange CreateOperation(OperationContext operationContext)
        {
            return new ExecutorExchange(operationContext, this);
        }

        #endregion
    }
}
