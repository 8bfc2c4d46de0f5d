using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Запрос объектов типа TargetType, связанных (или, при IsLinked = false, не связанных)
    /// с объектом SourceId типа SourceType связью AssociationType.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class QueryLinkObject : QueryObject
    {
        public QueryLinkObject()
        {
        }

        public QueryLinkObject(DomainModel? targetType, DomainModel? sourceType, CrossType? associationType)
            : base(targetType)
        {
            SourceType = sourceType;
            AssociationType = associationType;
        }

        /// <summary>
        /// Тип связи; null - прямая связь.
        /// </summary>
        [DataMember]
        public CrossType? AssociationType { get; set; }

        /// <summary>
        /// Искать связанные (true) или не связанные (false) объекты.
        /// </summary>
        [DataMember]
        public bool IsLinked { get; set; }

        /// <summary>
        /// Идентификатор исходного объекта.
        /// </summary>
        [DataMember]
        public int SourceId { get; set; }

        /// <summary>
        /// Тип исходного объекта.
        /// </summary>
        [DataMember]
        public DomainModel? SourceType { get; set; }

        /// <summary>
        /// The link fields take part in the hash, so cached results of different links do not mix.
        /// </summary>
        public override string GetStringForHash()
        {
            return base.GetStringForHash() + "|" + SourceType + "|" + AssociationType + "|" + IsLinked + "|" + SourceId;
        }

        protected override bool IsEqualsTo(object obj)
        {
            var query = obj as QueryLinkObject;
            return base.IsEqualsTo(obj) && query.SourceType == SourceType && query.AssociationType == AssociationType
                && query.IsLinked == IsLinked && query.SourceId == SourceId;
        }
    }
}
