using System;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Помечает класс сущности предметной области WinNcc и указывает модели, к которым она относится.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class WinNccDomainEntityAttribute : Attribute
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WinNccDomainEntityAttribute"/>.
        /// </summary>
        /// <param name="domainModels">Модели, к которым относится сущность.</param>
        public WinNccDomainEntityAttribute(params DomainModel[] domainModels)
        {
            DomainModels = domainModels;
        }

        /// <summary>
        /// Получает модели, к которым относится сущность.
        /// </summary>
        public DomainModel[] DomainModels { get; private set; }
    }
}
