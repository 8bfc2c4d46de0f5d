using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    /// <summary>
    /// Класс визуальной модели для регистрации Прикладной задачи.        
    /// </summary>
    public class VpnCoorinatorAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        /// <summary>
        /// Использовать ли правила доступа
        /// </summary>
        private bool usePermissions;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="contextBase">Контекст.</param>
        public VpnCoorinatorAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        private readonly char? maximumPermissionLevel = '2';

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="contextBase">Контекст.</param>
        /// <param name="editingNetworkNodeContext">Контекст родительской сети</param>
        public VpnCoorinatorAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            HelpTopicIdentifier = "Changing_permissions_level.htm";
            // The own-network check depends on the proxy Id set by the base constructor and must
            // run before the template is chosen.
            bool ownNetwork = IsOwnNetworkRegistration();
            // Own-network nodes get the template with the permission fields; other nodes get the
            // hardware template.
            ViewModelTemplate = ownNetwork ? "VpnAppliedTasRegistrationAdditionalPropertiesTemplate" : "HWAppliedTasRegistrationAdditionalPropertiesTemplate"; 
            Initialize();
        }

        /// <summary>
        /// Признак необходимости быстрой проверки контекста
        /// </summary>
        public override bool ForceValidationContextUpdate
        {
            get
            {
                // Always false, so this model never requests forced context validation.
                return false;
            }
        }

        /// <summary>
        /// Уровень прав данной Прикладной задачи в отношении объекта, к которому она привязана
        /// </summary>
        public char? PermissionLevel
        {
            get
            {
                return this.DtoProxy.PermissionLevel;
            }
            set
            {
                this.DtoProxy.PermissionLevel = value;
                // Any level other than '3', including null, clears the special symbol, since only
                // level '3' carries one.
                if ((value != '3') || (!value.HasValue))
                {
                    this.SpecialSymbol = null;
                }
                // The symbol is notified even when unchanged, so its validation is re-run against
                // the new level.
                this.Notify(() => SpecialSymbol);
                Notify("PermissionLevel");
            }
        }

        /// <summary>
        /// Прикладная задача на регистрацию которой дается возможность
        /// </summary>
        public AppliedTaskDto AppliedTask
        {
            get { return this.DtoProxy.AppliedTask; }
        }

        /// <summary>
        /// Возможные права доступа
        /// </summary>
        public System.Collections.Generic.List<PermissionLevelDto> AllowedPermissions
        {
            get
            {
                return this.AppliedTask.PermissionLevels;
            }
        }

        /// <summary>
        /// Признак, что можно вводить специальный символ
        /// </summary>
        public bool IsSpecial
        {
            get
            {
                // True if at least one allowed level is marked special; an empty list gives false.
                return this.AllowedPermissions.Any(i => i.IsSpecial);
            }
        }

        /// <summary>
        /// Использовать ли правила доступа
        /// </summary>
        public bool UsePermissions
        {
            get
            {
                return this.usePermissions;
            }
            set
            {
                this.usePermissions = value;
                Notify("UsePermissions");
            }
        }

        /// <summary>
        /// Специальный символ
        /// </summary>
        public char? SpecialSymbol
        {
            get
            {
                return this.DtoProxy.SpecialSymbol;
            }
            set
            {
                this.DtoProxy.SpecialSymbol = value;
                Notify("SpecialSymbol");
            }
        }

        /// <summary>
        /// Сброс прав с учетом того используются ли они
        /// </summary>
        public void ResetPermission()
        {
            // With permissions off both values go to null; the symbol is cleared first and the
            // level setter clears it again.
            if (!this.UsePermissions) //Если права не используется, то сбрасываем их
            {
                this.SpecialSymbol = null;
                this.PermissionLevel = null;
            }
        }

        /// <summary>
        /// Сохранение данных
        /// </summary>
        /// <returns></returns>
        public override SaveDataResult SaveData()
        {
            // Rights must be cleared before the base save, so that values left on the proxy while
            // permissions are switched off are not stored.
            ResetPermission();
            return base.SaveData();
        }        
        /// <summary>
        /// Строковое представление
        /// </summary>
        /// <returns>Строковое представление</returns>
        public override string ToString()
        {
            // Gives the view model type, the context value type and the applied task, separated by
            // semicolons.
            return string.Format("{0};{1};{2}", this.GetType().Name, this.Context.Value.GetType().Name, this.AppliedTask);
        }

        protected override string ValidateProperty(string columnName)
        {
            if (columnName == "SpecialSymbol")
            {
                // With level '3' the symbol is required and must be one ASCII letter or digit, for
                // example 'a' or '7'; '_' or null fails. Other levels skip this check.
                if ((this.PermissionLevel == '3') && ((!this.SpecialSymbol.HasValue) ||
                    (!Regex.IsMatch(this.SpecialSymbol.Value.ToString(), "^[0-9a-zA-Z]$"))))
                {
                    return Lantevan.WinNcc.UICommon.Properties.Resources.SpecialSymbolIsIncorrect;
                }
            }
            return null;
        }

        /// <summary>
        /// Первичная инициализация.
        /// </summary>
        private void Initialize()
        {
            //Не загружать полные данные Прикладной задачи.
            this.Context.LoadFullData = false;
            // The flag comes from the saved level before the default below is applied, so a new
            // registration starts with permissions off.
            UsePermissions = (PermissionLevel != null);
            // По умолчанию ставим 2, когда для регистрации назнаг-е используются все права 
            if (!this.UsePermissions) 
            {
                // With permissions off the level is set to '2'. Through the setter this also
                // clears the special symbol.
                this.PermissionLevel = maximumPermissionLevel;                    
            }

        }

        /// <summary>
        /// Проверка, обладает ли объект, на регистрацию которого претендует задача, собственной сетью
        /// </summary>
        /// <returns></returns>
        private bool IsOwnNetworkRegistration()
        {
            // An Id of 0 means the registration is not saved yet, so it is treated as an
            // own-network registration and the query is skipped.
            if (this.DtoProxy.Id == 0) 
            {
                return true;
            }
            // Only existence matters, so the query filters on Id and IsOwnNetwork and does not
            // deep-load.
            QueryObject query = new QueryObject(DomainModel.NetworkNode, false, false);
            query.Filters["Id"] = this.DtoProxy.Id;
            query.Filters["IsOwnNetwork"] = true;
            query.IsDeepLoad = false;
            return ViewModel.service.GetEntityObjectsByQuery(query).Any();
        }
    }
}
