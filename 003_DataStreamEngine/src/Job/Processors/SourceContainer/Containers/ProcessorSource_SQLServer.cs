/*
 * Lists the tables and views of one SQL Server database and offers each to a source profile,
 * yielding a descriptor for every one it accepts. The connection uses integrated security or the
 * stored user name with the decrypted password. It stays open while the caller enumerates and is
 * disposed in a finally block. One container descriptor built per call is shared by all results.
 */
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using WelmeLio.Core.Data.Persistance.CRM.Extensions;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Encrypt;
using RD_FactorySQL =  WelmeLio.Core.Data.FactorySql;
using System.Collections.Generic;

namespace DataStream.Engine.Job.Processors.SourceContainer.Containers
{
    public class ProcessorSource_SQLServer : ProcessorSource_Base
    {
        #region Fields
        private readonly string _serverName;
        private readonly string _dataBaseName;
        private readonly bool _useIntegratedSecurity;
        private readonly string _userName;
        private readonly string _userPassword;
        #endregion

        public ProcessorSource_SQLServer(RuleSource_SQLServer ruleCopy) : base(ruleCopy)
        {
            _serverName = ruleCopy.ServerName;
            _dataBaseName = ruleCopy.DataBaseName;
            _useIntegratedSecurity = ruleCopy.UseIntegratedSecurity;
            _userName = ruleCopy.UserName;
            _userPassword = ruleCopy.UserPassword;
        }

        public string ServerName => _serverName;
        public string DataBaseName => _dataBaseName;
        public bool UseIntegratedSecurity => _useIntegratedSecurity;
        public string UserName => _userName;
        public string UserPassword => _userPassword;

        public override IEnumerable<ISourceDescriptor> ResolveSources(ProcessorContext processorContext, ISourceProfile processorProfile)
        {
            // Declared outside the try so finally can reach it. It stays null if opening throws,
            // and finally then has nothing to dispose.
            RD_FactorySQL.SqlScopeConnection scopeConnection = null;
            try
            {
                if (_useIntegratedSecurity)
                {
                    scopeConnection = RD_FactorySQL.SqlScopeConnection.OpenDataBase(_serverName, _dataBaseName);
                }
                else
                {
                    // The stored password goes through PasswordHelper.DecryptString only here, at
                    // the moment the connection is opened.
                    scopeConnection = RD_FactorySQL.SqlScopeConnection.OpenDataBase(_serverName, _dataBaseName,
               _userName, PasswordHelper.DecryptString(_userPassword));
                }

                // Built only after the connection opens, so a failed open yields no descriptors.
                ISourceContainerDescriptor containerDescriptor = CreateDescriptor(processorContext);

                foreach (var tableModel in scopeConnection.ListTables())
                {
                    // Any storage type other than Table is treated as a view.
                    SourceType fileType = tableModel.Type == TableReference.StorageType.Table
                                        ? SourceType.Table : SourceType.View;
                    // Location joins the storage type and schema, so a table in schema dbo gives
                    // Table/dbo.
                    string strLocation = string.Format("{0}/{1}", tableModel.Type, tableModel.Schema);

                    // Matching uses the bare table name, without the schema.
                    if (processorProfile.IsMatch(tableModel.Name, fileType))
                    {
                        var descriptor = processorProfile
                            .CreateDescriptor(processorContext, containerDescriptor, strLocation, tableModel.Name);
                        if (descriptor != null)
                            yield return descriptor;
                    }
                }
            }
            finally
            {
                // Because this is an iterator, finally runs when enumeration completes, when it
                // throws, or when the caller disposes the enumerator early, as leaving a foreach
                // does.
                if (scopeConnection != null)
                {
                    scopeConnection.Dispose();
                    scopeConnection = null;
                }
            }
        }

        /// <summary>
        /// The descriptor carries the password in the same stored form that ResolveSources passes
        /// to DecryptString.
        /// </summary>
        public override ISourceContainerDescriptor CreateDescriptor(ProcessorContext processorContext)
        {
            return new SQLServerSourceContainer()
            {
                ContainerID = ID,
                ServerName = _serverName,
                DataBaseName = _dataBaseName,
                UseIntegratedSecurity = _useIntegratedSecurity,
                UserName = _userName,
                UserPassword = _userPassword
            };
        }
    }
}
