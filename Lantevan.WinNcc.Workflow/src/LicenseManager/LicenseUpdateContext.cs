using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.LicenseManager
{
    /// <summary>
    /// Контекст обновления лицензии
    /// </summary>
    public sealed class LicenseUpdateContext
    {
        /// <summary>
        /// Текущая лицензия
        /// </summary>
        private readonly LicenseInfo oldLicense;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="oldLicense">Текущая лицензия</param>
        /// <param name="newLicense">Новая лицензия</param>
        public LicenseUpdateContext(LicenseInfo oldLicense, LicenseInfo newLicense)
        {
            // The old license may be null on first setup. In that case no global change is
            // detected.
            this.oldLicense = oldLicense;

            NewLicense = newLicense;
            OldAppliedTasks = new List<AppliedTask>();
            UpdatedAppliedTasks = new Dictionary<int, UpdatedAppliedTask>();

            // This must run after NewLicense is assigned, because it reads it.
            FillGlobalLicenseChanges();
        }

        /// <summary>
        /// Новая лицензия
        /// </summary>
        public LicenseInfo NewLicense { get; private set; }

        /// <summary>
        /// Существующие в центре мониторинга ПЗ
        /// </summary>
        public List<AppliedTask> OldAppliedTasks { get; set; }

        /// <summary>
        /// Сбрасывать состояние выполнения для всех ПЗ на Основном объекте контроля
        /// </summary>
        public bool ShouldResetAllDictionaries { get; private set; }        

        /// <summary>
        /// Обновленные ПЗ из лицензии
        /// </summary>
        public Dictionary<int, UpdatedAppliedTask> UpdatedAppliedTasks { get; private set; }

        /// <summary>
        /// Дата конца загрузки лицензии в Системе VIPNet Policy Manager изменилась
        /// </summary>
        private bool IsExpirationDateChanged { get; set; }

        /// <summary>
        /// Максимальная версия Системы VipNet Policy Manager изменилась
        /// </summary>
        private bool IsMaxVersionChanged { get; set; }

        /// <summary>
        /// Получает ПЗ, которые необходило сбросить на главном объекте контроля
        /// </summary>
        public List<AppliedTask> GetAppliedTasksRequiredDictionaryReset()
        {
            var taskList = new List<AppliedTask>();

            // A task can qualify through both a global change and its own attributes. Distinct
            // below keeps it once.
            taskList.AddRange(OldAppliedTasks.Where(IsCommonParametersUsedByRoleChanged).ToList());
            taskList.AddRange(UpdatedAppliedTasks.Values.Where(IsLicenseObjectAttributesChanged).Select(x => x.AppliedTask).ToList());            

            return taskList.Distinct().ToList();
        }

        /// <summary>
        /// Заполняет изменения в общих параметрах лицензии
        /// </summary>
        private void FillGlobalLicenseChanges()
        {
            // Сравнивать нет смысла, если это первоначальная настройка
            if (oldLicense == null)
            {
                return;
            }

            // Для каждого ПЗ нужно проверить, разрешено ли оно лицензией. Если для ПЗ используется изменившийся 
            // общий атрибут лицензии, то для такого ПЗ необходимо сбросить состояние на Главном объекте контроля

            var oldDuration = oldLicense.LicenseProperties.DurationInDays;
            var newDuration = NewLicense.LicenseProperties.DurationInDays;

            // 1. Общая продолжительность использования лицензии в днях ("LimitedByDays")
            if ((oldDuration != newDuration) || (oldDuration.HasValue != newDuration.HasValue) ||
                (oldLicense.VersionInfo.AppControl_Version != NewLicense.VersionInfo.AppControl_Version))
            {
                // 2. Дата начала использования лицензии ("ActiveFromDate") не может быть меньше чем дата создания лицензии, поэтому не проверяем

                // 3. версия Системы
                ShouldResetAllDictionaries = true;
            }

            var oldLicenseExpirationDate = oldLicense.LicenseProperties.ExpirationDate;
            var newLicenseExpirationDate = NewLicense.LicenseProperties.ExpirationDate;

            // 4. Дата доставки лицензии в Систему
            IsExpirationDateChanged = ((oldLicenseExpirationDate.HasValue != newLicenseExpirationDate.HasValue) ||
                (oldLicenseExpirationDate.HasValue && (oldLicenseExpirationDate.Value != newLicenseExpirationDate.Value)));

            // 5. Максимальная версия VipNet Policy Manager, совместимого с данной лицензией ("MaxAPMVersionID")
            IsMaxVersionChanged = oldLicense.VersionInfo.VIPNET_Version != NewLicense.VersionInfo.VIPNET_Version;
        }

        /// <summary>
        /// Проверяет, нуждается ли данное ПЗ в сбросе на главном объекте контроля
        /// </summary>
        /// <param name="appliedTask">ПЗ</param>
        private bool IsCommonParametersUsedByRoleChanged(AppliedTask appliedTask)
        {
            bool needReset = false;
            // Only tasks without their own expiration date or max version depend on the common
            // values, so only they are affected by a change in them.
            needReset |= (IsExpirationDateChanged && !appliedTask.ExpirationDate.HasValue);
            needReset |= (IsMaxVersionChanged && appliedTask.MaxVersion == null);

            return needReset;
        }

        /// <summary>
        /// Проверяет, нуждается ли данное ПЗ в сбросе на главном объекте контроля
        /// </summary>
        /// <param name="updatedAppliedTask">ПЗ</param>
        private bool IsLicenseObjectAttributesChanged(UpdatedAppliedTask updatedAppliedTask)
        {
            // This uses the != operator of LicenseObjectAttributes on the two snapshots taken when
            // the task was updated.
            return updatedAppliedTask.NewLicenseObjectAttributes != updatedAppliedTask.OldLicenseObjectAttributes;
        }
    }
}
