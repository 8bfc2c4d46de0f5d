using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.LicenseManager
{
    /// <summary>
    /// Данные про обновленное ПЗ из лицензии
    /// </summary>
    public class UpdatedAppliedTask
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="appliedTask">ПЗ, обновленное согласно лицензии</param>
        /// <param name="oldAttributes">Атрибуты лицензионного объекта ПЗ до обновления</param>
        /// <param name="newAttributes">Атрибуты лицензионного объекта ПЗ после обновления</param>
        public UpdatedAppliedTask(AppliedTask appliedTask, LicenseObjectAttributes oldAttributes, LicenseObjectAttributes newAttributes)
        {
            // Holds one task together with its license object attributes before and after the
            // update. The old value must be taken before the task itself is changed, otherwise
            // both sides would be equal.
            AppliedTask = appliedTask;
            OldLicenseObjectAttributes = oldAttributes;
            NewLicenseObjectAttributes = newAttributes;
        }

        /// <summary>
        /// ПЗ, обновленное согласно лицензии
        /// </summary>
        public AppliedTask AppliedTask { get; private set; }

        /// <summary>
        /// Атрибуты лицензионного объекта ПЗ после обновления
        /// </summary>
        public LicenseObjectAttributes NewLicenseObjectAttributes { get; private set; }

        /// <summary>
        /// Атрибуты лицензионного объекта ПЗ до обновления
        /// </summary>
        public LicenseObjectAttributes OldLicenseObjectAttributes { get; private set; }
    }
}
