/*
 * Creates a registration linking a user to a division of the same network, or returns the existing
 * one if either side already lists it. Create checks its arguments and that both belong to one
 * network, then adds the new registration to both the user and the division. If the user is in the
 * own network, it also links the user with the division. If the division is in the own network, it
 * checks forbidden collectives, marks key set changes on the nodes of other linked users, and has
 * the injected collective factory add the division to each of the user's nodes. The registration
 * is saved last. Dispose passes disposal on to the collective factory, so this factory owns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;
using Unity;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Фабрика по созданию экземпляров регистраций пользователей в подразделениях (<see cref="UserDivisionRegistration" />).
    /// </summary>
    public class UserDivisionRegistrationFactory : IDisposable
    {
        /// <summary>
        /// Идентификатор верной ссылки при сохранении в репозиторий.
        /// </summary>
        private const int DefaultPrimaryKeyValue = -1;

        /// <summary>
        /// Имя параметра подразделения.
        /// </summary>
        private const string DivisionParameterName = "division";

        /// <summary>
        /// Имя параметра пользователя.
        /// </summary>
        private const string UserParameterName = "user";

        /// <summary>
        /// Adds the division as a collective on each of the user's network nodes; it is disposed
        /// together with this factory.
        /// </summary>
        private readonly CollectiveFactory collectiveFactory;

        /// <summary>
        /// Used to link the user with the division, to look up forbidden collectives and to save
        /// the new registration.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Инициализирует экземпляр фабрики по созданию экземпляров регистраций пользователей в подразделениях
        /// (<see cref="UserDivisionRegistrationFactory" />).
        /// </summary>
        /// <param name="collectiveFactory">
        /// Фабрика по созданию сущностей коллективных сетевых объектов <see cref="CollectiveFactory" />.
        /// </param>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        [InjectionConstructor]
        public UserDivisionRegistrationFactory(CollectiveFactory collectiveFactory, IEntityRepository repository)
        {
            if (collectiveFactory == null)
            {
                throw new ArgumentNullException("collectiveFactory");
            }

            this.collectiveFactory = collectiveFactory;
            this.repository = repository;
        }

        /// <summary>
        /// Создает экземпляр регистрации пользователя в подразделении (<see cref="UserDivisionRegistration" />)
        /// в рамках переданной маски и связывает их.
        /// </summary>
        /// <param name="user">Пользователь.</param>
        /// <param name="division">Подразделение.</param>
        /// <param name="isOpen">Значение, показывающее, открыта ли регистрация.</param>
        /// <returns>Экземпляр регистрации пользователя в подразделении (<see cref="UserDivisionRegistration" />).</returns>
        public UserDivisionRegistration Create(User user, Division division, bool isOpen = true)
        {
            if (user == null)
            {
                throw new ArgumentNullException(UserParameterName, Resources.UserCannotBeNullExceptionMessage);
            }

            if (division == null)
            {
                throw new ArgumentNullException(DivisionParameterName, Resources.DivisionCannotBeNullExceptionMessage);
            }

            // Networks are compared by Id, and a mismatch throws a business rule exception before
            // either object is changed.
            if (user.Network.Id != division.Network.Id)
            {
                var message = Resources.UserAndDivisionMustBeInOneNetwork;

                throw new BusinessRuleException(message);
            }

            // The user side is checked first: if the user already has division Id 7 and this
            // division's Id is 7, that registration is returned and isOpen is ignored.
            HashSet<int> divisionIdHashSet = new HashSet<int>(user.DivisionRegistrations.Select(x => x.Division.Id));

            if (divisionIdHashSet.Contains(division.Id))
            {
                return user.DivisionRegistrations.FirstOrDefault(registration => registration.Division == division);
            }

            // The division side is checked as well, so a registration listed on only one side is
            // reused rather than added a second time.
            HashSet<int> userIdHashSet = new HashSet<int>(division.UserRegistrations.Select(x => x.User.Id));

            if (userIdHashSet.Contains(user.Id))
            {
                return division.UserRegistrations.FirstOrDefault(i => i.User == user);
            }

            var registration = new UserDivisionRegistration(isOpen, user, division);

            // Adding the registration to both sides lets later lookups find it from either the
            // user or the division.
            user.AddUserDivisionRegistration(registration);
            division.AddUserDivisionRegistration(registration);

            if (user.Network.IsOwnNetwork)
            {
                user.LinkWithDivision(division, repository);
            }

            if (division.Network.IsOwnNetwork)
            {
                // Runs before any node status is changed or any collective is created, so a
                // blocked user throws here without those changes.
                CheckRestrictionsByForbiddenCollectives(division, user, repository);

                // Users linked to the division but not registered in it, other than this user,
                // have the key set status of every node marked as changed. The Id set makes each
                // membership check cheap.
                var registeredUserIdentifiersInDivision = new HashSet<int>(division.RegisteredUsers.Select(x => x.Id));
                var newUsers = division.LinkedUsers.Where(x => x.Id != user.Id && !registeredUserIdentifiersInDivision.Contains(x.Id));
                foreach (var networkNode in newUsers.SelectMany(x => x.NetworkNodes))
                {
                    networkNode.SetKeySetStatus(Contracts.Enumerations.KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
                }

                // Each of this user's nodes gets a collective entry for the division through the
                // collective factory.
                RegisterDivisionOnNetworkNodes(division, user.NetworkNodes);
            }

            // Saving comes after linking and the collective checks, so a restriction exception
            // leaves the registration unsaved.
            repository.Save(registration);

            return registration;
        }

        /// <summary>
        /// Освобождает используемые фабриками ресурсы.
        /// </summary>
        public void Dispose()
        {
            collectiveFactory.Dispose();
        }

        /// <summary>
        /// Gets the enabled forbidden collectives for the division's collective type, then selects
        /// the user's nodes whose inner network identifier matches one of them.
        /// </summary>
        private void CheckRestrictionsByForbiddenCollectives(Division division, User user, IEntityRepository repository)
        {
            var forbiddenCollectives = repository.GetEnabledForbiddenCollectivesByCollectiveType(new List<int> { division.CollectiveTypeIdentifier });
            var forbiddenInnerNodeIds = forbiddenCollectives.Select(x => x.InnerNetworkIdentifier).ToList();

            var blockingNodes = user.NetworkNodes.Where(x => forbiddenInnerNodeIds.Contains(x.InnerNetworkIdentifier)).ToList();
            ThrowIfBlockingNodes(blockingNodes);
        }

        private void ThrowIfBlockingNodes(List<NetworkNode> blockingNodes)
        {
            if (blockingNodes.Any())
            {
                var exception = new CollectiveRestrictionException();
                // Each blocking node is listed as its name followed by its identifier in
                // parentheses, for example "A (B)".
                exception.BlockingNodes.AddRange(blockingNodes.Select(x => x.Name + " (" + x.ViPNetIdentifier + ")"));
                throw exception;
            }
        }

        private void RegisterDivisionOnNetworkNodes(Division division, IEnumerable<NetworkNode> networkNodes)
        {
            foreach (var networkNode in networkNodes)
            {
                collectiveFactory.Create(division, networkNode, true);
            }
        }
    }
}
