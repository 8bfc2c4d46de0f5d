using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// Модель представления таблицы сведений о лицензии (только просмотр).
    /// </summary>
    public class LicenseInformationViewModel : BaseLicenseInformationViewModel
    {
        private readonly bool canBeFrozen;

        private Func<CustomLicenseProperty, bool> licenseConstraintsCheckStrategy;

        /// <summary>
        /// Инициализирует модель представления сведений о лицензии.
        /// </summary>
        /// <param name="licenses">Описания лицензий (колонки).</param>
        /// <param name="roles">Роли.</param>
        /// <param name="categories">Показываемые категории свойств.</param>
        /// <param name="canBeFrozen">Можно ли закреплять колонки таблицы.</param>
        public LicenseInformationViewModel(IEnumerable<LicenseInfoDescription> licenses, IEnumerable<AppliedTaskDto> roles, IEnumerable<LicenseCategory> categories, bool canBeFrozen)
            : base(licenses, roles, categories)
        {
            this.canBeFrozen = canBeFrozen;
        }

        /// <summary>
        /// Можно ли закреплять колонки таблицы.
        /// </summary>
        public override bool CanBeFrozen
        {
            get { return canBeFrozen; }
        }

        /// <summary>
        /// Проверка строки лицензии: строки, не прошедшие её, помечаются как ошибочные.
        /// </summary>
        public Func<CustomLicenseProperty, bool> LicenseConstraintsCheckStrategy
        {
            get
            {
                return licenseConstraintsCheckStrategy;
            }

            set
            {
                licenseConstraintsCheckStrategy = value;
                foreach (var row in Context.Value)
                {
                    row.HasErrors = value != null && !value(row);
                }
            }
        }
    }
}
