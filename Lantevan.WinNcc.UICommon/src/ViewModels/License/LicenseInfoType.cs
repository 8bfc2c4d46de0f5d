namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// Тип информации об обеспечивающей лицензии на объект
    /// </summary>
    public enum LicenseInfoType
    {
        /// <summary>
        /// None is the zero value, so an unset LicenseInfoType field reads as None.
        /// </summary>
        None,
        Own,
        Dependent
    }
}
