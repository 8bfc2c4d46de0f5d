using System;
using System.IO;
using System.Text;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс заголовка "Дополнительный заголовок" 
    /// </summary>
    public sealed class AdditionalHeader : HeaderBase
    {
        #region public constants
        /// <summary>
        /// Поле, обозначающее длину общего заголовка
        /// </summary>
        public const string CommonHeaderLengthName = "ДОЗ";

        /// <summary>
        /// Поле, содержащее тип компрессии
        /// </summary>
        public const string CompressionTypeName = "TAC";

        /// <summary>
        /// Тип компрессии 
        /// </summary>
        public const byte ComressionType = 0;

        /// <summary>
        /// Поле, содержащее CRC-код 
        /// </summary>
        public const string CrcName = "CRC";
     
        /// <summary>
        /// Значение контрольной суммы по умолчанию
        /// </summary>
        public const int CrcDefault = 0;

        /// <summary>
        /// Поле, обозначающее количество получателей
        /// </summary>
        public const string NumberOfReceiversName = "NA";
        #endregion
        
        #region private constants

        /// <summary>
        /// Значение по умолчанию, обозначающее количество получателей в конверте
        /// </summary>
        private const int DefaultNumberOfReceivers = 1;
        #endregion

        /// <summary>
        /// Конструктор класса "AdditionalHeader"
        /// </summary>
        /// <param name="numberOfReceivers">Количество получателей, указанное в конверте</param>
        public AdditionalHeader(int numberOfReceivers = DefaultNumberOfReceivers)
        {
            Fields.Add(new HeaderField { Name = NumberOfReceiversName, Value = BitConverter.GetBytes(numberOfReceivers) });
            
            Fields.Add(new HeaderField { Name = CompressionTypeName, Value = new byte[1] { ComressionType } });
            Fields.Add(new HeaderField { Name = CrcName, Value = BitConverter.GetBytes(CrcDefault) });
            Fields.Add(new HeaderField { Name = CommonHeaderLengthName, Value = BitConverter.GetBytes(CommonHeader.CommonHeaderLength) });
        }

        /// <summary>
        /// Конструктор класса "AdditionalHeader"
        /// </summary>
        public AdditionalHeader(Stream stream)
            : this(DefaultNumberOfReceivers)
        {
            LoadFromStream(stream);
        }
    }
}
