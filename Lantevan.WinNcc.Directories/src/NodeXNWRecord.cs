using System;
using System.Text;
using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    ///     Запись файла NODEXNW.XNW
    /// </summary>
    public class NodeXnwRecord : AbstractRecord
    {
        #region Public properties

        public string Name { get; set; }

        /// <summary>
        ///     Номер следующего КС
        /// </summary>
        public long NumberNextCoordinator { get; set; }

        /// <summary>
        ///     Собственный номер КС
        /// </summary>
        public long OwnCoordinatorNumber { get; set; }

        /// <summary>
        ///     Идентификатор КС-гаранта
        /// </summary>
        public long TrustedCoordinatorIdentifier { get; set; }

        /// <summary>
        ///     Номер КС-гаранта
        /// </summary>
        public long TrustedCoordinatorNumber { get; set; }

        /// <summary>
        ///     Доверенный номер сетки КС
        /// </summary>
        public long TrustedNetworkNumber { get; set; }

        #endregion Public properties


        #region Public methods

        /// <summary>
        ///     Возвращает набор байт, формирующих запись.
        /// </summary>
        /// <returns>Набор байт, формирующих запись.</returns>
        public override byte[] GetBytes(Encoding encoding)
        {
            var result = new byte[61];
            byte[] bName = encoding.GetBytes(string.Format("{0,-50}", Name));
            // Each long keeps only its low 2 bytes, in host byte order.
            Array.Copy(BitConverter.GetBytes(TrustedNetworkNumber), 0, result, 0, 2);
            Array.Copy(BitConverter.GetBytes(OwnCoordinatorNumber), 0, result, 2, 2);
            Array.Copy(BitConverter.GetBytes(NumberNextCoordinator), 0, result, 4, 2);
            Array.Copy(BitConverter.GetBytes(TrustedCoordinatorNumber), 0, result, 6, 2);
            Array.Copy(BitConverter.GetBytes(TrustedCoordinatorIdentifier), 0, result, 8, 2);
            // The length byte is the low byte of the character count, not of the encoded byte
            // count.
            Array.Copy(BitConverter.GetBytes(Name.Length), 0, result, 10, 1);
            Array.Copy(bName, 0, result, 11, 50);
            return result;
        }

        /// <summary>
        ///     Возвращает строковое представление записи.
        /// </summary>
        /// <returns>Строковое представление записи.</returns>
        public override string GetStringValue()
        {
            throw new InvalidOperationException();
        }

        #endregion Public methods
    }
}
