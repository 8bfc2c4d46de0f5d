/*
 * Builds the import operations for users and divisions of one trusted network by comparing the
 * current and previous import files. Initialization reads the UserList, Aboname and UserName rows
 * of both files into four lists. A collective shared by two or more distinct Id_Abn values becomes
 * a division, and each user is reduced to one entry. Analyze then collects delete, update and
 * create operations from set differences and comparisons of those lists. Every builder adds its
 * operation to OperationCache, and the create builders first search that cache, so an object
 * already known there yields an update instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.DosNccConverter;
using NetworkObject = Lantevan.WinNcc.Edm.NetworkObject;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    public class LinkableNetworkObjectAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Prepended to every division name before the name converter makes it valid, in both
        /// create and update operations.
        /// </summary>
        private static readonly string DivisionPrefix = Properties.Resources.DivisionPrefix;


        /// <summary>
        /// Divisions already stored for the trusted network, built once in the constructor and
        /// merged into divisionsPrevious on each Initialization call.
        /// </summary>
        private readonly List<NetworkObjectImport> currentDivisions;
        /// <summary>
        /// Division names read from the repository, passed to the name converter whenever a
        /// division name is built.
        /// </summary>
        private readonly HashSet<string> uniqueNames;

        //Инициализируются и обрабатываются в методе Initialization
        private List<NetworkObjectImport> divisionsCurrent;
        private List<NetworkObjectImport> divisionsPrevious;
        /// <summary>
        /// Each of the two user lists holds one entry per InnerNetworkIdentifier, chosen by
        /// GetUserMainCollective when a user appears in several collectives.
        /// </summary>
        private List<NetworkObjectImport> usersCurrent;
        private List<NetworkObjectImport> usersPrevious;

        public LinkableNetworkObjectAnalyzer(
            IImportDeltaContainer deltaContainer,
            IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData,
            int trustedNetworkNumber, IEntityRepository repository)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            uniqueNames = repository.GetDivisionNames(trustedNetworkNumber);
            // Only divisions of the trusted network, and only where that network is not the own
            // network, are taken. Their identifier packs the network number and the collective
            // type into eight hex digits; for example, network 10 with type 3 gives "000A0003".
            currentDivisions = repository.Query<Division>()
                .Where(x => x.Network.Number == trustedNetworkNumber)
                .Where(x => x.Network.IsOwnNetwork == false)
                .Select(x => new NetworkObjectImport(x.Name, string.Format("{0:X4}{1:X4}", x.Network.Number, x.CollectiveTypeIdentifier), null))
                .ToList();
        }

        /// <summary>
        /// Runs Initialization before the three operation getters, because they read the lists it
        /// fills. Operations are added as deletes, then updates, then creates.
        /// </summary>
        public override Lantevan.WinNcc.Contracts.Operations.IOperationContainer Analyze()
        {
            var result = new OperationContainerBase();

            Initialization();

            result.AddRange(GetDeleteOperations());
            result.AddRange(GetUpdateOperations());
            result.AddRange(GetCreateOperations());
            return result;
        }

        /// <summary>
        /// Наполняет коллекции usersCurrent, usersPrevious, divisionsCurrent, divisionsPrevious
        /// </summary>
        protected virtual void Initialization()
        {
            usersCurrent = new List<NetworkObjectImport>();
            usersPrevious = new List<NetworkObjectImport>();
            divisionsCurrent = new List<NetworkObjectImport>();
            divisionsPrevious = new List<NetworkObjectImport>();
            // An inner join on Id_Abn, so UserList rows with no matching Aboname row are dropped.
            // A user in several collectives yields one object per collective, each carrying Id_UG
            // as its collective and the Main flag.
            List<NetworkObjectImport> updatedCurrentUsers = GetAllLinesForCurrentFile(ImportFileType.UserList)
                                            .Join(
                                            GetAllLinesForCurrentFile(ImportFileType.Aboname),
                                            objUG => objUG["Id_Abn"],
                                            objABN => objABN["Id_Abn"],
                                            (objUG, objABN) => new NetworkObjectImport(objABN["Name_Abn"],
                                                objUG["Id_UG"],
                                                objABN["Id_Abn"])
                                            {
                                                IsMain = objUG["Main"]
                                            }).ToList();

            // Same join as above, built from the previous import files.
            List<NetworkObjectImport> oldUsers = GetAllLinesForPreviousFile(ImportFileType.UserList)
                                                .Join(GetAllLinesForPreviousFile(ImportFileType.Aboname),
                                                objUG => objUG["Id_Abn"],
                                                objABN => objABN["Id_Abn"],
                                                (objUG, objABN) => new NetworkObjectImport(objABN["Name_Abn"],
                                                    objUG["Id_UG"],
                                                    objABN["Id_Abn"])
                                                {
                                                    IsMain = objUG["Main"]
                                                }).ToList();

            // A collective counts as a division only when its rows hold at least two distinct
            // Id_Abn values. Rows with Id_Abn 1, 1 give no division, while 1, 2 do. The kept keys
            // are joined with UserName to take Name_UG, so a collective without a UserName row is
            // dropped.
            divisionsCurrent.AddRange(GetAllLinesForCurrentFile(ImportFileType.UserList)
                                    .GroupBy(obj => obj["Id_UG"])
                                    .Where(group => group.Count() > 1
                                        && group.GroupBy(item => item["Id_Abn"]).Count() > 1
                                    )
                                    .Select(group => group.Key)
                                    .Join(
                                        GetAllLinesForCurrentFile(ImportFileType.UserName),
                                        ul => ul,
                                        un => un["Id_UG"],
                                        (ul, un) => new NetworkObjectImport(un["Name_UG"],
                                                                            un["Id_UG"],
                                                                            null)
                                       )
                           );

            divisionsPrevious.AddRange(GetAllLinesForPreviousFile(ImportFileType.UserList)
                                      .GroupBy(obj => obj["Id_UG"])
                                      .Where(group => group.Count() > 1
                                             && group.GroupBy(item => item["Id_Abn"]).Count() > 1)
                                      .Select(group => group.Key)
                                      .Join(GetAllLinesForPreviousFile(ImportFileType.UserName),
                                            ul => ul,
                                            un => un["Id_UG"],
                                            (ul, un) => new NetworkObjectImport(un["Name_UG"],
                                                                                un["Id_UG"],
                                                                                null)));

            // Stored divisions missing from the previous file are treated as previously imported.
            // If the current file no longer forms them, they fall into the delete set.
            divisionsPrevious.AddRange(currentDivisions.Where(current => !divisionsPrevious.Any(x => x.CollectiveTypeIdentifier == current.CollectiveTypeIdentifier)));

            // A user whose collective is a division loses its collective identifier, which the
            // user builders later write as 0. Old users are checked against divisionsPrevious,
            // which includes stored divisions, and current users against divisionsCurrent only.
            foreach (NetworkObjectImport linkableObject in oldUsers)
            {
                if (divisionsPrevious.Any(item => string.Equals(linkableObject.CollectiveTypeIdentifier, item.CollectiveTypeIdentifier)))
                {
                    linkableObject.CollectiveTypeIdentifier = null;
                }
            }
            foreach (NetworkObjectImport linkableObject in updatedCurrentUsers)
            {
                if (divisionsCurrent.Any(item => string.Equals(linkableObject.CollectiveTypeIdentifier, item.CollectiveTypeIdentifier)))
                {
                    linkableObject.CollectiveTypeIdentifier = null;
                }
            }
            // Grouping by InnerNetworkIdentifier collapses a user listed in several collectives
            // into the single entry chosen by GetUserMainCollective.
            foreach (var group in oldUsers.GroupBy(item => item.InnerNetworkIdentifier))
            {
                if (group.Count() == 1)
                {
                    usersPrevious.Add(group.FirstOrDefault());
                }
                else
                {
                    NetworkObjectImport mainCollective = GetUserMainCollective(group);
                    usersPrevious.Add(mainCollective);
                }
            }
            foreach (var group in updatedCurrentUsers.GroupBy(item => item.InnerNetworkIdentifier))
            {
                if (group.Count() == 1)
                {
                    usersCurrent.Add(group.FirstOrDefault());
                }
                else
                {
                    NetworkObjectImport mainCollective = GetUserMainCollective(group);
                    usersCurrent.Add(mainCollective);
                }
            }
        }

        /// <summary>
        /// Picks by falling priority. First an entry with a collective and Main "1", then any entry
        /// with a collective, then any entry with Main "1", then the first entry. For example, a
        /// main entry whose collective was nulled as a division loses to a non-main entry that kept
        /// its collective.
        /// </summary>
        private static NetworkObjectImport GetUserMainCollective(IGrouping<string, NetworkObjectImport> userTypeCollectives)
        {
            NetworkObjectImport updatedUser = userTypeCollectives.FirstOrDefault(item => item.CollectiveTypeIdentifier != null && item.IsMain == "1")
                                              ?? userTypeCollectives.FirstOrDefault(item => item.CollectiveTypeIdentifier != null)
                                              ??
                                              userTypeCollectives.FirstOrDefault(item => item.IsMain == "1")
                                              ?? userTypeCollectives.FirstOrDefault();
            return updatedUser;
        }

        private IEnumerable<IOperation> GetCreateOperations()
        {
            // Objects present now but absent before become creates. Which objects match is decided
            // by NetworkObjectImport's own equality. The Select builders are deferred, so they add
            // to OperationCache only when the sequence is enumerated.
            return usersCurrent.Except(usersPrevious).Select(GetUserCreateOperation)
                .Union(divisionsCurrent.Except(divisionsPrevious).Select(GetDivisionCreateOperation));
        }

        private IEnumerable<IOperation> GetDeleteOperations()
        {
            // Objects present before but absent now become deletes; both sequences are deferred
            // like the create ones.
            IEnumerable<IOperation> userDeleteOperations = usersPrevious.Except(usersCurrent).Select(GetDeleteUserOperation);
            IEnumerable<IOperation> divisionDeleteOperations = divisionsPrevious.Except(divisionsCurrent).Select(GetDivisionDeleteOperation);
            return userDeleteOperations.Union(divisionDeleteOperations);
        }

        private IOperation GetDeleteUserOperation(NetworkObjectImport networkObject)
        {
            // The user id is taken from the cache by InnerNetworkIdentifier, and the delete
            // operation carries only that id.
            Guid id = OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkObject.InnerNetworkIdentifier, DomainModel.User);
            var operation = OperationFactory.CreateOperation(DomainModel.User, OperationMode.Delete);
            operation.OperationData.Add("Id", id);
            OperationCache.Add(operation);
            return operation;
        }

        private IOperation GetDivisionCreateOperation(NetworkObjectImport networkObject)
        {
            // If the cache already maps this collective to an operation of type Division, an
            // update with that id is returned instead of a second create.
            Guid getDivisionOperationId = OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(networkObject.CollectiveTypeIdentifier, DomainModel.Division);

            if (getDivisionOperationId != Guid.Empty)
            {
                var getDivisionOperation = OperationCache.GetOperationById(getDivisionOperationId);
                if (getDivisionOperation != null && getDivisionOperation.ObjectType == DomainModel.Division)
                {
                    return GetDivisionUpdateOperation(networkObject, getDivisionOperationId);
                }
            }

            // The network operation is looked up by the division's collective identifier, which
            // carries the network number.
            Guid networkOperationId = OperationCache.GetNetworkByObjectIdentifier(networkObject.CollectiveTypeIdentifier);
            var operation = OperationFactory.CreateOperation(DomainModel.Division, OperationMode.Create);
            // The prefixed name is passed through CreateValidNameForNetworkObject together with
            // uniqueNames and the arguments 50 and true.
            operation.OperationData.Add("Name",
                DosNccConverter.ObjectNameConvertor.CreateValidNameForNetworkObject(
                    string.Format("{0}{1}",
                        DivisionPrefix,
                        networkObject.Name
                    ),
                    uniqueNames, 50, true));
            // The stored collective type is parsed back out of the combined identifier string.
            operation.OperationData.Add("CollectiveTypeIdentifier",
                DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(networkObject.CollectiveTypeIdentifier));
            operation.OperationData.Add("Network", networkOperationId);
            OperationCache.Add(operation);
            return operation;
        }

        private IOperation GetDivisionDeleteOperation(NetworkObjectImport networkObject)
        {
            // The division id comes from the cache by collective identifier; the delete operation
            // carries only that id.
            Guid id = OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(networkObject.CollectiveTypeIdentifier, DomainModel.Division);
            var operation = OperationFactory.CreateOperation(DomainModel.Division, OperationMode.Delete);
            operation.OperationData.Add("Id", id);
            OperationCache.Add(operation);
            return operation;
        }

        /// <summary>
        /// Used by GetUpdateOperations, which has no id at hand, so it resolves the id from the
        /// cache first.
        /// </summary>
        private IOperation GetDivisionUpdateOperation(NetworkObjectImport networkObject)
        {
            Guid divisionOperationId = OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(networkObject.CollectiveTypeIdentifier, DomainModel.Division);
            return GetDivisionUpdateOperation(networkObject, divisionOperationId);
        }

        /// <summary>
        /// Rebuilds only the name; the collective type and network of an existing division are not
        /// sent.
        /// </summary>
        private IOperation GetDivisionUpdateOperation(NetworkObjectImport networkObject, Guid getDivisionOperationId)
        {
            var operation = OperationFactory.CreateOperation(DomainModel.Division, OperationMode.Update);
            operation.OperationData.Add("Id", getDivisionOperationId);
            operation.OperationData.Add("Name",
                DosNccConverter.ObjectNameConvertor.CreateValidNameForNetworkObject(
                    string.Format("{0}{1}",
                        DivisionPrefix,
                        networkObject.Name
                    ),
                    uniqueNames, 50, true));
            OperationCache.Add(operation);
            return operation;
        }

        private IEnumerable<IOperation> GetUpdateOperations()
        {
            // An object is updated when some previous object Equals it but Compare returns false
            // for the pair. Objects without a previous match are left to the create path.
            IEnumerable<IOperation> updatedUserOperations = usersCurrent
                .Where(item => usersPrevious.Any(usr => usr.Equals(item) && !usr.Compare(item)))
                .Select(GetUserUpdateOpertion);

            IEnumerable<IOperation> updatedDivisionOperations = divisionsCurrent
                .Where(item => divisionsPrevious.Any(div => div.Equals(item) && !div.Compare(item)))
                .Select(GetDivisionUpdateOperation);

            return updatedUserOperations.Union(updatedDivisionOperations);
        }

        private IOperation GetUserCreateOperation(NetworkObjectImport networkObject)
        {
            Guid createUserOperationId;
            // A user already present in the cache under this inner identifier is updated with that
            // id rather than created again.
            bool hasUserOperation = OperationCache.TryGetEntityObjectByInnerNetworkIdentifier(networkObject.InnerNetworkIdentifier, DomainModel.User,
                out createUserOperationId);
            if (hasUserOperation)
            {
                return GetUserUpdateOpertion(networkObject, createUserOperationId);
            }
            else
            {
                // The network operation is found through the user's own inner identifier.
                Guid networkOperationId = OperationCache.GetNetworkByObjectIdentifier(networkObject.InnerNetworkIdentifier);
                var operation = OperationFactory.CreateOperation(DomainModel.User, OperationMode.Create);
                operation.OperationData.Add("Name", networkObject.Name);
                operation.OperationData.Add("InnerNetworkIdentifier",
                    DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(networkObject.InnerNetworkIdentifier));
                operation.OperationData.Add("Network", networkOperationId);

                // The collective is null when the user has none or when it was cleared because it
                // is a division; both cases store 0.
                if (networkObject.CollectiveTypeIdentifier != null)
                {
                    operation.OperationData.Add("CollectiveTypeIdentifier",
                        DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(networkObject.CollectiveTypeIdentifier));
                }
                else
                {
                    operation.OperationData.Add("CollectiveTypeIdentifier", 0);
                }
                OperationCache.Add(operation);
                return operation;
            }
        }

        /// <summary>
        /// Resolves the user's id from the cache by inner identifier before building the update.
        /// </summary>
        private IOperation GetUserUpdateOpertion(NetworkObjectImport networkObject)
        {
            Guid getUserOperationId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkObject.InnerNetworkIdentifier, DomainModel.User);
            return GetUserUpdateOpertion(networkObject, getUserOperationId);
        }

        /// <summary>
        /// The update sends Name and CollectiveTypeIdentifier, with 0 standing for no collective,
        /// as in the create path.
        /// </summary>
        private IOperation GetUserUpdateOpertion(NetworkObjectImport networkObject, Guid getUserOperationId)
        {
            var operation = OperationFactory.CreateOperation(DomainModel.User, OperationMode.Update);
            operation.OperationData.Add("Id", getUserOperationId);
            operation.OperationData.Add("Name", networkObject.Name);
            if (networkObject.CollectiveTypeIdentifier != null)
            {
                operation.OperationData.Add("CollectiveTypeIdentifier",
                    DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(networkObject.CollectiveTypeIdentifier));
            }
            else
            {
                operation.OperationData.Add("CollectiveTypeIdentifier", 0);
            }
            OperationCache.Add(operation);
            return operation;
        }
    }
}
