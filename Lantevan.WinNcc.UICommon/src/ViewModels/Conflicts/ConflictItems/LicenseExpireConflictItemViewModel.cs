using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems
{
	/// <summary>
	/// Предоставляет модель представления разрешаемого конфликта о близкой к окончанию лицензии.
	/// </summary>
	public class LicenseExpireConflictItemViewModel : ConflictItemViewModel
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LicenseExpireConflictItemViewModel"/> класса.
		/// </summary>
		/// <param name="conflictType">Объект, представляющий данные о типе конфликта.</param>
		/// <param name="participants">Участники конфликта.</param>
		/// <param name="properties">Доп. сведения (кол-во дней до окончания лицензии).</param>
		public LicenseExpireConflictItemViewModel(
			ConflictTypeDto conflictType,
			IEnumerable<ParticipantDto> participants,
			string properties)
			: base(conflictType, participants)
		{
			// The extra text must hold an integer; non-numeric text throws here, and null gives
			// zero.
			this.countOfDays = Convert.ToInt32(properties);
		}

		#region Public Methods

		/// <summary>
		/// Получает форматированный текст конфликта.
		/// </summary>
		/// <param name="withBoldText">Выделять ли текст ошибки полужирным начертанием.</param>
		/// <returns>Текст конфликта.</returns>
		public override string GetFormatedConflictDescription(bool withBoldText = true)
		{
			// Looked up without a key check, so a type with no description attribute throws here
			// instead of falling back to Name.
			var conflictDescription = conflictTypeNumbers[this.ConflictTypeNumber];
			// The message format takes three arguments: a plural form of "remain", the day count
			// and a plural form of "day", both chosen by the count.
			var message = string.Format(
				conflictDescription.Item1,
				LocalizationManager.Current.GetPlural(this.countOfDays, Resources.RemainPlural),
				this.countOfDays,
				LocalizationManager.Current.GetPlural(this.countOfDays, Resources.DayPlural));
			return string.Format("{0} ({1})", withBoldText ? this.GetBoldText(message) : message, conflictDescription.Item2);
		}

		#endregion

		#region Fields

		private readonly int countOfDays;

		#endregion
	}
}
