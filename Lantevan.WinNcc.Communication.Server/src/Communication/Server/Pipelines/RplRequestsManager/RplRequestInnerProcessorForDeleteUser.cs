using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts.Exceptions;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
  /// <summary>
  /// Обработчик RPL-запросов на удаление пользователя.
  /// </summary>
  internal class RplRequestInnerProcessorForDeleteUser : RplRequestBaseInnerProcessor
  {
    /// <summary>
    /// Обработать RPL-запрос.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    /// <returns>Результат обработки RPL-запроса.</returns>
    protected override RplRequestParserResult ProcessRplRequest(IEntityRepository repository)
    {
      // The repository is passed on because the container build queries it, unlike the new-node
      // processor.
      return new RplRequestParserResult
        {
          RequestType = Contracts.Enumerations.RplRequestType.Delete,
          OperationContainer = this.GetOperationsContainer(repository)
        };
    }
    
    /// <summary>
    /// Пользователь.
    /// </summary>
    private User user;

    /// <summary>
    /// Проверить корректность RPL-запроса.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    protected override void ValidateRplRequest(IEntityRepository repository)
    {
      if (repository == null)
      {
        throw new ArgumentNullException("repository");
      }

      // USID must be given and must pass the own-object check before the database lookup.
      if (string.IsNullOrWhiteSpace(this.RplRequestContent.Usid))
      {
        throw new RplRequestException(Resources.InRplRequestDoesNotSpecifyUserIDInUSID);
      }

      this.CheckForOwnNetworkObject(this.RplRequestContent.Usid, "USID");

      // The found user is kept for GetOperationsContainer, so validation must run before the
      // container is built.
      this.user = this.GetNetworkObjectByInnerNetworkIdentifier<User>(DomainModel.User, this.RplRequestContent.Usid, repository);

      // No user was found with the specified identifier.
      if (this.user == null)
      {
        string msg = string.Format(Resources.NoUsersFoundWithSpecifiedIdentifierFromFieldUSID, this.RplRequestContent.Usid);
        throw new RplRequestException(msg);
      }
    }

    /// <summary>
    /// Получить контейнер комманд для удаления пользователя.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    /// <returns>Контейнер комманд для удаления пользователя.</returns>
    private IOperationContainer GetOperationsContainer(IEntityRepository repository)
    {
      OperationContainerBase operationsContainer = new OperationContainerBase();

      // The user object itself is deleted only when this query returns no ids. If any id is
      // returned, the user record stays, but its workstations are still processed below.
      IEnumerable<int> coordinatorLastUser = repository.IsUserLastOnCoordinator(this.user.Id);

      if (!coordinatorLastUser.Any())
      {
        // Each deletion is a retrieve and delete pair, because the delete operation refers to the
        // retrieval by its Id and not to the entity id.
        IOperation retrieveNetworkObjectOperation = this.GetRetrieveNetworkObjectOperationById(this.user.Id, DomainModel.User);

        IOperation deleteNetworkObjectOperation =
          this.GetDeleteNetworkObjectOperation(retrieveNetworkObjectOperation.Id);

        operationsContainer.Add(retrieveNetworkObjectOperation);
        operationsContainer.Add(deleteNetworkObjectOperation);
      }

      // This step runs whether or not the user record itself was scheduled for deletion.
      operationsContainer.AddRange(this.GetDeleteWorkstationsOperations(repository));

      return operationsContainer;
    }

    /// <summary>
    /// Получить набор комманд для загрузки или удаления станции, 
    /// на которой зарегистрирован пользователь.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    /// <returns>Набор комманд для удаления станции, на которой зарегистрирован пользователь.</returns>
    private IEnumerable<IOperation> GetDeleteWorkstationsOperations(IEntityRepository repository)
    {
      List<IOperation> deleteWorkstationForUsersOperationContainer = new List<IOperation>();
      IEnumerable<int> ids = repository.GetWorkstationIdsByUserForRplDelete(this.user.Id);

      // A null result is treated like an empty one, and the method then returns an empty list.
      // Each workstation id adds one retrieve and one delete operation, in that order, so three
      // ids give six operations.
      if (ids != null)
      {
        foreach (int workstationId in ids)
        {
          IOperation retrieveNetwrokObjectOperation =
            this.GetRetrieveNetworkObjectOperationById(workstationId, DomainModel.Coordinator);

          IOperation deleteNetworkObjectOpertion =
            this.GetDeleteNetworkObjectOperation(retrieveNetwrokObjectOperation.Id);

          deleteWorkstationForUsersOperationContainer.Add(retrieveNetwrokObjectOperation);
          deleteWorkstationForUsersOperationContainer.Add(deleteNetworkObjectOpertion);
        }
      }

      return deleteWorkstationForUsersOperationContainer;
    }
    
    /// <summary>
    /// Получить комманду на отправки видимости удаления сетевого объекта
    /// в домен Registration.  
    /// </summary>
    /// <param name="retrieveNetworkObjectOperation">Идентификатор комманды получения сетевого объекта, для удаления которого сформируется комманда .  </param>
    /// <returns>Комманда на отправки видимости удаления сетевого объекта в домен Registration.  </returns>
    private IOperation GetDeleteNetworkObjectOperation(Guid retrieveNetworkObjectOperation)
    {
      // The delete operation works on the NetworkNodesConnections domain for users and
      // workstations alike. Its "Id" holds the Guid of the retrieval operation, not a database
      // key.
      OperationBase deleteNetworkObjectOperation = OperationFactory.CreateOperation(DomainModel.Coordinator | DomainModel.Workstation | DomainModel.User | DomainModel.Division | DomainModel.Endpoint | DomainModel.NetworkGroup, OperationMode.Delete);
      deleteNetworkObjectOperation.OperationData.Add("Id", retrieveNetworkObjectOperation);

      return deleteNetworkObjectOperation;
    }
  }
}
