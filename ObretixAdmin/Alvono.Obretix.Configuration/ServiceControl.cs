using System;
using System.ServiceProcess;
using Alvono.Obretix.AdministrationApplication;

namespace Alvono.Obretix.Configuration
{
	/// <summary>
	/// The current status of the service on a host.
	/// </summary>
	public class ServiceStatusDetail : AdministrativeDetail
	{
		private HostController controller;

		public ServiceStatusDetail(string name, HostController controller) : base(name, null)
		{
			this.controller = controller;
		}

		/// <summary>
		/// Read on every access, so it shows the status at the time the details are drawn.
		/// </summary>
		public override string Value
		{
			get
			{
				return this.controller.IsInstalled ? this.controller.Status.ToString() : "Not installed";
			}
		}
	}

	/// <summary>
	/// A task that is enabled while the service is in the given status.
	/// </summary>
	public class ServiceControlTask : AdministrativeTask
	{
		private HostController controller;
		private ServiceControllerStatus status;

		public ServiceControlTask(string name, EventHandler select, HostController controller, ServiceControllerStatus status) : base(name, select)
		{
			this.controller = controller;
			this.status = status;
		}

		/// <summary>
		/// IsInstalled is tested first, so Status is not read for a service that is not installed.
		/// </summary>
		public override bool Enabled
		{
			get
			{
				return this.controller.IsInstalled && this.controller.Status == this.status;
			}
		}
	}
}
