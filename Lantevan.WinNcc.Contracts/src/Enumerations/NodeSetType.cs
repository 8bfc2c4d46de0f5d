namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// Параметры выбора множества узлов, в котором осуществляется поиск
    public enum NodeSetType
    {
        /// Текущая ViPNet-сеть
        Own = 0,
        /// Координаторов данной и доверяемых ViPNet-сетей
        Coordinator = 1,
        /// Доверяемый ViPNet-сеть
        Linked = 2,
        /// Все узлы,  к котором есть доступ в данный момент
        All = Own + Coordinator + Linked
    }
}
