using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;


namespace ObretixSvc
{
    /// <summary>
    /// Lets installutil find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller ProcessInstaller;
        private ServiceInstaller MainServiceInstaller;
        private Container components = null;

        public ProjectInstaller()
        {
            InitializeComponent();

            // InitializeComponent must run first; until then both installer fields are null.
            Installers.Add(ProcessInstaller);
            Installers.Add(MainServiceInstaller);
        }

        // This method is called from the constructor
        private void InitializeComponent()
        {
            ProcessInstaller = new ServiceProcessInstaller();
            MainServiceInstaller = new ServiceInstaller();

            // The service process runs under the LocalSystem account,
            // which requires no user name or password.
            ProcessInstaller.Account = ServiceAccount.LocalSystem;
            ProcessInstaller.Password = null;
            ProcessInstaller.Username = null;

            MainServiceInstaller.ServiceName = "ObretixSvc";
            MainServiceInstaller.StartType = ServiceStartMode.Automatic;
        }
    }
}
