/*
 * Turns a validated add-user RPL request into an ordered set of operations that creates a user and
 * registers it on an existing workstation. ValidateRplRequest checks the request fields, looks up
 * the workstation named in NODE and stores it in the workstation field. GetOperationsContainer
 * then reads that field, so it depends on validation having run first and succeeded. The
 * operations refer to one another by operation Id rather than by entity.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Communication.Server.Properties;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
  /// <summary>
  /// Обработчик RPL-запросов на добавление нового пользователя.
  /// </summary>
  internal sealed class RplRequestInnerProcessorForAddUser : RplRequestModifyInnerProcessor
  {
    /// <summary>
    /// Рабочая станция.
    /// </summary>
    private Workstation workstation;
    
    /// <summary>
    /// Обработать RPL-запрос.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    /// <returns>Результат обработки RPL-запроса.</returns>
    protected override RplRequestParserResult ProcessRplRequest(IEntityRepository repository)
    {
      // The request type is always AddUser; the container is built from the workstation found
      // during validation.
      return new RplRequestParserResult
      {
        RequestType = Contracts.Enumerations.RplRequestType.AddUser,
        OperationContainer = this.GetOperationsContainer(repository)
      };
    }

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

      // Either USER or CN is enough to name the user; a value of only whitespace counts as
      // missing.
      if (string.IsNullOrWhiteSpace(this.RplRequestContent.User) && 
        string.IsNullOrWhiteSpace(this.RplRequestContent.CnAttribute))
      {
        throw new RplRequestException(Resources.InRplQueryMustBeSpecifiedUserNameInUSEROrCN);
      }

      if (string.IsNullOrWhiteSpace(this.RplRequestContent.Node))
      {
        throw new RplRequestException(Resources.InRplRequestShouldBeGivenFieldNODE);
      }

      // At least one of CUID or RUID must be present; which one is checked further is decided
      // below.
      if (string.IsNullOrWhiteSpace(this.RplRequestContent.Cuid) && 
        string.IsNullOrWhiteSpace(this.RplRequestContent.Ruid))
      {
        throw new RplRequestException(Resources.InRplRequestShouldBeGivenFieldCUIDOrRUID);
      }

      // The workstation is found by the name in NODE within the Coordinator domain and kept for
      // GetOperationsContainer.
      this.workstation =
        this.GetNetworkObjectByName<Workstation>(DomainModel.Coordinator, this.RplRequestContent.Node, repository);

      if (this.workstation == null)
      {
        throw new RplRequestException(Resources.NotFoundClientWithNameThatIsSpecifiedInNODE);
      }

      // A node with the NCC role cannot have users added through this request.
      if (this.workstation.IsNcc())
      {
        throw new RplRequestException(Resources.RegistrationCenterCanNotControlUnitWithRoleOfNCC);
      }

      // When both CUID and RUID are given, only CUID is checked, because the return skips the RUID
      // check.
      if (!string.IsNullOrWhiteSpace(this.RplRequestContent.Cuid))
      {
        this.CheckForOwnNetworkObject(this.RplRequestContent.Cuid, "CUID");
        return;
      }

      if (!string.IsNullOrWhiteSpace(this.RplRequestContent.Ruid))
      {
        this.CheckForOwnNetworkObject(this.RplRequestContent.Ruid, "RUID");
      }
    }

    /// <summary>
    /// Получить контейнер комманд для создания нового пользователя.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    /// <returns>Контейнер комманд для создания нового пользователя.</returns>
    private IOperationContainer GetOperationsContainer(IEntityRepository repository)
    {
      OperationContainerBase operationsContainer = new OperationContainerBase();

      IOperation retrieveOwnNetworkOperation = this.GetRetrieveOwnNetworkOperation();

      IOperation retrieveNetworkObjectOperation = this.GetRetrieveNetworkObjectOperationById(this.workstation.Id, DomainModel.Coordinator);

      // The new user is tied to the own-network retrieval by its operation Id. Registration then
      // links the user's create operation to the workstation retrieval.
      IOperation createUserOperation = this.GetCreateUserOperation(retrieveOwnNetworkOperation.Id);

      IOperation registerUserOnNodeOperation = this.GetRegisterUserOnNodeOperation(
        createUserOperation.Id,
        retrieveNetworkObjectOperation.Id);

      // The retrievals are added ahead of the operations that cite their Ids.
      operationsContainer.Add(retrieveOwnNetworkOperation);
      operationsContainer.Add(retrieveNetworkObjectOperation);
      operationsContainer.Add(createUserOperation);
      operationsContainer.Add(registerUserOnNodeOperation);

      // Link operations and the workstation update are appended after the four core operations.
      operationsContainer.AddRange(this.GetLinkOperations(this.workstation, retrieveNetworkObjectOperation, retrieveOwnNetworkOperation, repository));

      this.UpdateWorkstation(operationsContainer, retrieveNetworkObjectOperation, this.workstation);

      return operationsContainer;
    }
  }
}
