namespace Lantevan.WinNcc.EventHandling.Common
{
    using System;

    /// <summary>
    /// Сервис опубликовывания событий, освобождаемый по завершении работы
    /// </summary>
    public interface IDisposablePublisher : IEventPublisher, IDisposable
    {
    }
}
