/*
 * Runs an Alvono.Obretix.Service as a Windows service: Main hands a SystemService to the Service
 * Control Manager, whose start, pause, continue and stop callbacks forward to the inner service,
 * which is created only in OnStart.
 */
using System.ServiceProcess;

namespace Alvono.Obretix.SystemServiceApplication
{
    public partial class SystemService : ServiceBase
    {
        private Alvono.Obretix.Service service;

        public SystemService()
        {
            // Matches the name set in ProjectInstaller, so the installed service maps to this
            // class.
            this.ServiceName = "ObretixSvc";
            this.AutoLog = true;
            this.CanPauseAndContinue = true;
            this.CanStop = true;
        }

        protected override void OnStart(string[] args)
        {
            this.service = new Alvono.Obretix.Service();
            this.service.Start();
        }

        protected override void OnPause()
        {
            this.service.Pause();
        }

        protected override void OnContinue()
        {
            this.service.Continue();
        }

        protected override void OnStop()
        {
            this.service.Stop();
        }


        private static void Main()
        {
            ServiceBase.Run(new SystemService());
        }
    }
}
