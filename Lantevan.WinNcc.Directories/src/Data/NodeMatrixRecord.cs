using System.Text;

namespace Lantevan.WinNcc.Directories.Data
{
    /// <summary>
    /// Узел матрицы связей NMATRIX.DAT: номер сети и внутренний идентификатор узла.
    /// Равенство по значению, поэтому запись служит ключом словаря номеров узлов в матрице.
    /// </summary>
    public struct NodeMatrixRecord
    {
        public NodeMatrixRecord(int networkNumber, int innerNetworkIdentifier)
        {
            NetworkNumber = networkNumber;
            InnerNetworkIdentifier = innerNetworkIdentifier;
        }

        /// <summary>
        /// Номер сети.
        /// </summary>
        public int NetworkNumber { get; }

        /// <summary>
        /// Внутренний идентификатор узла в сети.
        /// </summary>
        public int InnerNetworkIdentifier { get; }

        /// <summary>
        /// 8 байт имени узла в файле: номер сети и идентификатор четырьмя шестнадцатеричными цифрами каждый,
        /// например сеть 1 и узел 26 дают "0001001A".
        /// </summary>
        public byte[] GetBytes()
        {
            return Encoding.ASCII.GetBytes(string.Format("{0:X4}{1:X4}", NetworkNumber, InnerNetworkIdentifier));
        }
    }
}
