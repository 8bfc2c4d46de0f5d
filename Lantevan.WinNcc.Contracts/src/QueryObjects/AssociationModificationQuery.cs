using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Представляет объект запроса на изменение ассоциации и релейшн объекта произвольного типа.
    /// Использует <see cref="ActionType"/> в дополнении к родительской логики передачи данных, содержащих <see cref="ActionParameter"/>.
    /// </summary>
    /// <remarks>Наследует <see cref="RelationModificationQuery{TDto}"/>.</remarks>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class AssociationModificationQuery : RelationModificationQuery<Lantevan.WinNcc.Contracts.Dto.BaseDto>
    {
        /// <summary>
        /// Adds no members of its own; the type exists so the data contract serializer can name a
        /// concrete, non-generic association request with BaseDto as both source and target type.
        /// </summary>
        public AssociationModificationQuery()
        { }
    }
}

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Базовый класс объектов запросов для создания, обновления и удаления объектов и их релейшн объектов.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    [KnownType(typeof(ObjectModificationQuery))]
    [KnownType(typeof(AssociationModificationQuery))]
    [KnownType(typeof(Lantevan.WinNcc.Contracts.QueryObject.NetworkRemovalQuery))]
    [KnownType(typeof(Lantevan.WinNcc.Contracts.QueryObject.ObjectModificationQueryWithTemplates))]
    public abstract class ModificationQuery
    {
        /// <summary>
        /// Возвращает тип объекта-источника.
        /// </summary>
        public abstract DomainModel? SourceType { get; }

        /// <summary>
        /// Identifier of the object the request acts on, or null when there is no such object; each
        /// derived request decides where it comes from.
        /// </summary>
        public abstract int? SourceId { get; }

        /// <summary>
        /// Дополнительные параметры действия.
        /// </summary>
        /// <returns>Параметры действия.</returns>
        [DataMember]
        public ActionParameter Parameters { get; set; }

        /// <summary>
        /// Отображает объект в виде последовательности пар ключ-значение, разделённых запятой.
        /// </summary>
        /// <returns>Строка, представляющая объект.</returns>
        public override string ToString()
        {
            // Parameters is formatted through its own ToString, so a null Parameters prints as an
            // empty value rather than throwing.
            return string.Format("ActionParameters = {0}", Parameters);
        }
    }

    /// <summary>
    /// Представляет объект запроса на связь и отвязку списка объектов от объекта.
    /// Использует <see cref="ActionType"/> в дополнении к родительской логики передачи данных, содержащих <see cref="ActionParameter"/>.
    /// </summary>
    /// <typeparam name="TDto">Тип целевых релейшн объектов.</typeparam>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public abstract class RelationModificationQuery<TDto> : ModificationQuery
        where TDto : Lantevan.WinNcc.Contracts.Dto.BaseDto
    {
        /// <summary>
        /// Targets has a private setter, so this list is the only one callers can fill; starting it
        /// empty lets ToString and callers enumerate it without a null check.
        /// </summary>
        protected RelationModificationQuery()
        {
            Targets = new List<TDto>();
        }

        /// <summary>
        /// Возвращает тип операции.
        /// </summary>
        [DataMember]
        public ActionType ActionType { get; set; }

        /// <summary>
        /// Возвращает объект, от которого выполняется связь или отвязка объектов.
        /// </summary>
        [DataMember]
        public TDto Source { get; set; }

        /// <summary>
        /// Возвращает тип объекта, от которого выполняется связь или отвязка объектов.
        /// </summary>
        public override DomainModel? SourceType
        {
            get
            {
                // Null when no Source is set, so a request without a source reports no type
                // instead of throwing.
                return Source != null ? Source.DomainType : null;
            }
        }

        /// <summary>
        /// Mirrors SourceType: the identifier of Source, or null when Source is not set.
        /// </summary>
        public override int? SourceId
        {
            get
            {
                return Source != null ? Source.Id : null;
            }
        }

        /// <summary>
        /// Возвращает объекты, к которым выполняется связь или от которых выполняется отвязка.
        /// </summary>
        [DataMember]
        public List<TDto> Targets { get; private set; }

        /// <summary>
        /// Отображает объект в виде строки.
        /// </summary>
        /// <returns>Строка, представляющая объект.</returns>
        public override string ToString()
        {
            // Targets is joined by ToCommaSeparatedString; Source is formatted through its own
            // ToString and prints empty when null.
            return string.Format("{0}. ActionType: {1}. From: {2}. To: {3}", GetType().Name, ActionType, Source, Targets.ToCommaSeparatedString());
        }
    }
}

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Реализация сетевой группы для передачи данных.
    /// Для неё доступны операции - Создание, Чтение, Обновление, Удаление.
    /// </summary>
    /// <remarks>Унаследован от <see cref="NetworkObjectDto"/>, <see cref="IDtoWithInnerNetworkIdentifier"/>, <see cref="IObjectWithDescription"/>.</remarks>
    [Lantevan.WinNcc.Contracts.Attributes.DtoValidationOptions(DomainModel.NetworkGroup, RuleSet = "NetworkGroup")]
    [Lantevan.WinNcc.Contracts.Attributes.DtoDomainType(DomainType = DomainModel.NetworkGroup)]
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class NetworkGroupDto : NetworkObjectDto, IDtoWithInnerNetworkIdentifier, IObjectWithDescription
    {
        /// <summary>
        /// Возвращает или задает внутренний номер сетевой группы в сети.
        /// </summary>
        [DataMember]
        public int? InnerNetworkIdentifier { get; set; }
    }
}

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Представляет собой объект запроса для создания, обновления и удаления объекта произвольного типа.
    /// </summary>
    /// <remarks>Наследует <see cref="ModificationQuery"/>.</remarks>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class ObjectModificationQuery : ModificationQuery
    {
        /// <summary>
        /// Возвращает объекта типа <see cref="Dto.BaseDto"/>, используемого для модификации.
        /// </summary>
        [DataMember]
        public Dto.BaseDto Dto { get; set; }
       
        /// <summary>
        /// Both SourceId and SourceType come from Dto and are null together when Dto is not set.
        /// </summary>
        public override int? SourceId
        {
            get
            {
                return Dto != null ? Dto.Id : null;
            }
        }

        /// <summary>
        /// Возвращает текущему объекту-источнику.
        /// </summary>
        public override DomainModel? SourceType
        {
            get
            {
                return Dto != null ? Dto.DomainType : null;
            }
        }

        #region Методы переопределенных классов

        /// <summary>
        /// Отображает объект в виде последовательности пар ключ-значение, разделённых запятой.
        /// </summary>
        /// <returns>Строка, представляющая объект.</returns>
        public override string ToString()
        {
            // Appends the base text, so the output ends with the ActionParameters part produced by
            // ModificationQuery.
            return string.Format("{0}. {1}. {2}", GetType().Name, Dto, base.ToString());
        }
        #endregion
    }
}

namespace Lantevan.WinNcc.Contracts.QueryObject
{
    /// <summary>
    /// Представляет объект запроса для создания, обновления и удаления объекта произвольного типа.
    /// </summary>
    /// <remarks>Наследует <see cref="ModificationQuery"/>.</remarks>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class ObjectModificationQueryWithTemplates : QueryObjects.ObjectModificationQuery
    {
        /// <summary>
        /// Идентификаторы шаблонов для изменения объекта <see cref="Dto.BaseDto"/>, используемого в <see cref="ObjectModificationQuery"/>.
        /// </summary>
        [DataMember]
        public List<int> Templates { get; set; }
    }
}

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Представляет объект для описания свойства сущности в фильтре: значение свойства и оператор фильтрации.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public sealed class PropertyInFilter
    {
        #region Свойства

        /// <summary>
        /// Возвращает или задает оператора фильтра для свойства.
        /// </summary>
        [DataMember]
        public Lantevan.WinNcc.Contracts.Enumerations.FilterOperator PropertyOperator { get; set; }

        /// <summary>
        /// Возвращает или задает значение свойства.
        /// </summary>
        [DataMember]
        public object PropertyValue { get; set; }

        #endregion
    }
}
