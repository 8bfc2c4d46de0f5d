/*
 * Ties a user to a division in the same network and cleans up collectives when that tie is
 * removed. The User and Division setters accept a first value, reject a later different one, and
 * refuse a pairing whose networks differ. Delete, reached through MainEventListener.OnDelete,
 * removes the collectives the repository ties to this user and division. Before each removal, any
 * collective in the own network is first recorded as forbidden.
 */
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    using ServiceLocation;

    /// <summary>
    /// Связь пользователя с подразделением.
    /// </summary>
    public class UserDivisionRegistration :
        DomainObject<UserDivisionRegistration>,
        INccEntity2,
        IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// Подразделение.
        /// </summary>
        private Division division;

        /// <summary>
        /// Пользователь.
        /// </summary>
        private User user;

        /// <summary>
        /// Creates the EntityStateEntry that MainEventListener relies on; the other constructor
        /// chains here first.
        /// </summary>
        public UserDivisionRegistration()
        {
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="isOpen">Является ли открытым.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="division">Подразделение.</param>
        public UserDivisionRegistration(bool isOpen, User user, Division division)
            : this()
        {
            this.IsOpen = isOpen;
            this.User = user;
            this.Division = division;
        }

        /// <summary>
        /// Является ли открытым.
        /// </summary>
        public virtual bool IsOpen { get; set; }

        /// <summary>
        /// Подразделение.
        /// </summary>
        public virtual Division Division
        {
            get { return this.division; }
            set
            {
                // Once set, the division cannot be replaced. A different Id throws, while the same
                // Id or null is ignored, so it cannot be cleared either.
                if (this.Division != null)
                {
                    if (value != null && this.Division.Id != value.Id)
                    {
                        throw new BusinessRuleException(Resources.DivisionCannotBeChangedExceptionMessage);
                    }

                    return;
                }

                // The network check runs only when both the user and the division have a network.
                // Example: a user in network 2 and a division in network 3 throws.
                if (this.User != null && this.User.Network != null && value != null && value.Network != null &&
                    this.User.Network.Id != value.Network.Id)
                {
                    throw new BusinessRuleException(Resources.InvalidUserDivisionRegistrationExceptionMessage);
                }

                this.division = value;
            }
        }

        /// <summary>
        /// Пользователь.
        /// </summary>
        public virtual User User
        {
            get { return this.user; }
            set
            {
                // Same one-time rule as for Division: a different user throws, and the same user
                // or null leaves it unchanged.
                if (this.User != null)
                {
                    if (value != null && this.User.Id != value.Id)
                    {
                        throw new BusinessRuleException(Resources.UserCannotBeChangedExceptionMessage);
                    }

                    return;
                }

                // Mirrors the Division check, so either assignment order rejects a cross-network
                // pair.
                if (value != null && value.Network != null && this.Division != null && this.Division.Network != null &&
                    value.Network.Id != this.Division.Network.Id)
                {
                    throw new BusinessRuleException(Resources.InvalidUserDivisionRegistrationExceptionMessage);
                }

                this.user = value;
            }
        }

        /// <summary>
        /// Информация о состоянии сущности для системы регистрации событий. 
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Выполняется при удалении связи между пользователем и подразделением.
        /// Пользователи удаляются из сетей, в которых нет обменного ключа с подразделением.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        public virtual void Delete(IEntityRepository repository)
        {
            // Needs both User and Division to be set. Each collective is marked forbidden before
            // it is deleted, while its node and network can still be read.
            var collectives = repository.GetCollectivesForDeletingOnUserDivisionRegistrationDeleting(this.User.Id, this.Division.Id);
            foreach (var collective in collectives)
            {
                this.AddForbiddenCollective(collective, repository);
                repository.Delete(collective);
            }
        }

        protected virtual void AddForbiddenCollective(Collective collective, IEntityRepository repository)
        {
            // Collectives outside the own network are deleted without a forbidden record.
            if (!collective.NetworkNode.Network.IsOwnNetwork)
            {
                return;
            }

            collective.CreateAsForbidden(repository, false);
        }
    }
}
