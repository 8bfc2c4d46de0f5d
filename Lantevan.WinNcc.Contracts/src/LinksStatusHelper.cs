namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Класс управления статусами связей.
    /// </summary>
    /// <remarks>
    /// Класс реализует паттерн объект состояния. В этом смысле, статус связи является состоянием.
    /// Основное и управляющее действие - 'Разрешить/Запретить доступ'. Это действие меняет текущее состояние связи.
    /// Состояния, согласно паттерну, поддерживают индетерменистский выбор, соответстввенно, взависимости от
    /// выбранного действия, возможны различные варинаты перехода состояния связи.
    /// </remarks>
    using Lantevan.WinNcc.Contracts.Enumerations;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Link statuses are checked against two separate tables: a list of allowed targets per current
    /// status, and a matrix mapping a (current, proposed) pair to the resulting status. The two
    /// tables do not hold the same pairs, so a change allowed by one may be absent from the other.
    /// </summary>
    public class LinksStatusHelper
    {
        #region static fields

        /// <summary>
        /// Матрица переходов.
        /// </summary>
        private static readonly Dictionary<System.Tuple<LinkStatus, LinkStatus>, LinkStatus> transitionMatrix;

        /// <summary>
        /// Справочник состояний.
        /// </summary>
        private static Dictionary<LinkStatus, List<LinkStatus>> states;
        #endregion

        /// <summary>
        /// The matrix is created before it is filled, and both tables are filled once per process.
        /// Any later change to them is shared by every caller.
        /// </summary>
        static LinksStatusHelper()
        {
            transitionMatrix = new Dictionary<System.Tuple<LinkStatus, LinkStatus>, LinkStatus>();

            InitStates();
            InitializeLinkStatusTransitions();
        }

        #region methods

        /// <summary>
        /// Проверка возможности смены статуса.
        /// </summary>
        /// <param name="currentStatus">Текущий статус.</param>
        /// <param name="newStatus">Целевой статус.</param>
        /// <returns>Признак возмоности.</returns>
        public static bool CanChangeStatus(LinkStatus currentStatus, LinkStatus newStatus)
        {
            // A status with no entry in the table, or with an empty list, yields false.
            // DisabledInTrustedNetwork has an empty list, so no change out of it is ever allowed
            // here.
            bool canChangeStatus = false;

            List<LinkStatus> availableStates;

            if (states.TryGetValue(currentStatus, out availableStates))
            {
                if (availableStates.Contains(newStatus))
                {
                    canChangeStatus = true;
                }
            }

            return canChangeStatus;
        }

        /// <summary>
        /// Получение результирующего статуса.
        /// </summary>
        /// <param name="currentLinkStatus">Текущий статус.</param>
        /// <param name="proposedLinkStatus">Предполагаемый статус.</param>
        /// <returns>Результирующий статус или null, если данное изменение невозможно.</returns>
        public static LinkStatus? GetResultantStatus(LinkStatus currentLinkStatus, LinkStatus proposedLinkStatus)
        {
            // Tuple compares both items by value, so a freshly built key finds the entry added at
            // start-up.
            Tuple<LinkStatus, LinkStatus> key = new Tuple<LinkStatus, LinkStatus>(currentLinkStatus, proposedLinkStatus);

            if (transitionMatrix.ContainsKey(key))
            {
                return transitionMatrix[key];
            }

            // Null means the pair was not listed. Callers must treat it as "no change" and not as
            // a status.
            return null;
        }

        /// <summary>
        /// Инициализация матрицы переходов.
        /// </summary>
        private static void InitializeLinkStatusTransitions()
        {
            // Вспомогательные сокращения
            // Действия
            // Разрешить - E
            // Запретить - D

            // Состояния
            // Не определено - N
            // Разрешено - nE
            // Разрешено во внутренней - nE-B
            // Запрещено во внешней - nD-В
            // Запрещено - nD

            // Проверка снизу в верх, из левого нижнего угла в правый верхний. От более критичного состояния к менее критичному.
            // Например, nD/E. Запрет разрешения доступа к связи, которая запрещена во внутренней сети.

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.Enabled, LinkStatus.EnabledInTrustedNetwork), LinkStatus.Enabled);

            // The result need not equal the proposed status. For example, (DisabledInOwnNetwork,
            // DisabledInTrustedNetwork) gives NotSet, and (EnabledInOwnNetwork,
            // EnabledInTrustedNetwork) gives Enabled.
            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.Enabled, LinkStatus.DisabledInTrustedNetwork), LinkStatus.DisabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.Enabled, LinkStatus.NotSet), LinkStatus.NotSet);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInTrustedNetwork, LinkStatus.EnabledInTrustedNetwork), LinkStatus.EnabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInTrustedNetwork, LinkStatus.DisabledInTrustedNetwork), LinkStatus.DisabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInTrustedNetwork, LinkStatus.NotSet), LinkStatus.NotSet);

            // Proposing EnabledInTrustedNetwork or NotSet for a link that is DisabledInOwnNetwork
            // keeps it DisabledInOwnNetwork.
            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInOwnNetwork, LinkStatus.EnabledInTrustedNetwork), LinkStatus.DisabledInOwnNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInOwnNetwork, LinkStatus.DisabledInTrustedNetwork), LinkStatus.NotSet);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInOwnNetwork, LinkStatus.NotSet), LinkStatus.DisabledInOwnNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInTrustedNetwork, LinkStatus.Enabled), LinkStatus.Enabled);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInTrustedNetwork, LinkStatus.DisabledInOwnNetwork), LinkStatus.DisabledInOwnNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInTrustedNetwork, LinkStatus.EnabledInTrustedNetwork), LinkStatus.EnabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInTrustedNetwork, LinkStatus.DisabledInTrustedNetwork), LinkStatus.DisabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInTrustedNetwork, LinkStatus.NotSet), LinkStatus.NotSet);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInOwnNetwork, LinkStatus.Enabled), LinkStatus.Enabled);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInOwnNetwork, LinkStatus.EnabledInTrustedNetwork), LinkStatus.Enabled);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInOwnNetwork, LinkStatus.DisabledInTrustedNetwork), LinkStatus.DisabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.EnabledInOwnNetwork, LinkStatus.NotSet), LinkStatus.NotSet);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.NotSet, LinkStatus.EnabledInTrustedNetwork), LinkStatus.EnabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.NotSet, LinkStatus.DisabledInTrustedNetwork), LinkStatus.DisabledInTrustedNetwork);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.NotSet, LinkStatus.NotSet), LinkStatus.NotSet);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.NotSet, LinkStatus.Enabled), LinkStatus.Enabled);

            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.NotSet, LinkStatus.EnabledInOwnNetwork), LinkStatus.EnabledInOwnNetwork);

            // Each pair may be added only once. A second Add with the same pair throws, and
            // because this runs in the static constructor, the class becomes unusable.
            transitionMatrix.Add(
                new Tuple<LinkStatus, LinkStatus>(LinkStatus.NotSet, LinkStatus.DisabledInOwnNetwork), LinkStatus.DisabledInOwnNetwork);
        }

        /// <summary>
        /// Инициализация справочника состояний.
        /// </summary>
        private static void InitStates()
        {
            /* NotSet
             * Действие для состояния NotSet:
             * 1) Разрешить доступ. Результат: Enabled.
             * 2) Запретить доступ. Результат: DisabledInOwnNetwork.
             */
            List<LinkStatus> allowedStates = new List<LinkStatus>();
            // NotSet allows itself as a target, so a no-op change from NotSet passes
            // CanChangeStatus.
            allowedStates.Add(LinkStatus.NotSet);
            allowedStates.Add(LinkStatus.Enabled);
            allowedStates.Add(LinkStatus.EnabledInOwnNetwork);
            allowedStates.Add(LinkStatus.DisabledInOwnNetwork);

            /* Enabled
             * Действие для состояния Enabled:
             * 1) Запретить доступ. Результат: NotSet.
             */
            List<LinkStatus> enabledStates = new List<LinkStatus>();
            enabledStates.Add(LinkStatus.NotSet);
            enabledStates.Add(LinkStatus.DisabledInOwnNetwork);

            /* EnabledInOwnNetwork
             * Действие для состояния EnabledInOwnNetwork:
             * 1) Запретить доступ. Результат:NotSet.
             */
            List<LinkStatus> enabledInOwnNetworkStates = new List<LinkStatus>();
            enabledInOwnNetworkStates.Add(LinkStatus.NotSet);
            enabledInOwnNetworkStates.Add(LinkStatus.DisabledInOwnNetwork);

            /* DisabledInOwnNetwork
             * Действие для состояния DisabledInOwnNetwork:
             * 1) Разрешить доступ. Результат:Enabled.
             * 2) Запретить доступ. Результат:NotSet.
             */
            List<LinkStatus> disabledInOwnNetworkStates = new List<LinkStatus>();
            disabledInOwnNetworkStates.Add(LinkStatus.NotSet);
            disabledInOwnNetworkStates.Add(LinkStatus.Enabled);
            disabledInOwnNetworkStates.Add(LinkStatus.EnabledInOwnNetwork);

            /* EnabledInTrustedNetwork
             * Действие для состояния EnabledInTrustedNetwork:
             * 1) Разрешить доступ. Результат:Enabled.
             * 2) Запретить доступ. Результат:DisabledInOwnNetwork.
             */
            List<LinkStatus> enabledInInnerNetworkStates = new List<LinkStatus>();
            // EnabledInTrustedNetwork may only become Enabled or DisabledInOwnNetwork. Neither
            // pair appears in the transition matrix, so GetResultantStatus returns null for both.
            enabledInInnerNetworkStates.Add(LinkStatus.Enabled);
            enabledInInnerNetworkStates.Add(LinkStatus.DisabledInOwnNetwork);

            /* DisabledInTrustedNetwork
             * Для состояния DisabledInTrustedNetwork переходы недоступны.
             */
            List<LinkStatus> disabledInInnerNetworkStates = new List<LinkStatus>() { };

            /* Словарь состояний */
            states = new Dictionary<LinkStatus, List<LinkStatus>>
            {
                { LinkStatus.NotSet, allowedStates },
                { LinkStatus.Enabled, enabledStates },
                { LinkStatus.EnabledInOwnNetwork, enabledInOwnNetworkStates },
                { LinkStatus.DisabledInOwnNetwork, disabledInOwnNetworkStates },
                { LinkStatus.EnabledInTrustedNetwork, enabledInInnerNetworkStates },
                { LinkStatus.DisabledInTrustedNetwork, disabledInInnerNetworkStates }
            };
        }

        #endregion methods
    }
}
