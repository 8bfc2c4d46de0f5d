using System;
using System.Text;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.NHibernate.Maps;
using System.Linq;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Представляет данные системного пользователя.
    /// </summary>
    [WinNccDomainEntity]
    public class SystemUser : DomainObject, INccEntity2
    {
        #region private поля

        //  <summary>
        //  Имя для входа в систему.
        //  </summary>
        private string login;

        //  <summary>
        //  Пароль пользователя.
        //  </summary>
        private byte[] password;

        //  <summary>
        //  Дата последнего изменения пароля.
        //  </summary>
        private DateTime lastChangePasswordDate;

        //  <summary>
        //  Необходимо ли сменить пароль при следующей авторизации?
        //  </summary>
        private bool shouldChangePasswordAfterAuthorisation;

        //  <summary>
        //  Соль, по которой вычисляется хэш пароля.
        //  </summary>
        private Guid salt;
        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Один из обязательных параметров равен null
        /// </exception>
        public SystemUser(string login, byte[] password) : this()
        {
            // Only the login is validated before the id and salt are set; a null or empty password
            // is rejected further down with ArgumentException rather than ArgumentNullException.
            if (string.IsNullOrEmpty(login))
                throw new ArgumentNullException("login");

            // The id is assigned here because the mapping for this entity does not generate one on
            // insert.
            Id = EntityIdGenerator.NextId<SystemUser>();
            Login = login;
            // A fresh salt per user means two users with the same password get different stored
            // hashes.
            Salt = Guid.NewGuid();

            // Password validity is checked only after Login and Salt are set, so a rejected
            // password still leaves Imito recomputed on the discarded instance.
            if (!CheckPassword(password))
                throw new ArgumentException("password");

            // Only the salted hash is kept; the plain password bytes are not stored in any field.
            Password = HashProvider.GetHash(password, Salt);
            LastChangePasswordDate = DateTime.Now;
            // A newly created user is always forced to change the password at the next login;
            // SetPassword clears this flag.
            ShouldChangePasswordAfterAuthorisation = true;
        }

        /// <summary>
        /// Конструктор для nhibernate (БЕЗ ИЗМЕНЕНИЙ!!!)
        /// </summary>
        /// <remarks>
        /// ВНИМАНИЕ: этот конструктор обязателен для корректной работы nhibernate!
        /// </remarks>
        protected SystemUser()
        {
            // NHibernate calls this constructor when loading, so the state entry must be created
            // here as well as for new users.
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Имя для входа в систему.
        /// </summary>
        public virtual string Login
        {
            get { return login; }
            protected set
            {
                login = value;
                // Every setter of a field that feeds the checksum recomputes Imito, so Imito
                // always matches the last assigned values.
                SetImito();
            }
        }

        /// <summary>
        /// Пароль пользователя.
        /// </summary>
        public virtual byte[] Password
        {
            get { return password; }
            protected set
            {
                password = value;
                SetImito();
            }
        }

        /// <summary>
        /// Дата последнего изменения пароля.
        /// </summary>
        public virtual DateTime LastChangePasswordDate
        {
            get { return lastChangePasswordDate; }
            protected set
            {
                lastChangePasswordDate = value;
                SetImito();
            }
        }

        /// <summary>
        /// Необходимо ли сменить пароль при следующей авторизации?
        /// </summary>
        public virtual bool ShouldChangePasswordAfterAuthorisation
        {
            get { return shouldChangePasswordAfterAuthorisation; }
            protected set
            {
                shouldChangePasswordAfterAuthorisation = value;
                SetImito();
            }
        }

        /// <summary>
        /// Соль, по которой вычисляется хэш пароля.
        /// </summary>
        public virtual Guid Salt
        {
            get { return salt; }
            protected set
            {
                salt = value;
                SetImito();
            }
        }

        /// <summary>
        /// Hash вызова всех свойств.
        /// </summary>
        public virtual byte[] Imito { get; protected set; }

        /// <summary>
        /// Описание системного пользователя.
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Возвращает состояние сущности.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Устанавливает новый пароль (NCC-7642).
        /// </summary>
        /// <param name="newPassword">новый пароль.</param>
        /// <param name="oldPassword">старый пароль.</param>
        /// <returns>Результат установки нового пароля.</returns>
        public virtual bool SetPassword(byte[] newPassword, byte[] oldPassword)
        {
            // Both passwords must be non-null and non-empty; otherwise the method returns false
            // without touching any state.
            if (!CheckPassword(oldPassword) || !CheckPassword(newPassword))
                return false;

            byte[] oldPasswordHash = HashProvider.GetHash(oldPassword, Salt);
            // The old password is verified against the current salt before the salt is replaced,
            // so this order must not change.
            if (!CompareBytes(Password, oldPasswordHash))
            {
                WinNccLogger.WriteDebug("Старый пароль не совпадает", "Authentication");
                return false;
            }

            // A new salt is generated on every successful change, so the new hash differs even if
            // the same password is set again.
            Salt = Guid.NewGuid();
            Password = HashProvider.GetHash(newPassword, Salt);
            LastChangePasswordDate = DateTime.Now;

            // Assigning only when true avoids an extra Imito recalculation when the flag is
            // already false.
            if (ShouldChangePasswordAfterAuthorisation)
                ShouldChangePasswordAfterAuthorisation = false;

            return true;
        }

        /// <summary>
        /// Проверка пароля.
        /// </summary>
        /// <param name="password">Пароль для проверки.</param>
        public virtual bool ValidatePassword(byte[] password)
        {
            // Unlike SetPassword, there is no null or empty check here, so input validation
            // depends on HashProvider.GetHash.
            byte[] hash = HashProvider.GetHash(password, Salt);
            return CompareBytes(hash, Password);
        }

        /// <summary>
        /// Устанавливает контрольную сумму свойств текущей сущности.
        /// </summary>
        private void SetImito()
        {
            var imitoBuilder = new StringBuilder();
            // The password hash enters as Base64 text, so a changed hash changes Imito.
            imitoBuilder.Append(Password == null ? string.Empty : Convert.ToBase64String(Password));
            imitoBuilder.Append(Login);
            imitoBuilder.Append(ShouldChangePasswordAfterAuthorisation);
            // LastChangePasswordDate is formatted with the current culture, so the same date can
            // give a different Imito under another culture.
            imitoBuilder.Append(LastChangePasswordDate.ToString());
            imitoBuilder.Append(Salt.ToString());
            Imito = HashProvider.CalculateImito(imitoBuilder.ToString());
        }

        /// <summary>
        /// Проверяет валиден ли пароль.
        /// </summary>
        private bool CheckPassword(byte[] password)
        {
            return password != null && password.Length > 0;
        }

        #region uility
        private bool CompareBytes(byte[] firstArray, byte[] secondArray)
        {
            // Both arrays must be non-null; a null argument throws NullReferenceException here.
            if (firstArray.Length != secondArray.Length)
                return false;

            // The loop stops at the first differing byte, so the running time depends on how long
            // the matching prefix is.
            for (int i = 0; i < firstArray.Length; i++)
            {
                if (firstArray[i] != secondArray[i])
                    return false;
            }

            return true;
        }
        #endregion
    }
}
