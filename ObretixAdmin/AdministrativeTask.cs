/*
 * Describes one action offered by a node: its display name, the handler to call when it is
 * selected, and whether it can be chosen. The two-argument constructor makes the task enabled.
 * Enabled is virtual, so a subclass may decide it when it is read.
 */
using System;

namespace Alvono.Obretix.AdministrationApplication
{
	public class AdministrativeTask : IAdministrativeTask
	{
		private string name;
		private EventHandler select;
		private bool enabled;

		public AdministrativeTask(string name, EventHandler select, bool enabled)
		{
			this.name = name;
			this.select = select;
			this.enabled = enabled;
		}

		public AdministrativeTask(string name, EventHandler select): this(name, select, true)
		{
		}

		#region IAdministrativeTask Members

		public string Name
		{
			get
			{
				return name;
			}
		}

		public EventHandler Select
		{
			get
			{
				return select;
			}
		}

		public virtual bool Enabled
		{
			get
			{
				return enabled;
			}
		}
		#endregion
	}
}
