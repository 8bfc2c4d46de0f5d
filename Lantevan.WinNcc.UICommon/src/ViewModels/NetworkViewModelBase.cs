/*
 * A view model for one network exposes its name, number and description straight from the DTO
 * proxy, and loads its export record, import record and two gate coordinators only when they are
 * first read. The loaded objects are cached in fields, and the export and import status texts are
 * built from them. Both status texts check IsDependentAndUntrusted first, so reading either one
 * loads the own gateway coordinator. OnContextRefreshed clears every cache and load flag, so the
 * next read fetches fresh objects.
 */
using System.Linq.Expressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///     Модель представления активной сети передачи данных.
    /// </summary>
    public class NetworkViewModelBase : MainWindowElementViewModel
    {
        private ExportDto exportDto;
        private ImportDto importDto;
        /// <summary>
        /// Set once a load has been tried, so a missing export or import record, where GetObject
        /// returned null, is not requested again on every read until the next context refresh.
        /// </summary>
        private bool isExportLoaded;
        private bool isImportLoaded;
        /// <summary>
        /// Null means either not loaded yet or not available; unlike export and import there is no
        /// flag, so a lookup that returns null is retried on the next read.
        /// </summary>
        private CoordinatorDto ownGateCoordinator;
        private CoordinatorDto trustedGateCoordinator;

        /// <summary>
        ///     Инициализирует новый объект класса <see cref="NetworkViewModelBase" />.
        /// </summary>
        /// <param name="model">Контекст модели.</param>
        public NetworkViewModelBase(IModelContext<BaseDto> model)
            : base(model)
        {
        }

        /// <summary>
        ///     Получает статус экспорта.
        /// </summary>
        [ContextDependentProperty]
        public string DisplayExportStatus
        {
            get
            {
                // A non-main network with no own gateway coordinator shows the interaction-not-set
                // text whatever its export record says.
                if (this.IsDependentAndUntrusted)
                {
                    return Resources.InteractionIsNotSet;
                }
                // This tests the raw trusted gateway key on the network DTO, not the loaded
                // coordinator. With no trusted gateway, a RequireSending status is shown as
                // needing a save to file instead.
                if (this.Network.TrustedGateCoordinator == null &&
                    this.ExportStatus == ExportStatus.RequireSending)
                {
                    return Resources.SavingToFileIsRequired;
                }
                // In every other case the localized description of the enum value is shown.
                return EnumHelper.GetResourceDescription(this.ExportStatus);
            }
        }

        /// <summary>
        ///     Получает статус импорта.
        /// </summary>
        [ContextDependentProperty]
        public string DisplayImportStatus
        {
            get
            {
                if (this.IsDependentAndUntrusted)
                {
                    return Resources.InteractionIsNotSet;
                }
                return EnumHelper.GetResourceDescription(this.ImportStatus);
            }
        }

        /// <summary>
        ///     Получает информацию об экспорте.
        /// </summary>
        public ExportDto Export
        {
            get
            {
                // The flag is set before the fetch. For example, if the first read gets null,
                // later reads return null at once without calling GetObject.
                if (this.exportDto == null && !this.isExportLoaded)
                {
                    this.isExportLoaded = true;
                    // Export and import records are looked up by the same Id as the network proxy.
                    this.exportDto = this.GetObject<ExportDto>(this.DtoProxy.Id);
                }

                return this.exportDto;
            }
        }

        /// <summary>
        ///     Получает статус экспорта контрольной информации.
        /// </summary>
        [ContextDependentProperty]
        public ExportStatus ExportStatus
        {
            get
            {
                if (this.Export != null)
                {
                    return this.Export.ExportStatus;
                }

                // Having no export record is reported as NoExport, so callers never get null here.
                return ExportStatus.NoExport;
            }
        }

        /// <summary>
        ///     Получает дату последнего изменения статуса экспорта.
        /// </summary>
        public string ExportStatusDateChange
        {
            get
            {
                if (this.Export != null)
                {
                    return this.Export.ChangeStatusDate.ToString();
                }
                // An empty string, not null, when there is no export record to take a date from.
                return string.Empty;
            }
        }

        /// <summary>
        ///     Получает информацию об импорте.
        /// </summary>
        public ImportDto Import
        {
            get
            {
                if (this.importDto == null && !this.isImportLoaded)
                {
                    this.isImportLoaded = true;
                    // Same one-time load as Export, with its own flag.
                    this.importDto = this.GetObject<ImportDto>(this.DtoProxy.Id);
                }

                return this.importDto;
            }
        }

        /// <summary>
        ///     Получает статус импорта контрольной информации.
        /// </summary>
        [ContextDependentProperty]
        public ImportStatus ImportStatus
        {
            get
            {
                if (this.Import != null)
                {
                    return this.Import.ImportStatus;
                }

                // Having no import record is reported as NoImport.
                return ImportStatus.NoImport;
            }
        }

        /// <summary>
        ///     Получает дату последнего изменения статуса импорта.
        /// </summary>
        public string ImportStatusDateChange
        {
            get
            {
                if (this.Import != null)
                {
                    return this.Import.ChangeStatusDate.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///     Получает признак того, что сеть не является основной и координатор внутреннего КШ не задан.
        /// </summary>
        public bool IsDependentAndUntrusted => this.DtoProxy.NetworkType != Lantevan.WinNcc.Contracts.Enumerations.NetworkType.Main && OwnGateCoordinator == null;

        /// <summary>
        ///     Возвращает максимальную версию контрольной информации.
        /// </summary>
        public int MaxVer => this.Network.MaxVer;

        /// <summary>
        ///     Получает активную сеть.
        /// </summary>
        public NetworkDto Network => this.Context.Value as NetworkDto;

        /// <summary>
        ///     Получает или задает описание активной сети.
        /// </summary>
        public string NetworkDescription
        {
            // Reads and writes go straight to the proxy, with no change notification raised here.
            get { return this.DtoProxy.Description; }
            set { this.DtoProxy.Description = value; }
        }

        /// <summary>
        ///     Получает или задает имя активной сети
        /// </summary>
        public virtual string NetworkName
        {
            get { return this.DtoProxy.Name; }
            set { this.DtoProxy.Name = value; }
        }

        /// <summary>
        ///     Получает порядковый номер активной сети.
        /// </summary>
        public int NetworkNumber => this.DtoProxy.Number;

        /// <summary>
        ///     Получает тип ПО УКЦ.
        /// </summary>
        public string NetworkType => this.Network.SoftwareType;

        /// <summary>
        ///     Получает координатора внутреннего КШ.
        /// </summary>
        public CoordinatorDto OwnGateCoordinator
        {
            get
            {
                if (this.ownGateCoordinator == null)
                {
                    // The null check uses the key on the context's network DTO, while the fetch
                    // below uses the proxy's key.
                    var ogwKey = (this.Context.Value as NetworkDto).OwnGateCoordinator;
                    if (ogwKey != null)
                    {
                        // The proxy key is cast to int? and a null key becomes 0. For example, key
                        // 5 loads GetObject<CoordinatorDto>(5).
                        this.ownGateCoordinator = this.GetObject<CoordinatorDto>(((int?)this.DtoProxy.OwnGateCoordinator).GetValueOrDefault());
                    }
                }

                return this.ownGateCoordinator;
            }
        }

        /// <summary>
        ///     Получает имя координатора внутреннего КШ.
        /// </summary>
        [ContextDependentProperty]
        public string OwnGateCoordinatorName => OwnGateCoordinator == null ? null : this.OwnGateCoordinator.Name;

        /// <summary>
        ///     Получает координатора внешнего КШ.
        /// </summary>
        public CoordinatorDto TrustedGateCoordinator
        {
            get
            {
                if (this.trustedGateCoordinator == null)
                {
                    var tgwKey = (this.Context.Value as NetworkDto).TrustedGateCoordinator;
                    if (tgwKey != null)
                    {
                        // Unlike the own gateway, both the check and the fetch use the key from
                        // the context's network DTO.
                        this.trustedGateCoordinator = this.GetObject<CoordinatorDto>((this.Context.Value as NetworkDto).TrustedGateCoordinator.GetValueOrDefault());
                    }
                }

                return this.trustedGateCoordinator;
            }
        }

        /// <summary>
        ///     Получает имя координатора внешнего КШ.
        /// </summary>
        [ContextDependentProperty]
        public string TrustedGateCoordinatorName
        {
            get
            {
                // Gives the coordinator name when a trusted coordinator is loaded. When both
                // coordinators are missing, the result stays null.
                string result = this.TrustedGateCoordinator == null ? null : this.TrustedGateCoordinator.Name;
                // An own gateway with no trusted one shows the not-set text, so the field is not
                // left blank.
                if (this.OwnGateCoordinator != null && this.TrustedGateCoordinator == null)
                {
                    result = Resources.NotSet;
                }
                return result;
            }
        }

        /// <summary>
        /// Выполняется после обновления контекста.
        /// </summary>
        protected override void OnContextRefreshed()
        {
            // Clearing the cached objects alone would not be enough, because the load flags would
            // still block a reload. Both are reset, so the next read of Export or Import calls
            // GetObject again.
            this.importDto = null;
            this.exportDto = null;
            this.ownGateCoordinator = null;
            this.trustedGateCoordinator = null;
            this.isExportLoaded = false;
            this.isImportLoaded = false;
            // Change notification for NeedsUserAttention is raised after the caches are cleared
            // and before the base refresh logic runs.
            this.Notify(() => NeedsUserAttention);
            base.OnContextRefreshed();
        }
    }
}
