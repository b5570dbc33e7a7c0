/*
 * Describes a SQL Server output target by server name, database name, authentication mode and
 * credentials. Every setter goes through SetAndNotifyChanging with NotifyBeforeChange and calls
 * RefreshExecutable only when the value changed, so the rule's runnable state is re-evaluated.
 * CanExecute needs only a non-blank server name and database name; user name and password are not
 * checked, whatever UseIntegratedSecurity holds. Clone copies every field, credentials included,
 * into a new rule, and CreateProcessor passes this rule to ProcessorOutput_SQLServer.
 */
using System.Xml.Serialization;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using WelmeLio.Core.Common;
using DataStream.Engine.Job.Processors.OutputContainer.Containers;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    public class RuleOutput_SQLServer : RuleOutput_Base
    {
        #region Private Fields

        /// <summary>
        /// These fields have no initializers, so the strings start null and UseIntegratedSecurity
        /// starts false; a new rule fails CanExecute until server and database are set.
        /// </summary>
        private string _serverName;
        private string _dataBaseName;

        private bool _useIntegratedSecurity;

        private string _userName;
        private string _userPassword;

        #endregion

        #region Constructors and Destructor

        public RuleOutput_SQLServer()
        {
        }

        public RuleOutput_SQLServer(IDefaultValues defaultValues) : this()
        {
        }

        /// <summary>
        /// Reads the other rule's fields directly, so no change notifications fire during the copy.
        /// </summary>
        private RuleOutput_SQLServer(RuleOutput_SQLServer ruleCopy)
        : base(ruleCopy)
        {
            _serverName = ruleCopy._serverName;
            _dataBaseName = ruleCopy._dataBaseName;

            _useIntegratedSecurity = ruleCopy._useIntegratedSecurity;
            _userName = ruleCopy._userName;
            _userPassword = ruleCopy._userPassword;
        }

        #endregion

        #region Base Overrides

        [XmlIgnore]
        public override string TypeName => "SQL Server Output Container";

        #endregion

        #region Public Properties

        public string ServerName
        {
            get => _serverName;
            set
            {
                if ( SetAndNotifyChanging( ref _serverName, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public string DataBaseName
        {
            get => _dataBaseName;
            set
            {
                if ( SetAndNotifyChanging( ref _dataBaseName, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public bool UseIntegratedSecurity
        {
            get => _useIntegratedSecurity;
            set
            {
                if ( SetAndNotifyChanging( ref _useIntegratedSecurity, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                if ( SetAndNotifyChanging( ref _userName, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public string UserPassword
        {
            get => _userPassword;
            set
            {
                if ( SetAndNotifyChanging( ref _userPassword, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        #endregion

        #region Public Members

        public override bool CanExecute()
        {
            // IsNullOrWhiteSpace rejects null, empty and blank names alike, so a server name of
            // two spaces fails.
            return !string.IsNullOrWhiteSpace( _serverName ) && !string.IsNullOrWhiteSpace( _dataBaseName );
        }

        public override object Clone()
        {
            return new RuleOutput_SQLServer( this );
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorOutput_SQLServer( this );
        }

        #endregion
        
    }
    
}
