/*
 * Loads a partner network's interaction file and prepares the next wizard step from the server's
 * reply. When the user picks an .lzh file, the open command reads the whole file into memory,
 * uploads it through the service and keeps the request id that comes back on the upload data.
 * OnEventsOccured handles only events carrying that id. If the server reports exactly one added
 * import, the page loads it and looks up its network. If that network has an own gate coordinator,
 * the page checks the import and sends the user either to the conflict page or to the changes
 * page. Errors or warnings for the request show a message box and clear the path.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Lantevan.WinNcc.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Microsoft.Win32;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
	/// <summary>
	/// Представляет страницу мастера установления сетевого взаимодействия. Страница предназначена для выбора файла с информацией о синхронизации
	/// </summary>
	public class NetworkInteractionChooseFilesPageViewModel : WizardPageViewModel
	{
		private readonly DelegateCommand openFileCommand = new DelegateCommand();

		private readonly SetNetworkInteractionCommand setInteractionCommand = new SetNetworkInteractionCommand();

		/// <summary>
		/// Stays null until the server reports the import for the current upload, and is set back
		/// to null on every new upload.
		/// </summary>
		private Contracts.Dto.ImportContentDto importInfo;

		private bool isCreateInteraction;

		private string filePath = String.Empty;

		/// <summary>
		/// Id of the most recent upload; events with any other RequestId are ignored, so replies to
		/// an earlier file cannot change the page.
		/// </summary>
		private Guid requestId;

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkInteractionChooseFilesPageViewModel"/> class.
		/// </summary>
		public NetworkInteractionChooseFilesPageViewModel(int requiredNetworkNumber = 0)
		{
			HelpTopicIdentifier = "Load_Partner_Network_Information.htm";
			PageTitle = Resources.LoadingInternetworkInformationFromFile;
			DialogTitle = Resources.LoadingNetworkInteraction;
			Description = string.Format(Resources.ThisMasterWillHelpLoadInternetworkInteractionFromFileAndProcessIt, Environment.NewLine, Environment.NewLine);
			PageIcon = ResourceHelper.GetResource<ImageSource>("imgLoadNetworkInteraction");
			ViewModelTemplate = "NetworkInteractionChooseFilesTemplate";

			InitCommands(requiredNetworkNumber);

			// Placeholder only; OnEventsOccured replaces it with the conflict page or the changes
			// page once the import has been checked.
			NextPage = new WizardPageViewModel();

			// Next stays disabled until an uploaded file resolves to a network that already has an
			// own gate coordinator.
			AllowNext = false;
		}

		/// <summary>
		/// Возвращает или задает путь к файлу с информацией о синхронизации с другой сетью
		/// </summary>
		public string FilePath
		{
			get { return filePath; }
			set
			{
				filePath = value;
				Notify("FilePath");
			}
		}

		/// <summary>
		/// Информация об импортируемых данных
		/// </summary>
		public ImportContentDto ImportInfo
		{
			get { return importInfo; }
			set
			{
				importInfo = value;
				Notify("ImportInfo");
				// These properties are computed from ImportInfo and store nothing themselves, so
				// each one has to be notified whenever ImportInfo changes.
				Notify(() => InteractionNotSetMessageString);
				Notify(() => IsInteractionInfoOld);
				Notify(() => ShowNetworkInformation);
				Notify(() => IsAvailableComment);
			}
		}

		/// <summary>
		/// Строка сообщения, что выбранная сеть не имеет сетевого взаимодействия
		/// </summary>
		public string InteractionNotSetMessageString
		{
			get
			{
				return ImportInfo != null ? string.Format(Resources.NetworkInteractionWithNetworkIsNotEstablished, ImportInfo.NetworkNumber) : null;
			}
		}

		/// <summary>
		/// Флаг, указывающий на наличие комментария в выбранном файле информации о синхронизации
		/// </summary>
		public bool IsAvailableComment
		{
			get
			{
				return ImportInfo != null && !string.IsNullOrWhiteSpace(ImportInfo.Comment);
			}
		}

		/// <summary>
		/// Возвращает или задает значение, определяющее, требуется ли создать сетевое взаимодействие после загрузки файла
		/// </summary>
		public bool IsCreateInteraction
		{
			get { return isCreateInteraction; }
			private set
			{
				isCreateInteraction = value;
				Notify("IsCreateInteraction");
			}
		}

		/// <summary>
		/// Флаг, указывающии на устаревшие выбранного файла информации о синхронизации
		/// </summary>
		public bool IsInteractionInfoOld
		{
			get
			{
				if (ImportInfo != null && ImportInfo.IsInteractionInfoOld)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Команда выбора файла с информацией о сетевом взаимодействии
		/// </summary>
		public DelegateCommand OpenFileCommand
		{
			get { return openFileCommand; }
		}

		/// <summary>
		/// Команда установления синхронизации
		/// </summary>
		public SetNetworkInteractionCommand SetInteractionCommand
		{
			get { return setInteractionCommand; }
		}

		/// <summary>
		/// Флаг, указывающий, что нужно показывать информацию о сети
		/// </summary>
		public bool ShowNetworkInformation
		{
			get
			{
				if (ImportInfo != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Валидация страницы мастера
		/// </summary>
		/// <returns>Возвращает истину если валидация прошла успешно, иначе - ложь</returns>
		public override bool Validate()
		{
			if (IsInteractionInfoOld)
			{
				// Asked only for outdated files; Continue gives true, while Cancel or closing the
				// box (null) keeps the wizard on this page.
				bool? result = CustomMessageBox.Show(
					new MessageBoxViewModel
					{
						YesButtonText = Resources.btnContinue,
						IsCancelButtonVisible = true,
						CancelButtonText = Resources.cancel,
						IsNoButtonVisible = false,
						Caption = Resources.LoadingInternetworkInformationFromFile,
						Message = Resources.SelectedFileContainsOutdatedInformation,
						ShowAdditionalInfoInExpander = false,
						ShowAdditionalInfo = false
					}, 400);

				if (result != null && result.Value)
				{
					return true;
				}
				return false;
			}
			return true;
		}

		/// <see cref="UICommon.ViewModels.WizardViewModel.OnEventsOccured"/>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			// Gathers object ids from every "ImportContent added" event in the batch; two such
			// events with one id each give a count of 2, and the branch below is then skipped.
			var info = args.EventsData.OfType<CompositeObjectEventData>()
				.Where(arg => arg.EntityType == DomainModel.ImportContent && arg.EventType == DomainEventType.Added)
				.SelectMany(arg => arg.ObjectIdentifiers).ToList();

			if (args.RequestId == requestId && info.Count == 1)
			{
				var queryObject = new QueryObject(DomainModel.ImportContent);
				// With the "In" filter and exactly one id in the list, the query matches a single
				// import.
				queryObject.Filters.AddProperty("Id", info, FilterOperator.In);

				var dtoInfo = ViewModel.service.GetEntityObjectsByQuery(queryObject);
				// First throws if the service returns no ImportContentDto for the reported id.
				ImportInfo = dtoInfo.OfType<ImportContentDto>().First();

				queryObject = new QueryObject(DomainModel.Network);
				queryObject.Filters.AddProperty("Id", ImportInfo.NetworkId);

				var networkDto = ViewModel.service.GetEntityObjectsByQuery(queryObject)
					.OfType<NetworkDto>()
					.FirstOrDefault();
				// Also true when no network record is found; in both cases the user cannot go on
				// from this page.
				IsCreateInteraction = networkDto == null || networkDto.OwnGateCoordinator == null;
				if (!IsCreateInteraction)
				{
					// The cast throws if this page runs inside a wizard with a different context
					// type.
					var modelContext = (NetworkInteractionLoadImportWizardContext)PageContext;
					// Cleared first so errors from an earlier file do not add to those of the new
					// one.
					modelContext.ErrorData.Clear();
					modelContext.ErrorData.AddRange(ViewModel.service.VerifyImport(networkDto.Number, LoadType.User));
					if (modelContext.ErrorData.Any())
					{
						NextPage = new NetworkInteractionShowImportConflictInconsistentDataViewModel(networkDto.Number, LoadType.User);
					}
					else
					{
						NextPage = new NetworkInteractionShowImportChangesPageViewModel(networkDto.Number, LoadType.User);
					}
					AllowNext = true;
				}
				else
				{
					AllowNext = false;
				}

				// Reset here, but the error block below can set it again for the same batch of
				// events.
				HasError = false;
			}
			// Deferred query: it is evaluated by Any and again by Select when the message is
			// built.
			var infoData = args.EventsData.OfType<InformationData>().Where(item => item.MessageType == MessageType.Error || item.MessageType == MessageType.Warning);
			if (args.RequestId == requestId && infoData.Any())
			{
				HasError = true;
				CustomMessageBox.Show(
					new MessageBoxViewModel
					{
						ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
						Caption = DialogTitle,
						IsYesButtonVisible = false,
						NoButtonText = "OK",
						ShowAdditionalInfo = true,
						ShowAdditionalInfoInExpander = false,
						Description = Resources.SelectOtherFileWithInternetworkInformation,
						Message = infoData.Select(item => item.Message).Aggregate((current, message) => current + Environment.NewLine + message)
					}, 400);
				// Only the path is cleared; ImportInfo and AllowNext keep whatever the block above
				// set for this batch.
				FilePath = String.Empty;
			}
		}

		/// <summary>
		/// The closure captures requiredNetworkNumber, and every upload sends it; the default is 0.
		/// </summary>
		private void InitCommands(int requiredNetworkNumber = 0)
		{
			openFileCommand.ExecuteDelegate = param =>
			{
				var dlg = new OpenFileDialog
				{
					AddExtension = true,
					CheckFileExists = true,
					Filter = "lzh files(*.lzh)|*.lzh",
					Multiselect = false
				};

				bool? result = dlg.ShowDialog();
				// ShowDialog returns a nullable bool, and only true (a file confirmed) goes on to
				// the upload.
				if (result == true)
				{
					// The file is copied whole into memory, and the position is rewound so the
					// upload reads the stream from its start; the stream is handed to the upload
					// data and is not disposed here.
					var memStream = new MemoryStream();
					var info = new FileInfo(dlg.FileName);
					using (var fileStream = File.OpenRead(info.FullName))
					{
						fileStream.CopyTo(memStream);
						memStream.Position = 0;
					}

					var dto = new NetworkInteractionData
					{
						LoadType = LoadType.User,
						RequiredNetworkNumber = requiredNetworkNumber,
						Name = info.Name,
						Content = memStream,
						SessionId = ViewModel.service.SessionId
					};

					ViewModel.service.UploadNetworkImport(dto);
					// Cleared right after the upload so the panels for the previous file are
					// hidden until the new reply arrives.
					ImportInfo = null;
					// Read from the upload data after the call and used to match incoming events.
					requestId = dto.RequestId;

					FilePath = dlg.FileName;

					// The id is also recorded in the shared RequestIdentifierCache.
					RequestIdentifierCache.RequestIdentifiers.Add(requestId);
				}
			};
		}
	}
}
