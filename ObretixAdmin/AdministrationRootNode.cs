/*
 * Acts as the top node of an administration tree. It holds a list of host configuration child
 * nodes, starting with one created without a host name. Its single task prompts for a computer
 * name and adds a node for that host. Adding or deleting a child raises the Change handler so the
 * view can rebuild.
 */
using System;

using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.Security;
using System.Security.Principal;
using System.Security.Policy;

using System.ServiceProcess;

using Pelnolio.Pop3Connector;
using Microsoft.Win32; 

namespace Alvono.Obretix.AdministrationApplication
{
	public class AdministrationRootNode : IAdministrationNode
	{
		/// <summary>
		/// Built once in the constructor; the Tasks property hands out this same list.
		/// </summary>
		private System.Collections.ArrayList tasks;
		private System.Collections.IList childNodes;

		/// <summary>
		/// Single handler slot filled through the Change property; assigning a new handler replaces
		/// the earlier one rather than combining with it.
		/// </summary>
		private EventHandler change;

		public AdministrationRootNode()
		{
			childNodes = new ArrayList();

			childNodes.Add(new HostConfigurationNode(this));

			tasks = new ArrayList();
			tasks.Add(new AdministrativeTask("&Connect to another computer...", new EventHandler(this.Connect_Select)));
		}

		/// <summary>
		/// Runs when the connect task is chosen. If the HostConfigurationNode constructor throws,
		/// no node is added, Change is not raised and the error text is shown. The cursor is reset
		/// on both paths because the catch takes every Exception.
		/// </summary>
		private void Connect_Select(object sender, EventArgs args)
		{
			SelectComputerDialog dialog = new SelectComputerDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{ 
					childNodes.Add(new HostConfigurationNode(this, dialog.HostName));
					OnChange();
				}
				catch (Exception exc)
				{
					MessageBox.Show(string.Format("Can not connect to computer '{0}'. {1}", dialog.HostName, exc.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Does nothing when no handler has been assigned.
		/// </summary>
		private void OnChange()
		{
			if (change != null)
			{
				change(this, new EventArgs());
			}
		}

		#region IAdministrationNode Members

		public System.Collections.ICollection ChildNodes
		{
			get
			{
				return childNodes;
			}
		}

		public System.Collections.ICollection Details
		{
			get
			{
				// Returns a new empty list on each read, so the root shows no detail rows.
				return new System.Collections.ArrayList();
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
				return "Pelnolio POP3 Connector";
			}
		}

		public string Description
		{
			get
			{
				return "Configure Pelnolio POP3 Connector services running on mail transfer hosts.";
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
				return 0;
			}
		}

		public EventHandler Change
		{
			get
			{
				return change;
			}
			set
			{
				change = value;
			}
		}

		public EventHandler Refresh
		{
			get
			{
				return null;
			}
			set
			{

			}
		}

		/// <summary>
		/// Unknown or already removed nodes are ignored and raise no Change.
		/// </summary>
		public void DeleteChildNode(object childNode)
		{
			if (childNodes.Contains(childNode))
			{
				childNodes.Remove(childNode);
				OnChange();
			}
		}
		#endregion
	}
}
