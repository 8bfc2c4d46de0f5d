/*
 * Reads user aliases from two import tables into an in-memory list grouped by identifier string,
 * then attaches each group to the matching user. DoWork reads both tables before creating
 * anything, so aliases for one identifier found in both tables end up in a single set for that
 * user. Each user is written in its own transaction. Read and write failures are reported through
 * WriteMessage and do not stop the remaining rows or users.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using ConverterObjectType = Lantevan.WinNcc.EventHandling.Common.ConverterObjectType;
using ConverterOperationType = Lantevan.WinNcc.EventHandling.Common.ConverterOperationType;

namespace Lantevan.WinNcc.DosNccConverter
{
    [TempExportConvertionDescription("AboutNicknamesUsers", "AboutNicknamesUsers")]
    internal class UserAliasConverter : BaseConverter
    {
        /// <summary>
        /// One entry per distinct identifier string, in order of first appearance across both
        /// tables; filled by the read phase and consumed by the create phase.
        /// </summary>
        private readonly List<UserAliasInfo> userAliasInfos = new List<UserAliasInfo>();
        private readonly UserAliasFactory userAliasFactory = new UserAliasFactory();

        public UserAliasConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache) : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            ReadUserAliasesFromDb("[Import].UserAlias");
            // For the same identifier, aliases from UserAlias come before those from Aboname
            // because this table is read second.
            ReadUserAliasesFromDb("[Import].Aboname");
            foreach (var userAliasInfo in userAliasInfos)
            {
                CreateUserAlias(userAliasInfo);
            }
        }

        /// <summary>
        /// Identifiers are matched with exact string equality. For example, rows (X,"a"), (X,"b")
        /// and (X,"a") yield one entry for X with aliases a and b.
        /// </summary>
        private void AddToAliasInfos(string innerNetworkIdentifierValue, string alias)
        {
            var userAlaisInfo = this.userAliasInfos.FirstOrDefault(x => x.InnerNetworkIdentifier == innerNetworkIdentifierValue);
            if (userAlaisInfo != null)
            {
                userAlaisInfo.AddAlias(alias);
            }
            else
            {
                var info = new UserAliasInfo { InnerNetworkIdentifier = innerNetworkIdentifierValue };
                info.AddAlias(alias);
                this.userAliasInfos.Add(info);
            }
        }

        private void CreateUserAlias(UserAliasInfo userAliasInfo)
        {
            // The early returns and the catch block leave the scope without Complete, so nothing
            // is committed for that user in those cases.
            using (var ts = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                var repository = RepositoryFactory.CreateWithoutEvents();
                try
                {
                    var innerNetworkIdentifier = GetInnerNetwokIdentifierFromString(userAliasInfo.InnerNetworkIdentifier);
                    var network = GetNetworkByObjectInnerNetwokIdentifier(userAliasInfo.InnerNetworkIdentifier);
                    // A missing network is reported as an error, while a missing user below is
                    // only a warning; both skip this entry.
                    if (network == null)
                    {
                        WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Error, ConverterObjectType.UserWithIdentifier, null, ConverterObjectType.Network, null, null, null, null));
                        return;
                    }

                    var user = this.GetNetworkObjectByNetworkAndIdentifier<User>(network.Id, innerNetworkIdentifier, repository);
                    if (user == null)
                    {
                        WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Warning, ConverterObjectType.User, MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(userAliasInfo.InnerNetworkIdentifier), userAliasInfo.InnerNetworkIdentifier), null, null, null));
                        return;
                    }

                    // The whole merged alias list for the identifier is passed in one call rather
                    // than alias by alias.
                    var aliases = userAliasFactory.Create(userAliasInfo.Aliases);
                    user.SetUserAliases(aliases, repository);
                    repository.Save();
                    ts.Complete();

                    // The proxies read alias.Id after Save and Complete, so they carry the values
                    // present once the save has run.
                    var aliasProxies =
                        aliases.Select(
                            alias =>
                                new ObjectEventProxy(alias.Name, alias.Id.ToString(), DomainModel.UserAlias)).
                            ToList();

                    var innerNetworkIdentifierProxy = new ObjectEventProxy(null, userAliasInfo.InnerNetworkIdentifier, DomainModel.NetworkObject);
                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Create, ConverterObjectType.UserAliases, null, ConverterObjectType.User, MessageBuilder.Quote(user.Name), innerNetworkIdentifierProxy,
                        aliasProxies, null));
                }
                catch (Exception ex)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Create, ConverterMessageType.Error, ConverterObjectType.UserAliases, null, ConverterObjectType.User, null, ex.Message, null, null));
                }
            }
        }

        /// <summary>
        /// Only rows with a non-empty Alias are read. The column ordinals are looked up once per
        /// table. An exception here stops the rest of this table, but rows already added stay in
        /// userAliasInfos and the other table is still read.
        /// </summary>
        private void ReadUserAliasesFromDb(string tableName)
        {
            using (var connection = OpenConnection())
            using (var cmd = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
            {
                cmd.CommandText = string.Format("SELECT * FROM {0} WHERE Alias <> ''", tableName);
                try
                {
                    using (var sqlDataReader = cmd.ExecuteReader())
                    {
                        var aliasPosition = sqlDataReader.GetOrdinal("Alias");
                        var identifierPosition = sqlDataReader.GetOrdinal("Id_Abn");
                        while (sqlDataReader.Read())
                        {
                            ReadRecordFromDosNcc(sqlDataReader, aliasPosition, identifierPosition);
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Parse, ConverterMessageType.Error,
                                                             ConverterObjectType.UserAliases, null,
                                                             ex.Message, null, null));
                    WinNccLogger.WriteError(ex, "Converter");
                }
            }
        }

        /// <summary>
        /// A failure on one row, such as a NULL column that GetString cannot read, is reported, and
        /// only that row is skipped.
        /// </summary>
        private void ReadRecordFromDosNcc(IDataRecord reader, int aliasColumnId, int innerNetworkIdentifierColumnId)
        {
            try
            {
                var innerNetworkIdentifierValue = reader.GetString(innerNetworkIdentifierColumnId);
                var alias = reader.GetString(aliasColumnId);
                AddToAliasInfos(innerNetworkIdentifierValue, alias);
            }
            catch (Exception ex)
            {
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Parse, ConverterMessageType.Error, ConverterObjectType.UserAliases, null,
                                                         ex.Message, null, null));
            }
        }

        /// <summary>
        /// Accumulates the distinct aliases for one identifier string; Aliases is created in the
        /// constructor, so it is never null.
        /// </summary>
        private sealed class UserAliasInfo
        {
            public UserAliasInfo()
            {
                Aliases = new List<string>();
            }

            public List<string> Aliases { get; private set; }
            public string InnerNetworkIdentifier { get; set; }

            public void AddAlias(string alias)
            {
                // Duplicates are dropped using the default case-sensitive string comparison, so
                // "Ann" and "ann" are both kept.
                if (!Aliases.Contains(alias))
                {
                    Aliases.Add(alias);
                }
            }
        }
    }
}
