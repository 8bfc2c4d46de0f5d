using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems
{
	/// <summary>
	/// Предоставляет модель представления разрешаемого конфликта.
	/// </summary>
	public class ConflictItemViewModel : ViewModel
	{
		#region Constructors

		static ConflictItemViewModel()
		{
			// Built once per type from the enumeration's description attributes; values without
			// the attribute are left out, and their descriptions fall back to Name.
			conflictTypeNumbers = new Dictionary<ConflictTypeNumber, Tuple<string, string>>();

			foreach (var conflictType in (ConflictTypeNumber[])Enum.GetValues(typeof(ConflictTypeNumber)))
			{
				var memberInfo = typeof(ConflictTypeNumber).GetField(conflictType.ToString());
				var description = memberInfo.GetCustomAttributes(false).OfType<ConflictTypeDescriptionAttribute>().FirstOrDefault();
				if (description != null)
				{
					conflictTypeNumbers.Add(conflictType, new Tuple<string, string>(description.Message, description.Explanation));
				}
			}
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ConflictItemViewModel"/> класса.
		/// </summary>
		/// <param name="conflictType">Объект, представляющий данные о типе конфликта.</param>
		/// <param name="participants">Участники конфликта.</param>
		public ConflictItemViewModel(
			ConflictTypeDto conflictType, 
			IEnumerable<ParticipantDto> participants)
		{
			// A null type leaves the default type number and severity.
			if (conflictType != null)
			{
				this.ConflictTypeNumber = conflictType.ConflictTypeNumber;
				this.ConflictSeverity = conflictType.ConflictSeverity;
			}

			if (participants != null)
			{
				// A null participant sequence leaves Participants null.
				this.Participants = participants.Select(participantDto => new ParticipantConflictViewModel(participantDto)).ToList();
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Получает описание конфликта.
		/// </summary>
		public string ConflictDescription
		{
			get
			{
				return this.GetFormatedConflictDescription();
			}
		}

		/// <summary>
		/// Получает или задает класификацию серьезности конфликта.
		/// </summary>
		public ConflictSeverity ConflictSeverity
		{
			get
			{
				return this.conflictSeverity;
			}

			set
			{
				this.conflictSeverity = value;
				Notify("ConflictSeverity");
			}
		}

		/// <summary>
		/// Получает или задает тип конфликта.
		/// </summary>
		public ConflictTypeNumber ConflictTypeNumber
		{
			get
			{
				return this.conflictTypeNumber;
			}

			set
			{
				this.conflictTypeNumber = value;
				Notify("ConflictTypeNumber");
			}
		}

		/// <summary>
		/// Получает или задает участников конфликта.
		/// </summary>
		public IEnumerable<ParticipantConflictViewModel> Participants
		{
			get
			{
				return this.participants;
			}

			set
			{
				this.participants = value;
				Notify("Participants");
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Получает форматированный текст конфликта.
		/// </summary>
		/// <param name="withBoldText">Выделять ли текст ошибки полужирным начертанием.</param>
		/// <returns>Текст конфликта.</returns>
		public virtual string GetFormatedConflictDescription(bool withBoldText = true)
		{
			if (conflictTypeNumbers.ContainsKey(this.ConflictTypeNumber))
			{
				var conflictDescription = conflictTypeNumbers[this.ConflictTypeNumber];
				// Produces "Message(Explanation)" with no space before the parenthesis; the
				// license variant adds a space.
				return string.Format("{0}({1})", withBoldText ? this.GetBoldText(conflictDescription.Item1) : conflictDescription.Item1, conflictDescription.Item2);
			}

			return this.Name;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Получает полужирным начертанием текст.
		/// </summary>
		/// <param name="text">Исходный текст.</param>
		/// <returns>Текст, записанный полужирным начертанием.</returns>
		protected string GetBoldText(string text)
		{
			// Each word is wrapped separately and a trailing space follows every word, so "Key
			// expired" becomes "<b>Key</b> <b>expired</b> ".
			var words = text.Split(' ');
			return words.Aggregate(string.Empty, (current, word) => current + string.Format("{0}{1}{2} ", PrefixBoldText, word, PostfixBoldText));
		}

		#endregion

		#region Fields

		/// <summary>
		/// Содержит часть тэга, обрывающего выделение полужирным начертанием.
		/// </summary>
		protected const string PostfixBoldText = @"</b>";

		/// <summary>
		/// Содержит часть тэга, выделяющего полужирным начертанием.
		/// </summary>
		protected const string PrefixBoldText = @"<b>";

		/// <summary>
		/// Содержит соответствие номеров классификатора конфликтов с сообщением и возможным решением конфликта.
		/// </summary>
		protected static IDictionary<ConflictTypeNumber, Tuple<string, string>> conflictTypeNumbers;

		/// <summary>
		/// Класификация серьезности конфликта.
		/// </summary>
		private ConflictSeverity conflictSeverity;

		/// <summary>
		/// Тип конфликта.
		/// </summary>
		private ConflictTypeNumber conflictTypeNumber;

		/// <summary>
		/// Участники конфликта.
		/// </summary>
		private IEnumerable<ParticipantConflictViewModel> participants;
		#endregion
	}
}
