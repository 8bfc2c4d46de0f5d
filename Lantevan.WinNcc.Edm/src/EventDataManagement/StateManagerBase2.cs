/*
 * Sorts a unit of work's changed entities against two static per-type rule tables and passes the
 * matching ones to abstract hooks in the subclass. ProcessChanges walks GetChangedObjects one
 * entry at a time. A modified entity whose exact runtime type has a modification rule is checked
 * against that rule's property names, and it reaches the modified hook only when the resulting
 * collection is non-empty. An added entity whose type has a creation rule goes to the added hook.
 * Each hook call gets a new EntityRepository over the same unit of work, and the post-save members
 * are left entirely to subclasses.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    public abstract class StateManagerBase2 : IStateManager2
    {
        /// <summary>
        /// Shared by all subclasses and instances, filled once in the static constructor and only
        /// read afterwards. For creation rules only the presence of the key matters, because every
        /// entry leaves Properties null.
        /// </summary>
        private static readonly Dictionary<System.Type, Rule> creationRules;
        /// <summary>
        /// Maps an entity type to the property names that decide whether a modification is passed
        /// on.
        /// </summary>
        private static readonly Dictionary<System.Type, Rule> modificationRules;

        static StateManagerBase2()
        {
            creationRules = new Dictionary<System.Type, Rule>();
            modificationRules = new Dictionary<System.Type, Rule>();


            // Unlike Coordinator and Endpoint, this list has no TunnelsCount.
            modificationRules[typeof(Workstation)] = new Rule(new[]
                                                                  {
                                                                      "Name",
                                                                      "SmtpAddress",
                                                                      "MftpAddress",
                                                                      "UseDns",
                                                                      "UseSmtp",
                                                                      "UseMftp"
                                                                  });

            modificationRules[typeof(Coordinator)] = new Rule(new[]
                                                                  {
                                                                      "Name",
                                                                      "SmtpAddress",
                                                                      "MftpAddress",
                                                                      "UseDns",
                                                                      "TunnelsCount",
                                                                      "UseSmtp",
                                                                      "UseMftp"
                                                                  });

            modificationRules[typeof(AppliedTaskRegistration)] = new Rule(new[]
                                                                  {
                                                                      "PermissionLevel",
                                                                      "SpecialSymbol"
                                                                  });

            modificationRules[typeof(AppliedTaskRegistrationProperty)] = new Rule(new[]
                                                                  {
                                                                      "Value"
                                                                  });

            modificationRules[typeof(User)] = new Rule(new[]
                                                                   {
                                                                       "Name"
                                                                   });

            modificationRules[typeof(Division)] = new Rule(new[]
                                                                   {
                                                                       "Name"
                                                                   });

            modificationRules[typeof(Endpoint)] = new Rule(new[]
                                                                   {
                                                                       "Name",
                                                                       "SmtpAddress",
                                                                       "MftpAddress",
                                                                       "UseDns",
                                                                       "TunnelsCount",
                                                                       "UseSmtp",
                                                                       "UseMftp"
                                                                   });


            // These four types have no property filter; any Added event for them reaches
            // ProcessChangesForAddedEntity.
            creationRules[typeof(AppliedTaskRegistration)] =  new Rule();
            creationRules[typeof(NetworkNodesLink)] = new Rule();
            creationRules[typeof(UsersLink)] = new Rule();
            creationRules[typeof(UserDivisionLink)] = new Rule();
        }

        private sealed class Rule
        {
            /// <summary>
            /// Properties is null when no names are given, as in all creation rules.
            /// </summary>
            public Rule(string[] properties = null)
            {
                Properties = properties;
            }

            public string[] Properties { get; private set; }
        }

        public abstract bool HasPostSaveHandlers { get; }

        public abstract StateManagerMode Mode { get; }

        public abstract void ProcessPostSaveHandlers(UnitOfWork unitOfWork);

        protected abstract void ProcessChangesForAddedEntity(INccEntity2 stateEntry, IEntityRepository repository);

        protected abstract void ProcessChangesForModifiedForCurrentEntity(INccEntity2 stateEntry,
                                                                          IEntityRepository repository,
                                                                          IEnumerable<EntityStateEntry.PropertyState> changeReasonProperties);

        /// <summary>
        /// Entries are processed in the order GetChangedObjects returns them, one hook call at most
        /// per entry.
        /// </summary>
        public virtual void ProcessChanges(UnitOfWork unitOfWork)
        {
            var entries = unitOfWork.GetChangedObjects();

            foreach (var stateEntry in entries)
            {
                ProcessChangesForEntity(stateEntry, unitOfWork);
            }
        }

        private void ProcessChangesForEntity(INccEntity2 stateEntry, UnitOfWork unitOfWork)
        {
            var eventType = stateEntry.EntityStateEntry.EventType;
            // Lookups use the exact runtime type, so an instance of a type derived from a listed
            // entity matches no rule and is skipped.
            var entityType = stateEntry.GetType();

            // Event types other than Modified and Added fall through both checks without any call.
            if (eventType == DomainEventType.Modified && modificationRules.ContainsKey(entityType))
            {
                ProcessChangesForModifiedEntity(stateEntry, unitOfWork);
            }

            if (eventType == DomainEventType.Added && creationRules.ContainsKey(entityType))
            {
                ProcessChangesForAddedEntity(stateEntry, new EntityRepository(unitOfWork));
            }
        }

        private void ProcessChangesForModifiedEntity(INccEntity2 stateEntry, UnitOfWork unitOfWork)
        {
            // The key is known to exist here, because ProcessChangesForEntity checked it with the
            // same GetType() value before calling.
            var rule = modificationRules[stateEntry.GetType()];

            // Only the rule's names are passed in. For a User, that is just "Name".
            var changeReason =
                stateEntry.EntityStateEntry.GetDirtyPropertiesFromCollection(rule.Properties);

            // An empty result means the modification is dropped and the subclass hook is never
            // called for this entity.
            if (changeReason.Any())
            {
                // A new repository is built per call; ProcessChangesForAddedEntity gets its own
                // the same way.
                ProcessChangesForModifiedForCurrentEntity(stateEntry, new EntityRepository(unitOfWork), changeReason);
            }
        }
    }
}
