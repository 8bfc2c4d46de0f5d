/*
 * Edits and validates one external DNS name of a coordinator stored in a DTO. Value passes
 * straight through to the DTO proxy and raises a change notification. ValidateProperty returns a
 * resource message for that property, or null.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core.Validation;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.CoordinatorViewModels
{
	/// <summary>
	/// представление внешнего DNS адреса координатора.
	/// </summary>
	public class DnsNameViewModel : DtoObjectViewModel
  {
    #region Constructors

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="context">контекст внешнего DNS адреса координатора.</param>
    public DnsNameViewModel(IModelContext<BaseDto> context)
      : base(context)
    {
    }

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="model">внешний DNS адрес координатора.</param>
    public DnsNameViewModel(BaseDto model)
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
        Notify("Value");
      }
    }

    #endregion

    #region Overrides of ViewModel

    protected override string ValidateProperty(string columnName)
    {
      if (columnName == "Value")
      {
        // Checked before the validator so that empty input gets its own message and the validator
        // is only given text.
        if (string.IsNullOrEmpty(Value))
        {
          return Resources.DnsNameCantBeEmpty;
        }

        if (DnsNameValidator.Validate(Value) == false)
        {
          return Resources.EnteredValueIsNotADnsName;
        }
      }

      // Other property names, and valid values, return null.
      return null;
    }

    #endregion

  }
}
