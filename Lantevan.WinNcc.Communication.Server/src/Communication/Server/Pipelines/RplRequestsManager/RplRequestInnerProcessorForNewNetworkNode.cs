using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Communication.Server.Properties;
namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
  /// <summary>
  /// Обработчик RPL-запросов на добавление нового сетевого узла.
  /// </summary>
  internal sealed class RplRequestInnerProcessorForNewNetworkNode : RplRequestBaseInnerProcessor
  {
    /// <summary>
    /// Обработать RPL-запрос.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    /// <returns>Результат обработки RPL-запроса.</returns>
    protected override RplRequestParserResult ProcessRplRequest(IEntityRepository repository)
    {
      // This processor never reads the repository; the operations depend only on the request
      // content.
      return new RplRequestParserResult
        {
          RequestType = RplRequestType.CreateUserAndNode,
          OperationContainer = this.GetOperationsContainer()
        };
    }

    /// <summary>
    /// Проверить корректность RPL-запроса.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    protected override void ValidateRplRequest(IEntityRepository repository)
    {
      // Only a name source is required. NODE may be absent, because the name then falls back to
      // USER or CN.
      if (string.IsNullOrWhiteSpace(this.RplRequestContent.CnAttribute) &&
        string.IsNullOrWhiteSpace(this.RplRequestContent.User))
      {
        throw new RplRequestException(Resources.InRplRequestMustBeSetToOneOfFieldsCNOrUSER);
      }
    }

    /// <summary>
    /// Получить операцию на создание новой рабочей станции.
    /// </summary>
    /// <param name="retrieveCoordinatorOperationId">Id операции извлечения Ncc.</param>
    /// <returns>Операция на создание новой рабочей станции.</returns>
    private IOperation GetCreateWorkstationOperation(Guid retrieveCoordinatorOperationId)
    {
      // The name comes from NODE, then USER, then CN. The ?? operator skips only null, so an empty
      // NODE string still wins over a set USER.
      string name = this.RplRequestContent.Node ?? 
        this.RplRequestContent.User ?? this.RplRequestContent.CnAttribute;

      OperationBase createWorkstationOperation = OperationFactory.CreateOperation(DomainModel.Coordinator, OperationMode.Create);
      createWorkstationOperation.OperationData.Add("Name", name);
      createWorkstationOperation.OperationData.Add("Coordinator", retrieveCoordinatorOperationId);

      // Default roles are used only when the request lists no applications. Otherwise the explicit
      // registrations added in GetOperationsContainer apply instead.
      bool regInDefaultRoles = !this.RplRequestContent.AppIdList.Any();
      createWorkstationOperation.OperationData.Add("RegisterInDefaultRoles", regInDefaultRoles);

      return createWorkstationOperation;
    }
    
    /// <summary>
    /// Получить контейнер комманд для создания нового сетевого узла.
    /// </summary>
    /// <returns>Контейнер комманд для создания нового сетевого узла.</returns>
    private IOperationContainer GetOperationsContainer()
    {
      OperationContainerBase operationsContainer = new OperationContainerBase();

      // операция извлечения НЦЦ
      IOperation retrieveOwnNetworkOperation = this.GetRetrieveOwnNetworkOperation();

      // операция извлечения рабочей станции
      IOperation retrieveCoordinatorOperation = this.GetRetrieveCoordinatorOperation(retrieveOwnNetworkOperation.Id);

      // операция создания рабочей станции
      IOperation createWorkstationOperation = this.GetCreateWorkstationOperation(retrieveCoordinatorOperation.Id);

      // операция создания нового пользователя
      IOperation createUserOperation = this.GetCreateUserOperation(retrieveOwnNetworkOperation.Id);

      // операция регистрации пользователя на сетевом узле
      IOperation registerUserOnNodeOperation = this.GetRegisterUserOnNodeOperation(
        createUserOperation.Id, createWorkstationOperation.Id);

      // The order of addition follows the Id dependencies: own network, coordinator, workstation,
      // user, then the registration that uses the user and workstation Ids.
      operationsContainer.Add(retrieveOwnNetworkOperation);
      operationsContainer.Add(retrieveCoordinatorOperation);
      operationsContainer.Add(createWorkstationOperation);
      operationsContainer.Add(createUserOperation);
      operationsContainer.Add(registerUserOnNodeOperation);

      // Links are built from the operation that creates the workstation, because the workstation
      // does not exist in the database yet.
      operationsContainer.AddRange(this.CreateLinkNetworkNodesOperations(
        createWorkstationOperation, retrieveOwnNetworkOperation.Id, null));

      // Each application id is mapped through GetAppliedTaskNumber before registration. An empty
      // AppIdList adds no registrations, which matches RegisterInDefaultRoles being true.
      List<int> applicationsIds = this.RplRequestContent.AppIdList.Select(this.GetAppliedTaskNumber).ToList();
      operationsContainer.AddRange(this.CreateRegisterNetworkNodeInAppliedTasksOperations(applicationsIds, createWorkstationOperation));

      return operationsContainer;
    }
  }
}
