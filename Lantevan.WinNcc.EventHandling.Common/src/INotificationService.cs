namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.ServiceModel;

    /// <summary>
    /// Сервис уведомления о событиях
    /// </summary>
    [ServiceContract(Namespace = "http://eventhandling.lantevan.ru", CallbackContract = typeof(IEventPublisher), SessionMode = SessionMode.Required)]
    public interface INotificationService
    {
        /// <summary>
        /// Оформление подписки на получение уведомлений
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = true)]
        void Subscribe();

        /// <summary>
        /// Удаление подписки на получение уведомлений
        /// </summary>
        [OperationContract(IsOneWay = true, IsTerminating = true)]
        void Unsubscribe();
    }
}
