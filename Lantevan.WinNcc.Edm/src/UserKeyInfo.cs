using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Хранит информацию, полученную от КСА, о текущем ВК ИЛИ о резервном множестве ВК.
    /// </summary>
    [WinNccDomainEntity(DomainModel.None, DomainModel.KcaToNcc)]
    public class UserKeyInfo : DomainObject
    {
        /// <summary>
        /// Свойство-маркер. 0 означает, что информация хранит информацию о текущем ВК. -1 означает информацию о резервном множестве.
        /// </summary>
        public virtual int CurrentPersonalKeyVariant { get; set; }

        /// <summary>
        /// Для свойства CurrentPersonalKeyVariant = <see cref="Lantevan.WinNcc.Contracts.PersonalKeyVariant.Main"/>  запись будет содержать данные только относительно основного ВК.
        /// </summary>
        public virtual DateTime? Date { get; set; }

        /// <summary>
        /// Относится только к резервному множеству ВК.
        /// </summary>
        public virtual int? FirstPersonalKeyNumberInReserveSet { get; set; }

        /// <summary>
        /// Закодированный массив байт, полученный от КСА.
        /// </summary>
        public virtual byte[] KeyInfo { get; set; }

    }
}
