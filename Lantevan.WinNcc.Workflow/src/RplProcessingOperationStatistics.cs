namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Содержит данные о времени выполнения основных операций, выполняемых до вызова основного вызова.
    /// </summary>
    public class RplProcessingOperationStatistics
    {
        /// <summary>
        /// Создаёт новый экземпляр <see cref="RplProcessingOperationStatistics" />.
        /// </summary>
        public RplProcessingOperationStatistics()
        {
            // Every interval is created here, so no property is null before the first Reset call.
            Reset();
        }

        /// <summary>
        /// Время выполнения создания связей с сетевыми узлами.
        /// </summary>
        public OperationTimeInterval NetworkNodeLinksCreation { get; set; }

        /// <summary>
        /// Время создания назначения ролей пользователю.
        /// </summary>
        public OperationTimeInterval RegistrationInRoles { get; set; }

        /// <summary>
        /// Время создания пользователя.
        /// </summary>
        public OperationTimeInterval UserCreation { get; set; }

        /// <summary>
        /// Время регистрации пользователя на узле.
        /// </summary>
        public OperationTimeInterval UserRegistrationOnNode { get; set; }

        /// <summary>
        /// Время создания рабочей станции.
        /// </summary>
        public OperationTimeInterval WorkstationCreation { get; set; }

        /// <summary>
        /// Сбрасывает время выполнения операций.
        /// </summary>
        public void Reset()
        {
            // Each interval is replaced with a new instance rather than cleared. A reference taken
            // before the reset keeps its old timings.
            RegistrationInRoles = new OperationTimeInterval();
            NetworkNodeLinksCreation = new OperationTimeInterval();
            WorkstationCreation = new OperationTimeInterval();
            UserCreation = new OperationTimeInterval();
            UserRegistrationOnNode = new OperationTimeInterval();
        }
    }
}
