/*
 * Wraps an applied-task registration DTO as one row of a list grid. Read-only column properties
 * format fields of the task and of its network node as display strings. The node's view model is
 * built on first access and then reused by every node-derived column. PermissionLevel and
 * SpecialSymbol write user edits straight back to DtoProxy and raise change notifications.
 * ValidateProperty then checks the special symbol whenever the level is '3'.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.ModelContracts.Enumerations;

using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
  /// <summary>
  /// Вью-модель прикладной задачи в списочном представлении
  /// </summary>
  [DefaultViewForType(ModelType = DomainModel.AppliedTaskRegistration)]
  public class AppliedTaskRegistrationInListViewModel : ItemInListViewModel
  {
    #region Readonly fields

    /// <summary>
    /// Set only by the context constructor, from DtoProxy.SpecialSymbol at construction, so it
    /// stays null after the BaseDto constructor. SelectedPermission tests this snapshot rather than
    /// the live SpecialSymbol property, so later edits do not change which branch it takes.
    /// </summary>
    private readonly char? specialSymbol;

    #endregion

    #region Fields

    /// <summary>
    /// Cache behind the Node property; null until Node is first read.
    /// </summary>
    private NetworkNodeInListViewModelBase node;

    #endregion

    #region Constructors

    ///<summary>
    /// Инициализации новой вью-модели прикладной задачи в списочном представлении
    ///</summary>
    ///<param name="model">DTO-модель, по который производится создание вью-модели</param>
    public AppliedTaskRegistrationInListViewModel(BaseDto model)
      : base(model)
    {
      Context.LoadFullData = false;
      // Computed once here from the task's validity and expiry flags and not recalculated when
      // properties change later.
      HasError = !AppliedTask.IsValid || AppliedTask.IsExpiringSoon;
    }

    ///<summary>
    /// Конструктор
    ///</summary>
    ///<param name="context">Контекст модели</param>
    public AppliedTaskRegistrationInListViewModel(IModelContext<BaseDto> context)
      : base(context)
    {
      // The template, the captured special symbol and the help topic are set only on this
      // construction path.
      ViewModelTemplate = "TaskPermissionsTemplate";
      specialSymbol = DtoProxy.SpecialSymbol;
      Context.LoadFullData = false;
      HasError = !AppliedTask.IsValid || AppliedTask.IsExpiringSoon;
      HelpTopicIdentifier = "Changing_permissions_level.htm";
    }

    #endregion

    #region Properties

    /// <summary>
    /// Разрешенные уровни прав
    /// </summary>
    public List<PermissionLevelDto> AllowedPermissions
    {
      get { return AppliedTask.PermissionLevels; }
    }

    /// <summary>
    /// Прикладная задача
    /// </summary>
    public AppliedTaskDto AppliedTask
    {
      get
      {
        return DtoProxy.AppliedTask;
      }
    }

    /// <summary>
    /// Код задачи в шестнадцатеричной системе
    /// </summary>
    [Column("Number", DisplayIndex = 2)]
    public string CodeHex
    {
      get
      {
        // The numeric code is cast to Int32 and written as uppercase hex padded to at least four
        // digits, so a code of 26 becomes "001A".
        return ((Int32)AppliedTask.Code).ToString("X4");
      }
    }

    /// <summary>
    /// Количество распределенных записей
    /// </summary>
    [Column("Distributed", DisplayIndex = 45, IsVisible = false)]
    public string Distributed
    {
      get
      {
        // The count comes from the additional-properties map, chosen by the task code. The
        // client-to-site check runs first, so a code matching both kinds uses that branch. A
        // stored "25" shows as "25", "-1" shows as Resources.NotLimited, and text that does not
        // parse as an integer shows as an empty string.
        IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> property = DtoProxy.AdditionalProperties;

        if (AppliedTask.Code.IsIPSecClientToSite() && property.ContainsKey(AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount))
        {
          Int32 authorizationCount;

          if (!Int32.TryParse(property[AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount].ToString(), out authorizationCount))
          {
            return String.Empty;
          }

          if (authorizationCount == -1)
          {
            return Resources.NotLimited;
          }

          return authorizationCount.ToString();
        }

        if (AppliedTask.Code.IsIPsecGatewayConnection() && property.ContainsKey(AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount))
        {
          Int32 gwConnectionCount;

          if (!Int32.TryParse(property[AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount].ToString(), out gwConnectionCount))
          {
            return String.Empty;
          }

          if (gwConnectionCount == -1)
          {
            return Resources.NotLimited;
          }

          return gwConnectionCount.ToString();
        }

        return String.Empty;
      }
    }

    /// <summary>
    /// Дата конца срока действия задачи
    /// </summary>
    [Column("ExpirationPeriod", DisplayIndex = 6, ShowInContextMenu = true, IsVisible = true)]
    public string ExpirationPeriod
    {
      get
      {
        // Each combination of null and non-null activation and expiration dates picks its own
        // resource format; dates use the current culture's short date form.
        if (AppliedTask.ActivationDate == null && AppliedTask.ExpirationDate == null)
        {
          return Resources.NotLimited;
        }

        if (AppliedTask.ActivationDate != null && AppliedTask.ExpirationDate != null)
        {
          return String.Format(Resources.SinceDateToDate, AppliedTask.ActivationDate.Value.ToShortDateString(), AppliedTask.ExpirationDate.Value.ToShortDateString());
        }

        if (AppliedTask.ActivationDate != null && AppliedTask.ExpirationDate == null)
        {
          return String.Format(Resources.SinceDate, AppliedTask.ActivationDate.Value.ToShortDateString());
        }

        if (AppliedTask.ActivationDate == null && AppliedTask.ExpirationDate != null)
        {
          return String.Format(Resources.ToDate, AppliedTask.ExpirationDate.Value.ToShortDateString());
        }

        return String.Empty;
      }
    }

    /// <summary>
    /// Возвращает true, если узел сети является шлюзом
    /// </summary>
    public bool IsGateway
    {
      get
      {
        return Node.IsGateway;
      }
    }

    /// <summary>
    /// Значение в столбце "Уровень прав" содержит особый символ
    /// </summary>
    public bool IsSpecial
    {
      get
      {
        // True when at least one allowed permission level is flagged IsSpecial; false for an empty
        // list.
        if (AllowedPermissions.Any(i => i.IsSpecial))
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Идентификатор лицензируемого объекта
    /// </summary>
    [Column("LicenseObjectIdColumnName", DisplayIndex = 1, ShowInContextMenu = true, IsVisible = false)]
    public string LicenseObjectId
    {
      get
      {
        // Null and empty identifiers both come out as an empty string, never null.
        if (string.IsNullOrEmpty(AppliedTask.LicenseObjectId))
        {
          return string.Empty;
        }

        return AppliedTask.LicenseObjectId;
      }
    }

    /// <summary>
    /// Версия полномочия
    /// </summary>
    [Column("MaxVersion", DisplayIndex = 5, ShowInContextMenu = true, IsVisible = true)]
    public string MaxVersion
    {
      get
      {
        // Only null means unlimited; an empty version string is returned unchanged.
        if (AppliedTask.MaxVersion == null)
        {
          return Resources.NotLimited;
        }

        return AppliedTask.MaxVersion;
      }
    }

    /// <summary>
    /// IP-адрес узла сети
    /// </summary>
    [Column("NetworkNodeAddress", DisplayIndex = 40)]
    public NetworkNodeAddress NetworkNodeAddress
    {
      get
      {
        return Node.NetworkNodeAddress;
      }
    }

    /// <summary>
    /// Узел сети, для которого действует полномочие
    /// </summary>
    public NetworkNodeInListViewModelBase Node
    {
      get
      {
        // The node is looked up by the registration's NetworkNodeId and cast with "as", so a
        // result of another type reaches the constructor as null. IsGateway, NetworkNodeAddress,
        // the name, identifier, description, type and RegisteredInNcc all read this one cached
        // instance.
        if (node == null)
        {
          NetworkNodeDto nodeDto = GetObject<NetworkNodeDto>(DtoProxy.NetworkNodeId) as NetworkNodeDto;
          node = new NetworkNodeInListViewModelBase(nodeDto);
          node.Context.LoadFullData = false;
        }

        return node;
      }
    }

    /// <summary>
    /// Пояснение
    /// </summary>
    [Column("Description", DisplayIndex = 50)]
    public string NodeDescription
    {
      get
      {
        return Node.ObjectDescription;
      }
    }

    /// <summary>
    /// Идентификатор узла сети из внешних систем
    /// </summary>
    [Column("Identifier", DisplayIndex = 30, IsVisible = false)]
    public string NodeId
    {
      get { return Node.InnerNetworkId; }
    }

    /// <summary>
    /// Имя узла сети
    /// </summary>
    [Column("name", DisplayIndex = 20)]
    public string NodeName
    {
      get { return Node.ObjectName; }
    }

    /// <summary>
    /// Тип сетевого узла
    /// </summary>
    [Column("NetworkNodeType", IsVisible = false, DisplayIndex = 0, CanChangeVisibility = false, TemplateName = "DtoTypeTemplate")]
    public DomainModel NodeType
    {
      get { return Node.NodeType; }
    }

    /// <summary>
    /// Уровень прав полномочия
    /// </summary>
    public char? PermissionLevel
    {
      get
      {
        return DtoProxy.PermissionLevel;
      }

      set
      {
        // The new level is stored before the symbol is cleared. Any level other than '3', or null,
        // drops the special symbol: setting '2' clears it, while setting '3' keeps the existing
        // one. The SpecialSymbol setter raises its own notification, so that change can be
        // announced twice.
        DtoProxy.PermissionLevel = value;

        if (value != '3' || value == null)
        {
          SpecialSymbol = null;
        }

        Notify(() => SpecialSymbol);
        Notify("PermissionLevel");
      }
    }

    /// <summary>
    /// Уровни прав
    /// </summary>
    public List<PermissionLevelDto> Permissions
    {
      get
      {
        // Levels that carry special symbols are left out of this list, though AllowedPermissions
        // still contains them.
        return AllowedPermissions.Where(permission => !permission.SpecialSymbols.Any()).ToList();
      }
    }

    /// <summary>
    /// Зарегистрирован в НЦУУЗ
    /// </summary>
    public bool RegisteredInNcc
    {
      get
      {
        return Node.RegisteredInNcc;
      }
    }

    /// <summary>
    /// Выбранный уровень прав
    /// </summary>
    [Column("Permissions", DisplayIndex = 3)]
    public string SelectedPermission
    {
      get
      {
        // With a captured symbol, the symbols of every allowed level whose value equals the
        // current PermissionLevel are flattened. The symbol equal to the captured one is returned
        // as text, or null if none matches.
        if (specialSymbol != null)
        {
          var symbol = AllowedPermissions.Where(perm => perm.Value == PermissionLevel).SelectMany(lvl => lvl.SpecialSymbols).FirstOrDefault(ss => ss.Value == specialSymbol);

          return symbol == null ? null : symbol.Value.ToString();
        }
        // Without a symbol, the matching level's char value is cast to PermissionLevelCharType and
        // shown by its resource description; null when no allowed level has the current value.
        var permission = AllowedPermissions.FirstOrDefault(perm => perm.Value == PermissionLevel);

        return permission == null ? null : ((PermissionLevelCharType)permission.Value).GetResourceDescription();
      }
    }

    /// <summary>
    /// Особый символ
    /// </summary>
    public char? SpecialSymbol
    {
      get
      {
        return DtoProxy.SpecialSymbol;
      }

      set
      {
        // No check is made here; an invalid symbol is only reported through ValidateProperty.
        DtoProxy.SpecialSymbol = value;
        Notify("SpecialSymbol");
      }
    }

    /// <summary>
    /// Название полномочия
    /// </summary>
    [Column("name", TemplateName = "AppliedTaskNameTemplate", MappedColumnName = "TaskName", SortDirection = ColumnSortDirection.Ascending)]
    public string TaskName
    {
      get { return AppliedTask.Name; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Строковое представление
    /// </summary>
    public override string ToString()
    {
      // Yields the view model's type name, the context value's type name and the task, joined by
      // semicolons.
      return String.Format("{0};{1};{2}", GetType().Name, Context.Value.GetType().Name, AppliedTask);
    }

    /// <summary>
    /// Метод проверки корректности заполненности свойства
    /// </summary>
    /// <param name="columnName">свойство гриду для проверки</param>
    protected override string ValidateProperty(string columnName)
    {
      // Only the "SpecialSymbol" column is checked, and only while the level is '3'. The symbol
      // must be exactly one ASCII letter or digit: '7' passes, while '#' or a null symbol returns
      // Resources.SpecialSymbolIsIncorrect.
      if (columnName == "SpecialSymbol" && PermissionLevel == '3' && PermissionLevel != null)
      {
        if (SpecialSymbol == null || !Regex.IsMatch(SpecialSymbol.Value.ToString(), "^[0-9a-zA-Z]$"))
        {
          return Resources.SpecialSymbolIsIncorrect;
        }
      }

      // Null signals that the column has no error.
      return null;
    }

    #endregion
  }
}
