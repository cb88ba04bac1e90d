/*
 * Represents one configured mailbox as a leaf in the administration tree. It supplies a list of
 * detail rows, a task menu and an icon that reflects the mailbox's current activity. The
 * constructor builds the detail rows from the mailbox and its router, then starts a half-second
 * timer that polls an Activity for this host and mailbox and raises Refresh whenever that state
 * changes. Deleting, renaming and editing properties all change the shared Setup and save it, and
 * renaming and editing also raise Refresh. The owner calls Dispose to stop the timer.
 */
using System;
using System.Windows.Forms;

namespace Alvono.Obretix.AdministrationApplication
{
	public class MailboxConfigurationNode: INameEditableNode, IDisposable
	{
		private IAdministrationNode parent;
		private Setup setup;
		private MailBox mailbox;
		private System.Collections.IList details;
		private System.Collections.IList tasks;
		private Activity activity;
		private Timer timer;

		private const string SmtpTemplate="smtp://{0}:{1}";
		
		public MailboxConfigurationNode(IAdministrationNode parent,
										Setup setup,
										MailBox mailbox)
		{
			this.parent = parent;
			this.setup = setup;
            this.mailbox = mailbox;
			this.details = new System.Collections.ArrayList();
			this.tasks = new System.Collections.ArrayList();
			// The activity is keyed by the setup's host name and the mailbox Id, not by the
			// mailbox name.
			this.activity = new Activity(new HostName(setup.HostName), mailbox.Id);
            // A Windows Forms timer ticks on the UI message loop every 500 ms and keeps running
            // until Dispose is called.
            this.timer = new Timer();
            this.timer.Tick += new EventHandler(Timer_Tick);
            this.timer.Interval = 500;
            this.timer.Start();
            // The first two rows are built over the activity object, while the remaining rows hold
            // strings captured now; this is why Properties_Select rebuilds the details after an
            // edit.
            this.details.Add(new ActivityDetail("Last Report Time", this.activity, ActivityDetail.DetailType.Entered));
            this.details.Add(new ActivityDetail("Last Status Reported", this.activity, ActivityDetail.DetailType.Phase));
			this.details.Add(new AdministrativeDetail("Receive From", this.mailbox.ToString()));
            // The two router checks are independent ifs, and a router of neither type adds no send
            // rows, leaving only the three rows above.
            if(this.mailbox.Router is TemplateRouter)
            {
                TemplateRouter templateRouter = (TemplateRouter) this.mailbox.Router;
                this.details.Add(new AdministrativeDetail("Send To", templateRouter.Template.Address));
                this.details.Add(new AdministrativeDetail("Unroutable To", templateRouter.Undeliverable.Address));
                this.details.Add(new AdministrativeDetail("Send By", string.Format(SmtpTemplate, templateRouter.Template.Host, templateRouter.Template.Port)));
            }
            if(this.mailbox.Router is MailBoxRouter)
            {
                MailBoxRouter mailBoxRouter = (MailBoxRouter) this.mailbox.Router;
                this.details.Add(new AdministrativeDetail("Send To", mailBoxRouter.Account.Address));
                this.details.Add(new AdministrativeDetail("Send By", string.Format(SmtpTemplate, mailBoxRouter.Account.Host, mailBoxRouter.Account.Port)));
            }
            // Each task pairs a label with its handler; the "-" entry has no handler.
            this.tasks.Add(new AdministrativeTask("&Delete", new EventHandler(Delete_Select)));
			this.tasks.Add(new AdministrativeTask("-", null));
            this.tasks.Add(new AdministrativeTask("&Test Mailbox Settings", new EventHandler(Test_Select)));
            this.tasks.Add(new AdministrativeTask("&Properties", new EventHandler(Properties_Select)));
		}

