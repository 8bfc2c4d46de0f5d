using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems
{
	/// <summary>
	/// Предоставляет модель представления разрешаемого конфликта о связях между узлами.
	/// </summary>
	public class LinkedNodesItemViewModel : ConflictItemViewModel
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LinkedNodesItemViewModel"/> класса.
		/// </summary>
		/// <param name="conflictType">Объект, представляющий данные о типе конфликта.</param>
		/// <param name="participants">Участники конфликта.</param>
		/// <param name="properties">Доп. сведения.</param>
		public LinkedNodesItemViewModel(
			ConflictTypeDto conflictType,
			IEnumerable<ParticipantDto> participants,
			string properties)
			: base(conflictType, participants)
		{
			// The extra text holds a serialized list of pairs of participant identifiers; each
			// inner list must have at least two elements, or indexing throws.
			var links = SerializerHelper.DataContractSerializer.Deserialize<List<List<int>>>(properties);
			// Participants must not be null here, although the base constructor accepts null.
			var participantList = participants.ToList();
			var participantsViewModels = new List<ParticipantConflictViewModel>();
			foreach (var link in links)
			{
				// An identifier with no matching participant gives null, which the linked view
				// model shows as an empty side.
				var participant1 = participantList.FirstOrDefault(x => x.Id == link[0]);
				var participant2 = participantList.FirstOrDefault(x => x.Id == link[1]);
				participantsViewModels.Add(new LinkedParticipantConflictViewModel(participant1, participant2, DomainModel.NetworkNodesLink));
			}
			// Replaces the per-participant list built by the base constructor with one entry per
			// link.
			this.Participants = participantsViewModels;
		}

		#region Public Methods

		/// <summary>
		/// Получает форматированный текст конфликта.
		/// </summary>
		/// <param name="withBoldText">Выделять ли текст ошибки полужирным начертанием.</param>
		/// <returns>Текст конфликта.</returns>
		public override string GetFormatedConflictDescription(bool withBoldText = true)
		{
			if (conflictTypeNumbers.ContainsKey(this.ConflictTypeNumber))
			{
				var conflictDescription = conflictTypeNumbers[this.ConflictTypeNumber];
				return string.Format(
					"{0} {1}. {2}",
					withBoldText ? this.GetBoldText(conflictDescription.Item1) : conflictDescription.Item1,
					conflictDescription.Item2,
					Resources.SetLink);
			}

			return this.Name;
		}

		#endregion
	}
}
