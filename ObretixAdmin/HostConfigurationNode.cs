/*
 * Represents one mail transfer host as an administration tree node. It owns a HostController and a
 * Setup for that host, builds one mailbox child node per entry in the setup's mailboxes, and
 * exposes a details list and a fixed task menu. A 500 ms timer polls the service through
 * UpdateServiceStatus, which raises the Refresh handler only when the status changes or the
 * controller starts or stops responding. IconIndex reads that cached state. The task handlers
 * control the service, add mailboxes or disconnect; changes to the mailbox list rebuild it and
 * raise the Change handler.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ServiceProcess;
using Alvono.Obretix.Configuration;
using Alvono.Obretix;

namespace Alvono.Obretix.AdministrationApplication
{
	public class HostConfigurationNode : IAdministrationNode
	{
		/// <summary>
		/// Used only to remove this node on disconnect; a null parent is allowed and simply
		/// skipped.
		/// </summary>
		private IAdministrationNode		parent;
		private HostName				hostName;
		private HostController			controller;
		private IList					details;
		private IList					tasks;
		/// <summary>
		/// Starts false, so the first successful poll always raises Refresh even if status equals
		/// its default value.
		/// </summary>
		private bool					isControllerResponding;
		private ServiceControllerStatus	status;
		private ArrayList				mailboxes;
		private Setup					setup;
		private Timer					timer;

		private EventHandler			change;
		private EventHandler			refresh;


		/// <summary>
		/// Filled by String.Format with hostName, so "{0}" becomes hostName's string form.
		/// </summary>
		private const string LocalHostNameTemplate	= "{0} (local computer)";
		private const string RemoteHostNameTemplate	= "{0}";


		/// <summary>
		/// Constructor
		/// </summary>
		public HostConfigurationNode(IAdministrationNode parent) : this(parent, new HostName(System.Environment.MachineName))
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		public HostConfigurationNode(IAdministrationNode parent, HostName hostName)
		{
			this.parent      = parent;
			this.hostName    = hostName;
			this.controller  = new HostController(hostName);
			// A local host uses the parameterless Setup; a remote one passes the host's name.
			this.setup       = hostName.IsLocal ? new Setup() : new Setup(hostName.Name);
			this.details     = new ArrayList();
			this.mailboxes   = new ArrayList();
			this.tasks       = new ArrayList();
			
			// A Windows Forms timer ticks on the UI thread, so polling and the Refresh handler run
			// there, not on a worker thread.
			timer = new Timer();
			timer.Tick += new System.EventHandler(Timer_Tick);
			timer.Interval = 500;
			timer.Start();

			details.Add(new ServiceStatusDetail("Service Status", controller));

			// Restart and Stop are paired with Running and Start with Stopped; all three share
			// this node's controller.
			tasks.Add(new ServiceControlTask("&Restart", new System.EventHandler(ServiceRestart_Select), controller, ServiceControllerStatus.Running));
			tasks.Add(new ServiceControlTask("&Start",   new System.EventHandler(ServiceStart_Select),   controller, ServiceControllerStatus.Stopped));
			tasks.Add(new ServiceControlTask("S&top",    new System.EventHandler(ServiceStop_Select),    controller, ServiceControllerStatus.Running));

			// Entries named "-" carry no handler.
			tasks.Add(new AdministrativeTask("-", null));
			tasks.Add(new AdministrativeTask("&Add Mailbox...", new System.EventHandler(this.AddMailbox_Select)));
			tasks.Add(new AdministrativeTask("&Properties", new System.EventHandler(this.Properties_Select)));
			tasks.Add(new AdministrativeTask("-", null));
			tasks.Add(new AdministrativeTask("&Disconnect", new System.EventHandler(this.Disconnect_Selected)));

			LoadMailboxes();
			UpdateServiceStatus();

			// Runs last, once mailboxes and status are loaded. Its modal boxes pump messages, so
			// timer ticks can reach UpdateServiceStatus while the constructor is still waiting.
			CheckLicense();
		}


		/// <summary>
		/// Checks license
		/// </summary>
		private void CheckLicense()
		{
			ProductLicense license = new ProductLicense(hostName);

			// Declining the wizard still leaves the node usable, but ServiceStart_Select refuses
			// to start an unlicensed host.
			if(!license.IsValid)
			{
				if (System.Windows.Forms.MessageBox.Show(String.Format("Mail transfer host {0} does not have valid license key installed. Do you want to install it now?", hostName), "Unlicensed copy", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					LicenseWizard form = new LicenseWizard(hostName);
					form.ShowDialog();
				}
			}
		}


		/// <summary>
		/// Loads mailbox list
		/// </summary>
		private void LoadMailboxes()
		{
			// Old nodes are disposed before the list is cleared and rebuilt from setup. The same
			// ArrayList instance is kept, so ChildNodes stays valid.
			foreach(MailboxConfigurationNode node in mailboxes)
			{
				node.Dispose();
			}

			mailboxes.Clear();

			foreach(MailBox mailbox in setup.MailBoxes.Values)
			{
				mailboxes.Add(new MailboxConfigurationNode(this, setup, mailbox));
			}

			// ArrayList.Sort relies on the nodes' own IComparable ordering.
			mailboxes.Sort();
		}


		/// <summary>
		/// Updates services status
		/// </summary>
		private void UpdateServiceStatus()
		{
			// Any exception from Refresh or Status counts as not responding. For example, Running
			// then Stopped raises Refresh once; repeated failures raise it only on the first
			// failure.
			try
			{
				controller.Refresh();

				if (status != controller.Status || !isControllerResponding)
				{
					status = controller.Status;
					isControllerResponding = true;
					OnRefresh();
				}
			}
			catch
			{
				if (isControllerResponding)
				{
					isControllerResponding = false;
					OnRefresh();
				}
			}
		}


		/// <summary>
		/// Disconnect snap-in from this host
		/// </summary>
		private void Disconnect_Selected(object sender, System.EventArgs e)
		{
			// Polling stops before the children are disposed and the node is removed, so no ticks
			// reach a detached node.
			timer.Dispose();
			foreach(MailboxConfigurationNode node in mailboxes)
			{
				node.Dispose();
			}

			if (parent != null)
			{
				parent.DeleteChildNode(this);
			}
		}


		/// <summary>
		/// Handles timer's event
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e)
		{
			UpdateServiceStatus();
		}


		/// <summary>
		/// Starts service
		/// </summary>
		private void ServiceStart_Select(object sender, System.EventArgs e)
		{
			ProductLicense license = new ProductLicense(hostName);

			// Only starting is gated on the license; stop and restart are not.
			if (license.IsValid)
			{
				controller.Start();
				UpdateServiceStatus();
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("Valid license key is required for service operation.", "Unlicensed copy", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}


		/// <summary>
		/// Stops service
		/// </summary>
		private void ServiceStop_Select(object sender, System.EventArgs e)
		{
			controller.Stop();
			UpdateServiceStatus();
		}


		/// <summary>
		/// Restarts service
		/// </summary>
		private void ServiceRestart_Select(object sender, System.EventArgs e)
		{
			controller.Restart();
			UpdateServiceStatus();
		}


		/// <summary>
		/// Adds new mailbox
		/// </summary>
		private void AddMailbox_Select(object sender, System.EventArgs e)
		{
			using (AddMailboxWizard form = new AddMailboxWizard(setup))
			{
				// The list is rebuilt only on OK; a cancelled wizard leaves it untouched.
				if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					LoadMailboxes();
					OnChange();
				}
			}
		}


		/// <summary>
		/// Opens host configuration dialog
		/// </summary>
		private void Properties_Select(object sender, System.EventArgs e)
		{
			// Neither reloads mailboxes nor raises Change, whatever the dialog edits.
			using (HostConfigurationDialog form = new HostConfigurationDialog(hostName, setup))
				form.ShowDialog();
		}


		#region IAdministrationNode Members

		public System.Collections.ICollection ChildNodes
		{
			get
			{
				return mailboxes;
			}
		}


		public System.Collections.ICollection Details
		{
			get
			{
				return details;
			}
		}


		public System.Collections.ICollection Tasks
		{
			get
			{
				return tasks;
			}
		}


		public string Name
		{
			get
			{
				return String.Format(hostName.IsLocal ? LocalHostNameTemplate : RemoteHostNameTemplate, hostName);
			}
		}


		public string Description
		{
			get
			{
				return "description";
			}
		}


		public bool CanHaveChildren
		{
			get
			{
				return true;
			}
		}


		public int IconIndex
		{
			get
			{
				if (isControllerResponding)
				{
					// A responding host maps Running to 2 and Stopped to 3; every other state,
					// such as pending ones, gives 4.
					switch(status)
					{
						case ServiceControllerStatus.Stopped :
							return 3;

						case ServiceControllerStatus.Running :
							return 2;

						default :
							return 4;
					}
				}
				else
				{
					// Returned whenever the last poll failed, regardless of the cached status.
					return 5;
				}

			}
		}


		public EventHandler Change
		{
			set
			{
				// Assignment replaces any earlier handler; there is no multicast add.
				change = value;
			}

			get
			{
				return change;
			}
		}


		public EventHandler Refresh
		{
			set
			{
				refresh = value;
			}

			get
			{
				return refresh;
			}
		}


		public void DeleteChildNode(object childNode)
		{
			// The argument is ignored and the whole list is rebuilt from setup, so the child
			// disappears only if setup no longer holds its mailbox.
			LoadMailboxes();
			OnChange();
		}

		#endregion

		/// <summary>
		/// Raises Change event 
		/// </summary>
		private void OnChange()
		{
			// Reads the property, which is null until a handler is assigned.
			if (Change != null)
			{
				Change(this, new System.EventArgs());
			}
		}


		/// <summary>
		/// Raises Refresh event
		/// </summary>
		private void OnRefresh()
		{
			if (Refresh != null)
			{
				Refresh(this, new System.EventArgs());
			}
		}
	}
}
