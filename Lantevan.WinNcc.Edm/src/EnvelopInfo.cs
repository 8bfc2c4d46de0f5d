using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Информация о конверте
    /// </summary>
    public class EnvelopInfo
    {       
        /// <summary>
        /// Тип контента внутри конверта
        /// </summary>
        public EnvelopeContentType ContentType { get; set; }

        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Имя объекта
        /// </summary>
        public string Name { get; set; }

        public override string ToString()
        {
            // The output is formatted as "Id Name ContentType", for example "7 Node1 Keys"; a null
            // Name leaves an empty gap.
            return string.Format("{0} {1} {2}", Id, Name, ContentType);
        }
    }
}
