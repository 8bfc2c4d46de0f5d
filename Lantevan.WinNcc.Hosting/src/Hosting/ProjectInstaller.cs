/*
 * RunInstaller(true) lets installation tools find this class. It installs the process as service
 * NccService, shown as NCC Server, running as LocalSystem and started automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Lantevan.WinNcc.Hosting
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();
            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Password = null;
            serviceProcessInstaller1.Username = null;
            serviceInstaller.DisplayName = "NCC Server";
            serviceInstaller.ServiceName = "NccService";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            Installers.AddRange(new Installer[] { serviceProcessInstaller1, serviceInstaller });
        }
    }
}
