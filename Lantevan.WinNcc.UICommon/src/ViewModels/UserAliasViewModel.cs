using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления псевдонима сотрудника
    /// </summary>
    public class UserAliasViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Длина псевдонима
        /// </summary>
        private const int UserAliasLength = 245;

        /// <summary>
        /// Конструктор представления псевдонима сотрудника
        /// </summary>
        /// <param name="context">Контекст объекта псевдонима сотрудника</param>
        public UserAliasViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Конструктор представления псевдонима сотрудника
        /// </summary>
        /// <param name="model">Псевдоним сотрудника</param>
        public UserAliasViewModel(BaseDto model)
            : base(model)
        {
        }

        /// <summary>
        /// Имя псевдонима сотрудника
        /// </summary>
        public string AliasName
        {
            get { return DtoProxy.Name; }
            set { DtoProxy.Name = value; }
        }

        /// <summary>
        /// Делегат, который проверяет уникальность псевдонима
        /// </summary>
        public Func<bool> CheckUniqueness { get; set; }

        /// <summary>
        /// Проверка свойста на корректность
        /// </summary>
        /// <param name="columnName">Наименование свойства</param>
        /// <returns>Ошибка или NULL, если ошибки нет</returns>
        protected override string ValidateProperty(string columnName)
        {
            // Validation is keyed to "Name", the underlying DTO property, not "AliasName"; binding
            // errors raised under another name get null.
            if (columnName == "Name")
            {
                if (string.IsNullOrWhiteSpace(AliasName))
                {
                    return Resources.UserAliasCantBeEmpty;
                }
                // Whitespace-only names were already rejected above, so the limit counts raw
                // length including surrounding spaces.
                if (AliasName.Length > UserAliasLength)
                    return string.Format(Resources.UserAliasNameLengthCantExceedNSymbols, UserAliasLength);
                // Uniqueness is checked only when the owner has assigned a delegate; otherwise any
                // name passes this step.
                if (CheckUniqueness != null)
                {
                    if (!CheckUniqueness())
                        return Resources.UserAliasIsNotUnique;
                }
                // Runs only after the emptiness, length and uniqueness checks pass, so at most one
                // message is returned. A leading dot is judged after trimming whitespace, so " .a"
                // fails; "a.b" passes, "a.b.c" fails.
                if (AliasName.TrimStart().StartsWith(".") || AliasName.Count(c => c == '.') > 1)
                    return Resources.DotsInUserAlias;
            }
            return null;
        }
    }
}
