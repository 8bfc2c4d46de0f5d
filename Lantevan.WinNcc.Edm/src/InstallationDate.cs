/*
 * Keeps a date together with a random salt and a hash computed over that date, so the stored date
 * can later be checked against its hash. The internal constructor sets the date, salt and hash in
 * one step. The protected constructor leaves all three for NHibernate to fill from the database,
 * after which CheckMac repeats the same computation and compares.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    ///     Сущность, описывающая дату
    /// </summary>
    public class InstallationDate : EntityKeyObject
    {
        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="date">Дата</param>
        internal InstallationDate(DateTime date)
        {
            SetDate(date);
        }

        /// <summary>
        ///     Конструктор для NHibernate
        /// </summary>
        protected InstallationDate()
        {
        }

        /// <summary>
        ///     Дата
        /// </summary>
        public virtual DateTime Date { get; protected set; }

        /// <summary>
        ///     Мак
        /// </summary>
        public virtual byte[] Mac { get; protected set; }

        /// <summary>
        ///     Соль
        /// </summary>
        public virtual Guid Salt { get; protected set; }

        /// <summary>
        ///     Проверить хэш
        /// </summary>
        public virtual bool CheckMac()
        {
            // The bytes must be built exactly as SetDate builds them; ToBinary also encodes Kind,
            // so any change in Kind or ticks gives a different hash.
            var dateBytes = BitConverter.GetBytes(Date.ToBinary());

            var hash = HashProvider.GetHash(dateBytes, Salt);

            // True only if every byte matches; Mac must be set, because SequenceEqual throws on
            // null.
            return hash.SequenceEqual(Mac);
        }

        private void SetDate(DateTime date)
        {
            // A fresh salt is made on each call, so two objects with the same date still get
            // different Mac values.
            Salt = Guid.NewGuid();

            // Drops sub-second ticks and resets Kind to Unspecified, so 10:15:30.750 becomes
            // 10:15:30; the hash covers this truncated value, not the argument.
            Date = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);

            var dateBytes = BitConverter.GetBytes(Date.ToBinary());

            Mac = HashProvider.GetHash(dateBytes, Salt);
        }
    }
}
