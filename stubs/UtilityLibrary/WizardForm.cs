// Stand-in for the third-party UtilityLibrary.Wizards library (no registry serves it): only the members
// that LicenseWizard, AddMailboxWizard and HostConfigurationDialog use, written from those callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace UtilityLibrary.Wizards
{
	/// <summary>
	/// Holds the wizard pages and shows one at a time, with a header and Back, Next (Finish) and Cancel buttons.
	/// </summary>
	public class WizardForm : UserControl
	{
		[Flags]
		public enum TWizardsButtons
		{
			bBack = 1,
			bNext = 2,
			bFinish = 4,
			bCancel = 8
		}

		public delegate void WizardNextEventHandler(object sender, EventNextArgs e);

		public class EventNextArgs : EventArgs
		{
			private WizardPageBase currentPage;
			private int step = 1;

			public EventNextArgs(WizardPageBase currentPage)
			{
				this.currentPage = currentPage;
			}

			public WizardPageBase CurrentPage
			{
				get { return this.currentPage; }
			}

			public int Step
			{
				get { return this.step; }
				set { this.step = value; }
			}
		}

		private List<WizardPageBase> pages = new List<WizardPageBase>();
		private int pageIndex;
		private TWizardsButtons wizardButtons = TWizardsButtons.bBack | TWizardsButtons.bNext | TWizardsButtons.bCancel;
		private Panel header = new Panel();
		private Label title = new Label();
		private Label description = new Label();
		private PictureBox image = new PictureBox();
		private Panel pageArea = new Panel();
		private Button backButton = new Button();
		private Button nextButton = new Button();
		private Button cancelButton = new Button();

		public event WizardNextEventHandler Next;
		public event WizardNextEventHandler Back;
		public event WizardNextEventHandler Finish;
		public event WizardNextEventHandler PageShown;
		public event EventHandler WizardClosed;

		public WizardForm()
		{
			this.title.Font = new Font(this.Font, FontStyle.Bold);
			this.title.SetBounds(16, 8, 400, 18);
			this.description.SetBounds(32, 28, 384, 32);
			this.image.SetBounds(432, 8, 48, 48);
			this.image.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.header.BackColor = Color.White;
			this.header.Height = 64;
			this.header.Dock = DockStyle.Top;
			this.header.Controls.AddRange(new Control[] { this.title, this.description, this.image, new LineFrame() { Dock = DockStyle.Bottom } });
			this.pageArea.Dock = DockStyle.Fill;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Padding = new Padding(8);
			buttons.Height = 46;
			buttons.Dock = DockStyle.Bottom;
			this.backButton.Text = "< &Back";
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Margin = new Padding(12, 3, 3, 3);
			buttons.Controls.AddRange(new Control[] { this.cancelButton, this.nextButton, this.backButton });
			this.backButton.Click += new EventHandler(this.backButton_Click);
			this.nextButton.Click += new EventHandler(this.nextButton_Click);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			this.Controls.AddRange(new Control[] { this.pageArea, this.header, new LineFrame() { Dock = DockStyle.Bottom }, buttons });
			this.UpdateButtons();
		}

		public List<WizardPageBase> Pages
		{
			get { return this.pages; }
		}

		public int PageIndex
		{
			get { return this.pageIndex; }
			set
			{
				this.pageIndex = value;
				this.ShowPage();
			}
		}

		public TWizardsButtons WizardButtons
		{
			get { return this.wizardButtons; }
			set
			{
				this.wizardButtons = value;
				this.UpdateButtons();
			}
		}

		private WizardPageBase CurrentPage
		{
			get { return this.pageIndex >= 0 && this.pageIndex < this.pages.Count ? this.pages[this.pageIndex] : null; }
		}

		private bool IsFinishing
		{
			get { return (this.wizardButtons & TWizardsButtons.bFinish) != 0 || this.pageIndex == this.pages.Count - 1; }
		}

		private void ShowPage()
		{
			WizardPageBase page = this.CurrentPage;
			if (page == null)
				return;
			this.header.Visible = !(page is WizardWelcomePage);
			this.title.Text = page.Title;
			this.description.Text = page.Description;
			this.image.Image = page.ImageList != null && page.ImageIndex >= 0 && page.ImageIndex < page.ImageList.Images.Count ? page.ImageList.Images[page.ImageIndex] : null;
			this.pageArea.Controls.Clear();
			page.Dock = DockStyle.Fill;
			this.pageArea.Controls.Add(page);
			this.UpdateButtons();
			if (this.PageShown != null)
				this.PageShown(this, new EventNextArgs(page));
		}

		private void UpdateButtons()
		{
			this.backButton.Enabled = (this.wizardButtons & TWizardsButtons.bBack) != 0 && this.pageIndex > 0;
			this.nextButton.Enabled = (this.wizardButtons & (TWizardsButtons.bNext | TWizardsButtons.bFinish)) != 0;
			this.nextButton.Text = this.IsFinishing ? "&Finish" : "&Next >";
			this.cancelButton.Enabled = (this.wizardButtons & TWizardsButtons.bCancel) != 0;
		}

		private void Move(int step)
		{
			if (step != 0)
				this.PageIndex = Math.Max(0, Math.Min(this.pages.Count - 1, this.pageIndex + step));
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			EventNextArgs args = new EventNextArgs(this.CurrentPage);
			if (this.IsFinishing)
			{
				if (this.Finish != null)
					this.Finish(this.CurrentPage, args);
				return;
			}
			if (this.Next != null)
				this.Next(this.CurrentPage, args);
			this.Move(args.Step);
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			EventNextArgs args = new EventNextArgs(this.CurrentPage);
			if (this.Back != null)
				this.Back(this.CurrentPage, args);
			this.Move(-args.Step);
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (this.WizardClosed != null)
				this.WizardClosed(this, EventArgs.Empty);
		}
	}
}
