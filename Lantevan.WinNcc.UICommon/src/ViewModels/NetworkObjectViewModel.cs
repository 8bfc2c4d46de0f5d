using System;
using Lantevan.WinNcc.Contracts.Dto;
using System.Text.RegularExpressions;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Предоставляет функциональность для доступа к данным DTO-объекта
    /// любого сетевого объекта и для проверки корректности этих данных.
    /// </summary>
    public abstract class NetworkObjectViewModel : DtoObjectViewModel
    {
        #region Properties

        /// <summary>
        /// Получает максимально допустимое количество символов в имени сетевого объекта.
        /// </summary>
        protected virtual int NetworkObjectNameMaxLength
        {
            // Default limit. Derived editors may override it, and the length check and its message
            // follow the new value.
            get { return 50; }
        }

        /// <summary>
        /// Получает имя свойства, представляющего имя сетевого объекта, значение которого
        /// должно быть провалидировано при изменении в нём данных.
        /// </summary>
        protected abstract string NetworkObjectNameProperty { get; }

        /// <summary>
        /// Получает сообщение, которое должно отображаться, когда имя сетевого объекта
        /// не имеет значения (e. g. пустая строка).
        /// </summary>
        protected abstract string NetworkObjectNameCantBeEmptyMessage { get; }

        /// <summary>
        /// Получает сообщение, которое должно отображаться, когда в имя сетевого объекта
        /// включены недопустимые символы.
        /// </summary>
        protected abstract string NetworkObjectNameContainsInvalidSymbolsMessage { get; }
        
        /// <summary>
        /// Получает сообщение, которое должно отображаться, когда имя сетевого объекта
        /// превышает максимально допустимую длину.
        /// </summary>
        protected abstract string NetworkObjectNameMaxLengthMessage { get; }
        
        #endregion

        #region Constructors

        #region public

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Lantevan.WinNcc.UICommon.ViewModels.NetworkObjectViewModel"/>.
        /// </summary>
        /// <param name="context">
        /// Контекст данных.
        /// </param>
        public NetworkObjectViewModel(IModelContext<BaseDto> context) : base(context)
        {
        }

        #endregion

        #endregion

        #region Methods

        #region public

        /// <summary>
        /// Проверяет имя сетевого объекта на уникальность среди имён сетевых объектов,
        /// и в случае их несоответствия, отображает соответсвующее сообщение.
        /// </summary>
        /// <returns>true, если проверка успешна, иначе - false.</returns>
        public virtual bool CheckNameUniquenessWithNotify()
        {
            // The base accepts every name. Derived editors override this to check uniqueness and
            // show their own message.
            return true;
        }

        /// <summary>
        /// Сохраняет изменения целевого и связанного объекта DTO в источнике данных.
        /// </summary>
        /// <returns>
        /// Результат сохранения данных.
        /// </returns>
        public override SaveDataResult SaveData()
        {
            // Trims only at save, so the user can still type spaces while editing. This throws if
            // Name is null, so validation has to run before saving.
            DtoProxy.Name = DtoProxy.Name.Trim();
            return base.SaveData();
        }

        #endregion

        #region protected

        /// <summary>
        /// Проверяет свойство, представляющее имя сетевого объекта, на корректность.
        /// </summary>
        /// <param name="columnName">
        /// Имя свойства для проверки.
        /// </param>
        /// <returns>
        /// null - если данные корректны, если нет - возвращает текст, отображающий описание ошибки.
        /// </returns>
        protected string ValidateNameProperty(string columnName)
        {
            // Any other property is left to the caller and yields null here.
            if (columnName == NetworkObjectNameProperty)
            {
                // Must come first: it returns for null, so the Trim and Regex calls below never
                // see a null name. Whitespace-only names count as empty.
                if (string.IsNullOrWhiteSpace(DtoProxy.Name))
                {
                    return NetworkObjectNameCantBeEmptyMessage;
                }
                // Length is counted after trimming, matching what SaveData stores. So "  abc  "
                // counts as 3 characters, and a name padded past the limit still passes if its
                // trimmed text fits.
                if (DtoProxy.Name.Trim().Length > NetworkObjectNameMaxLength)
                {
                    return NetworkObjectNameMaxLengthMessage;
                }
                // Rejects any of * ? : \ / " | & anywhere in the name. Unlike the length check,
                // this runs on the untrimmed value, but the space around the name never contains
                // these characters.
                if (Regex.IsMatch(DtoProxy.Name, @"[\*\?:\\/""\|\&]+"))
                {
                    return NetworkObjectNameContainsInvalidSymbolsMessage;
                }
            }

            return null;
        }

        #endregion

        #endregion
    }
}
