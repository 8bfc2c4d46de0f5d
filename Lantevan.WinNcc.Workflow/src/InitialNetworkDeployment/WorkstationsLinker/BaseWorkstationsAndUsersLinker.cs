/*
 * Base for the linkers that connect a workstation with a network node and, when LinkUsers is set,
 * the first users registered on each. The shared method skips pairs that need no link and creates
 * only missing links. It saves through the caller's repository, and any failure is logged with
 * both names and rethrown.
 */
using System;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment.WorkstationsLinker
{
    /// <summary>
    /// Базовый класс связывателя клиентов и пользователей
    /// </summary>
    internal abstract class BaseWorkstationsAndUsersLinker
    {
        #region Constructors

        /// <summary>
        /// Создается экземпляр <see cref="BaseWorkstationsAndUsersLinker"/>
        /// </summary>
        /// <param name="linkUsers">Требуется ли связывать пользователей</param>
        protected BaseWorkstationsAndUsersLinker(bool linkUsers)
        {
            LinkUsers = linkUsers;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Требуется ли связывать пользователей
        /// </summary>
        public bool LinkUsers { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Связывает клиента с узлом
        /// </summary>
        /// <param name="workstationId">Идентификатор клиента</param>
        /// <param name="nodeId">Идентификатор узла</param>
        /// <param name="nccId">Идентификатор экземпляра зарегистрированного на рабочей станции ЦУС</param>
        /// <param name="repository">Репозиторий для работы с доменной моделью</param>
        protected void LinkWorkstationToNodeAndLinkUsers(int workstationId, int nodeId, int nccId, IEntityRepository repository)
        {
            // The names start empty so the error message can still be built when loading either
            // object throws before they are read.
            var workstationName = string.Empty;
            var nodeName = string.Empty;
            try
            {
                var workstation = repository.GetById<Workstation>(workstationId);
                var node = repository.GetById<NetworkNode>(nodeId);

                workstationName = workstation.Name;
                nodeName = node.Name;

                // Nothing is done when the node is the workstation's own coordinator or when
                // either id equals nccId. These pairs get neither a node link nor a user link.
                if (WorkstationBehindCoordinator(workstation, node) || workstation.Id == nccId || node.Id == nccId)
                    return;

                bool isNodesLinked = repository.IsNetworkNodesLinked(workstation, node);

                // The user step below still runs for a pair whose nodes are already linked.
                if (!isNodesLinked)
                {
                    repository.LinkWithNetworkNodeInInitialization(workstation, node);
                }

                LinkUsersOnWorkstationAndNode(workstation, node, nccId, repository);

                repository.Save();
            }
            catch (Exception)
            {
                WinNccLogger.WriteError(
                    string.Format(
                    "Не удалось связать клиент {0}(id = \"{1}\") с узлом {2}(id = \"{3}\") либо их пользователей.",
                    workstationName, workstationId, nodeName, nodeId),
                    "NetworkManagement");
                // Rethrowing with throw keeps the original exception and stack, so the caller
                // decides whether linking goes on.
                throw;
            }
        }

        private void LinkUsersOnWorkstationAndNode(Workstation workstation, NetworkNode node, int nccId, IEntityRepository repository)
        {
            if (!LinkUsers) return;

            // Only the first user registered on each node is considered; other users on those
            // nodes are not linked here.
            var workstationUser = repository.GetFirstUserRegistredOnNetworkNode(workstation.Id);
            var nodeUser = repository.GetFirstUserRegistredOnNetworkNode(node.Id);

            bool isLinked = repository.IsUsersLinked(workstationUser.Id, nodeUser.Id);
            if (!isLinked)
            {
                repository.LinkUsersInInitialization(workstationUser, nodeUser);
            }
        }

        private bool WorkstationBehindCoordinator(Workstation workstation, NetworkNode node)
        {
            // A node that is not a Coordinator never counts as the workstation's own coordinator.
            if (!node.IsType<Coordinator>()) return false;

            return workstation.Coordinator.Id == node.Id;
        }

        #endregion
    }
}
