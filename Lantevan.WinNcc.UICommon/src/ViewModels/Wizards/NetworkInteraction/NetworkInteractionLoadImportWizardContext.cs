using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Models;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
	/// <summary>
	/// Представляет состояние и контекст объекта визарда для операции загрузки из локального гейта и импорта в локальный гейт объектов входящего взаимодействия с сетями
	/// </summary>
	public sealed class NetworkInteractionLoadImportWizardContext : NetworkInteractionWizardContextBase
	{
		/// <summary>
		/// Defaults to true, so incoming links are approved automatically unless the user clears
		/// the option.
		/// </summary>
		private bool automaticLinkApproval = true;

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public NetworkInteractionLoadImportWizardContext()
		{
			ErrorData = new List<ImportErrorDescription>();
			// In each tuple, Item1 marks a system message and Item2 holds the text. The loading
			// page uses only the text.
			InconsistentDataMessages = new List<Tuple<bool, string>>();
		}

		/// <summary>
		/// Возвращает или задает признак необходимости автоматического подтверждения для входящего линка при импорте из локального гейта
		/// </summary>
		public bool AutomaticLinkApproval
		{
			get { return automaticLinkApproval; }
			set
			{
				automaticLinkApproval = value;
				Notify(() => AutomaticLinkApproval);
			}
		}

		/// <summary>
		/// Содержит коллекцию данных об ошибках, возникших при выгрузки входящего взаимодействия с сетью
		/// </summary>
		public IList<ImportErrorDescription> ErrorData
		{
			get;
			private set;
		}

		/// <summary>
		/// Возвращает коллекцию данных, содержащих сообщения о несоответствии состояниия взаимодействия с сетью (Сообщение, Признак системного сообщения)
		/// </summary>
		public IList<Tuple<bool, string>> InconsistentDataMessages
		{
			get;
			private set;
		}
	}
}
