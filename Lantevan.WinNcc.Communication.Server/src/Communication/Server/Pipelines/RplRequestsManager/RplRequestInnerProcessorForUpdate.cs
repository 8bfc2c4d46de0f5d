using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Communication.Server.Properties;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
  /// <summary>
  /// Обработчик RPL-запросов на обновление пользователя.
  /// </summary>
  internal sealed class RplRequestInnerProcessorForUpdate : RplRequestModifyInnerProcessor
  {
    /// <summary>
    /// Пользователь.
    /// </summary>
    private User user;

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
      return new RplRequestParserResult
      {
        RequestType = Contracts.Enumerations.RplRequestType.Update,
        OperationContainer = this.GetOperationsContainer(repository)
      };
    }

    /// <summary>
    /// Проверить корректность RPL-запроса.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    protected override void ValidateRplRequest(IEntityRepository repository)
    {
      // IsNullOrWhiteSpace already covers the empty case; USID must be non-blank.
      if (string.IsNullOrEmpty(this.RplRequestContent.Usid) || string.IsNullOrWhiteSpace(this.RplRequestContent.Usid))
      {
        throw new RplRequestException(Resources.RequestIsNotPresentFieldUSID);
      }

      // PUID is required here, unlike the add-user request, because it names the workstation
      // directly by identifier.
      if (string.IsNullOrEmpty(this.RplRequestContent.Puid) || string.IsNullOrWhiteSpace(this.RplRequestContent.Puid))
      {
        throw new RplRequestException(Resources.HeRequestIsNotPresentFieldPUID);
      }

      // Identifier formats are checked before any repository lookup, so a malformed request fails
      // without a database query.
      this.CheckNetworkNumber();
      this.CheckUserAndWorkstation(repository);
    }

    /// <summary>
    /// Проверить номера объектов в RPL-запросе на предмет их разделителей.
    /// </summary>
    private void CheckNetworkNumber()
    {
      this.CheckForOwnNetworkObject(this.RplRequestContent.Puid, "PUID");
      this.CheckForOwnNetworkObject(this.RplRequestContent.Usid, "USID");
      // As with add-user, CUID takes precedence: RUID is checked only when CUID is blank.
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
    /// Выполнить проверку пользователя объекта по SGN и станции по SUID.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    private void CheckUserAndWorkstation(IEntityRepository repository)
    {
      // PUID identifies the workstation and USID the user. Both are looked up by inner network
      // identifier, not by name.
      this.workstation = this.GetNetworkObjectByInnerNetworkIdentifier<Workstation>(
        DomainModel.Coordinator, this.RplRequestContent.Puid, repository);

      if (this.workstation == null)
      {
        string msg = string.Format(Resources.InNoDatabaseWithIdentifierOfSUFieldPUID, this.RplRequestContent.Puid);
        throw new RplRequestException(msg);
      }

      // The NCC check follows the lookup, so a missing workstation and an NCC workstation give
      // different errors.
      if (this.workstation.IsNcc())
      {
        throw new RplRequestException(Resources.RegistrationCenterCanNotControlUnitWithRoleOfNCC);
      }

      this.user = this.GetNetworkObjectByInnerNetworkIdentifier<User>(DomainModel.User, this.RplRequestContent.Usid, repository);

      if (this.user == null)
      {
        var msg = string.Format(Resources.InNoDatabaseUserWithIDOfFieldUSID, this.RplRequestContent.Usid);
        throw new RplRequestException(msg);
      }


      // The user must already be registered on this workstation through one of its collectives.
      // Update never registers a user on a new node.
      var collective = this.user.Collectives.FirstOrDefault(c => c.NetworkNode.Id == this.workstation.Id);
      if (collective == null)
      {
        var msg = string.Format(Resources.UserUSIDIsNotRegisteredOnNode, this.RplRequestContent.Usid, this.RplRequestContent.Puid);
        throw new RplRequestException(msg);
      }
    }

    /// <summary>
    /// Получить контейнер комманд для обновления пользователя.
    /// </summary>
    /// <param name="repository">Репозиторий сущностей.</param>
    /// <returns>Контейнер комманд для обновления пользователя.</returns>
    private IOperationContainer GetOperationsContainer(IEntityRepository repository)
    {
      OperationContainerBase operationsContainer = new OperationContainerBase();

      // операция извлечения НЦЦ
      IOperation retrieveOwnNetworkOperation = this.GetRetrieveOwnNetworkOperation();

      // операция извлечения рабочей станции
      IOperation retrieveWorkstationOperation = this.GetRetrieveNetworkObjectOperationById(
        this.workstation.Id, DomainModel.Coordinator);

      // операция извлечения пользователя
      IOperation retrieveUserOperation = this.GetRetrieveNetworkObjectOperationById(
        this.user.Id, DomainModel.User);

      // The user retrieval is added even when no rename follows, because the later update
      // operation references its Id.
      operationsContainer.Add(retrieveOwnNetworkOperation);
      operationsContainer.Add(retrieveWorkstationOperation);
      operationsContainer.Add(retrieveUserOperation);

      operationsContainer.AddRange(this.GetLinkOperations(this.workstation,
        retrieveWorkstationOperation, retrieveOwnNetworkOperation, repository));

      // Links and the workstation update are built the same way as for add-user, from the
      // workstation retrieval.
      this.UpdateWorkstation(operationsContainer, retrieveWorkstationOperation, this.workstation);

      // проверка изменения имени пользователя
      if (this.RplRequestContent.User != null && this.user.Name != this.RplRequestContent.User)
      {
        // A rename operation is added only when USER is given and differs from the stored name;
        // a request without USER keeps the stored name.
        OperationBase updateUserOperation = OperationFactory.CreateOperation(DomainModel.User, OperationMode.Update);
        OperationDataContainer updateUserData = new OperationDataContainer();
        updateUserData.Add("Id", retrieveUserOperation.Id);
        updateUserData.Add("Name", this.RplRequestContent.User);
        updateUserOperation.OperationData = updateUserData;

        operationsContainer.Add(updateUserOperation);
      }

      return operationsContainer;
    }
  }
}
