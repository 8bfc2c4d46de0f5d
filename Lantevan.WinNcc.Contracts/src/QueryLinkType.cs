namespace Lantevan.WinNcc.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип выборки объектов, имеющих связи
    /// </summary>
    public enum QueryLinkType
    {
        /// <summary>
        /// Объект имеющих связи указанного типа
        /// </summary>
        [EnumMember]
        WithOneType,

        /// <summary>
        /// Объекты не имеющих связи указанного типа
        /// </summary>
        [EnumMember]
        WithoutAssociation,

        /// <summary>
        /// Объекты имеющих связи любого типа
        /// </summary>
        [EnumMember]
        WithAssociation,

        /// <summary>
        /// Объекты имеющих связи указанного типа и любую связь
        /// </summary>
        [EnumMember]
        WithOneTypeAndAssociation,

        /// <summary>
        /// Связи к самому себе
        /// </summary>
        [EnumMember]
        ToSelfAssociationSpecialCase
    }
}
