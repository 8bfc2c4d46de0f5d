using System.Text;
using System.IO;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс "Начальный заголовок" 
    /// </summary>
    public sealed class InitialHeader : HeaderBase
    {
        /// <summary>
        /// Значение ITCS
        /// </summary>
        public const string ITCS = "ITCS";
        
        /// <summary>
        /// Версия по умолчанию заголовка конверта.
        /// </summary>
        public const byte DefaultHeaderVersion = 1;

        /// <summary>
        /// Имя поля дескриптора ITCS
        /// </summary>
        public static readonly string EnvelopeIdentifierField = Properties.Resources.HeaderEnvelopeIdentifierField;

        /// <summary>
        /// Имя поля типа конверта
        /// </summary>
        public static readonly string EnvelopeTypeField = Properties.Resources.HeaderEnvelopeTypeField;

        /// <summary>
        /// Имя поля версии
        /// </summary>
        public static readonly string VersionField = Properties.Resources.HeaderVersionField;
        
        /// <summary>
        /// Конструктор класса "InitialHeader"
        /// </summary>
        /// <param name="envelopeType">Тип конверта, указанный в общем заголовке</param>
        public InitialHeader(EnvelopeKind envelopeType = EnvelopeKind.ControlRequest)
        {
            Fields.Add(new HeaderField { Name = EnvelopeIdentifierField, Value = TextEncoding.GetBytes(ITCS) });
            Fields.Add(new HeaderField { Name = EnvelopeTypeField, Value = new byte[1] { (byte)envelopeType } });
            Fields.Add(new HeaderField { Name = VersionField, Value = new byte[] { DefaultHeaderVersion } });
        }

        /// <summary>
        /// Конструктор класса "InitialHeader"
        /// </summary>
        /// <param name="stream">Поток, из которого выполняется загрузка заголовка</param>
        public InitialHeader(Stream stream)
            : this(EnvelopeKind.ControlRequest)
        {
            LoadFromStream(stream);
        }
    }
}
