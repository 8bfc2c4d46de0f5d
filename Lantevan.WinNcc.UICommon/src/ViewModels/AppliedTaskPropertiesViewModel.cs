namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System.Windows;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Представляет состояние визуального представления свойств задачи на применение.
    /// </summary>
    public class AppliedTaskPropertiesViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskPropertiesViewModel"/>.
        /// </summary>
        /// <param name="contextBase">The model of view model.</param>
        public AppliedTaskPropertiesViewModel(IModelContext<BaseDto> contextBase)
            : base(contextBase)
        {
            // CheckIsDirty is cleared because this view only reads the task's properties and has
            // no edits to track.
            this.CheckIsDirty = null;
            // The template name is a string key; it must match the name of a template defined
            // elsewhere, or the view cannot be found.
            this.ViewModelTemplate = "AppliedTaskPropertiesTemplate";
        }

        #region properties

        /// <summary>
        /// Получает описание задачи на применение ДСЛ.
        /// </summary>
        public string AppliedTaskDescription => this.DtoProxy.Description;

        /// <summary>
        /// Получает наименование задачи на применение ДСЛ.
        /// </summary>
        public string AppliedTaskName => this.DtoProxy.Name;

        /// <summary>
        /// Получает номер задачи на применение ДСЛ в 16-ричном формате.
        /// </summary>
        public string CodeHex => ((int)this.DtoProxy.Code).ToString("X4");

        /// <summary>
        /// Получает идентификатор лицензионного объекта для задачи на применение, если такой есть, 
        /// иначе будет получена строка '-'
        /// </summary>
        public string LicenseObjectId => this.DtoProxy.LicenseObjectId;

        /// <summary>
        /// Получает максимальное ограничение для этой задачи на применение.
        /// Может быть выражено в виде количественно выражения, или как "Не ограничено", если лимит не задан.
        /// </summary>
        public string MaxVersion => string.IsNullOrWhiteSpace(this.DtoProxy.MaxVersion) ? Resources.NotLimited : this.DtoProxy.MaxVersion;

        /// <summary>
        /// Получает срок действия в виде e дат ( с какой по какую ), 
        /// в случае если обе даты заданы.
        /// Или в виде одной даты, если задана только одна.
        /// </summary>
        public string PeriodOfValidity
        {
            get
            {
                // Both dates are nullable; a missing date is treated as an open end of the period.
                System.DateTime? activationDate = this.DtoProxy.ActivationDate;
                System.DateTime? expirationDate = this.DtoProxy.ExpirationDate;
                var startDate = activationDate?.ToShortDateString();
                var endDate = expirationDate?.ToShortDateString();
                // Four cases: both dates give a "from–to" range, only one gives a "since" or
                // "until" text, and neither means no limit. Each date is formatted with the
                // current culture's short date pattern.
                return startDate != null && endDate != null
                           ? string.Format(Resources.SinceDateToDate, startDate, endDate)
                           : startDate != null
                                 ? string.Format(Resources.SinceDate, startDate)
                                 : endDate != null
                                       ? string.Format(Resources.ToDate, endDate)
                                       : Resources.NotLimited;
            }
        }

        #endregion
    }
}
