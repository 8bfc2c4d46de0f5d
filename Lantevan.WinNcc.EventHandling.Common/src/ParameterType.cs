namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Параметр раздела РПМ/узла сети "основное" предназначенный в операции создания/обновления координатора для 
    /// передачи нового номера для шлюза или признака наличия ошибок при распарсивании сгенерированной матрицы связей.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum ParameterType
    {
        /// <summary>
        /// Ошибка при распарсивании матрицы связей
        /// </summary>
        [EnumMember]
        Errors = 0,

        /// <summary>
        /// Номер сети нового координатора
        /// </summary>
        [EnumMember]
        NetworkNumber = 1,

        /// <summary>
        /// Является ли создаваемый узел шлюзом для данной сети
        /// </summary>
        [EnumMember]
        GatewayCoordinator = 2
    }
}
