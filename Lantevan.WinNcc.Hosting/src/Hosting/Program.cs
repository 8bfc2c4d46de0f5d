/*
 * Registers a ServiceConfigurator with the service locator first, ahead of both start paths. It
 * then either runs the server in the console when the first argument is /debug in any letter case,
 * or hands a service host to the Windows Service Control Manager.
 */
using Unity;
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;

namespace Lantevan.WinNcc.Hosting
{
    class Program
    {
        static void Main(string[] args)
        {            
            ServiceLocation.ServiceLocator.Current.RegisterInstance<Contracts.Interfaces.IServiceConfigurator>(new ServiceConfigurator());
            if (args.Length > 0 && args[0].ToLower() == "/debug")
            {
                var controller = new WinNccServerController(true);
                try
                {
                    Console.WriteLine("Server is starting...");
                    controller.Start();
                    Console.WriteLine("Server started");
                    // Reads console lines until one is exactly "exit". The finally block then
                    // stops the controller, even when Start threw.
                    for (; Console.ReadLine() != "exit";) ;
                }
                finally
                {
                    Console.WriteLine("Server is stopping...");
                    controller.Stop();
                    Console.WriteLine("Server stopped");
                }
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                    {
                        new WinNссServiceHost()
                    };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }
}
