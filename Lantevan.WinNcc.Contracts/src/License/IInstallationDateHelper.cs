using System;

namespace Lantevan.WinNcc.Contracts.License
{
    /// <summary>
    /// Supplies the installation date of the program, which can serve as a reference point for
    /// licence checks.
    /// </summary>
    public interface IInstallationDateHelper
    {
        /// <summary>
        /// Получить дату инсталляции программы.
        /// </summary>
        DateTime InstallationDate { get; }
    }
}
