/*
 * Guides the user through a ten-page dialog that collects a POP3 mailbox, a delivery rule and an
 * SMTP server, then adds the resulting mailbox to the shared setup and saves it. Each Next press,
 * and each page's Validating event, runs ValidateDialog against the page index currently shown. A
 * failed check marks the field through errorProvider and sets the step to 0, so the wizard stays
 * on that page. The Next and Back handlers skip whichever addressing page does not match the
 * chosen rule. On Finish, Apply builds the mailbox and its router from the controls, and the combo
 * box texts go into a static table so later wizards in the same process can prefill them.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Alvono.Mail.Pop3;
using Alvono.Mail.Smtp;

namespace Alvono.Obretix.AdministrationApplication
{
	/// <summary>
	/// Add mailbox GUI wizard.
	/// </summary>
	public class AddMailboxWizard : System.Windows.Forms.Form
	{
		#region Component designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList headerGraphics;

		/// <summary>
		/// Hosts the pages in a fixed order. ValidateDialog switches on its PageIndex, so the page
		/// order and the case numbers must change together.
		/// </summary>
		private UtilityLibrary.Wizards.WizardForm wizardForm;

		/// <summary>
		/// Shows the marks set by ValidateRequiredField and ValidateEmailAddress. Each field's
		/// Validated handler removes its own mark.
		/// </summary>
		private System.Windows.Forms.ErrorProvider errorProvider;

		private UtilityLibrary.Wizards.WizardWelcomePage wizardWelcomePage;

		private System.Windows.Forms.Label label1;
		private UtilityLibrary.Wizards.WizardPageBase wizardMailboxNamePage;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private UtilityLibrary.Wizards.WizardPageBase wizardIncomingServerPage;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private UtilityLibrary.Wizards.WizardPageBase wizardMailboxCredentialsPage;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.TextBox mailboxName;
		private System.Windows.Forms.NumericUpDown incomingPort;
		private System.Windows.Forms.ComboBox incomingServer;
		/// <summary>
		/// Starts disabled and is enabled only while the incoming user name is non-empty.
		/// </summary>
		private System.Windows.Forms.Button testMailboxSettings;
		private System.Windows.Forms.TextBox incomingUserName;
		private UtilityLibrary.Wizards.WizardPageBase wizardOutgoingServerPage;
		private PasswordBox incomingPassword;
		private System.Windows.Forms.NumericUpDown outgoingPort;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.ComboBox outgoingServer;
		private System.Windows.Forms.Label label23;
		private UtilityLibrary.Wizards.WizardFinalPage wizardFinalPage;
		private System.Windows.Forms.ComboBox domainName;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.ComboBox deliveryAddress;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Together with staticAddressingOption, decides which addressing page Next and Back visit
		/// and which router Apply attaches.
		/// </summary>
		private System.Windows.Forms.RadioButton dynamicAddressingOption;
		private System.Windows.Forms.RadioButton staticAddressingOption;
		private System.Windows.Forms.Label label25;
		private UtilityLibrary.Wizards.WizardPageBase wizardAddressingRulePage;
		private UtilityLibrary.Wizards.WizardPageBase wizardDynamicAddressingPage;
		private UtilityLibrary.Wizards.WizardPageBase wizardStaticAddressingPage;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.ComboBox unroutableAddress;
		private UtilityLibrary.Wizards.WizardPageBase wizardOutgoingCredentialsPage;
		private PasswordBox outgoingPassword;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.TextBox outgoingUserName;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.Label label35;
		/// <summary>
		/// When checked, enables the outgoing credential fields and makes the user name required on
		/// page 8.
		/// </summary>
		private System.Windows.Forms.RadioButton outgoingAuthenticationEnabled;
		private System.Windows.Forms.RadioButton outgoingAuthenticationDisabled;
        private System.Windows.Forms.RadioButton pop3DoNotUseSsl;
        /// <summary>
        /// Feeds the SSL flag of the MailBox and the tester, and swaps the incoming port between
        /// the plain and secure defaults.
        /// </summary>
        private System.Windows.Forms.RadioButton pop3UseSsl;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.RadioButton smtpDoNotUseSsl;
        private System.Windows.Forms.RadioButton smtpUseSsl;
        private System.Windows.Forms.Label label37;

		#endregion

        /// <summary>
        /// Supplied by the caller. Load reads the combo box suggestions from it, and Apply adds the
        /// new mailbox to it and saves it.
        /// </summary>
        private Setup setup;
		/// <summary>
		/// Static, so remembered combo box texts outlive each wizard instance for the life of the
		/// process. Keys are control names such as "incomingServer".
		/// </summary>
		private static IDictionary lastValues = new Hashtable();

		/// <summary>
		/// The setup is only read later, in Load and Apply, after InitializeComponent has created
		/// the controls.
		/// </summary>
		public AddMailboxWizard(Setup setup)
		{
			InitializeComponent();
            this.setup = setup;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer-owned components such as the image list and error provider are released
			// only on an explicit Dispose, not on the finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddMailboxWizard));
			this.wizardForm = new UtilityLibrary.Wizards.WizardForm();
			this.wizardWelcomePage = new UtilityLibrary.Wizards.WizardWelcomePage();
			this.headerGraphics = new System.Windows.Forms.ImageList(this.components);
			this.wizardMailboxNamePage = new UtilityLibrary.Wizards.WizardPageBase();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.mailboxName = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.wizardIncomingServerPage = new UtilityLibrary.Wizards.WizardPageBase();
			this.pop3DoNotUseSsl = new System.Windows.Forms.RadioButton();
			this.pop3UseSsl = new System.Windows.Forms.RadioButton();
			this.label36 = new System.Windows.Forms.Label();
			this.incomingPort = new System.Windows.Forms.NumericUpDown();
			this.label15 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.incomingServer = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.wizardMailboxCredentialsPage = new UtilityLibrary.Wizards.WizardPageBase();
			this.testMailboxSettings = new System.Windows.Forms.Button();
			this.label18 = new System.Windows.Forms.Label();
			this.incomingUserName = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.wizardAddressingRulePage = new UtilityLibrary.Wizards.WizardPageBase();
			this.label25 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.dynamicAddressingOption = new System.Windows.Forms.RadioButton();
			this.staticAddressingOption = new System.Windows.Forms.RadioButton();
			this.wizardStaticAddressingPage = new UtilityLibrary.Wizards.WizardPageBase();
			this.label27 = new System.Windows.Forms.Label();
			this.label26 = new System.Windows.Forms.Label();
			this.deliveryAddress = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.wizardDynamicAddressingPage = new UtilityLibrary.Wizards.WizardPageBase();
			this.unroutableAddress = new System.Windows.Forms.ComboBox();
			this.label32 = new System.Windows.Forms.Label();
			this.label31 = new System.Windows.Forms.Label();
			this.label30 = new System.Windows.Forms.Label();
			this.label29 = new System.Windows.Forms.Label();
			this.label28 = new System.Windows.Forms.Label();
			this.domainName = new System.Windows.Forms.ComboBox();
			this.label24 = new System.Windows.Forms.Label();
			this.wizardOutgoingServerPage = new UtilityLibrary.Wizards.WizardPageBase();
			this.smtpDoNotUseSsl = new System.Windows.Forms.RadioButton();
			this.smtpUseSsl = new System.Windows.Forms.RadioButton();
			this.label37 = new System.Windows.Forms.Label();
			this.outgoingPort = new System.Windows.Forms.NumericUpDown();
			this.label19 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.label22 = new System.Windows.Forms.Label();
			this.outgoingServer = new System.Windows.Forms.ComboBox();
			this.label23 = new System.Windows.Forms.Label();
			this.wizardOutgoingCredentialsPage = new UtilityLibrary.Wizards.WizardPageBase();
			this.label35 = new System.Windows.Forms.Label();
			this.outgoingAuthenticationEnabled = new System.Windows.Forms.RadioButton();
			this.outgoingAuthenticationDisabled = new System.Windows.Forms.RadioButton();
			this.label33 = new System.Windows.Forms.Label();
			this.outgoingUserName = new System.Windows.Forms.TextBox();
			this.label34 = new System.Windows.Forms.Label();
			this.wizardFinalPage = new UtilityLibrary.Wizards.WizardFinalPage();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.incomingPassword = new PasswordBox();
			this.outgoingPassword = new PasswordBox();
			this.wizardMailboxNamePage.SuspendLayout();
			this.wizardIncomingServerPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.incomingPort)).BeginInit();
			this.wizardMailboxCredentialsPage.SuspendLayout();
			this.wizardAddressingRulePage.SuspendLayout();
			this.wizardStaticAddressingPage.SuspendLayout();
			this.wizardDynamicAddressingPage.SuspendLayout();
			this.wizardOutgoingServerPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.outgoingPort)).BeginInit();
			this.wizardOutgoingCredentialsPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// wizardForm
			// 
			this.wizardForm.CausesValidation = false;
			this.wizardForm.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizardForm.Location = new System.Drawing.Point(0, 0);
			this.wizardForm.Name = "wizardForm";
			this.wizardForm.PageIndex = 2;
			this.wizardForm.Pages.AddRange(new UtilityLibrary.Wizards.WizardPageBase[] {
																							this.wizardWelcomePage,
																							this.wizardMailboxNamePage,
																							this.wizardIncomingServerPage,
																							this.wizardMailboxCredentialsPage,
																							this.wizardAddressingRulePage,
																							this.wizardStaticAddressingPage,
																							this.wizardDynamicAddressingPage,
																							this.wizardOutgoingServerPage,
																							this.wizardOutgoingCredentialsPage,
																							this.wizardFinalPage});
			this.wizardForm.Size = new System.Drawing.Size(496, 416);
			this.wizardForm.TabIndex = 0;
			this.wizardForm.Next += new UtilityLibrary.Wizards.WizardForm.WizardNextEventHandler(this.wizardForm_Next);
			this.wizardForm.Finish += new UtilityLibrary.Wizards.WizardForm.WizardNextEventHandler(this.wizardForm_Finish);
			this.wizardForm.Back += new UtilityLibrary.Wizards.WizardForm.WizardNextEventHandler(this.wizardForm_Back);
			this.wizardForm.WizardClosed += new System.EventHandler(this.wizardForm_WizardClosed);
			// 
			// wizardWelcomePage
			// 
			this.wizardWelcomePage.BackColor = System.Drawing.Color.White;
			this.wizardWelcomePage.Description = "This wizard will guide your through process of adding POP3 mailbox to the connect" +
				"or. It will help you to define mailbox settings and mail processing rules.";
			this.wizardWelcomePage.Description2 = "";
			this.wizardWelcomePage.ImageIndex = 0;
			this.wizardWelcomePage.ImageList = this.headerGraphics;
			this.wizardWelcomePage.Index = 0;
			this.wizardWelcomePage.Name = "wizardWelcomePage";
			this.wizardWelcomePage.Size = new System.Drawing.Size(496, 369);
			this.wizardWelcomePage.TabIndex = 0;
			this.wizardWelcomePage.Title = "Welcome to the Add Mailbox Wizard";
			this.wizardWelcomePage.WizardPageParent = this.wizardForm;
			// 
			// headerGraphics
			// 
			this.headerGraphics.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("headerGraphics.ImageStream")));
			this.headerGraphics.TransparentColor = System.Drawing.Color.Transparent;
			this.headerGraphics.Images.SetKeyName(0, "");
			// 
			// wizardMailboxNamePage
			// 
			this.wizardMailboxNamePage.Controls.Add(this.label10);
			this.wizardMailboxNamePage.Controls.Add(this.label9);
			this.wizardMailboxNamePage.Controls.Add(this.mailboxName);
			this.wizardMailboxNamePage.Controls.Add(this.label8);
			this.wizardMailboxNamePage.Description = "Specify name of a mailbox.";
			this.wizardMailboxNamePage.ImageIndex = 0;
			this.wizardMailboxNamePage.ImageList = this.headerGraphics;
			this.wizardMailboxNamePage.Index = 1;
			this.wizardMailboxNamePage.Name = "wizardMailboxNamePage";
			this.wizardMailboxNamePage.Size = new System.Drawing.Size(480, 305);
			this.wizardMailboxNamePage.TabIndex = 0;
			this.wizardMailboxNamePage.Title = "Mailbox Name";
			this.wizardMailboxNamePage.WizardPageParent = this.wizardForm;
			this.wizardMailboxNamePage.Validating += new System.ComponentModel.CancelEventHandler(this.wizardMailboxNamePage_Validating);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(40, 96);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(400, 16);
			this.label10.TabIndex = 3;
			this.label10.Text = "Examples: \"marketing@company.com\" or \"Marketing department\'s mailbox\"";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(24, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(432, 40);
			this.label9.TabIndex = 2;
			this.label9.Text = "Mailbox name can be any text useful for its identification. You can type mailbox " +
				"e-mail address, its owner\'s name or any other text.";
			// 
			// mailboxName
			// 
			this.mailboxName.Location = new System.Drawing.Point(40, 72);
			this.mailboxName.Name = "mailboxName";
			this.mailboxName.Size = new System.Drawing.Size(400, 20);
			this.mailboxName.TabIndex = 1;
			this.mailboxName.Validated += new System.EventHandler(this.mailboxName_Validated);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(24, 56);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(75, 13);
			this.label8.TabIndex = 0;
			this.label8.Text = "Mailbox &name:";
			// 
			// wizardIncomingServerPage
			// 
			this.wizardIncomingServerPage.Controls.Add(this.pop3DoNotUseSsl);
			this.wizardIncomingServerPage.Controls.Add(this.pop3UseSsl);
			this.wizardIncomingServerPage.Controls.Add(this.label36);
			this.wizardIncomingServerPage.Controls.Add(this.incomingPort);
			this.wizardIncomingServerPage.Controls.Add(this.label15);
			this.wizardIncomingServerPage.Controls.Add(this.label12);
			this.wizardIncomingServerPage.Controls.Add(this.label11);
			this.wizardIncomingServerPage.Controls.Add(this.label2);
			this.wizardIncomingServerPage.Controls.Add(this.incomingServer);
			this.wizardIncomingServerPage.Controls.Add(this.label1);
			this.wizardIncomingServerPage.Description = "Specify an address of an incoming mail server.";
			this.wizardIncomingServerPage.ImageIndex = 0;
			this.wizardIncomingServerPage.ImageList = this.headerGraphics;
			this.wizardIncomingServerPage.Index = 2;
			this.wizardIncomingServerPage.Name = "wizardIncomingServerPage";
			this.wizardIncomingServerPage.Size = new System.Drawing.Size(480, 305);
			this.wizardIncomingServerPage.TabIndex = 0;
			this.wizardIncomingServerPage.Title = "Incoming Mail Server";
			this.wizardIncomingServerPage.WizardPageParent = this.wizardForm;
			this.wizardIncomingServerPage.Validating += new System.ComponentModel.CancelEventHandler(this.wizardIncomingServerPage_Validating);
			// 
			// pop3DoNotUseSsl
			// 
			this.pop3DoNotUseSsl.AutoSize = true;
			this.pop3DoNotUseSsl.Checked = true;
			this.pop3DoNotUseSsl.Location = new System.Drawing.Point(40, 152);
			this.pop3DoNotUseSsl.Name = "pop3DoNotUseSsl";
			this.pop3DoNotUseSsl.Size = new System.Drawing.Size(170, 17);
			this.pop3DoNotUseSsl.TabIndex = 5;
			this.pop3DoNotUseSsl.TabStop = true;
			this.pop3DoNotUseSsl.Text = "Do not use encryption protocol";
			this.pop3DoNotUseSsl.UseVisualStyleBackColor = true;
			this.pop3DoNotUseSsl.CheckedChanged += new System.EventHandler(this.pop3DoNotUseSsl_CheckedChanged);
			// 
			// pop3UseSsl
			// 
			this.pop3UseSsl.AutoSize = true;
			this.pop3UseSsl.Location = new System.Drawing.Point(40, 175);
			this.pop3UseSsl.Name = "pop3UseSsl";
			this.pop3UseSsl.Size = new System.Drawing.Size(185, 17);
			this.pop3UseSsl.TabIndex = 6;
			this.pop3UseSsl.Text = "Use SSL/TLS encryption protocol";
			this.pop3UseSsl.UseVisualStyleBackColor = true;
			this.pop3UseSsl.CheckedChanged += new System.EventHandler(this.pop3UseSsl_CheckedChanged);
			// 
			// label36
			// 
			this.label36.AutoSize = true;
			this.label36.Location = new System.Drawing.Point(24, 136);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(105, 13);
			this.label36.TabIndex = 4;
			this.label36.Text = "Secure &connections:";
			// 
			// incomingPort
			// 
			this.incomingPort.Location = new System.Drawing.Point(40, 225);
			this.incomingPort.Name = "incomingPort";
			this.incomingPort.Size = new System.Drawing.Size(48, 20);
			this.incomingPort.TabIndex = 8;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(24, 209);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(105, 13);
			this.label15.TabIndex = 7;
			this.label15.Text = "Service port &number:";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(40, 248);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(384, 32);
			this.label12.TabIndex = 9;
			this.label12.Text = "Your incoming mail server might use custom service port number. You can leave sta" +
				"ndard value or enter custom port number if applicable.";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(40, 96);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(400, 40);
			this.label11.TabIndex = 3;
			this.label11.Text = "Enter the address of mail server using DNS or IP address form. Examples: \"pop3.is" +
				"p.com\" or \"192.168.0.10\"";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(440, 40);
			this.label2.TabIndex = 0;
			this.label2.Text = "The incoming mail server hosts the mailbox and publishes its content through the" +
				" POP3 protocol. Service will connect to the mailbox using server settings specif" +
				"ied below.";
			// 
			// incomingServer
			// 
			this.incomingServer.Location = new System.Drawing.Point(40, 72);
			this.incomingServer.Name = "incomingServer";
			this.incomingServer.Size = new System.Drawing.Size(192, 21);
			this.incomingServer.TabIndex = 2;
			this.incomingServer.Validated += new System.EventHandler(this.incomingServer_Validated);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(24, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(143, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "&Incoming mail server (POP3):";
			// 
			// wizardMailboxCredentialsPage
			// 
			this.wizardMailboxCredentialsPage.Controls.Add(this.testMailboxSettings);
			this.wizardMailboxCredentialsPage.Controls.Add(this.incomingPassword);
			this.wizardMailboxCredentialsPage.Controls.Add(this.label18);
			this.wizardMailboxCredentialsPage.Controls.Add(this.incomingUserName);
			this.wizardMailboxCredentialsPage.Controls.Add(this.label17);
			this.wizardMailboxCredentialsPage.Controls.Add(this.label16);
			this.wizardMailboxCredentialsPage.Description = "Configure mailbox security credentials to use.";
			this.wizardMailboxCredentialsPage.ImageIndex = 0;
			this.wizardMailboxCredentialsPage.ImageList = this.headerGraphics;
			this.wizardMailboxCredentialsPage.Index = 3;
			this.wizardMailboxCredentialsPage.Name = "wizardMailboxCredentialsPage";
			this.wizardMailboxCredentialsPage.Size = new System.Drawing.Size(480, 281);
			this.wizardMailboxCredentialsPage.TabIndex = 0;
			this.wizardMailboxCredentialsPage.Title = "Mailbox Credentials";
			this.wizardMailboxCredentialsPage.WizardPageParent = this.wizardForm;
			this.wizardMailboxCredentialsPage.Validating += new System.ComponentModel.CancelEventHandler(this.wizardMailboxCredentialsPage_Validating);
			// 
			// testMailboxSettings
			// 
			this.testMailboxSettings.Enabled = false;
			this.testMailboxSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.testMailboxSettings.Location = new System.Drawing.Point(24, 160);
			this.testMailboxSettings.Name = "testMailboxSettings";
			this.testMailboxSettings.Size = new System.Drawing.Size(128, 23);
			this.testMailboxSettings.TabIndex = 5;
			this.testMailboxSettings.Text = "&Test Mailbox Settings";
			this.testMailboxSettings.Click += new System.EventHandler(this.testMailboxSettings_Click);
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(24, 104);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(56, 13);
			this.label18.TabIndex = 3;
			this.label18.Text = "&Password:";
			// 
			// incomingUserName
			// 
			this.incomingUserName.Location = new System.Drawing.Point(40, 72);
			this.incomingUserName.Name = "incomingUserName";
			this.incomingUserName.Size = new System.Drawing.Size(160, 20);
			this.incomingUserName.TabIndex = 2;
			this.incomingUserName.TextChanged += new System.EventHandler(this.userName_TextChanged);
			this.incomingUserName.Validated += new System.EventHandler(this.userName_Validated);
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(24, 56);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(61, 13);
			this.label17.TabIndex = 1;
			this.label17.Text = "&User name:";
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(24, 8);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(440, 40);
			this.label16.TabIndex = 0;
			this.label16.Text = "Configure security credentials required by POP3 server to access the mailbox.";
			// 
			// wizardAddressingRulePage
			// 
			this.wizardAddressingRulePage.Controls.Add(this.label25);
			this.wizardAddressingRulePage.Controls.Add(this.label7);
			this.wizardAddressingRulePage.Controls.Add(this.label6);
			this.wizardAddressingRulePage.Controls.Add(this.dynamicAddressingOption);
			this.wizardAddressingRulePage.Controls.Add(this.staticAddressingOption);
			this.wizardAddressingRulePage.Description = "Choose addressing rule for mail downloaded from the mailbox.";
			this.wizardAddressingRulePage.ImageIndex = 0;
			this.wizardAddressingRulePage.ImageList = this.headerGraphics;
			this.wizardAddressingRulePage.Index = 4;
			this.wizardAddressingRulePage.Name = "wizardAddressingRulePage";
			this.wizardAddressingRulePage.Size = new System.Drawing.Size(480, 281);
			this.wizardAddressingRulePage.TabIndex = 0;
			this.wizardAddressingRulePage.Title = "Mail Addressing";
			this.wizardAddressingRulePage.WizardPageParent = this.wizardForm;
			// 
			// label25
			// 
			this.label25.Location = new System.Drawing.Point(24, 8);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(432, 32);
			this.label25.TabIndex = 7;
			this.label25.Text = "Each downloaded message is transparently forwarded to destination SMTP address. P" +
				"lease choose mail addressing rule to be used for this mailbox.";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(40, 80);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(400, 32);
			this.label7.TabIndex = 6;
			this.label7.Text = "This addressing rule is applicable for single-user mailbox. Mailbox content will " +
				"be delivered to defined SMTP address.";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(40, 144);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(392, 48);
			this.label6.TabIndex = 5;
			this.label6.Text = "This addressing rule is applicable for global or \"catch-all\" mailboxes shared betw" +
				"een multiple users. Destination recipient will be determined dynamically from h" +
				"eader fields of message.";
			// 
			// dynamicAddressingOption
			// 
			this.dynamicAddressingOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.dynamicAddressingOption.Location = new System.Drawing.Point(24, 120);
			this.dynamicAddressingOption.Name = "dynamicAddressingOption";
			this.dynamicAddressingOption.Size = new System.Drawing.Size(432, 24);
			this.dynamicAddressingOption.TabIndex = 3;
			this.dynamicAddressingOption.Text = "Dynamic addressing";
			// 
			// staticAddressingOption
			// 
			this.staticAddressingOption.Checked = true;
			this.staticAddressingOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.staticAddressingOption.Location = new System.Drawing.Point(24, 56);
			this.staticAddressingOption.Name = "staticAddressingOption";
			this.staticAddressingOption.Size = new System.Drawing.Size(432, 24);
			this.staticAddressingOption.TabIndex = 0;
			this.staticAddressingOption.TabStop = true;
			this.staticAddressingOption.Text = "Static addressing";
			// 
			// wizardStaticAddressingPage
			// 
			this.wizardStaticAddressingPage.Controls.Add(this.label27);
			this.wizardStaticAddressingPage.Controls.Add(this.label26);
			this.wizardStaticAddressingPage.Controls.Add(this.deliveryAddress);
			this.wizardStaticAddressingPage.Controls.Add(this.label5);
			this.wizardStaticAddressingPage.Description = "Specify detailed parameters for static addressing rule.";
			this.wizardStaticAddressingPage.ImageIndex = 0;
			this.wizardStaticAddressingPage.ImageList = this.headerGraphics;
			this.wizardStaticAddressingPage.Index = 5;
			this.wizardStaticAddressingPage.Name = "wizardStaticAddressingPage";
			this.wizardStaticAddressingPage.Size = new System.Drawing.Size(480, 281);
			this.wizardStaticAddressingPage.TabIndex = 0;
			this.wizardStaticAddressingPage.Title = "Static Addressing Configuration";
			this.wizardStaticAddressingPage.WizardPageParent = this.wizardForm;
			this.wizardStaticAddressingPage.Validating += new System.ComponentModel.CancelEventHandler(this.wizardStaticAddressingPage_Validating);
			// 
			// label27
			// 
			this.label27.Location = new System.Drawing.Point(40, 96);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(376, 23);
			this.label27.TabIndex = 8;
			this.label27.Text = "Enter valid SMTP address. Example: \"someone@company.com\".";
			// 
			// label26
			// 
			this.label26.Location = new System.Drawing.Point(24, 8);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(440, 32);
			this.label26.TabIndex = 7;
			this.label26.Text = "All messages downloaded from the mailbox will be delivered to address specified b" +
				"elow regardless of their content and header fields.";
			// 
			// deliveryAddress
			// 
			this.deliveryAddress.Location = new System.Drawing.Point(40, 64);
			this.deliveryAddress.Name = "deliveryAddress";
			this.deliveryAddress.Size = new System.Drawing.Size(256, 21);
			this.deliveryAddress.TabIndex = 6;
			this.deliveryAddress.Validated += new System.EventHandler(this.deliveryAddress_Validated);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(40, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 13);
			this.label5.TabIndex = 5;
			this.label5.Text = "&Delivery address:";
			// 
			// wizardDynamicAddressingPage
			// 
			this.wizardDynamicAddressingPage.Controls.Add(this.unroutableAddress);
			this.wizardDynamicAddressingPage.Controls.Add(this.label32);
			this.wizardDynamicAddressingPage.Controls.Add(this.label31);
			this.wizardDynamicAddressingPage.Controls.Add(this.label30);
			this.wizardDynamicAddressingPage.Controls.Add(this.label29);
			this.wizardDynamicAddressingPage.Controls.Add(this.label28);
			this.wizardDynamicAddressingPage.Controls.Add(this.domainName);
			this.wizardDynamicAddressingPage.Controls.Add(this.label24);
			this.wizardDynamicAddressingPage.Description = "Specify detailed parameters for dynamic addressing rule.";
			this.wizardDynamicAddressingPage.ImageIndex = 0;
			this.wizardDynamicAddressingPage.ImageList = this.headerGraphics;
			this.wizardDynamicAddressingPage.Index = 6;
			this.wizardDynamicAddressingPage.Name = "wizardDynamicAddressingPage";
			this.wizardDynamicAddressingPage.Size = new System.Drawing.Size(480, 281);
			this.wizardDynamicAddressingPage.TabIndex = 0;
			this.wizardDynamicAddressingPage.Title = "Dynamic Addressing Configuration";
			this.wizardDynamicAddressingPage.WizardPageParent = this.wizardForm;
			this.wizardDynamicAddressingPage.Validating += new System.ComponentModel.CancelEventHandler(this.wizardDynamicAddressingPage_Validating);
			// 
			// unroutableAddress
			// 
			this.unroutableAddress.Location = new System.Drawing.Point(40, 200);
			this.unroutableAddress.Name = "unroutableAddress";
			this.unroutableAddress.Size = new System.Drawing.Size(232, 21);
			this.unroutableAddress.TabIndex = 16;
			this.unroutableAddress.Validated += new System.EventHandler(this.unroutableAddress_Validated);
			// 
			// label32
			// 
			this.label32.AutoSize = true;
			this.label32.Location = new System.Drawing.Point(40, 184);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(150, 13);
			this.label32.TabIndex = 15;
			this.label32.Text = "Send &unroutable messages to:";
			// 
			// label31
			// 
			this.label31.Location = new System.Drawing.Point(24, 136);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(432, 40);
			this.label31.TabIndex = 14;
			this.label31.Text = "Mailbox can contain messages without valid recipient address. It can happen in ca" +
				"se of mailing list subscriptions or \"Bcc\" field used. Enter static SMTP address" +
				" for addressing unroutable messages.";
			// 
			// label30
			// 
			this.label30.Location = new System.Drawing.Point(40, 94);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(384, 26);
			this.label30.TabIndex = 13;
			this.label30.Text = "Enter your mail domain name which is used for addressing your e-mails. Example: \"" +
				"company.com\".";
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.Location = new System.Drawing.Point(40, 64);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(18, 13);
			this.label29.TabIndex = 12;
			this.label29.Text = "@";
			// 
			// label28
			// 
			this.label28.Location = new System.Drawing.Point(24, 8);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(432, 32);
			this.label28.TabIndex = 11;
			this.label28.Text = "Destination address will be taken from \"To\" and \"Cc\" message header fields. Only" +
				" addresses from specified domain will be used.";
			// 
			// domainName
			// 
			this.domainName.Location = new System.Drawing.Point(56, 64);
			this.domainName.Name = "domainName";
			this.domainName.Size = new System.Drawing.Size(216, 21);
			this.domainName.TabIndex = 10;
			this.domainName.Validated += new System.EventHandler(this.domainName_Validated);
			// 
			// label24
			// 
			this.label24.AutoSize = true;
			this.label24.Location = new System.Drawing.Point(40, 48);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(95, 13);
			this.label24.TabIndex = 9;
			this.label24.Text = "Mail domain &name:";
			// 
			// wizardOutgoingServerPage
			// 
			this.wizardOutgoingServerPage.Controls.Add(this.smtpDoNotUseSsl);
			this.wizardOutgoingServerPage.Controls.Add(this.smtpUseSsl);
			this.wizardOutgoingServerPage.Controls.Add(this.label37);
			this.wizardOutgoingServerPage.Controls.Add(this.outgoingPort);
			this.wizardOutgoingServerPage.Controls.Add(this.label19);
			this.wizardOutgoingServerPage.Controls.Add(this.label20);
			this.wizardOutgoingServerPage.Controls.Add(this.label21);
			this.wizardOutgoingServerPage.Controls.Add(this.label22);
			this.wizardOutgoingServerPage.Controls.Add(this.outgoingServer);
			this.wizardOutgoingServerPage.Controls.Add(this.label23);
			this.wizardOutgoingServerPage.Description = "Specify an address of an outgoing mail server.";
			this.wizardOutgoingServerPage.ImageIndex = 0;
			this.wizardOutgoingServerPage.ImageList = this.headerGraphics;
			this.wizardOutgoingServerPage.Index = 7;
			this.wizardOutgoingServerPage.Name = "wizardOutgoingServerPage";
			this.wizardOutgoingServerPage.Size = new System.Drawing.Size(480, 305);
			this.wizardOutgoingServerPage.TabIndex = 0;
			this.wizardOutgoingServerPage.Title = "Outgoing Mail Server";
			this.wizardOutgoingServerPage.WizardPageParent = this.wizardForm;
			this.wizardOutgoingServerPage.Validating += new System.ComponentModel.CancelEventHandler(this.wizardOutgoingServerPage_Validating);
			// 
			// smtpDoNotUseSsl
			// 
			this.smtpDoNotUseSsl.AutoSize = true;
			this.smtpDoNotUseSsl.Checked = true;
			this.smtpDoNotUseSsl.Location = new System.Drawing.Point(40, 148);
			this.smtpDoNotUseSsl.Name = "smtpDoNotUseSsl";
			this.smtpDoNotUseSsl.Size = new System.Drawing.Size(170, 17);
			this.smtpDoNotUseSsl.TabIndex = 5;
			this.smtpDoNotUseSsl.TabStop = true;
			this.smtpDoNotUseSsl.Text = "Do not use encryption protocol";
			this.smtpDoNotUseSsl.UseVisualStyleBackColor = true;
			this.smtpDoNotUseSsl.CheckedChanged += new System.EventHandler(this.smtpDoNotUseSsl_CheckedChanged);
			// 
			// smtpUseSsl
			// 
			this.smtpUseSsl.AutoSize = true;
			this.smtpUseSsl.Location = new System.Drawing.Point(40, 171);
			this.smtpUseSsl.Name = "smtpUseSsl";
			this.smtpUseSsl.Size = new System.Drawing.Size(185, 17);
			this.smtpUseSsl.TabIndex = 6;
			this.smtpUseSsl.Text = "Use SSL/TLS encryption protocol";
			this.smtpUseSsl.UseVisualStyleBackColor = true;
			this.smtpUseSsl.CheckedChanged += new System.EventHandler(this.smtpUseSsl_CheckedChanged);
			// 
			// label37
			// 
			this.label37.AutoSize = true;
			this.label37.Location = new System.Drawing.Point(24, 132);
			this.label37.Name = "label37";
			this.label37.Size = new System.Drawing.Size(105, 13);
			this.label37.TabIndex = 4;
			this.label37.Text = "Secure &connections:";
			// 
			// outgoingPort
			// 
			this.outgoingPort.Location = new System.Drawing.Point(40, 225);
			this.outgoingPort.Name = "outgoingPort";
			this.outgoingPort.Size = new System.Drawing.Size(48, 20);
			this.outgoingPort.TabIndex = 8;
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Location = new System.Drawing.Point(24, 209);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(105, 13);
			this.label19.TabIndex = 7;
			this.label19.Text = "Service port &number:";
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(40, 248);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(384, 32);
			this.label20.TabIndex = 9;
			this.label20.Text = "Your outgoing mail server might use custom service port number. You can leave sta" +
				"ndard value or enter custom port number if applicable.";
			// 
			// label21
			// 
			this.label21.Location = new System.Drawing.Point(40, 96);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(400, 40);
			this.label21.TabIndex = 3;
			this.label21.Text = "Enter the address of mail server using DNS or IP address form. Examples: \"mail.in" +
				"tranet.company.com\" or \"192.168.0.10\"";
			// 
			// label22
			// 
			this.label22.Location = new System.Drawing.Point(24, 8);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(440, 40);
			this.label22.TabIndex = 0;
			this.label22.Text = "The outgoing mail server is responsible for delivery of messages to their final r" +
				"ecipients. In most cases it is your company internal mail server.";
			// 
			// outgoingServer
			// 
			this.outgoingServer.Location = new System.Drawing.Point(40, 72);
			this.outgoingServer.Name = "outgoingServer";
			this.outgoingServer.Size = new System.Drawing.Size(192, 21);
			this.outgoingServer.TabIndex = 2;
			this.outgoingServer.Validated += new System.EventHandler(this.outgoingServer_Validated);
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Location = new System.Drawing.Point(24, 56);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(145, 13);
			this.label23.TabIndex = 1;
			this.label23.Text = "&Outgoing mail server (SMTP):";
			// 
			// wizardOutgoingCredentialsPage
			// 
			this.wizardOutgoingCredentialsPage.Controls.Add(this.label35);
			this.wizardOutgoingCredentialsPage.Controls.Add(this.outgoingAuthenticationEnabled);
			this.wizardOutgoingCredentialsPage.Controls.Add(this.outgoingAuthenticationDisabled);
			this.wizardOutgoingCredentialsPage.Controls.Add(this.outgoingPassword);
			this.wizardOutgoingCredentialsPage.Controls.Add(this.label33);
			this.wizardOutgoingCredentialsPage.Controls.Add(this.outgoingUserName);
			this.wizardOutgoingCredentialsPage.Controls.Add(this.label34);
			this.wizardOutgoingCredentialsPage.Description = "Configure authentication if required by your outgoing mail server.";
			this.wizardOutgoingCredentialsPage.ImageIndex = 0;
			this.wizardOutgoingCredentialsPage.ImageList = this.headerGraphics;
			this.wizardOutgoingCredentialsPage.Index = 8;
			this.wizardOutgoingCredentialsPage.Name = "wizardOutgoingCredentialsPage";
			this.wizardOutgoingCredentialsPage.Size = new System.Drawing.Size(480, 281);
			this.wizardOutgoingCredentialsPage.TabIndex = 0;
			this.wizardOutgoingCredentialsPage.Title = "Outgoing Server Authentication";
			this.wizardOutgoingCredentialsPage.WizardPageParent = this.wizardForm;
			this.wizardOutgoingCredentialsPage.Validating += new System.ComponentModel.CancelEventHandler(this.wizardOutgoingCredentialsPage_Validating);
			// 
			// label35
			// 
			this.label35.Location = new System.Drawing.Point(24, 8);
			this.label35.Name = "label35";
			this.label35.Size = new System.Drawing.Size(440, 40);
			this.label35.TabIndex = 0;
			this.label35.Text = "The outgoing mail server (SMTP) might require authentication for sending mail.";
			// 
			// outgoingAuthenticationEnabled
			// 
			this.outgoingAuthenticationEnabled.AutoSize = true;
			this.outgoingAuthenticationEnabled.Location = new System.Drawing.Point(27, 74);
			this.outgoingAuthenticationEnabled.Name = "outgoingAuthenticationEnabled";
			this.outgoingAuthenticationEnabled.Size = new System.Drawing.Size(323, 17);
			this.outgoingAuthenticationEnabled.TabIndex = 2;
			this.outgoingAuthenticationEnabled.Text = "Authenticate to outgoing mail server using following credentials:";
			this.outgoingAuthenticationEnabled.UseVisualStyleBackColor = true;
			this.outgoingAuthenticationEnabled.CheckedChanged += new System.EventHandler(this.outgoingAuthenticationEnabled_CheckedChanged);
			// 
			// outgoingAuthenticationDisabled
			// 
			this.outgoingAuthenticationDisabled.AutoSize = true;
			this.outgoingAuthenticationDisabled.Checked = true;
			this.outgoingAuthenticationDisabled.Location = new System.Drawing.Point(27, 51);
			this.outgoingAuthenticationDisabled.Name = "outgoingAuthenticationDisabled";
			this.outgoingAuthenticationDisabled.Size = new System.Drawing.Size(228, 17);
			this.outgoingAuthenticationDisabled.TabIndex = 1;
			this.outgoingAuthenticationDisabled.TabStop = true;
			this.outgoingAuthenticationDisabled.Text = "Do not authenticate to outgoing mail server";
			this.outgoingAuthenticationDisabled.UseVisualStyleBackColor = true;
			// 
			// label33
			// 
			this.label33.AutoSize = true;
			this.label33.Location = new System.Drawing.Point(43, 148);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(56, 13);
			this.label33.TabIndex = 5;
			this.label33.Text = "&Password:";
			// 
			// outgoingUserName
			// 
			this.outgoingUserName.Enabled = false;
			this.outgoingUserName.Location = new System.Drawing.Point(64, 116);
			this.outgoingUserName.Name = "outgoingUserName";
			this.outgoingUserName.Size = new System.Drawing.Size(160, 20);
			this.outgoingUserName.TabIndex = 4;
			this.outgoingUserName.Validated += new System.EventHandler(this.outgoingUserName_Validated);
			// 
			// label34
			// 
			this.label34.AutoSize = true;
			this.label34.Location = new System.Drawing.Point(43, 100);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(61, 13);
			this.label34.TabIndex = 3;
			this.label34.Text = "&User name:";
			// 
			// wizardFinalPage
			// 
			this.wizardFinalPage.BackColor = System.Drawing.Color.White;
			this.wizardFinalPage.Description = "The wizard collected all necessary data required for adding the mailbox to connec" +
				"tor. Click Finish to add the mailbox.";
			this.wizardFinalPage.Description2 = "";
			this.wizardFinalPage.FinishPage = true;
			this.wizardFinalPage.ImageIndex = 0;
			this.wizardFinalPage.ImageList = this.headerGraphics;
			this.wizardFinalPage.Index = 9;
			this.wizardFinalPage.Name = "wizardFinalPage";
			this.wizardFinalPage.Size = new System.Drawing.Size(496, 345);
			this.wizardFinalPage.TabIndex = 0;
			this.wizardFinalPage.Title = "Add Mailbox";
			this.wizardFinalPage.WelcomePage = true;
			this.wizardFinalPage.WizardPageParent = this.wizardForm;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 120);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(432, 16);
			this.label3.TabIndex = 11;
			this.label3.Text = "You can specify server\'s POP3 service port number here. Default value is 110.";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(24, 64);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(320, 16);
			this.label4.TabIndex = 10;
			this.label4.Text = "Enter the address of mail server using DNS or IP address form.";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(24, 8);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(440, 40);
			this.label13.TabIndex = 9;
			this.label13.Text = "The incoming mail server hosts the mailbox and publishes its content through the" +
				" POP3 protocol. Service will connect to the mailbox using server settings specif" +
				"ied below.";
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(24, 88);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(153, 16);
			this.label14.TabIndex = 0;
			this.label14.Text = "&Incoming mail server (POP3):";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// incomingPassword
			// 
			this.incomingPassword.Location = new System.Drawing.Point(40, 120);
			this.incomingPassword.Name = "incomingPassword";
			this.incomingPassword.PasswordChar = '●';
			this.incomingPassword.Size = new System.Drawing.Size(160, 20);
			this.incomingPassword.TabIndex = 4;
			// 
			// outgoingPassword
			// 
			this.outgoingPassword.Enabled = false;
			this.outgoingPassword.Location = new System.Drawing.Point(64, 164);
			this.outgoingPassword.Name = "outgoingPassword";
			this.outgoingPassword.PasswordChar = '●';
			this.outgoingPassword.Size = new System.Drawing.Size(160, 20);
			this.outgoingPassword.TabIndex = 6;
			// 
			// AddMailboxWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 416);
			this.Controls.Add(this.wizardForm);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddMailboxWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Mailbox";
			this.Load += new System.EventHandler(this.AddMailboxWizard_Load);
			this.wizardMailboxNamePage.ResumeLayout(false);
			this.wizardMailboxNamePage.PerformLayout();
			this.wizardIncomingServerPage.ResumeLayout(false);
			this.wizardIncomingServerPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.incomingPort)).EndInit();
			this.wizardMailboxCredentialsPage.ResumeLayout(false);
			this.wizardMailboxCredentialsPage.PerformLayout();
			this.wizardAddressingRulePage.ResumeLayout(false);
			this.wizardStaticAddressingPage.ResumeLayout(false);
			this.wizardStaticAddressingPage.PerformLayout();
			this.wizardDynamicAddressingPage.ResumeLayout(false);
			this.wizardDynamicAddressingPage.PerformLayout();
			this.wizardOutgoingServerPage.ResumeLayout(false);
			this.wizardOutgoingServerPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.outgoingPort)).EndInit();
			this.wizardOutgoingCredentialsPage.ResumeLayout(false);
			this.wizardOutgoingCredentialsPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Form validation

		/// <summary>
		/// Marks the control and cancels when its text is empty. Text made only of spaces passes,
		/// because only the length is checked. This method never clears an existing mark.
		/// </summary>
		private void ValidateRequiredField(Control control, CancelEventArgs e)
		{
			if (control.Text.Length == 0)
			{
				errorProvider.SetError(control, "This field is required.");
				e.Cancel = true;
			}
		}

		/// <summary>
		/// An empty message removes the error icon from the control.
		/// </summary>
		private void ClearError(Control control)
		{
			errorProvider.SetError(control, string.Empty);
		}

		/// <summary>
		/// Validated fires only after validation succeeds, so a corrected field loses its error
		/// icon once focus leaves it.
		/// </summary>
		private void mailboxName_Validated(object sender, System.EventArgs e)
		{
			ClearError(this.mailboxName);
		}

		#endregion

		private void AddMailboxWizard_Load(object sender, System.EventArgs e)
		{
			// Settings are keyed by the form's Name, so Finish writes back to the same store that
			// is read here.
			FormConfiguration configuration = new FormConfiguration(this.Name);

			// configure default parameters
			incomingPort.Minimum = 0;
			// Maximum is raised before Value is assigned, because NumericUpDown throws for a Value
			// above Maximum and its default Maximum is 100. The allowed range is 0..65535.
			incomingPort.Maximum = ushort.MaxValue;
			// The ports start at the plain defaults, matching the "Do not use encryption" options
			// that are checked initially.
			incomingPort.Value = Pop3Protocol.DefaultPort;
			outgoingPort.Minimum = 0;
			outgoingPort.Maximum = ushort.MaxValue;
			outgoingPort.Value = SmtpProtocol.DefaultPort;

			// add used settings
			incomingServer.Items.AddRange(setup.IncomingServers);
			// The same address list feeds both deliveryAddress and unroutableAddress. Only
			// unroutableAddress gets a SetDefaultValue call, so deliveryAddress is not prefilled.
			deliveryAddress.Items.AddRange(setup.DeliveryAddresses);
			domainName.Items.AddRange(setup.DomainNames);
			unroutableAddress.Items.AddRange(setup.DeliveryAddresses);
			outgoingServer.Items.AddRange(setup.OutgoingServers);
			SetDefaultValue(incomingServer);
			SetDefaultValue(domainName);
			SetDefaultValue(unroutableAddress);
			SetDefaultValue(outgoingServer);

			// load configuration
			this.wizardWelcomePage.DontShow = configuration.GetBool("wizardWelcomePage.DontShow", false);
			// A set DontShow flag opens the wizard on the mailbox name page (index 1) instead of
			// the welcome page (index 0). Either way, this replaces the PageIndex of 2 set in
			// InitializeComponent.
			this.wizardForm.PageIndex = (this.wizardWelcomePage.DontShow) ? 1 : 0;
		}

		/// <summary>
		/// A single suggestion wins over a remembered value: with exactly one incoming server in
		/// the list, that server is shown even if another was typed last time. With zero or several
		/// items, the value last stored under the control's Name is used if present; otherwise the
		/// text is cleared.
		/// </summary>
		private static void SetDefaultValue(ComboBox field)
		{
			if (field.Items.Count == 1)
			{
				field.Text = (string) field.Items[0];
			}
			else if (lastValues.Contains(field.Name))
			{
				field.Text = (string) lastValues[field.Name];
			}
			else
			{
				field.Text = string.Empty;
			}
		}

		/// <summary>
		/// Overwrites any earlier entry for the control, so only the latest finished wizard is
		/// remembered. A cancelled wizard stores nothing.
		/// </summary>
		private static void StoreLastValue(ComboBox field)
		{
			lastValues[field.Name] = field.Text;
		}

		#region Incoming server validation

		private void incomingServer_Validated(object sender, System.EventArgs e)
		{
			ClearError(this.incomingServer);
		}

		#endregion

		#region Credentials validation

		private void userName_Validated(object sender, System.EventArgs e)
		{
			ClearError(this.incomingUserName);
		}

		private void userName_TextChanged(object sender, System.EventArgs e)
		{
			// An empty password does not disable the button; only the user name length counts.
			this.testMailboxSettings.Enabled = incomingUserName.Text.Length > 0;
		}

		#endregion

		#region Addressing rules validation

		private void ValidateEmailAddress(Control control, CancelEventArgs e)
		{
			if (control.Text.Length == 0)
			{
				errorProvider.SetError(control, "This field is required.");
				e.Cancel = true;
			}
			else
			{
				if ((control.Text.IndexOf("@") > -1) &&
                    (control.Text.IndexOf(".", control.Text.IndexOf("@")) > control.Text.IndexOf("@")))
				{
					// ok
				}
				else
				{
					errorProvider.SetError(control, "E-mail address must be valid e-mail address format.\nFor example 'someone@company.com'");
					e.Cancel = true;
				}
			}
		}

		private void outgoingServer_Validated(object sender, System.EventArgs e)
		{
			ClearError(this.outgoingServer);
		}

		private void deliveryAddress_Validated(object sender, System.EventArgs e)
		{
			ClearError(this.deliveryAddress);
		}

		private void domainName_Validated(object sender, System.EventArgs e)
		{
			ClearError(this.domainName);
		}

		private void unroutableAddress_Validated(object sender, System.EventArgs e)
		{
			ClearError(this.unroutableAddress);
		}

		#endregion

		#region Form validation

		/// <summary>
		/// Picks the checks by the shown page index, following the page order in
		/// InitializeComponent. Pages 0, 4 and 9 have no case, so nothing is checked there.
		/// </summary>
		private void ValidateDialog(System.ComponentModel.CancelEventArgs e)
		{
			switch (wizardForm.PageIndex)
			{
				case 1: // mailbox name
					ValidateRequiredField(mailboxName, e);
					break;
				case 2: // incoming server
					ValidateRequiredField(incomingServer, e);
					break;
				case 3: // incoming credentials
					ValidateRequiredField(incomingUserName, e);
					break;
				case 5: // static delivery
					ValidateEmailAddress(deliveryAddress, e);
					break;
				case 6: // dynamic delivery
					// Both checks run even when the first one fails, so both fields can show an
					// error at the same time.
					ValidateRequiredField(domainName, e);
					ValidateEmailAddress(unroutableAddress, e);
					break;
				case 7: // outgoing server
					ValidateRequiredField(outgoingServer, e);
                    break;
                case 8: // outgoing credentials
                    // Credentials are required only when authentication is on. Turning it off
                    // clears any mark left from an earlier failed attempt.
                    if (outgoingAuthenticationEnabled.Checked)
                    {
                        ValidateRequiredField(outgoingUserName, e);
                    }
                    else
                    {
                        ClearError(outgoingUserName);
                    }
                    break;
			}
		}

		/// <summary>
		/// Page Validating events reuse the same checks as Next. The checks are keyed by the
		/// current index, not by the sending page.
		/// </summary>
		private void wizardMailboxNamePage_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateDialog(e);
		}

		private void wizardIncomingServerPage_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateDialog(e);
		}

		private void wizardMailboxCredentialsPage_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateDialog(e);
		}

		private void wizardStaticAddressingPage_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateDialog(e);
		}

		private void wizardDynamicAddressingPage_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateDialog(e);
		}

		private void wizardOutgoingServerPage_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValidateDialog(e);
		}

		#endregion		
	
		#region Common properties for use in mail source configuration

		/// <summary>
		/// Validates into a fresh CancelEventArgs, then sets e.Step. Step 0 keeps the wizard where
		/// it is. Step 2 skips one page: from the rule page (4) with dynamic addressing to the
		/// dynamic page (6), and from the static page (5) past page 6 to the outgoing server page
		/// (7).
		/// </summary>
		private void wizardForm_Next(object sender, UtilityLibrary.Wizards.WizardForm.EventNextArgs e)
		{
			// validate form
			CancelEventArgs args = new CancelEventArgs();
			ValidateDialog(args);
			if (!args.Cancel)
			{
				// additional logic
				if (sender.Equals(this.wizardAddressingRulePage) && dynamicAddressingOption.Checked)
				{
					e.Step = 2;
				}
				if (sender.Equals(this.wizardStaticAddressingPage))
				{
					e.Step = 2;
				}
			}
			else // validation fails
			{
				e.Step = 0;
			}
		}

		/// <summary>
		/// Mirrors the skips in wizardForm_Next. Back goes from page 7 to the static page (5) when
		/// static addressing is chosen, and from the dynamic page (6) straight to the rule page
		/// (4).
		/// </summary>
		private void wizardForm_Back(object sender, UtilityLibrary.Wizards.WizardForm.EventNextArgs e)
		{
			if (sender.Equals(this.wizardOutgoingServerPage) && staticAddressingOption.Checked)
			{
				e.Step = 2;
			}
			if (sender.Equals(this.wizardDynamicAddressingPage))
			{
				e.Step = 2;
			}
		}

		/// <summary>
		/// These read-only properties let the caller read the entered values after the dialog
		/// closes.
		/// </summary>
		public string MailboxName
		{
			get
			{
                return mailboxName.Text;
			}
		}
        public string IncomingServer
		{
			get
			{
                return incomingServer.Text;
			}
		}
        public int IncomingPort
		{
			get
			{
                return (int) incomingPort.Value;
			}
		}
        public string UserName
		{
			get
			{
                return incomingUserName.Text;
			}
		}
        public string Password
		{
			get
			{
                return incomingPassword.Text;
			}
		}
        public string OutgoingServer
        {
            get
            {
                return outgoingServer.Text;
            }
        }
        public int OutgoingPort
        {
            get
            {
                return (int) outgoingPort.Value;
            }
        }
        public string DeliveryAddress
		{
			get
			{
                if (!dynamicAddressingOption.Checked)
                {
                    return deliveryAddress.Text;
                }
                else
                {
                    return string.Format("*@{0}", domainName.Text);
                }
			}
		}
        /// <summary>
        /// Returns an empty string under static addressing, which has no unroutable target.
        /// </summary>
        public string UnroutableAddress
		{
			get
			{
                if (!dynamicAddressingOption.Checked)
                {
                    return string.Empty;
                }
                else
                {
                    return unroutableAddress.Text;
                }
			}
		}

        /// <summary>
        /// Copies the outgoing credentials only when authentication is on. Otherwise it sets both
        /// to empty strings, so the account carries no login.
        /// </summary>
        private void ApplyOutgoingAuthentication(MailAccount account)
        {
            if (outgoingAuthenticationEnabled.Checked)
            {
                account.Login = outgoingUserName.Text;
                account.Password = outgoingPassword.Text;
            }
            else
            {
                account.Login = string.Empty;
                account.Password = string.Empty;
            }
        }

		/// <summary>
		/// Builds the MailBox from the incoming pages, then attaches a router. Static addressing
		/// gets a MailBoxRouter over one account; dynamic addressing gets a TemplateRouter over a
		/// wildcard account plus an account for unroutable mail. All of these accounts share the
		/// outgoing server, port and SSL choice. The mailbox is then added under its Id and the
		/// setup is saved.
		/// </summary>
		private void Apply()
		{
            // create mailbox
            MailBox mbox = new MailBox(mailboxName.Text, incomingServer.Text, (int) incomingPort.Value, pop3UseSsl.Checked, incomingUserName.Text, incomingPassword.Text);
            if (staticAddressingOption.Checked)
            {
                MailAccount account = new MailAccount(deliveryAddress.Text, outgoingServer.Text, (int) outgoingPort.Value, smtpUseSsl.Checked, deliveryAddress.Text);
                ApplyOutgoingAuthentication(account);
                mbox.Router = new MailBoxRouter(account);
            }
            if (dynamicAddressingOption.Checked)
            {
                string template = string.Format("*@{0}", domainName.Text);
                MailAccount account = new MailAccount(template, outgoingServer.Text, (int) outgoingPort.Value, smtpUseSsl.Checked, template);
                ApplyOutgoingAuthentication(account);
                MailAccount undelivered;
                // An empty unroutable field produces no second account.
                if (unroutableAddress.Text.Length > 0)
                {
                    undelivered = new MailAccount(unroutableAddress.Text, outgoingServer.Text, (int) outgoingPort.Value, smtpUseSsl.Checked, unroutableAddress.Text);
                }
                else
                {
                    undelivered = null;
                }
                ApplyOutgoingAuthentication(undelivered);
                mbox.Router = new TemplateRouter(account, undelivered);
            }

            // add mailbox
            setup.MailBoxes.Add(mbox.Id, mbox);
			// Saving happens before Finish records the last values or sets DialogResult to OK.
			setup.Save();
		}

		private void wizardForm_Finish(object sender, UtilityLibrary.Wizards.WizardForm.EventNextArgs e)
		{
			// Apply runs first. If it throws, neither the last values nor the welcome-page flag
			// are stored, and DialogResult stays unset.
			Apply();

			// store last used values to configuration
			StoreLastValue(incomingServer);
			StoreLastValue(domainName);
			StoreLastValue(unroutableAddress);
			StoreLastValue(outgoingServer);

			FormConfiguration configuration = new FormConfiguration(this.Name);
			// Only the welcome page's DontShow flag is saved, under the same key that Load reads.
			configuration.Set("wizardWelcomePage.DontShow", this.wizardWelcomePage.DontShow);
			configuration.Save();

			DialogResult = DialogResult.OK;
		}

		private void wizardForm_WizardClosed(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void testMailboxSettings_Click(object sender, System.EventArgs e)
		{
            // Tests the current field values without adding anything to setup.
            MailboxTester tester = new MailboxTester(incomingServer.Text, (int) incomingPort.Value, pop3UseSsl.Checked, incomingUserName.Text, incomingPassword.Text);
			tester.Execute(this);
		}

        private void outgoingAuthenticationEnabled_CheckedChanged(object sender, EventArgs e)
        {
            outgoingUserName.Enabled = outgoingAuthenticationEnabled.Checked;
            outgoingPassword.Enabled = outgoingAuthenticationEnabled.Checked;
            // Focus moves to the user name only when authentication is turned on, so the newly
            // required field is ready for typing.
            if (outgoingAuthenticationEnabled.Checked)
            {
                ActiveControl = outgoingUserName;
            }
        }

		private void outgoingUserName_Validated(object sender, System.EventArgs e)
		{
            ClearError(outgoingUserName);
		}

        private void wizardOutgoingCredentialsPage_Validating(object sender, CancelEventArgs e)
        {
            ValidateDialog(e);
        }

        /// <summary>
        /// The four SSL handlers swap between a protocol's plain and secure default ports only
        /// while the port still holds the other default. A custom port such as 2525 stays unchanged
        /// when the encryption option is toggled.
        /// </summary>
        private void smtpDoNotUseSsl_CheckedChanged(object sender, EventArgs e)
        {
            if (outgoingPort.Value == SmtpProtocol.DefaultSecurePort)
            {
                outgoingPort.Value = SmtpProtocol.DefaultPort;
            }
        }

        private void smtpUseSsl_CheckedChanged(object sender, EventArgs e)
        {
            if (outgoingPort.Value == SmtpProtocol.DefaultPort)
            {
                outgoingPort.Value = SmtpProtocol.DefaultSecurePort;
            }
        }

        /// <summary>
        /// Follows the same rule as the SMTP handlers, using the POP3 defaults.
        /// </summary>
        private void pop3DoNotUseSsl_CheckedChanged(object sender, EventArgs e)
        {
            if (incomingPort.Value == Pop3Protocol.DefaultSecurePort)
            {
                incomingPort.Value = Pop3Protocol.DefaultPort;
            }
        }

        private void pop3UseSsl_CheckedChanged(object sender, EventArgs e)
        {
            if (incomingPort.Value == Pop3Protocol.DefaultPort)
            {
                incomingPort.Value = Pop3Protocol.DefaultSecurePort;
            }
        }
        #endregion
    }
}
