using System;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Linq;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    /// <summary>
    /// Базовый класс шагов развертывания сети ViPNet Корпоративные сети.
    /// </summary>
    public abstract class BaseInitialNetworkDeployStep : IInitialNetworkDeployStep
    {
        /// <summary>
        /// Событие, символизирующее об окончании шага развертывания сети.
        /// </summary>
        public event EventHandler<DeployStepEventArgs> StepCompleted;

        /// <summary>
        /// Событие, уведомляющее о начале выполнения шага развертывании сети.
        /// </summary>
        public event EventHandler<DeployStepEventArgs> StepStarted;

        /// <summary>
        /// Описание выполняемого шага.
        /// </summary>
        protected string Description { get; set; }

        /// <summary>
        /// Выполнение шага развертывания сети ViPNet Корпоративные сети
        /// </summary>
        /// <param name="deployParams">Структура с параметрами развертывания.</param>
        public abstract void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams);

        /// <summary>
        /// Создание объекта, зависимого от уже объявленного репозитория.
        /// </summary>
        /// <typeparam name="T">Тип создаваемого объекта.</typeparam>
        /// <param name="repository">Репорзиторий, от которого зависит создаваемый объект.</param>
        protected T CreateRepositoryDependentObject<T>(IEntityRepository repository)
        {
            // Resolves T through the container, overriding its repository dependency with the one
            // given so the object works within the caller's session.
            return ServiceLocator.Current.Resolve<T>(new DependencyOverride(typeof(IEntityRepository), repository));
        }

        /// <summary>
        /// Регистрация сетевого узла в прикладной задаче.
        /// </summary>
        /// <param name="networkNode">Рег. узел.</param>
        /// <param name="appliedTaskElement">Конфигурация регистрации узла.</param>
        protected void RegisterNodeInAppliedTask(NetworkNode networkNode, AppliedTaskElement appliedTaskElement)
        {
            // The registration and its save are done within one transaction scope; without
            // Complete the scope does not commit.
            using (var scope = UnitOfWork.OpenInTransaction(System.Data.IsolationLevel.ReadUncommitted))
            {
                using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
                {
                    try
                    {
                        var appliedTask = repository.GetDefaultAppliedTaskByCode(appliedTaskElement.TaskCode);

                        var appliedTaskRegistration = CreateRepositoryDependentObject<AppliedTaskRegistrationFactory>(repository);

                        // The node is reloaded by id so it belongs to this repository's session
                        // rather than the caller's.
                        networkNode = repository.GetById<NetworkNode>(networkNode.Id);
                        appliedTaskRegistration.RegisterInRoleForNetworkCreation(networkNode, appliedTask, appliedTaskElement.Value, appliedTaskElement.SpecialSymbol, appliedTaskElement.AdditionalProperties, true);
                        repository.Save();
                        scope.Complete();
                    }
                    catch
                    {
                        // Failures are logged and swallowed, so one failed registration does not
                        // stop the deployment step, and the transaction is not completed.
                        WinNccLogger.WriteError(string.Format("Не удалось связать зарегистрировать узел \"{0}\" в прикладной задаче 0x{1:X4}.",
                            networkNode.Name,
                            appliedTaskElement.TaskCode), "NetworkManagement");
                    }
                }
            }
        }

        /// <summary>
        /// Запуск события, символизирующего об окончании шага инициализации.
        /// </summary>
        /// <param name="deployStepDescription">Описание выполненного шага.</param>
        protected void SendDeployStepCompleted(string deployStepDescription)
        {
            // Handlers are optional; the null-conditional call skips raising when nobody
            // subscribed.
            StepCompleted?.Invoke(this, new DeployStepEventArgs { StepDescription = deployStepDescription });
        }

        /// <summary>
        /// Уведомление о начале выполнения шага развертывания сети.
        /// </summary>
        /// <param name="deployStepDescription">Описание шага, который начал выполняться.</param>
        protected void SendDeployStepStarted(string deployStepDescription)
        {
            StepStarted?.Invoke(this, new DeployStepEventArgs { StepDescription = deployStepDescription });
        }
    }

    /// <summary>
    /// Очистка объектов сети от любых типов объектов.
    /// </summary>
    internal class ClearNetworkObjectsStep : BaseInitialNetworkDeployStep
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ClearNetworkObjectsStep()
        {
            Description = Properties.Resources.CleanTheNetwork;
        }

        /// <summary>
        /// Выполнение шага развертывания сети ViPNet Корпоративные сети
        /// </summary>
        /// <param name="deployParams">Структура с параметрами развертывания.</param>
        public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
        {
            SendDeployStepStarted(Description);
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                // Network ids are captured before the database is cleared, since afterwards they
                // can no longer be read.
                var networks = 
                    repository.GetAll<Network>().ToList();
                var networksId = networks.Select(network => network.Id);
                ClearDatabase();
                // Only networks that no longer load after the clear are recorded as delete events.
                AddDeletedNetworksToEventsCache(repository, networksId);
            }
            SendDeployStepCompleted(Description);
        }

        /// <summary>
        /// Добавить удаленные сети в кэш событий.
        /// </summary>
        /// <param name="repository">Репозитоий.</param>
        /// <param name="networksId">Идентификаторы сетей.</param>
        private void AddDeletedNetworksToEventsCache(IEntityRepository repository, IEnumerable<int> networksId)
        {
            // A delete event is added for each network whose id no longer resolves, so subscribers
            // learn of its removal.
            IEventsCache eventsCache = null;

            eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();

            foreach (var networkId in networksId)
            {
                var network = repository.GetById<Network>(networkId);
                if (network == null)
                {
                    eventsCache.Add(new Lantevan.WinNcc.EventHandling.Common.ObjectEventData(networkId,
                        Lantevan.WinNcc.Contracts.DomainModel.Network,
                        Contracts.Enumerations.DomainEventType.Deleted,
                        null));
                }
            }
        }

        /// <summary>
        /// Выполняет очистку БД.
        /// </summary>
        private void ClearDatabase()
        {
            // The whole database is wiped by a stored procedure with a 600-second timeout, outside
            // any unit of work.
            using (var connection = ServiceLocator.Current.Resolve<SqlConnection>())
            {
                connection.Open();
                var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600);
                command.CommandText = "[Ncc].[usp_UT_ClearDatabase]";
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.ExecuteNonQuery();
            }
        }
    }
}
