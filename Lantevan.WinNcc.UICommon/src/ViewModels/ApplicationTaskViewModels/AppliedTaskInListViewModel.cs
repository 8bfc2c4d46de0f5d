/*
 * Exposes one installed applied task as a row of a list, with each annotated property giving the
 * display text of one column. Most values are read from DtoProxy and turned into text, so missing
 * dates, a missing version or an unlicensed task show the NotLimited resource instead of a blank
 * cell. The Number column shows the numeric code as at least four uppercase hex digits, so a code
 * of 26 shows as "001A". The HasError flag is derived from the task's validity and expiry state
 * when the item is created and again on each context refresh.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels
{
    /// <summary>
    /// Модель представления установленного прикладного ПО в списке
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.AppliedTask)]
    public class AppliedTaskInListViewModel : ItemInListViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskInListViewModel"/>
        /// </summary>
        public AppliedTaskInListViewModel(IModelContext<BaseDto> context):base(context)
        {
            // The error flag is computed once from the initial data here, and OnContextRefreshed
            // recomputes it so that it follows later updates.
            SetHasError();
        }
        
        /// <summary>
        /// Название прикладного ПО
        /// </summary>
        [Column("name", TemplateName = "AppliedTaskNameInListTemplate", SortDirection = ColumnSortDirection.Ascending, DisplayIndex = 1, CanChangeVisibility = false)]
        public string AppliedTaskName => DtoProxy.Name;

        /// <summary>
        /// Номер прикладного ПО
        /// </summary>
        [Column("Number", ShowInContextMenu = true, DisplayIndex = 3, IsVisible = false)]
        public string CodeHex => ((int)DtoProxy.Code).ToString("X4");

        /// <summary>
        /// Идентификатор объекта лицензии
        /// </summary>
        [Column("LicenseObjectIdColumnName", DisplayIndex = 2, ShowInContextMenu = true, IsVisible = false)]
        public string LicenseObjectId => string.IsNullOrEmpty(DtoProxy.LicenseObjectId) ? string.Empty : DtoProxy.LicenseObjectId;

        /// <summary>
        /// Срок действия лицензий
        /// </summary>
        [Column("ExpirationPeriod", ShowInContextMenu = true, DisplayIndex = 7, IsVisible = true)]
        public string ExpirationPeriod 
        {
            get
            {
                // The two optional dates give four combinations, each handled by its own branch;
                // with neither date set the license has no time limit.
                if (DtoProxy.ActivationDate == null && DtoProxy.ExpirationDate == null)
                {
                    return Resources.NotLimited;
                }

                if (DtoProxy.ActivationDate != null 
                    && DtoProxy.ExpirationDate != null)
                {
                    // With both dates set, the SinceDateToDate resource gets the activation date
                    // first and the expiration date second, both in short date form.
                    string resultDate = string.Format(Resources.SinceDateToDate, DtoProxy.ActivationDate.ToShortDateString(), DtoProxy.ExpirationDate.ToShortDateString());
                    return resultDate;
                }

                if (DtoProxy.ActivationDate != null 
                    && DtoProxy.ExpirationDate == null)
                {
                    // Only the start is known, so the period is shown as open-ended from that
                    // date.
                    string resultDate = string.Format(Resources.SinceDate, DtoProxy.ActivationDate.ToShortDateString());
                    return resultDate;
                }

                if (DtoProxy.ActivationDate == null 
                    && DtoProxy.ExpirationDate != null)
                {
                    // Only the end is known, so the period is shown as running up to that date.
                    string resultDate = string.Format(Resources.ToDate, DtoProxy.ExpirationDate.ToShortDateString());
                    return resultDate;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Доступное количество лицензий
        /// </summary>
        [Column("AvailableLicenses", TemplateName = "AvailableLicensesCountTemplate", ShowInContextMenu = true, DisplayIndex = 4)]
        public string NumberOfAvailableLicenses
        {
            get
            {
                // Reads the licensing flags from Context.Value, which must be an AppliedTaskDto or
                // the cast throws InvalidCastException.
                AppliedTaskDto dto = (AppliedTaskDto)Context.Value;

                // A count is shown only for a task that is licensed and limited; an unlicensed
                // task or an unlimited license both show the NotLimited text.
                if (!dto.IsLicensed || dto.IsUnlimited)
                {
                    return Resources.NotLimited;
                }
                return DtoProxy.NumberOfAvailableLicenses.ToString();
            }
        }

        /// <summary>
        /// Максимальная версия ПО, на которую распространяются лицензии
        /// </summary>
        [Column("MaxVersion", ShowInContextMenu = true, DisplayIndex = 6, IsVisible = true)]
        public string MaxVersion
        {
            get
            {
                // Only null maps to NotLimited; an empty version string is returned unchanged and
                // shows as a blank cell.
                if(DtoProxy.MaxVersion == null)
                {
                    return Resources.NotLimited;
                }

                return DtoProxy.MaxVersion;
            }
        }

        /// <summary>
        /// Количество сетевых узлов с активной ролью для текущего прикладного ПО
        /// </summary>
        [Column("NetworkNodesWithRole", ShowInContextMenu = false, TemplateName = "NodesInRoleCountTemplate", DisplayIndex = 5, CanChangeVisibility = false, IsVisible = false)]
        public int NumberOfRegisteredNodes => DtoProxy.NumberOfRegisteredNodes;

        /// <inheritdoc />
        protected override void OnContextRefreshed()
        {
            // The error flag is updated before the base refresh handling runs.
            SetHasError();
            base.OnContextRefreshed();
        }
      
        private void SetHasError()
        {
            // Either condition is enough to mark the row; for example, a valid task that is
            // expiring soon still gets HasError set to true.
            HasError = !DtoProxy.IsValid || DtoProxy.IsExpiringSoon;
        }
    }
}
