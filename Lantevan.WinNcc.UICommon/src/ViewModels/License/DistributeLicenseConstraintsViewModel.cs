/*
 * Keeps a grid of license-distribution rows (one row per license, with one numeric column per
 * member) and works out how many licenses are still free in each row. Free values are computed
 * once by the constructor, then again on every row property change arriving through
 * ReceiveWeakEvent and after each context rebuild. The constructor also stores a snapshot of the
 * starting state. HasChanges and SaveData compare the current context with that snapshot, and
 * SaveData sends only the licenses that differ to the service, keeping the request id.
 * OnEventsOccured uses that id to tell this view's own save from edits made elsewhere, and
 * Validate then refreshes from the server and resets the snapshot.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Properties;

    using Unity;

    #endregion

    /// <summary>
    /// Представляет viewmodel для редактирования ограничения распределения лицензий
    /// </summary>
    public abstract class DistributeLicenseConstraintsViewModel : BaseLicenseInformationViewModel
    {
        /// <summary>
        /// Контекст, созданный при инициализации viewmodel
        /// </summary>
        private LicensePropertyCollection initializationContext;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DistributeLicenseConstraintsViewModel" />.
        /// </summary>
        /// <param name="licenses">Коллекция лицензий</param>
        /// <param name="roles">Коллекция ролей</param>
        /// <param name="categories">Категории лицензий, отображаемых во views</param>
        public DistributeLicenseConstraintsViewModel(IEnumerable<LicenseInfoDescription> licenses, IEnumerable<AppliedTaskDto> roles, IEnumerable<LicenseCategory> categories = null)
            : base(licenses, roles, categories)
        {
            // Reset here and again on every save by SetDependentLicenseHasChanged, so it only ever
            // describes the most recent SaveData call.
            this.DependentLicenseHasChanged = false;
            // Baseline that HasChanges and GetChangedLicense diff against; taken before any edit,
            // and taken again only by Refresh.
            this.initializationContext = this.CreateCurrentLicensePropertyCollection();

            // Fills the computed Value column of every row before the view first shows the grid.
            this.UpdateFreeValues();
        }

        /// <summary>
        /// Свойства, которые нужно проигнорировать при вычислении свободных значений
        /// </summary>
        protected abstract string[] IgnoredProperties { get; }

        /// <summary>
        /// Возвращает или задает значение, определяющее была ли изменена зависимая лицензия
        /// </summary>
        protected bool DependentLicenseHasChanged { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether is sending request to server.
        /// </summary>
        public bool IsSendingRequestToServer { get; set; }

        /// <summary>
        /// Возвращает или задает значение, определяющее изменилось ли распределение лицензий
        /// </summary>
        protected bool IsLicenseDistributionChanged { get; set; }

        /// <summary>
        /// Возвращает или задает значение, определяющее сохранилось ли распределение лицензий
        /// </summary>
        public bool LicenseDistributionSaved { get; private set; }

        /// <summary>
        /// Идентификатор выполняемого запроса
        /// </summary>
        protected Guid RequestId { get; set; }

        /// <summary>
        /// Представление статуса.
        /// </summary>
        public IViewModel StatusView { get; set; }


        /// <summary>
        /// Возвращает экземпляр <see cref="IDialogService" />.
        /// </summary>
        protected IDialogService DialogService => Lantevan.WinNcc.Factories.ModelsFactory.Container.Resolve<IDialogService>();

        /// <summary>
        /// Есть ли в view model ошибки
        /// </summary>
        protected bool HasErrors
        {
            get
            {
                // True when at least one row was flagged by CalculateFreeValues as having a
                // negative free count; a missing context counts as no errors.
                return this.Context != null && this.Context.Value != null && this.Context.Value.Any(element => element.HasErrors);
            }
        }

        /// <inheritdoc/>
        public override Collection<CustomLicenseProperty> ApplyFilter()
        {
            // Only columns the user can currently see are passed to the filter, so hidden columns
            // are not searched.
            var columnNames = this.Columns.Where(x => x.IsVisible).Select(x => x.Name).ToList();

            return this.Context.Value.ApplyFilter(this.Filter, columnNames);
        }

        /// <summary>
        /// Проверяет был ли изменен контекст с момента инициализации
        /// </summary>
        /// <returns>Был ли изменен контекст с момента инициализации</returns>
        public bool HasChanges()
        {
            // Without a baseline there is nothing to compare against, so the view reports no
            // changes.
            if (this.initializationContext == null)
            {
                return false;
            }

            // Names listed in IgnoredProperties are dropped from the diff, so editing those alone
            // does not count as a change.
            var context = this.Context.Value;
            return this.GetChangedProperties(context, this.initializationContext).Any();
        }
    
        /// <inheritdoc/>
        public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // The event is only handled here for property changes raised by a license row;
            // anything else goes straight to the base handler.
            var eventArgs = e as PropertyChangedEventArgs;
            var customLicense = sender as CustomLicenseProperty;
            // CalculateFreeValues recomputes the row as a side effect and returns false, so after
            // recalculation the event still falls through to the base handler.
            if (managerType == typeof(PropertyChangedEventManager) && eventArgs != null && customLicense != null && 
                !this.IgnoredProperties.Contains(eventArgs.PropertyName) && this.CalculateFreeValues(customLicense))
            {
                return true;
            }

            return base.ReceiveWeakEvent(managerType, sender, e);
        }

        /// <inheritdoc/>
        public override void ReInitializeContext()
        {
            // Rebuilding the context replaces its rows, so the free values must be computed again
            // for the new rows.
            base.ReInitializeContext();

            this.UpdateFreeValues();
        }

        /// <summary>
        /// Сохраняет измененные данные
        /// </summary>
        /// <returns> Объект <see cref="SaveDataResult"/> содержащий   Id запроса и статус операции (успешно/неуспешно) </returns>
        public override SaveDataResult SaveData()
        {
            // Without a context nothing is sent and the result reports success with no request
            // made.
            if (this.Context == null)
            {
                return new SaveDataResult(true);
            }

            // Runs before the diff below, which reads Context.Value against the baseline.
            this.SaveChangesFromView();

            var changedLicenseInfo = this.GetChangedLicense();
            var changedLicenses = changedLicenseInfo.Select(licenseInfo => new LicenseDto(licenseInfo)).ToList();

            // Must run before the update is sent, while the pool returned by the service still
            // holds the values that existed before this save.
            this.SetDependentLicenseHasChanged(changedLicenses);

            SaveDataResult result = new SaveDataResult(ViewModel.service.UpdateLicenseConstraints(changedLicenses));
            // Kept so that OnEventsOccured can recognise server replies to this particular
            // request.
            this.RequestId = result.RequestId;

            return result;
        }

        /// <summary>
        /// Валидация.
        /// </summary>
        /// <returns>Возвращает коллекцию сообщений об ошибках.</returns>
        public IList<string> Validate(bool showMessage = true)
        {
            MessageBoxViewModel messageBoxViewModel = null;
            List<string> ret = new List<string>();
            // Set by OnEventsOccured when another request modified licenses; reloading here
            // discards local edits and replaces them with the server state.
            if (this.IsLicenseDistributionChanged)
            {
                ret.Add(Properties.Resources.LicenceDistributionWasUpdatedByAnotherAdmin);
                messageBoxViewModel = this.GetMessageBoxViewModel(Properties.Resources.LicenceDistributionWasUpdatedByAnotherAdmin2, Properties.Resources.CheckLicenceDistributionParams);

                this.Refresh();
            }


            // The error check runs only when no conflict was reported, so at most one message is
            // returned and shown.
            if (!ret.Any() && this.HasErrors)
            {
                ret.Add(Properties.Resources.LicenceCountIsInvalid);
                messageBoxViewModel = this.GetMessageBoxViewModel(Properties.Resources.LicenceCountIsInvalid, Properties.Resources.PossibleLicenceCountExceed);
            }

            if (showMessage && messageBoxViewModel != null)
            {
                // The message box opens with a width of 400.
                CustomMessageBox.Show(messageBoxViewModel, 400d);
            }

            return ret;
        }

        /// <summary>
        /// Builds a close-only message box with a description; the caption comes from the active
        /// window's title, or is empty when no window is active.
        /// </summary>
        protected MessageBoxViewModel GetMessageBoxViewModel(string message, string description)
        {
            Window window = this.DialogService.GetActiveWindow();

            return new MessageBoxViewModel
            {
                ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                Caption = window == null ? string.Empty : window.Title,
                Message = message,
                IsYesButtonVisible = false,
                NoButtonText = Properties.Resources.close,
                ShowAdditionalInfo = true,
                Description = description
            };
        }


        /// <inheritdoc/>
        protected override void IsVisibleChangedProtected(bool value)
        {
            // Settings are loaded when the view becomes visible and saved when it is hidden.
            if (value)
            {
                this.LoadDataSettings();
            }

            if (!value)
            {
                this.SaveDataSettings();
            }
        }
    
        /// <inheritdoc/>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // An error reply to this view's own request only clears the sending flag; the license
            // events in that batch are not processed.
            if (args.RequestId == this.RequestId)
            {
                if (args.EventsData.OfType<InformationData>().Any(item => item.MessageType == MessageType.Error))
                {
                    this.IsSendingRequestToServer = false;

                    return;
                }
            }

            // Only license modification events matter; other event batches leave the flags
            // untouched.
            var isDomainEvents = args.EventsData.OfType<CompositeObjectEventData>().Any(arg => arg.EntityType == DomainModel.License && arg.EventType == DomainEventType.Modified);
            if (!isDomainEvents)
            {
                return;
            }

            // A matching request id means this view's save succeeded; any other id means another
            // admin changed the distribution, which Validate reports.
            if (args.RequestId == this.RequestId)
            {
                this.LicenseDistributionSaved = true;
            }
            else
            {
                this.IsLicenseDistributionChanged = true;
            }
        }

        /// <summary>
        /// Обновляет данные лицензий
        /// </summary>
        protected void Refresh()
        {
            // Collects the ids of licenses whose names are not ignored and that have an id; only
            // these are reloaded.
            var items = this.Licenses.Where(item => !this.IgnoredProperties.Contains(item.Name) && item.LicenseInfo.Id.HasValue)
                .Select(item => item.LicenseInfo.Id.Value).ToArray();

            var query = new QueryObject(DomainModel.License, false, false);
            // One query with an In filter fetches all the collected licenses at once.
            query.Filters.AddProperty("Id", items, FilterOperator.In);

            var dtos = ViewModel.service.GetEntityObjectsByQuery(query).Cast<LicenseDto>();

            foreach (var dto in dtos)
            {
                // Every returned id was taken from Licenses, so First finds the row whose
                // LicenseInfo is replaced with the server copy.
                this.Licenses.First(item => item.LicenseInfo.Id == dto.Id).LicenseInfo = dto.LicenseInfo;
            }

            // Order matters: the context is rebuilt (with free values recomputed) before the new
            // baseline is taken, so the reloaded data does not show up as a change.
            this.ReInitializeContext();
            this.initializationContext = this.CreateCurrentLicensePropertyCollection();
            this.IsLicenseDistributionChanged = false;
        }

        /// <summary>
        /// Обновляет значения свободных объектов
        /// </summary>
        /// <param name="customLicenseProperty">Обновляемый элемент коллекции свойств лицензий</param>
        /// <returns>Были ли внесены изменения</returns>
        private bool CalculateFreeValues(CustomLicenseProperty customLicenseProperty)
        {
            // Reads the member columns that are not ignored as nullable ints; a null entry marks
            // an unlimited assignment.
            var license = customLicenseProperty.Properties
                                               .Where(property => !this.IgnoredProperties.Contains(property.Name))
                                               .Select(property => (int?)customLicenseProperty.Members[property.Name])
                                               .ToList();
            var hasUnlimitedProperty = license.Any(x => x == null);
            // Nulls count as zero here, e.g. members 3, null and 4 give 7 used and
            // hasUnlimitedProperty true.
            var usedLicenseCount = license.Sum(x => x ?? 0);

            dynamic dynamicProperty = customLicenseProperty;
            // For an unlimited license, Value shows the "not limited" text and HasErrors is left
            // as it was.
            if (dynamicProperty.IsUnlimited == true)
            {
                dynamicProperty.Members["Value"] = Resources.NotLimited;
            }
            else
            {
                if (hasUnlimitedProperty)
                {
                    // A null member makes the remainder unknown; -1 is below zero, so the row is
                    // flagged with an error at 316.
                    dynamicProperty.Value = -1;
                }
                else
                {
                    // Free value is the General total minus the used sum: General 10 with members
                    // 3 and 4 gives 3; General 5 with members 3 and 4 gives -2.
                    dynamicProperty.Value = (int)customLicenseProperty.Members["General"] - usedLicenseCount;
                }

                // A negative free count marks the row invalid; HasErrors and Validate pick this
                // flag up.
                customLicenseProperty.HasErrors = dynamicProperty.Value < 0;
            }

            return false;
        }

        /// <summary>
        /// Создает <see cref="LicensePropertyCollection"/> на основе текущего состояния
        /// </summary>
        /// <returns>Коллекция свойств, созданного на основе текущего состояния</returns>
        private LicensePropertyCollection CreateCurrentLicensePropertyCollection()
        {
            return new LicensePropertyCollection(this.Licenses, this.Roles, this.Categories);
        }

        /// <summary>
        /// Получает список измененных лицензия
        /// </summary>
        /// <returns>Список измененных лицензий</returns>
        private List<LicenseInfo> GetChangedLicense()
        {
            var context = this.Context.Value;
            var allChangedProperties = this.GetChangedProperties(context, this.initializationContext);

            return context.GetLicenses(allChangedProperties);
        }

        /// <summary>
        /// Получает имена измененных свойств
        /// </summary>
        /// <param name="one">Первая коллекция</param>
        /// <param name="another">Вторая коллекция</param>
        /// <returns>Список измененных свойств лицензии</returns>
        private List<string> GetChangedProperties(LicensePropertyCollection one, LicensePropertyCollection another)
        {
            // Returns the names that differ between the two collections, minus those in
            // IgnoredProperties.
            return one.GetChangedProperties(another).Where(property => !this.IgnoredProperties.Contains(property)).ToList();
        }

        /// <summary>
        /// Устанавливает значение, определяющее была ли изменена зависимая лицензия
        /// </summary>
        /// <param name="changedLicenses">Изменившиеся лицензии</param>
        private void SetDependentLicenseHasChanged(List<LicenseDto> changedLicenses)
        {
            // Only changed licenses that are not the main license are checked against the pool.
            var dependentLicenses = changedLicenses.Where(license => !license.LicenseInfo.IsMain());
            this.DependentLicenseHasChanged = false;
            if (!dependentLicenses.Any())
            {
                return;
            }

            // The pool is fetched only when at least one changed license is a dependent one.
            var dtos = ViewModel.service.GetLicensePool().DependantLicenses;
            foreach (var item in dependentLicenses)
            {
                // Matches by network number; Single throws unless exactly one pool entry has that
                // number.
                var licenseInfo = dtos.Where(i => i.LicenseInfo.NetworkInformation.NetworkNumber == item.LicenseInfo.NetworkInformation.NetworkNumber).Select(i => i.LicenseInfo).Single();
                if (!licenseInfo.IsTheSame(item.LicenseInfo))
                {
                    // Stops at the first dependent license that differs from its pool copy, since
                    // one difference is enough to set the flag.
                    this.DependentLicenseHasChanged = true;

                    break;
                }
            }
        }

        /// <summary>
        /// Обновляет доступные значения после инициализации ViewModel
        /// </summary>
        private void UpdateFreeValues()
        {
            // Recomputes every row in the current context; the boolean from CalculateFreeValues is
            // ignored.
            foreach (var props in this.Context.Value)
            {
                this.CalculateFreeValues(props);
            }
        }
    }
}
