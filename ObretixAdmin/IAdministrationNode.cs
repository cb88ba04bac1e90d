using System;
using System.Collections;
using System.Windows.Forms;

namespace Alvono.Obretix.AdministrationApplication
{
	/// <summary>
	/// A node of the administration tree: its children, details and tasks.
	/// </summary>
	public interface IAdministrationNode
	{
		ICollection ChildNodes { get; }

		ICollection Details { get; }

		ICollection Tasks { get; }

		string Name { get; }

		string Description { get; }

		bool CanHaveChildren { get; }

		int IconIndex { get; }

		/// <summary>
		/// Plain properties rather than events: setting one replaces any handler already stored.
		/// </summary>
		EventHandler Change { get; set; }

		EventHandler Refresh { get; set; }

		/// <summary>
		/// HostConfigurationNode ignores the argument and reloads all children from its setup.
		/// </summary>
		void DeleteChildNode(object childNode);
	}

	/// <summary>
	/// A node whose name the user can edit.
	/// </summary>
	public interface INameEditableNode : IAdministrationNode, IComparable
	{
		void SetName(string name);
	}

	public interface IAdministrativeDetail
	{
		string Name { get; }

		string Value { get; }

		HorizontalAlignment Align { get; }
	}

	public interface IAdministrativeTask
	{
		string Name { get; }

		EventHandler Select { get; }

		bool Enabled { get; }
	}

	/// <summary>
	/// Icon indices of the mailbox nodes; the host nodes use 0 and 2 to 5.
	/// </summary>
	public enum ImageListIndex
	{
		/// <summary>
		/// Starts at 6 so mailbox icons follow the host icons 0 to 5 in the same image list.
		/// </summary>
		Process = 6,
		Mailbox = 7,
		DisabledMailbox = 8
	}

	/// <summary>
	/// Shows when a mailbox's activity was last reported or what it reported.
	/// </summary>
	public class ActivityDetail : AdministrativeDetail
	{
		public enum DetailType
		{
			Entered,
			Phase
		}

		private Activity activity;
		private DetailType type;

		/// <summary>
		/// No fixed value is stored, because Value is read from the activity on every call and so
		/// always shows its current state.
		/// </summary>
		public ActivityDetail(string name, Activity activity, DetailType type) : base(name, null)
		{
			this.activity = activity;
			this.type = type;
		}

		public override string Value
		{
			get
			{
				return this.type == DetailType.Entered ? this.activity.Entered.ToString() : this.activity.Phase;
			}
		}
	}

	/// <summary>
	/// A text box for passwords.
	/// </summary>
	public class PasswordBox : TextBox
	{
	}
}
