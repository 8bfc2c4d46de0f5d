/*
 * Edits and validates one coordinator IP address held in a DTO. Value passes through to the DTO
 * proxy, and ValidateProperty checks it in stages, from emptiness to full parsing.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;
using System.Net;
using System.Text.RegularExpressions;

namespace Lantevan.WinNcc.UICommon.ViewModels.CoordinatorViewModels
{
	/// <summary>
	/// представление IP-адреса координатора.
	/// </summary>
	public class CoordinatorIPAddressViewModel : DtoObjectViewModel
  {
    #region Constructors

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="context">контекст IP-адреса координатора.</param>
    public CoordinatorIPAddressViewModel(IModelContext<BaseDto> context)
      : base(context)
    {
    }

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="model">IP-адрес координатора.</param>
    public CoordinatorIPAddressViewModel(BaseDto model)
      : base(model)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// значение.
    /// </summary>
    public string Value
    {
      get { return DtoProxy.Value; }
      set
      {
        DtoProxy.Value = value;
        // Notifying with the same name that ValidateProperty tests keeps the two in step.
        Notify("Value");
      }
    }

    #endregion

    #region Overrides of ViewModel

    protected override string ValidateProperty(string columnName)
    {
      if (columnName == "Value")
      {
        // Tested first because Regex.IsMatch throws on null input.
        if (string.IsNullOrEmpty(Value) == true)
        {
          return Resources.IPAddressCantBeEmpty;
        }

        if (Regex.IsMatch(Value, @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$") == false)
        {
          return Resources.IPAddressIsIncorrect;
        }
      
        if (Value.Split('.').Length != 4)
        {
          return Resources.EnteredValueIsNotAValidIPAddress;
        }

        IPAddress address;
        // A final parse through the framework parser. Its own message only shows if the earlier
        // text checks pass.
        if (IPAddress.TryParse(Value, out address) == false)
        {
          return Resources.EnteredValueIsNotIPAddress;
        }
      }

      return null;
    }

    #endregion
  }
}
