using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace EllaLor
{
    /// <summary>
    /// What "EllaLor.exe /i" and "/u" install and remove (through ManagedInstallerClass): the
    /// service under the name InitializeComponent gives it, shown as the name StopService and
    /// AutoRestartService address it, started with Windows under the local system account.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = "DataTransferService",
                DisplayName = "Galnomex Client Service",
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
