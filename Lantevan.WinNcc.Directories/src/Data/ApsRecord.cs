namespace Lantevan.WinNcc.Directories.Data
{
    /// <summary>
    /// Класс, описывающий запись в таблице APS
    /// </summary>
    public class ApsRecord : AbstractRecord
    {
        /// <summary>
        /// Псевдоним сети, находящейся в аппаратуре
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Внутренний идентификатор сети,  в которой находится аппаратура
        /// </summary>
        public int InnerNetworkId { get; set; }

        /// <summary>
        /// Номер сети, в которой находится аппаратура.
        /// </summary>
        public int NetworkNumber { get; set; }

        public override string GetStringValue()
        {
            // Example: network 3, inner id 16 and alias "HQ" give "00030010=HQ".
            return string.Format("{0:X4}{1:X4}={2}", NetworkNumber, InnerNetworkId, Alias);
        }
    }
}
