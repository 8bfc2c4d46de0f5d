/*
 * License data holder exposing license info and a license pool, reloaded by Refresh.
 */
namespace Lantevan.WinNcc.Edm
{
    using Lantevan.WinNcc.Contracts;

    /// <summary>
    /// Контейнер лицензионных данных.
    /// </summary>
    public interface ILicenseContainer
    {
        LicenseInfo LicenseInfo { get; }

        LicensePool LicensePool { get; }

        void Refresh();
    }
}
