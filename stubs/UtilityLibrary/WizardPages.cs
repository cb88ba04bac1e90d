// Stand-in for the third-party UtilityLibrary.Wizards library (no registry serves it): only the members
// that LicenseWizard and AddMailboxWizard use, written from those callers.
using System.Drawing;
using System.Windows.Forms;

namespace UtilityLibrary.Wizards
{
	/// <summary>
	/// A wizard page: its title, description and image show in the wizard's header above its controls.
	/// </summary>
	public class WizardPageBase : Panel
	{
		private string title = string.Empty;
		private string description = string.Empty;
		private ImageList imageList;
		private int imageIndex = -1;
		private int index;
		private WizardForm wizardPageParent;

		public virtual string Title
		{
			get { return this.title; }
			set { this.title = value; }
		}

		public virtual string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		public ImageList ImageList
		{
			get { return this.imageList; }
			set { this.imageList = value; }
		}

		public int ImageIndex
		{
			get { return this.imageIndex; }
			set { this.imageIndex = value; }
		}

		public int Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		public WizardForm WizardPageParent
		{
			get { return this.wizardPageParent; }
			set { this.wizardPageParent = value; }
		}
	}

	/// <summary>
	/// A page without the header that shows its own title and texts; a welcome page also offers "Do not show this page again".
	/// </summary>
	public class WizardWelcomePage : WizardPageBase
	{
		private Label titleLabel = new Label();
		private Label descriptionLabel = new Label();
		private Label description2Label = new Label();
		private CheckBox dontShow = new CheckBox();
		private bool welcomePage;
		private bool finishPage;

		public WizardWelcomePage()
		{
			this.titleLabel.Font = new Font(this.Font.FontFamily, 13, FontStyle.Bold);
			this.titleLabel.SetBounds(24, 24, 440, 48);
			this.descriptionLabel.SetBounds(24, 88, 440, 64);
			this.description2Label.SetBounds(24, 160, 440, 80);
			this.dontShow.Text = "Do not show this page again";
			this.dontShow.Padding = new Padding(24, 0, 0, 8);
			this.dontShow.Dock = DockStyle.Bottom;
			this.Controls.AddRange(new Control[] { this.titleLabel, this.descriptionLabel, this.description2Label, this.dontShow });
		}

		public override string Title
		{
			get { return base.Title; }
			set { base.Title = this.titleLabel.Text = value; }
		}

		public override string Description
		{
			get { return base.Description; }
			set { base.Description = this.descriptionLabel.Text = value; }
		}

		public string Description2
		{
			get { return this.description2Label.Text; }
			set { this.description2Label.Text = value; }
		}

		public bool WelcomePage
		{
			get { return this.welcomePage; }
			set { this.welcomePage = value; }
		}

		public bool FinishPage
		{
			get { return this.finishPage; }
			set
			{
				this.finishPage = value;
				this.dontShow.Visible = !value;
			}
		}

		public bool DontShow
		{
			get { return this.dontShow.Checked; }
			set { this.dontShow.Checked = value; }
		}
	}

	/// <summary>
	/// The last page of a wizard.
	/// </summary>
	public class WizardFinalPage : WizardWelcomePage
	{
		public WizardFinalPage()
		{
			this.FinishPage = true;
		}
	}

	/// <summary>
	/// A thin etched horizontal line.
	/// </summary>
	public class LineFrame : Control
	{
		public LineFrame()
		{
			this.Height = 2;
			this.SetStyle(ControlStyles.Selectable, false);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			ControlPaint.DrawBorder3D(e.Graphics, 0, 0, this.Width, 2, Border3DStyle.Etched, Border3DSide.Top);
		}
	}
}
