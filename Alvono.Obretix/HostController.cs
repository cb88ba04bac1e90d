using Alvono.Obretix.Utility;
using System;
using System.ServiceProcess;
using System.Threading;

namespace Alvono.Obretix
{
    /// <summary>
    /// Provides a simplified interface to a service controller.
    /// </summary>
    public class HostController
    {
        private ServiceController controller;
        private const int WaitTimeout = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostController"/> class.
        /// </summary>
        public HostController(HostName hostName)
        {
            // Create service controller with assigned hostname
            this.controller = new ServiceController("ObretixSvc", hostName.Name);
        }

        /// <summary>
        /// Re-reads the controller's properties.
        /// </summary>
        public void Refresh()
        {
            // Errors such as an unreachable host are ignored, and the capability checks then
            // report the state.
            try
            {
                this.controller.Refresh();
            }
            catch
            {
            }
        }

        #region Capabilities

        /// <summary>
        /// Gets a value indicating whether the Obretix Service has been installed on the target computer.
        /// </summary>
        /// <value><c>true</c> if installed; otherwise, <c>false</c>.</value>
        public bool IsInstalled
        {
            get
            {
                try
                {
                    // Reading Status throws when the service is not installed on the host, and
                    // this test relies on that.
                    ServiceControllerStatus Status = this.controller.Status;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Obretix Service is in running state.
        /// </summary>
        /// <value><c>true</c> if running; otherwise, <c>false</c>.</value>
        public bool IsRunning
        {
            get { return this.IsInstalled && this.Status == ServiceControllerStatus.Running; }
        }

        /// <summary>
        /// Gets a value indicating whether the service can restart.
        /// </summary>
        /// <value><c>true</c> if the service can restart; otherwise, <c>false</c>.</value>
        public bool CanRestart
        {
            get { return this.IsRunning; }
        }

        /// <summary>
        /// Gets a value indicating whether the Obretix Service can start.
        /// </summary>
        /// <value><c>true</c> if the service can start; otherwise, <c>false</c>.</value>
        public bool CanStart
        {
            get { return this.IsInstalled && this.Status == ServiceControllerStatus.Stopped; }
        }

        /// <summary>
        /// Gets a value indicating whether the Obretix Service can stop.
        /// </summary>
        /// <value><c>true</c> if the service can stop; otherwise, <c>false</c>.</value>
        public bool CanStop
        {
            get { return this.IsRunning; }
        }

        /// <summary>
        /// Gets the status of the service.
        /// </summary>
        public ServiceControllerStatus Status
        {
            // Throws when the service is not installed, so check IsInstalled first.
            get { return this.controller.Status; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Restarts the Obretix Service.
        /// </summary>
        public void Restart()
        {
            // Do not start the request immediately to avoid trouble
            // with caller being terminated prematurely.
            Thread thread = new Thread(new ThreadStart(RestartService));
            // A background thread, so a pending restart does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        private void RestartService()
        {
            try
            {
                this.controller.Stop();
                // WaitTimeout is in minutes, so the stop is given up to three minutes before Start
                // is called.
                this.controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(WaitTimeout));
                this.controller.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts the Obretix Service.
        /// </summary>
        public void Start()
        {
            this.controller.Start();
        }

        /// <summary>
        /// Stops the Obretix Service.
        /// </summary>
        public void Stop()
        {
            this.controller.Stop();
        }

        #endregion
    }
}
