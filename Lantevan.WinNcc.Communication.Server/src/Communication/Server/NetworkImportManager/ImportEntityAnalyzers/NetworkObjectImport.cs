using System;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.DosNccConverter;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Объект импорта узла/подразделения
    /// </summary>
    public class NetworkObjectImport
    {
        private string name;

        /// <summary>
        /// инициализирует новый экземпляр класса <see cref="NetworkObjectImport"/>
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="collectiveTypeIdentifier">Идентификатор объединения</param>
        /// <param name="innerNetworkIdentifier">Идентификатор внутренней сети</param>
        public NetworkObjectImport(string name, string collectiveTypeIdentifier, string innerNetworkIdentifier = null)
        {
            // Every object must have a collective identifier. Only the inner network identifier
            // may be omitted.
            if (string.IsNullOrEmpty(collectiveTypeIdentifier))
            {
                throw new ArgumentException(Resources.UserOrDivisionShouldBeIntraGroupIdentifierOrCollective);
            }

            Name = name;
            CollectiveTypeIdentifier = collectiveTypeIdentifier;
            InnerNetworkIdentifier = innerNetworkIdentifier;
            // IsMain starts as an empty string, never null.
            IsMain = string.Empty;
        }

        /// <summary>
        /// Идентификатор объединения
        /// </summary>
        public string CollectiveTypeIdentifier { get; set; }

        /// <summary>
        /// Внутренний сетевой идентификатор
        /// </summary>
        public string InnerNetworkIdentifier { get; set; }

        /// <summary>
        /// Является основным
        /// </summary>
        public string IsMain { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name
        {
            get { return name; }
            // Throws on null, because the value is trimmed before invalid symbols are replaced.
            set { name = ObjectNameConvertor.ReplaceInvalidSymbolsInName(value.Trim()); }
        }

        /// <summary>
        /// перегружаем системный метод ToString
        /// </summary>
        /// <returns>строка с состоянием объекта</returns>
        public override string ToString()
        {
            return string.Format(
                "CollectiveTypeIdentifier: {0}, InnerNetworkIdentifier: {1}, IsMain: {2}, Name: {3}",
                CollectiveTypeIdentifier, InnerNetworkIdentifier, IsMain, Name);
        }

        /// <summary>
        /// Метод для сравнения объектов
        /// </summary>
        public bool Compare(NetworkObjectImport objForCompare)
        {
            // Stricter than Equals: Name and both identifiers must all match. IsMain is not
            // compared.
            if (!string.Equals(Name, objForCompare.Name))
            {
                return false;
            }

            if (!string.Equals(InnerNetworkIdentifier, objForCompare.InnerNetworkIdentifier))
            {
                return false;
            }

            if (!string.Equals(CollectiveTypeIdentifier, objForCompare.CollectiveTypeIdentifier))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// перегружаем системный метод Equals
        /// </summary>
        /// <param name="obj">объект</param>
        /// <returns>true - равны, false - неравны</returns>
        public override bool Equals(object obj)
        {
            var other = obj as NetworkObjectImport;
            if (other == null)
            {
                return false;
            }

            // The inner identifiers are compared when either is present. Otherwise the objects
            // are compared by collective identifier.
            if (!string.IsNullOrEmpty(InnerNetworkIdentifier) || !string.IsNullOrEmpty(other.InnerNetworkIdentifier))
            {
                return string.Equals(InnerNetworkIdentifier, other.InnerNetworkIdentifier);
            }

            return string.Equals(CollectiveTypeIdentifier, other.CollectiveTypeIdentifier);
        }

        /// <summary>
        /// Перегружаем системный метод GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // The identifiers must be hex strings that fit in an int, for example "1A" gives 26;
            // otherwise int.Parse throws. Equals compares the same identifier that is hashed here,
            // so equal objects have equal hash codes.
            if (!string.IsNullOrEmpty(InnerNetworkIdentifier))
            {
                return int.Parse(InnerNetworkIdentifier, System.Globalization.NumberStyles.HexNumber);
            }

            return int.Parse(CollectiveTypeIdentifier, System.Globalization.NumberStyles.HexNumber);
        }
    }
}
