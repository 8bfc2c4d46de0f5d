namespace Lantevan.WinNcc.EventHandling.Common.Contracts
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Уведомитель о прогрессе операции
    /// </summary>
    public interface IOperationProgressNotifier
    {
        /// <summary>
        /// Добавления количества этапов
        /// </summary>
        void IncrementVisualStepCount();

        /// <summary>
        /// Сообщение о текущей операции
        /// </summary>
        /// <remarks>
        /// Использовать только в локальном режиме (при настройке взаимодействия компонента с сервером используете <see cref="NotifyAboutEvents"/>, при этом событие произойдет только после завершения операции)
        /// </remarks>
        string CurrentMessage { get; set; }

        /// <summary>
        /// Прерывает работу операции
        /// </summary>
        /// <remarks>
        /// Аргумент метода clearEventCache предназначен для удобного использования этого
        /// метода во вложенных операциях.
        /// <para>
        /// Этот параметр определяет, нужно ли очищать кэш событий, о которых уже было уведомлено.
        /// </para>
        /// </remarks>
        /// <param name="clearEventCache">Очищать ли кеш событий</param>
        void NotifyAboutOperationAborted(bool clearEventCache = true);

        /// <summary>
        /// Выполняет уведомление о том, что операция завершилась с ошибкой
        /// </summary>
        /// <param name="exception">исключение</param>
        void NotifyAboutError(Exception exception);

        /// <summary>
        /// Выполняет уведомление о том, что операция завершилась с ошибкой
        /// </summary>
        /// <param name="message">сообщение об ошибке</param>
        void NotifyAboutError(string message);

        /// <summary>
        /// Выполняет уведомление о следующем этапе операции
        /// </summary>
        /// <param name="completedStepDescription">описание выполненного этапа</param>
        /// <param name="nextStepDescription">описание следующего этапа</param>
        void NotifyAboutNextOperationProgress(string completedStepDescription, string nextStepDescription);

        /// <summary>
        /// Выполняет уведомление о текущем прогрессе операции
        /// </summary>
        /// <param name="message">сообщение о текущей операции</param>
        /// <param name="indexOfNode">индекс текущего элемента над которым производится операция</param>
        /// <param name="percentage">процент выполнения операции над текущим элементом</param>
        void NotifyAboutOperationProgress(string message, uint indexOfNode, byte percentage = 0);

        /// <summary>
        /// Выполняет уведомление о текущем прогрессе операции
        /// </summary>
        /// <param name="completedStepDescription">описание выполненного этапа</param>
        /// <param name="nextStepDescription">описание следующего этапа</param>
        /// <param name="currentIndex">индекс очередного выполняемого действия</param>
        void NotifyAboutOperationProgress(string completedStepDescription, string nextStepDescription, uint currentIndex);

        /// <summary>
        /// Выполняет уведомление о том, что выполнен очередной этап операции
        /// </summary>
        void NotifyAboutNextOperationProgress();

        /// <summary>
        /// Выполняет уведомление о том, что выполнен очередной этап операции
        /// </summary>
        /// <param name="completedStepDescription">описание выполненного этапа</param>
        /// <param name="completedSteps">кол-во выполненных шагов</param>
        void NotifyAboutNextOperationProgress(string completedStepDescription, int completedSteps);

        /// <summary>
        /// Выполняет уведомление о том, что операция успешно завершена
        /// </summary>
        /// <remarks>
        /// Аргумент метода clearEventCache предназначен для удобного использования этого
        /// метода во вложенных операциях.
        /// <para>
        /// Этот параметр определяет, нужно ли очищать кэш событий, о которых уже было уведомлено.
        /// </para>
        /// </remarks>
        /// <param name="clearEventCache">Очищать ли кеш событий</param>
        void NotifyAboutOperationCompleted(bool clearEventCache = true);

        /// <summary>
        /// Выполняет уведомление о том, что операция успешно завершена, но были ошибки при выполнения для части элементов
        /// </summary>
        /// <remarks>
        /// Аргумент метода clearEventCache предназначен для удобного использования этого
        /// метода во вложенных операциях.
        /// <para>
        /// Этот параметр определяет, нужно ли очищать кэш событий, о которых уже было уведомлено.
        /// </para>
        /// </remarks>
        /// <param name="totalCount">общее кол-во обработанных объектов. Например импорт объектов сети</param>
        /// <param name="errorCount">кол-во объектов, с которыми возникли ошибки при импорте</param>
        /// <param name="clearEventCache">Очищать ли кеш событий</param>
        void NotifyAboutOperationCompletedWithError(uint totalCount, uint errorCount, bool clearEventCache = true);

        /// <summary>
        /// Выполняет уведомление о том, что операция начинается
        /// </summary>
        /// <param name="count">кол-во элементов участвующих в операции. Для уведомления со статусом частоты выполнения операции</param>
        /// <param name="visualStepCount">количество этапов</param>
        void NotifyAboutOperationStarted(uint count, uint? visualStepCount = null);

        /// <summary>
        /// Отправка информации
        /// </summary>
        /// <param name="message">Сообщение</param>
        void SendInformation(string message);

        /// <summary>
        /// Уведомление о событиях
        /// </summary>
        /// <param name="eventsData">данные о событии</param>
        void NotifyAboutEvents(IEnumerable<BaseEventData> eventsData);
    }
}
