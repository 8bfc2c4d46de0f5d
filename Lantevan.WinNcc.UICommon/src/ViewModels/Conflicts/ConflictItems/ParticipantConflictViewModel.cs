using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems
{
	/// <summary>
	/// Предоставляет модель представления участника разрешаемого конфликта.
	/// </summary>
	public class ParticipantConflictViewModel : ViewModel
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ParticipantConflictViewModel"/> класса.
		/// </summary>
		public ParticipantConflictViewModel()
		{
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ParticipantConflictViewModel"/> класса.
		/// </summary>
		/// <param name="participant">Участник конфликта.</param>
		public ParticipantConflictViewModel(ParticipantDto participant)
		{
			// Produces text such as "Name (identifier)"; a null participant throws here, unlike
			// the linked variant.
			this.ParticipantDetails = string.Format("{0} ({1})", participant.Name, participant.InnerNetworkIdentifier);
			this.DomainModel = participant.DomainModel;
		}

		#region Properties

		/// <summary>
		/// Получает или задает модель домена участника конфликта.
		/// </summary>
		public DomainModel DomainModel
		{
			get
			{
				return this.domainModel;
			}

			set
			{
				this.domainModel = value;
				Notify("DomainModel");
			}
		}

		/// <summary>
		/// Получает или задает детали участника конфликта.
		/// </summary>
		public string ParticipantDetails
		{
			get
			{
				return this.participantDetails;
			}

			set
			{
				this.participantDetails = value;
				Notify("ParticipantDetails");
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Модель домена участника конфликта.
		/// </summary>
		private DomainModel domainModel;

		/// <summary>
		/// Детали участника конфликта.
		/// </summary>
		private string participantDetails;

		#endregion
	}

	/// <summary>
	/// Предоставляет модель представления связанных участников разрешаемого конфликта.
	/// </summary>
	public class LinkedParticipantConflictViewModel : ParticipantConflictViewModel
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LinkedParticipantConflictViewModel"/> класса.
		/// </summary>
		/// <param name="participant1">Первый участник конфликта.</param>
		/// <param name="participant2">Второй участник конфликта.</param>
		/// <param name="domainModel">Модель домена участников конфликта.</param>
		public LinkedParticipantConflictViewModel(ParticipantDto participant1, ParticipantDto participant2, DomainModel domainModel)
		{
			this.ParticipantDetails = string.Format("{0} - {1}", this.GetParticipantText(participant1), this.GetParticipantText(participant2));
			this.DomainModel = domainModel;
		}

		#region Private Methods

		/// <summary>
		/// A missing participant becomes an empty string, so a link with one unknown end renders as
		/// " - Name (id)".
		/// </summary>
		private string GetParticipantText(ParticipantDto participant)
		{
			if (participant == null)
			{
				return string.Empty;
			}

			return string.Format("{0} ({1})", participant.Name, participant.InnerNetworkIdentifier);
		}

		#endregion
	}
}
