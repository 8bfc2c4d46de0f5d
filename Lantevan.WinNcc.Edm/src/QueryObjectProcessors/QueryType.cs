using Common = Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Edm.QueryObjectProcessors
{
    using System.Data.Entity;
    using System.Runtime.Serialization;
    using Lantevan.WinNcc.Contracts;

    /// <summary>
    /// Представляет тип запроса которым обрабатывается <see cref="QueryObject"/> 
    /// </summary>
    internal enum QueryType
    {
        /// <summary>
        /// Простой запрос, объекта без обработки вложенных сущностей-связей
        /// </summary>
        [EnumMember]
        SimpleQuery,

        /// <summary>
        /// Запрос типа сущности-связи с учетом значения самой сущности.
        /// Представляет тип запроса, при котором запрашиваемый тип сущности-связи не учитывается
        /// </summary>
        [EnumMember]
        LinkQueryWithoutCrossType,

        /// <summary>
        /// Запрос типа сущности-связи с учетом значения самой сущности и её типом.
        /// Представляет тип запроса, при котором запрашиваемый тип сущности-связи учитывается
        /// </summary>
        [EnumMember]
        LinkQueryWithCrossType,
    }
}
