using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    /// <summary>
    /// Класс, описывающий параметры развертывания при регистрации задачи.
    /// </summary>
    public class AppliedTaskRegistrationDeploymentSettings : DeploymentSettingsBase
    {
        #region Поля

        private readonly int numberOfAvailableLicenses;

        private IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> additionalProperties;
        private bool isActive;
        private bool isAvailible;
        private char? permissionLevel;
        private char? specialSymbol;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="AppliedTaskRegistrationDeploymentSettings"/>.
        /// </summary>
        /// <param name="hasPermissionlevel">True, если задача обладает уровнем прав.</param>
        /// <param name="numberOfAvailableLicenses">Количество доступных данной задаче лицензий.</param>
        /// <param name="areSettingsForWorkstations">True, если настройки относится к взаимодействию между АРМами.</param>
        /// <param name="taskCode">Код задачи.</param>
        /// <param name="appliedTaskId">ИД прикладной задачи.</param>
        /// <param name="context">Контекст развертывания начальной схемы.</param>
        /// <param name="roleSettings">Текущие параметры роли.</param>
        public AppliedTaskRegistrationDeploymentSettings(bool hasPermissionlevel, int numberOfAvailableLicenses, bool areSettingsForWorkstations, AppliedTaskNumber taskCode, int appliedTaskId, InitialNetworkDeploymentContext context, InitialRoleSettings roleSettings)
            : base(context)
        {
            this.HasPermissionLevel = hasPermissionlevel;
            this.numberOfAvailableLicenses = numberOfAvailableLicenses;
            this.AreSettingsForWorkstations = areSettingsForWorkstations;
            this.TaskName = roleSettings.Name;
            this.TaskCode = taskCode;
            this.AppliedTaskId = appliedTaskId;
            this.PermissionLevel = roleSettings.PermissionLevel;
            this.isAvailible = true;
            this.IsActive = roleSettings.IsActive;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Возможные дополнительные параметры задачи.
        /// </summary>
        public IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> AdditionalProperties
        {
            get { return this.additionalProperties; }
            set
            {
                this.additionalProperties = value;
                this.Notify(() => this.AdditionalProperties);
            }
        }

        /// <summary>
        /// Возвращает ИД прикладной задачи.
        /// </summary>
        public int AppliedTaskId { get; private set; }

        /// <summary>
        /// True, если настройки относится к взаимодействию между АРМами.
        /// </summary>
        public bool AreSettingsForWorkstations { get; private set; }

        /// <summary>
        /// Возвращает признак того, что выбранная задача (<see cref="TaskCode"/>) обладает уровнем прав.
        /// </summary>
        public bool HasPermissionLevel { get; private set; }

        /// <summary>
        /// Признак того, что выбранная задача (<see cref="TaskCode"/>) активна по-умолчанию.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                // License sufficiency depends on IsActive, so bindings to it are refreshed too.
                this.isActive = value;
                this.Notify("IsActive");
                this.Notify(() => this.NumberOfAvailableLicensesIsSufficient);
            }
        }

        /// <summary>
        /// Возвращает признак того, что выбранную задачу (<see cref="TaskCode"/>) можно добавить большему количеству АРМов.
        /// </summary>
        public bool IsAvailible
        {
            get { return this.isAvailible; }
            set
            {
                this.isAvailible = value;
                this.Notify("IsAvailible");
            }
        }

        /// <summary>
        /// Возвращает признак того, что задачу (<see cref="TaskCode"/>) можно добавить выбранному количества работ и координаторов при учете текущих лицензий.
        /// </summary>
        public bool NumberOfAvailableLicensesIsSufficient
        {
            get
            {
                // Unlicensed tasks always count as sufficient.
                if (!AppliedTaskNumberExtension.IsLicensed(this.TaskCode, this.DeploymentContext.LicenseInfo))
                {
                    return true;
                }

                var currentUsed = 0;

                int areSettingsForWorkstationsDemand, ifAppliedTaskAvailableDemand;

                // Demand is counted from this node kind's side and from the opposite side.
                // Example: workstation settings with 30 workstations and 5 coordinators, active
                // and also available on coordinators, gives 35, which must be at most the license
                // count.
                if (AreSettingsForWorkstations)
                {
                    areSettingsForWorkstationsDemand =
                        ((WorkstationsDeploymentSettings)this.DeploymentContext.WorkstationsDeploymentSettings)
                            .TotalQuantity;

                    ifAppliedTaskAvailableDemand = this.DeploymentContext.CoordinatorsDeploymentSettings.Quantity;
                }
                else
                {
                    areSettingsForWorkstationsDemand = this.DeploymentContext.CoordinatorsDeploymentSettings.Quantity;

                    ifAppliedTaskAvailableDemand =
                        ((WorkstationsDeploymentSettings)this.DeploymentContext.WorkstationsDeploymentSettings)
                            .TotalQuantity;
                }

                if (this.IsActive)
                {
                    currentUsed += areSettingsForWorkstationsDemand;
                }

                // The second argument asks about the opposite node kind, so it is inverted.
                if (this.DeploymentContext.IsAppliedTaskAvailable(this.TaskCode, !this.AreSettingsForWorkstations))
                {
                    currentUsed += ifAppliedTaskAvailableDemand;
                }

                return currentUsed <= this.numberOfAvailableLicenses;
            }
        }

        /// <summary>
        /// Возвращает выбранный уровень прав, при условии, что эта задача обладает уровнем прав (<see cref="HasPermissionLevel"/>), иначе возвращает null.
        /// </summary>
        public char? PermissionLevel
        {
            get
            {
                return this.permissionLevel;
            }

            // Ignored when the task has no permission level, so the value stays null.
            set
            {
                if (this.HasPermissionLevel)
                {
                    this.permissionLevel = value;
                    this.Notify(() => this.PermissionLevelName);
                }
            }
        }

        /// <summary>
        /// Возвращает наименование выбранного уровня прав, при условии, что эта задача обладает уровнем прав (<see cref="HasPermissionLevel"/>), иначе возвращает null.
        /// </summary>
        public string PermissionLevelName
        {
            get
            {
                // Task N71 always shows the generic label, whatever its level.
                if (this.TaskCode == AppliedTaskNumber.StateWatcher)
                {
                    return Resources.Parameters2;
                }

                switch (this.PermissionLevel)
                {
                    case '0':
                        return Resources.MinimumPermissions;
                    case '1':
                        return Resources.MidlePermissions;
                    case '2':
                        return Resources.MaximumPermissions;
                    case '3':
                        return Resources.SpecialPermissions;
                    default:
                        return Resources.Parameters2;
                }
            }
        }

        /// <summary>
        /// Возвращает или устанавливает особый символ в наименовании роли.
        /// </summary>
        public char? SpecialSymbol
        {
            get
            {
                return this.specialSymbol;
            }

            set
            {
                if (this.HasPermissionLevel)
                {
                    this.specialSymbol = value;
                }
            }
        }

        /// <summary>
        /// Возвращает код задачи.
        /// </summary>
        public AppliedTaskNumber TaskCode { get; private set; }

        /// <summary>
        /// Возвращает наименование задачи.
        /// </summary>
        public string TaskName { get; private set; }

        /// <summary>
        /// Сообщение о регистрации в ролях, удовлетворяющих лицензии.
        /// </summary>
        public string RegistrationInRolesWarningMessage
        {
            get
            {
                // The plural word form is chosen for the license count, for example "1 node" as
                // against "5 nodes".
                var nodePlural = LocalizationManager.Current.GetPlural(this.numberOfAvailableLicenses, Resources.NodePlural2);
                return string.Format(Resources.RoleCanBeAddedOnlyOn, this.numberOfAvailableLicenses, nodePlural);
            }
        }

        #endregion

        #region Открытые методы

        /// <summary>
        /// Обновляет вычисляемые агрегативные поля.
        /// </summary>
        public override void UpdateComputedValues()
        {
            // Called when node counts in the context change, since sufficiency reads them from
            // there.
            this.Notify(() => this.NumberOfAvailableLicensesIsSufficient);
        }

        #endregion
    }
}
