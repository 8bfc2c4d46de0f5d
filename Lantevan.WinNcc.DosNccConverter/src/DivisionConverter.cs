using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Конвертер подразделений: ТК, на которых в списке пользователей ДОС зарегистрировано больше одного
    /// пользователя (группы пользователей), становятся подразделениями с тем же идентификатором ТК,
    /// а их пользователи регистрируются в подразделении.
    /// </summary>
    [TempExportConvertionDescription("AboutDivisions", "AboutDivisions")]
    internal class DivisionConverter : BaseConverter
    {
        public DivisionConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            foreach (var divisionInfo in ReadDataFromDb())
            {
                MakeDivision(divisionInfo);
            }

            // Runs only after the loop, because division ids are recorded as converted only inside
            // MakeDivision, after its transaction completes.
            DeleteSkipped<Division>(ConverterObjectType.Division);
        }

        /// <summary>
        /// Читает группы пользователей из [Import].UserList; имя группы берется из [Import].UserName.
        /// </summary>
        private List<DivisionInfo> ReadDataFromDb()
        {
            // A group qualifies only with more than one distinct user: rows (G,X),(G,X) do not
            // qualify, while (G,X),(G,Y) do. The name comes from any one UserName row of the
            // group, or is null if there is none.
            const string cmd = @"
select ul.Id_UG, ul.Id_Abn, ul.[Open], (select top 1 un.Name_UG from [Import].UserName as un where un.Id_UG = ul.Id_UG) as Name_UG
from [Import].UserList as ul
where ul.Id_UG in (select Id_UG from (select distinct Id_UG, Id_Abn from [Import].UserList) as AbnUG group by Id_UG having count(*) > 1)
order by ul.Id_UG";
            // Keyed by group id, so the rows of one group merge into one entry whatever their
            // order.
            var divisions = new Dictionary<string, DivisionInfo>();
            using (var connection = OpenConnection())
            using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
            {
                command.CommandText = cmd;
                // A failed read is reported, not rethrown, so the groups read before the failure
                // are still returned and converted.
                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        int idOrdinal = reader.GetOrdinal("Id_UG"), userOrdinal = reader.GetOrdinal("Id_Abn"), openOrdinal = reader.GetOrdinal("Open"), nameOrdinal = reader.GetOrdinal("Name_UG");
                        while (reader.Read())
                        {
                            var id = reader.GetString(idOrdinal);
                            DivisionInfo divisionInfo;
                            if (!divisions.TryGetValue(id, out divisionInfo))
                            {
                                // Id and name are taken from the first row of a group only; later
                                // rows only add users.
                                divisionInfo = new DivisionInfo { CollectiveTypeId = id, Name = reader.IsDBNull(nameOrdinal) ? null : reader.GetString(nameOrdinal).Trim() };
                                divisions.Add(id, divisionInfo);
                            }

                            // Пользователь с несколькими узлами регистрируется в подразделении один раз; открыт, если открыт хотя бы на одном.
                            var userId = reader.GetString(userOrdinal);
                            // A NULL Open value counts as closed.
                            bool isOpen = !reader.IsDBNull(openOrdinal) && DosNccFieldParser.ConvertToBoolean(reader.GetString(openOrdinal));
                            bool wasOpen;
                            // Example: rows for user X with Open 0 then 1 give X = true, and 1
                            // then 0 also gives true.
                            divisionInfo.Users[userId] = divisionInfo.Users.TryGetValue(userId, out wasOpen) ? wasOpen || isOpen : isOpen;
                        }
                    }
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Converter");
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.DosNccFetch, ConverterMessageType.Error, ConverterObjectType.Divisions, null, ex.Message));
                }
            }

            return new List<DivisionInfo>(divisions.Values);
        }

        private void MakeDivision(DivisionInfo divisionInfo)
        {
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    var network = GetNetworkByObjectInnerNetwokIdentifier(divisionInfo.CollectiveTypeId);
                    // Throws when the network is unknown; the catch below reports it and this
                    // division is skipped.
                    ThrowIfNetworkIsNull(network, divisionInfo.CollectiveTypeId);
                    var collectiveTypeIdentifier = GetInnerNetwokIdentifierFromString(divisionInfo.CollectiveTypeId);
                    // With no name in the DOS data, a name is built from the group id.
                    var dosName = divisionInfo.Name ?? string.Format(Resources.DivisionNamePrefix, divisionInfo.CollectiveTypeId);
                    var name = dosName.ConvertObjectNameFromDosToWinNcc(network.Number, LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber)
                        .CreateValidNameForDivision(network.Number);

                    // Attached to this repository so the division loaded or created below can
                    // reference it in the same session.
                    repository.Attach(network);
                    // An existing division with this id is renamed instead of duplicated, so a
                    // repeated run updates it.
                    var division = GetNetworkObjectByCollectiveTypeIdentifier<Division>(network.Id, collectiveTypeIdentifier, repository);
                    if (division == null)
                    {
                        division = CreateRepositoryDependentObject<DivisionFactory>(repository).Create(name, network, collectiveTypeIdentifier);
                    }
                    else
                    {
                        division.SetName(name, repository);
                    }

                    // Takes dosName, not name, so a change made by the conversion above can be
                    // detected.
                    division.SetDescriptionIfNameWasChangedDuringConvertion(dosName);
                    // Saved before the registrations inside the same transaction, so a later
                    // failure also rolls back the division.
                    repository.Save();

                    var registrationFactory = CreateRepositoryDependentObject<UserDivisionRegistrationFactory>(repository);
                    foreach (var userInfo in divisionInfo.Users)
                    {
                        // В подразделении регистрируются только пользователи его сети.
                        if (DosNccFieldParser.GetNetworkNumberByInnerNetworkId(userInfo.Key) != network.Number)
                        {
                            continue;
                        }

                        var user = GetNetworkObjectByNetworkAndIdentifier<User>(network.Id, GetInnerNetwokIdentifierFromString(userInfo.Key), repository);
                        // A user missing from the network only produces a warning; the division
                        // and the other registrations still go ahead.
                        if (user == null)
                        {
                            WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Warning, ConverterObjectType.User,
                                MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(userInfo.Key), userInfo.Key)));
                            continue;
                        }

                        // The flag passed is the merged open state built in ReadDataFromDb.
                        registrationFactory.Create(user, division, userInfo.Value);
                    }

                    repository.Save();
                    AddConvertedNetworkObjectId(division.Id);
                    AddConvertedNetworkId(network.Id);
                    // The name registry and the cache below are updated only after Complete, so a
                    // division that fails earlier leaves no entry in them.
                    scope.Complete();

                    ObjectNameConvertor.PushUserOrDivisionName(name, network.Number);
                    LocalCache.PutObjectNameToCacheByCollectiveIdentifier(divisionInfo.CollectiveTypeId, name);
                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Create, ConverterObjectType.Division, MessageBuilder.Quote(name),
                        new ObjectEventProxy(name, divisionInfo.CollectiveTypeId, DomainModel.Division), null, divisionInfo.CollectiveTypeId));
                }
                catch (Exception ex)
                {
                    // A failure for one division is logged and reported, and DoWork goes on with
                    // the next one.
                    WinNccLogger.WriteError(ex, "Converter");
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Create, ConverterMessageType.Error, ConverterObjectType.Division,
                        MessageBuilder.ObjectWithCollectiveType(divisionInfo.CollectiveTypeId, divisionInfo.Name), ex.Message));
                }
            }
        }

        /// <summary>
        /// One qualifying DOS user group with its users, keyed by user id so each user appears
        /// once.
        /// </summary>
        private sealed class DivisionInfo
        {
            public string CollectiveTypeId { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// Идентификаторы пользователей ДОС и признак открытости их регистрации.
            /// </summary>
            public Dictionary<string, bool> Users { get; } = new Dictionary<string, bool>();
        }
    }
}
