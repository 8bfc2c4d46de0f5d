namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    using System.Collections.Generic;

    /// <summary>
    /// Сведения о группе пользователей собственной сети для отчета о структуре сети.
    /// </summary>
    public class DivisionInfo
    {
        /// <summary>
        /// Идентификаторы пользователей, связанных с группой.
        /// </summary>
        private readonly List<int> linkedUserIds = new List<int>();

        /// <summary>
        /// Идентификатор группы в БД.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Название группы.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Номер сети.
        /// </summary>
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Идентификатор типа коллектива группы.
        /// </summary>
        public int CollectiveIdentifier { get; set; }

        /// <summary>
        /// Идентификаторы пользователей, связанных с группой.
        /// </summary>
        public List<int> LinkedUserIds
        {
            get { return linkedUserIds; }
        }

        /// <summary>
        /// Возвращает идентификатор ViPNet группы: номер сети и тип коллектива, по четыре hex-цифры.
        /// </summary>
        public string GetViPNetIdentifier()
        {
            return string.Format("{0:X4}{1:X4}", NetworkNumber, CollectiveIdentifier);
        }
    }
}
