/*
 * Holds the connection settings for reading from a SQL Server database: server, database, and
 * either integrated security or a user name and password. Every setter refreshes executability on
 * change, because each value takes part in CanExecute. Clone copies all five settings through the
 * private copy constructor, and CreateProcessor hands the rule to ProcessorSource_SQLServer.
 */
using System;
using System.Xml.Serialization;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
    public class RuleSource_SQLServer : RuleSource_Base
    {
        private string _serverName;
        private string _dataBaseName;

        private bool _useIntegratedSecurity;
        private string _userName;
        private string _userPassword;

        public RuleSource_SQLServer()
        {
        }

        /// <summary>
        /// Reads nothing from defaultValues, so the rule starts with all settings unset.
        /// </summary>
        public RuleSource_SQLServer(IDefaultValues defaultValues)
            : this()
        {
        }

        private RuleSource_SQLServer(RuleSource_SQLServer ruleCopy)
            : base(ruleCopy)
        {
            _serverName = ruleCopy.ServerName;
            _dataBaseName = ruleCopy.DataBaseName;

            _useIntegratedSecurity = ruleCopy.UseIntegratedSecurity;
            _userName = ruleCopy.UserName;
            _userPassword = ruleCopy.UserPassword;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override string TypeName => "SQLServer Source Container";

        public string ServerName
        {
            get => _serverName;
            set
            {
                if (SetAndNotifyChanging(ref _serverName, value)) RefreshExecutable();
            }
        }

        public string DataBaseName
        {
            get => _dataBaseName;
            set
            {
                if (SetAndNotifyChanging(ref _dataBaseName, value)) RefreshExecutable();
            }
        }

        public bool UseIntegratedSecurity
        {
            get => _useIntegratedSecurity;
            set
            {
                if (SetAndNotifyChanging(ref _useIntegratedSecurity, value)) RefreshExecutable();
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                if (SetAndNotifyChanging(ref _userName, value)) RefreshExecutable();
            }
        }

        public string UserPassword
        {
            get => _userPassword;
            set
            {
                if (SetAndNotifyChanging(ref _userPassword, value)) RefreshExecutable();
            }
        }

        /// <summary>
        /// Does not consult the base class's CanExecute, so the result rests only on the fields
        /// checked below.
        /// </summary>
        public override bool CanExecute()
        {
            // This uses IsNullOrEmpty, so a server name made only of spaces still passes this
            // check.
            if (string.IsNullOrEmpty(_serverName) || string.IsNullOrEmpty(_dataBaseName)) return false;

            // Credentials are checked only without integrated security. For example, integrated
            // security on with no user name returns true, while integrated security off with a
            // user name but an empty password returns false.
            if (!_useIntegratedSecurity)
                if (string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_userPassword))
                    return false;

            return true;
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new RuleSource_SQLServer(this);
        }

        #endregion

        #region RuleSource_Base Members

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            // The job environment is not used.
            return new ProcessorSource_SQLServer(this);
        }

        #endregion
    }
}
