/*
 * The static constructor builds a table once. It maps each DomainModel value, apart from a fixed
 * exclusion list, to one DomainPropertyTranslator for every public virtual instance property of
 * that model's entity type. The table is only written during type initialization, and
 * GetTranslators afterwards reads it by model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    public static class DomainPropertyTranslatorMapper
    {
        /// <summary>
        ///     Словарь транслируемых свойств для сущностей из Contracts.Domain и их транслятор
        /// </summary>
        private static readonly Dictionary<DomainModel, List<DomainPropertyTranslator>> domainProperties;

        static DomainPropertyTranslatorMapper()
        {
            domainProperties = new Dictionary<DomainModel, List<DomainPropertyTranslator>>();
            // If GetEntityType fails for any model included here, the type initializer fails, and
            // every later use of this class throws TypeInitializationException.
            GetDomainModels().ForEach(RegisterPropertyTranslators);
        }

        public static List<PropertyTranslator> GetTranslators(DomainModel domainModel)
        {
            // Excluded models, such as default(DomainModel), have no entry and are rejected here.
            if (!domainProperties.ContainsKey(domainModel))
            {
                throw new ArgumentOutOfRangeException(nameof(domainModel));
            }

            // Each call returns a new list, so callers can add or remove items without changing
            // the cache. The translator objects in it are shared between callers.
            return domainProperties[domainModel].Cast<PropertyTranslator>().ToList();
        }

        private static DomainPropertyTranslator CreateTranslator(PropertyInfo propertyInfo)
        {
            return new DomainPropertyTranslator(propertyInfo);
        }

        private static List<PropertyInfo> GetAllPublicVirtualProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty)
                       .Where(IsVirtual)
                       .ToList();
        }

        private static List<DomainModel> GetDomainModels()
        {
            // Обрабатываем все сущности, кроме этих
            var domainModelsExcluded =
                new[]
                    {
                        default(DomainModel),
                        DomainModel.AppliedTaskTemplate, DomainModel.AppliedTaskTemplateItem, DomainModel.EnvelopeRecordType, DomainModel.EnvelopeRecord, DomainModel.NetworkNodeRecord, DomainModel.EnvelopeJournal,
                        DomainModel.EnvelopeRecordContent, DomainModel.AuditJournal, DomainModel.AuditEventParticipant,
                        DomainModel.Channel, DomainModel.Workstations, DomainModel.UserConflict, DomainModel.CoordinatorConflict, DomainModel.NetMgmt
                    };

            // The excluded values, which include the default value, are dropped from the full set
            // of enum values.
            return Enum.GetValues(typeof(DomainModel))
                       .Cast<DomainModel>()
                       .Except(domainModelsExcluded)
                       .ToList();
        }

        private static bool IsVirtual(PropertyInfo propertyInfo)
        {
            // Reflection also reports accessors that implement an interface as virtual, so such
            // properties are picked up too.
            return propertyInfo.GetAccessors().Any(x => x.IsVirtual);
        }

        private static void RegisterPropertyTranslators(DomainModel domainModel)
        {
            var type = DomainModelMapper2.GetEntityType(domainModel);
            var translators = GetAllPublicVirtualProperties(type)
                .ConvertAll(CreateTranslator);
            // Assigning through the indexer means a model that is registered twice keeps only its
            // last list.
            domainProperties[domainModel] = translators;
        }
    }
}