		private void Delete_Select(object sender, System.EventArgs e)
		{
			// Button2 makes No the default button, so pressing Enter keeps the mailbox.
			if (MessageBox.Show(string.Format("Are you sure you want to remove mailbox {0} from configuration of host {1}?", 
			                                  this.mailbox.Name, 
			                                  this.setup.HostName),
			                    "Confirm Mailbox Remove", 
			                    MessageBoxButtons.YesNo, 
			                    MessageBoxIcon.Question, 
			                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				// The mailbox is removed by Id and the setup is saved first, and only then does
				// the parent drop this node.
				this.setup.MailBoxes.Remove(this.mailbox.Id);
		        this.setup.Save();
		        this.parent.DeleteChildNode(this);
			}
		}

		private void Properties_Select(object sender, System.EventArgs e)
		{
            using (MailboxConfigurationDialog dialog = new MailboxConfigurationDialog(this.setup, this.mailbox))
            {
                if(dialog.ShowDialog() == DialogResult.OK)
                {
                    // takes the details of the changed settings from a node built anew
                    using (MailboxConfigurationNode changed = new MailboxConfigurationNode(this.parent, this.setup, this.mailbox))
                    {
                        // Only the activity and the details are taken over from the temporary
                        // node. Its timer is disposed by the using block, and the tasks stay as
                        // they are because they are bound to this node's handlers.
                        this.activity = changed.activity;
                        this.details = changed.details;
                    }
                    this.OnRefresh();
                }
            }
		}

		private void Test_Select(object sender, System.EventArgs e)
		{
            MailboxTester tester = new MailboxTester(this.mailbox.Host,
                                                     this.mailbox.Port,
                                                     this.mailbox.UseSsl,
                                                     this.mailbox.Login,
                                                     this.mailbox.Password);
            tester.Execute();
		}

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            // The three values are captured before Refresh so the comparison below can tell
            // whether any of them moved.
            bool isActive = this.activity.IsActive;
            string phase = this.activity.Phase;
            System.DateTime entered = this.activity.Entered;
            this.activity.Refresh();
            // Refresh is raised only on a change, so listeners are not notified on every 500 ms
            // tick.
            if (isActive != this.activity.IsActive || 
                phase != this.activity.Phase || 
                entered != this.activity.Entered)
            {
                this.OnRefresh();
            }
        }

        private void OnRefresh()
        {
            // Refresh is a plain delegate property, not an event, so it is null when no handler
            // has been assigned.
            if(Refresh != null)
            {
                Refresh(this, new EventArgs());
            }
        }

        public void Dispose()
        {
            // Only the timer is disposed; polling stops, and the details and activity are left as
            // they are.
            this.timer.Dispose();
        }

        #region INameEditableNode Members

        public void SetName(string name)
        {
            // The new name is stored on the mailbox and saved at once, and because Name and
            // CompareTo read it, the node's sort position can change.
            this.mailbox.Name = name;
            this.setup.Save();
            this.OnRefresh();
        }

        #endregion

        #region INameNode Members

        /// <summary>
        /// As a leaf, this returns a new empty list on each read, consistent with CanHaveChildren
        /// returning false.
        /// </summary>
        public System.Collections.ICollection ChildNodes
		{
			get
			{
				return new System.Collections.ArrayList();
			}
		}
		
		public System.Collections.ICollection Details
		{
			get
			{
				return this.details;
			}
		}
		
		public System.Collections.ICollection Tasks
		{
			get
			{
				return this.tasks;
			}
		}
		
		public string Name
		{
			get
			{
				return this.mailbox.Name;
			}
		}

		public string Description
		{
			get
			{
				return string.Empty;
			}
		}
		
		public bool CanHaveChildren
		{
			get
			{
				return false;
			}
		}
		
		public int IconIndex
		{
            get
            {
                // The activity is refreshed on every read, so an active mailbox shows the process
                // icon whether or not it is disabled.
                this.activity.Refresh();
                if (activity.IsActive)
                {
                    return (int)ImageListIndex.Process;
                }
                else
                {
                    if (!this.mailbox.Disabled)
                    {
                        return (int)ImageListIndex.Mailbox;
                    }
                    return (int)ImageListIndex.DisabledMailbox;
                }
            }
		}
		
		/// <summary>
		/// The getter returns null and the setter discards the value, so a handler assigned here is
		/// never called.
		/// </summary>
		public EventHandler Change
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

        public EventHandler Refresh
        {
            get
            {
                return this.refresh;
            }
            set
            {
                this.refresh = value;
            }
        }

        private EventHandler refresh;

		/// <summary>
		/// A leaf has no children, so there is nothing to delete.
		/// </summary>
		public void DeleteChildNode(object childNode)
		{
		}

        #endregion

        #region INode Members

        public int CompareTo(object obj)
        {
            // Nodes sort by mailbox name, and null or any other type throws ArgumentException.
            MailboxConfigurationNode other = obj as MailboxConfigurationNode;
            if(other != null)
            {
                return this.mailbox.Name.CompareTo(other.mailbox.Name);
            }
            throw new ArgumentException("obj is not the same type as this instance.", "obj");
        }

        #endregion

	}
}
