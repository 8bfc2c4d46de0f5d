namespace Lantevan.WinNcc.Hosting
{
    #region using

    using System;
    using System.ComponentModel;
    using System.ServiceProcess;
    using System.Threading.Tasks;

    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Exceptions;

    #endregion

    public class WinNссServiceHost : ServiceBase
    {
        #region Constants

        /// <summary>
        /// Невозможно запустить службу, так как сбой запуска ключевой службы IPSEC.
        /// Возможно, что служба IKE и AuthIP находится в неверном состоянии.
        /// </summary>
        private const int IpsecIkeError = 13816;

        #endregion

        #region Fields

        private readonly WinNccServerController controller;

        #endregion

        public WinNссServiceHost()
        {
            this.InitializeComponent();
            this.controller = new WinNccServerController();
            // A disk-full report from the controller stops the whole service, which in turn runs
            // OnStop and controller.Stop.
            this.controller.OnDiskFull += this.Stop;
        }

        protected override void OnStart(string[] args)
        {
            var delay = TimeSpan.FromSeconds(10);

            try
            {
                // Запускаем в другом потоке для того, чтобы перейти в состояние <Ожидание запуска> за отведенное время таймаута (30 сек)
                var waitTask = Task.Factory.StartNew(() => this.controller.Start());

                // Wait throws AggregateException if controller.Start faulted, and returns false
                // after each 10 s without finishing. Each timeout asks the service manager for 10
                // s more, so a slow start does not hit the start timeout.
                while (!waitTask.Wait(delay))
                {
                    // Запрашиваем еще 10 сек, если хост не успел запуститься
                    this.RequestAdditionalTime((int)delay.TotalMilliseconds);
                }

                WinNccLogger.WriteInformation("NccService started..", "Infrastructure");
            }
            catch (AggregateException ex)
            {
                foreach (Exception innerException in ex.InnerExceptions)
                {
                    WinNccLogger.WriteError(innerException, "ServerInteraction");
                }

                Stop();
                ExitCode = IpsecIkeError;
                // ExitCode is set before rethrowing, so the service manager records this code
                // along with the failed start. Only the first inner exception is rethrown; the
                // others are logged above.
                throw ex.InnerException;
            }

            // подписываемся на событие необработанного исключения чтобы не писать его в системе (пишем в лог и затем пробрасываем исключение)
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // запускаем в отдельном таске, потому что сервис ФСОТ запускается очень долго, дожидаюсь его запуска при старте хоста не получается
            // если сервис ФСОТ еще не запущен - запускаем сервис принудительно
            Task.Factory.StartNew(() => this.TryToStartFilewatcherService());
        }
        
        /// <summary>
        /// System shutdown does not go through OnStop, so the controller is stopped here as well.
        /// </summary>
        protected override void OnShutdown()
        {
            this.controller.Stop();
        }

        protected override void OnStop()
        {
            this.controller.Stop();
        }

        /// <summary>
        /// При возникновении необработанного исключения записываем сообщение в журнал.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Описатель события.</param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so other objects are logged through
            // ToString.
            if (e.ExceptionObject is Exception)
            {
                WinNccLogger.WriteFatal(e.ExceptionObject as Exception, "Infrastructure");
            }
            else
            {
                WinNccLogger.WriteFatal(e.ExceptionObject.ToString(), "Infrastructure");
            }
        }

        private void TryToStartFilewatcherService()
        {
            var controller = new ServiceController("NccFilewatcherService");
            // Status is read only once, and the service is only started when it is not Running.
            // Start failures are logged and not rethrown, because this runs on a background task.
            if (controller.Status != ServiceControllerStatus.Running)
            {
                try
                {
                    WinNccLogger.WriteInformation("Starting NccFilewatcherService", "Infrastructure");
                    controller.Start();
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Starting NccFilewatcherService failed", "Infrastructure");
                }
            }
        }

        /// <summary>
        /// Освободжает ресурсы, используемые сервисом.
        /// </summary>
        /// <param name="disposing">Если значение равно True, освобождаются управляемые и неуправляемые ресурсы; 
        /// если значение равно False, освобождаются только неуправляемые ресурсы.</param>
        /// <remarks>Этот метод вызывается средой выполнения из потока, который выводит объект из состояния 
        /// готовности.</remarks>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "WinNCCService";
        }
        private IContainer components;
    }
}
