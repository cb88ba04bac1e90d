/*
 * Edits one MailBox from a Setup in a tabbed dialog: the mailbox name and disabled flag, the POP3
 * incoming settings, and an outgoing router. The router is either a MailBoxRouter with one fixed
 * delivery account or a TemplateRouter built from a domain pattern. The Load handler fills the
 * combo boxes from setup lists and then copies the mailbox into the controls. Each edit handler
 * sets IsChanged, which re-runs full validation to enable Apply and OK. Apply writes the controls
 * back, replaces the router and saves the setup. Passwords show as an eight-asterisk placeholder,
 * and two flags record whether a real value was typed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;


using Alvono.Obretix.Mail;
using Alvono.Mail.Pop3;
using Alvono.Mail.Smtp;

namespace Alvono.Obretix.AdministrationApplication
{
	public class MailboxConfigurationDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button applyButton;

		private System.Windows.Forms.Button cancelButton;

		private System.Windows.Forms.Button okButton;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Label label15;

		private System.Windows.Forms.NumericUpDown incomingPort;

		private System.Windows.Forms.TextBox incomingUserName;

		private System.Windows.Forms.Label label17;

		private System.Windows.Forms.Label label18;

		private Alvono.Obretix.AdministrationApplication.PasswordBox incomingPassword;

		private System.Windows.Forms.Button testMailboxSettings;

		private System.Windows.Forms.ComboBox incomingServer;

		private System.Windows.Forms.NumericUpDown outgoingPort;

		private System.Windows.Forms.Label label19;

		private System.Windows.Forms.ComboBox outgoingServer;

		private System.Windows.Forms.Label label23;

		private System.Windows.Forms.TextBox mailboxName;

		private System.Windows.Forms.TabControl tabs;

		private System.Windows.Forms.TabPage incomingMailPage;

		private System.Windows.Forms.TabPage outgoingMailPage;

		private System.Windows.Forms.CheckBox mailboxDisabledOption;

		private System.Windows.Forms.ErrorProvider errorProvider;

		private System.Windows.Forms.HelpProvider helpProvider;

		private System.Windows.Forms.CheckBox leaveMessagesOption;

		private System.Windows.Forms.TabPage addressingPage;

		private System.Windows.Forms.ComboBox unroutableAddress;

		private System.Windows.Forms.Label label32;

		private System.Windows.Forms.Label label29;

		private System.Windows.Forms.ComboBox domainName;

		private System.Windows.Forms.Label label24;

		private System.Windows.Forms.RadioButton dynamicAddressingOption;

		private System.Windows.Forms.ComboBox deliveryAddress;

		private System.Windows.Forms.Label label5;

		private System.Windows.Forms.RadioButton staticAddressingOption;

		private System.Windows.Forms.CheckBox outgoingAuthenticationOption;

		private Alvono.Obretix.AdministrationApplication.PasswordBox outgoingPassword;

		private System.Windows.Forms.Label label3;

		private System.Windows.Forms.TextBox outgoingUserName;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.CheckBox pop3UseSsl;

		private System.Windows.Forms.CheckBox smtpUseSsl;

		private System.ComponentModel.IContainer components;

		private bool isChanged;

		private bool isIncomingPasswordChanged;

		private bool isOutgoingPasswordChanged;

		private string outgoingPasswordText;

		private MailBox mailbox;

		private Setup setup;

		/// <summary>
		/// Only stores the setup and mailbox; the controls are filled later in the Load handler,
		/// not here.
		/// </summary>
		public MailboxConfigurationDialog(Setup setup, MailBox mailbox) : base()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			this.setup = setup;
			this.mailbox = mailbox;
		}

		/// <summary>
		/// Assigning control values here fires their change handlers, so the edit flags are reset
		/// at the end.
		/// </summary>
		private void LoadConfiguration(MailBox mailbox)
		{
			this.Text = string.Format("Mailbox Properties: {0}", mailbox.Name);

			mailboxName.Text = mailbox.Name;
			mailboxDisabledOption.Checked = mailbox.Disabled;

			// Incoming mail
			incomingServer.Text = mailbox.Host;
			// The checkbox is set before the port, so any port swap made by
			// pop3UseSsl_CheckedChanged is overwritten by the stored port on the next line.
			pop3UseSsl.Checked = mailbox.UseSsl;
			incomingPort.Value = mailbox.Port;
			incomingUserName.Text = mailbox.Login;
			// A placeholder, not the stored password; its TextChanged sets
			// isIncomingPasswordChanged, which is cleared below.
			incomingPassword.Text = new string('*', 8);
			leaveMessagesOption.Checked = mailbox.LeaveMessages;

			// Outgoing mail
			if (mailbox.Router is MailBoxRouter)  {
				MailBoxRouter boxRouter = (MailBoxRouter)mailbox.Router;
				staticAddressingOption.Checked = true;
				deliveryAddress.Text = boxRouter.Account.Address;
				deliveryAddress.Enabled = true;
				domainName.Text = string.Empty;
				domainName.Enabled = false;
				unroutableAddress.Text = string.Empty;
				unroutableAddress.Enabled = false;

				outgoingServer.Text = boxRouter.Account.Host;
				// As with POP3, SSL is set before the port so the stored port wins over the
				// automatic default swap.
				smtpUseSsl.Checked = boxRouter.Account.UseSsl;
				outgoingPort.Value = boxRouter.Account.Port;
				// Authentication counts as on when the login is non-empty, mirroring
				// ApplyOutgoingAuthentication, which writes an empty login when it is off.
				outgoingAuthenticationOption.Checked = (boxRouter.Account.Login != string.Empty);
				outgoingUserName.Text = boxRouter.Account.Login;
				// The real password is kept here so Apply can reuse it when the placeholder was
				// never replaced.
				outgoingPasswordText = boxRouter.Account.Password;
			}

			if (mailbox.Router is TemplateRouter)  {
				TemplateRouter templateRouter = (TemplateRouter)mailbox.Router;
				dynamicAddressingOption.Checked = true;
				deliveryAddress.Text = string.Empty;
				deliveryAddress.Enabled = false;
				domainName.Text = templateRouter.Template.DomainName;
				domainName.Enabled = true;
				// A null Undeliverable leaves the unroutable text unchanged.
				if (templateRouter.Undeliverable != null)
					unroutableAddress.Text = templateRouter.Undeliverable.Address;
				unroutableAddress.Enabled = true;

				outgoingServer.Text = templateRouter.Template.Host;
				smtpUseSsl.Checked = templateRouter.Template.UseSsl;
				outgoingPort.Value = templateRouter.Template.Port;
				outgoingAuthenticationOption.Checked = (templateRouter.Template.Login != string.Empty);
				outgoingUserName.Text = templateRouter.Template.Login;
				outgoingPasswordText = templateRouter.Template.Password;
			}

			if (outgoingAuthenticationOption.Checked)
				outgoingPassword.Text = new string('*', 8);
			else
				outgoingPassword.Text = string.Empty;

			// The password assignments above raised TextChanged and set these flags; clearing them
			// marks the placeholders as unedited.
			isIncomingPasswordChanged = false;
			isOutgoingPasswordChanged = false;

			// Clears the edits recorded while loading, so Apply stays disabled until the user
			// changes something; it also runs validation once.
			IsChanged = false;
		}


		/// <summary>
		/// With authentication on, the password is either the typed text or the remembered
		/// outgoingPasswordText. With it off, login and password become empty, which
		/// LoadConfiguration reads back as no authentication.
		/// </summary>
		private void ApplyOutgoingAuthentication(MailAccount account)
		{
			if (outgoingAuthenticationOption.Checked)  {
				account.Login = outgoingUserName.Text;
				if (isOutgoingPasswordChanged)
					account.Password = outgoingPassword.Text;
				else
					account.Password = outgoingPasswordText;
			}
			else {
				account.Login = string.Empty;
				account.Password = string.Empty;
			}
		}


		/// <summary>
		/// Copies every control into the mailbox, then persists the whole setup.
		/// </summary>
		private void Apply()
		{
			mailbox.Name = mailboxName.Text;
			mailbox.Disabled = mailboxDisabledOption.Checked;

			mailbox.Host = incomingServer.Text;
			mailbox.UseSsl = pop3UseSsl.Checked;
			mailbox.Port = (int)incomingPort.Value;
			mailbox.Login = incomingUserName.Text;
			// The incoming password is written only when typed, so the asterisk placeholder is
			// never saved.
			if (isIncomingPasswordChanged)
				mailbox.Password = incomingPassword.Text;
			mailbox.LeaveMessages = leaveMessagesOption.Checked;

			// The router is replaced with a new object, not modified; if neither radio button is
			// checked the router is left as it was.
			if (staticAddressingOption.Checked)  {
				MailAccount account = new MailAccount(deliveryAddress.Text, outgoingServer.Text,
					(int)outgoingPort.Value, smtpUseSsl.Checked, deliveryAddress.Text);
				ApplyOutgoingAuthentication(account);
				mailbox.Router = new MailBoxRouter(account);
			}
			if (dynamicAddressingOption.Checked)  {
				// For example, domain "example.com" gives the template "*@example.com", used both
				// as the account's first and last argument.
				string template = string.Format("*@{0}", domainName.Text);

				MailAccount account = new MailAccount(template, outgoingServer.Text,
					(int)outgoingPort.Value, smtpUseSsl.Checked, template);
				ApplyOutgoingAuthentication(account);

				MailAccount unroutable;
				// Empty text gives a null unroutable account, which LoadConfiguration handles by
				// skipping the text.
				if (unroutableAddress.Text.Length > 0)  {
					unroutable = new MailAccount(unroutableAddress.Text,
						outgoingServer.Text, (int)outgoingPort.Value, smtpUseSsl.Checked, unroutableAddress.Text);
					ApplyOutgoingAuthentication(unroutable);
				}
				else
					unroutable = null;

				mailbox.Router = new TemplateRouter(account, unroutable);
			}

			setup.Save();
			// Disables Apply again, since the controls now match the saved mailbox.
			IsChanged = false;
		}

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region InitializeComponent

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailboxConfigurationDialog));
			this.tabs = new System.Windows.Forms.TabControl();
			this.incomingMailPage = new System.Windows.Forms.TabPage();
			this.leaveMessagesOption = new System.Windows.Forms.CheckBox();
			this.mailboxDisabledOption = new System.Windows.Forms.CheckBox();
			this.incomingServer = new System.Windows.Forms.ComboBox();
			this.testMailboxSettings = new System.Windows.Forms.Button();
			this.incomingPassword = new Alvono.Obretix.AdministrationApplication.PasswordBox();
			this.label18 = new System.Windows.Forms.Label();
			this.incomingUserName = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.incomingPort = new System.Windows.Forms.NumericUpDown();
			this.label15 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.mailboxName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.addressingPage = new System.Windows.Forms.TabPage();
			this.unroutableAddress = new System.Windows.Forms.ComboBox();
			this.label32 = new System.Windows.Forms.Label();
			this.label29 = new System.Windows.Forms.Label();
			this.domainName = new System.Windows.Forms.ComboBox();
			this.label24 = new System.Windows.Forms.Label();
			this.dynamicAddressingOption = new System.Windows.Forms.RadioButton();
			this.deliveryAddress = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.staticAddressingOption = new System.Windows.Forms.RadioButton();
			this.outgoingMailPage = new System.Windows.Forms.TabPage();
			this.outgoingPassword = new Alvono.Obretix.AdministrationApplication.PasswordBox();
			this.label3 = new System.Windows.Forms.Label();
			this.outgoingUserName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.outgoingAuthenticationOption = new System.Windows.Forms.CheckBox();
			this.outgoingPort = new System.Windows.Forms.NumericUpDown();
			this.label19 = new System.Windows.Forms.Label();
			this.outgoingServer = new System.Windows.Forms.ComboBox();
			this.label23 = new System.Windows.Forms.Label();
			this.applyButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.pop3UseSsl = new System.Windows.Forms.CheckBox();
			this.smtpUseSsl = new System.Windows.Forms.CheckBox();
			
			this.tabs.SuspendLayout();
			this.incomingMailPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.incomingPort)).BeginInit();
			this.addressingPage.SuspendLayout();
			this.outgoingMailPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.outgoingPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// tabs
			// 
			this.tabs.Controls.Add(this.incomingMailPage);
			this.tabs.Controls.Add(this.addressingPage);
			this.tabs.Controls.Add(this.outgoingMailPage);
			this.tabs.Location = new System.Drawing.Point(7, 8);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(328, 364);
			this.tabs.TabIndex = 0;
			// 
			// incomingMailPage
			// 
			this.incomingMailPage.Controls.Add(this.pop3UseSsl);
			this.incomingMailPage.Controls.Add(this.leaveMessagesOption);
			this.incomingMailPage.Controls.Add(this.mailboxDisabledOption);
			this.incomingMailPage.Controls.Add(this.incomingServer);
			this.incomingMailPage.Controls.Add(this.testMailboxSettings);
			this.incomingMailPage.Controls.Add(this.incomingPassword);
			this.incomingMailPage.Controls.Add(this.label18);
			this.incomingMailPage.Controls.Add(this.incomingUserName);
			this.incomingMailPage.Controls.Add(this.label17);
			this.incomingMailPage.Controls.Add(this.incomingPort);
			this.incomingMailPage.Controls.Add(this.label15);
			this.incomingMailPage.Controls.Add(this.label2);
			this.incomingMailPage.Controls.Add(this.mailboxName);
			this.incomingMailPage.Controls.Add(this.label1);
			this.incomingMailPage.Location = new System.Drawing.Point(4, 22);
			this.incomingMailPage.Name = "incomingMailPage";
			this.incomingMailPage.Size = new System.Drawing.Size(320, 338);
			this.incomingMailPage.TabIndex = 0;
			this.incomingMailPage.Text = "Incoming Mail";
			this.incomingMailPage.UseVisualStyleBackColor = true;
			// 
			// leaveMessagesOption
			// 
			this.leaveMessagesOption.AutoSize = true;
			this.leaveMessagesOption.Location = new System.Drawing.Point(18, 83);
			this.leaveMessagesOption.Name = "leaveMessagesOption";
			this.leaveMessagesOption.Size = new System.Drawing.Size(156, 17);
			this.leaveMessagesOption.TabIndex = 3;
			this.leaveMessagesOption.Text = "&Leave messages at mailbox";
			this.leaveMessagesOption.UseVisualStyleBackColor = true;
			this.leaveMessagesOption.CheckedChanged += new System.EventHandler(this.doNotClean_CheckedChanged);
			// 
			// mailboxDisabledOption
			// 
			this.helpProvider.SetHelpString(this.mailboxDisabledOption, "Instead removing mailbox from configuration you can deactivate it using this che" +
			        "ckbox. Disabled mailboxes are not included into mail transfer operations.");
			this.mailboxDisabledOption.Location = new System.Drawing.Point(18, 62);
			this.mailboxDisabledOption.Name = "mailboxDisabledOption";
			this.helpProvider.SetShowHelp(this.mailboxDisabledOption, true);
			this.mailboxDisabledOption.Size = new System.Drawing.Size(284, 24);
			this.mailboxDisabledOption.TabIndex = 2;
			this.mailboxDisabledOption.Text = "&Disable this mailbox";
			this.mailboxDisabledOption.CheckedChanged += new System.EventHandler(this.mailboxDisabledOption_CheckedChanged);
			// 
			// incomingServer
			// 
			this.helpProvider.SetHelpString(this.incomingServer, "The incoming mail server hosts the mailbox and publishes its content through the" +
			        " POP3 protocol. Enter the address of mail server using DNS or IP address form.");
			this.incomingServer.Location = new System.Drawing.Point(37, 132);
			this.incomingServer.Name = "incomingServer";
			this.helpProvider.SetShowHelp(this.incomingServer, true);
			this.incomingServer.Size = new System.Drawing.Size(262, 21);
			this.incomingServer.TabIndex = 5;
			this.incomingServer.TextChanged += new System.EventHandler(this.incomingServer_TextChanged);
			// 
			// testMailboxSettings
			// 
			this.testMailboxSettings.Enabled = false;
			this.testMailboxSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider.SetHelpString(this.testMailboxSettings, "Click this button to try opening mailbox using specified settings. Using this too" +
			        "l you can confirm that all settings are correct and mailbox is working. ");
			this.testMailboxSettings.Location = new System.Drawing.Point(15, 296);
			this.testMailboxSettings.Name = "testMailboxSettings";
			this.helpProvider.SetShowHelp(this.testMailboxSettings, true);
			this.testMailboxSettings.Size = new System.Drawing.Size(120, 25);
			this.testMailboxSettings.TabIndex = 12;
			this.testMailboxSettings.Text = "&Test Mailbox Settings";
			this.testMailboxSettings.Click += new System.EventHandler(this.testMailboxSettings_Click);
			// 
			// incomingPassword
			// 
			this.helpProvider.SetHelpString(this.incomingPassword, "Enter POP3 mailbox password here. ");
			this.incomingPassword.Location = new System.Drawing.Point(82, 262);
			this.incomingPassword.Name = "incomingPassword";
			this.incomingPassword.PasswordChar = '●';
			this.helpProvider.SetShowHelp(this.incomingPassword, true);
			this.incomingPassword.Size = new System.Drawing.Size(140, 20);
			this.incomingPassword.TabIndex = 11;
			this.incomingPassword.UseSystemPasswordChar = true;
			this.incomingPassword.TextChanged += new System.EventHandler(this.password_TextChanged);
			this.incomingPassword.Enter += new System.EventHandler(this.incomingPassword_Enter);
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.helpProvider.SetHelpString(this.label18, "Enter POP3 mailbox password here. ");
			this.label18.Location = new System.Drawing.Point(15, 265);
			this.label18.Name = "label18";
			this.helpProvider.SetShowHelp(this.label18, true);
			this.label18.Size = new System.Drawing.Size(56, 13);
			this.label18.TabIndex = 10;
			this.label18.Text = "&Password:";
			// 
			// incomingUserName
			// 
			this.helpProvider.SetHelpString(this.incomingUserName, "Configure security credentials required by POP3 server to access the mailbox. Ent" +
			        "er POP3 mailbox login here. ");
			this.incomingUserName.Location = new System.Drawing.Point(82, 234);
			this.incomingUserName.Name = "incomingUserName";
			this.helpProvider.SetShowHelp(this.incomingUserName, true);
			this.incomingUserName.Size = new System.Drawing.Size(140, 20);
			this.incomingUserName.TabIndex = 9;
			this.incomingUserName.TextChanged += new System.EventHandler(this.userName_TextChanged);
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.helpProvider.SetHelpString(this.label17, "Configure security credentials required by POP3 server to access the mailbox. Ent" +
			        "er POP3 mailbox login here. ");
			this.label17.Location = new System.Drawing.Point(15, 237);
			this.label17.Name = "label17";
			this.helpProvider.SetShowHelp(this.label17, true);
			this.label17.Size = new System.Drawing.Size(61, 13);
			this.label17.TabIndex = 8;
			this.label17.Text = "&User name:";
			// 
			// incomingPort
			// 
			this.helpProvider.SetHelpString(this.incomingPort, "Your incoming mail server might use custom service port number. You can leave st" +
			        "andard value or enter custom port number if applicable.");
			this.incomingPort.Location = new System.Drawing.Point(128, 191);
			this.incomingPort.Name = "incomingPort";
			this.helpProvider.SetShowHelp(this.incomingPort, true);
			this.incomingPort.Size = new System.Drawing.Size(48, 20);
			this.incomingPort.TabIndex = 7;
			this.incomingPort.ValueChanged += new System.EventHandler(this.incomingPort_ValueChanged);
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.helpProvider.SetHelpString(this.label15, "Your incoming mail server might use custom service port number. You can leave st" +
			        "andard value or enter custom port number if applicable.");
			this.label15.Location = new System.Drawing.Point(15, 193);
			this.label15.Name = "label15";
			this.helpProvider.SetShowHelp(this.label15, true);
			this.label15.Size = new System.Drawing.Size(105, 13);
			this.label15.TabIndex = 6;
			this.label15.Text = "&Service port number:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.helpProvider.SetHelpString(this.label2, "The incoming mail server hosts the mailbox and publishes its content through the" +
			        " POP3 protocol. Enter the address of mail server using DNS or IP address form.");
			this.label2.Location = new System.Drawing.Point(15, 116);
			this.label2.Name = "label2";
			this.helpProvider.SetShowHelp(this.label2, true);
			this.label2.Size = new System.Drawing.Size(143, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "&Incoming mail server (POP3):";
			// 
			// mailboxName
			// 
			this.helpProvider.SetHelpString(this.mailboxName, "Malibox name can be any text useful for its identyfication. You can type mailbox " +
			        "e-mail address, its owner\'s name or any other text. ");
			this.mailboxName.Location = new System.Drawing.Point(37, 36);
			this.mailboxName.Name = "mailboxName";
			this.helpProvider.SetShowHelp(this.mailboxName, true);
			this.mailboxName.Size = new System.Drawing.Size(259, 20);
			this.mailboxName.TabIndex = 1;
			this.mailboxName.Text = "textBox1";
			this.mailboxName.TextChanged += new System.EventHandler(this.mailboxName_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.helpProvider.SetHelpString(this.label1, "Malibox name can be any text useful for its identyfication. You can type mailbox " +
			        "e-mail address, its owner\'s name or any other text. ");
			this.label1.Location = new System.Drawing.Point(15, 20);
			this.label1.Name = "label1";
			this.helpProvider.SetShowHelp(this.label1, true);
			this.label1.Size = new System.Drawing.Size(75, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Mailbox &name:";
			// 
			// addressingPage
			// 
			this.addressingPage.Controls.Add(this.unroutableAddress);
			this.addressingPage.Controls.Add(this.label32);
			this.addressingPage.Controls.Add(this.label29);
			this.addressingPage.Controls.Add(this.domainName);
			this.addressingPage.Controls.Add(this.label24);
			this.addressingPage.Controls.Add(this.dynamicAddressingOption);
			this.addressingPage.Controls.Add(this.deliveryAddress);
			this.addressingPage.Controls.Add(this.label5);
			this.addressingPage.Controls.Add(this.staticAddressingOption);
			this.addressingPage.Location = new System.Drawing.Point(4, 22);
			this.addressingPage.Name = "addressingPage";
			this.addressingPage.Padding = new System.Windows.Forms.Padding(3);
			this.addressingPage.Size = new System.Drawing.Size(320, 338);
			this.addressingPage.TabIndex = 2;
			this.addressingPage.Text = "Addressing";
			this.addressingPage.UseVisualStyleBackColor = true;
			// 
			// unroutableAddress
			// 
			this.helpProvider.SetHelpString(this.unroutableAddress, resources.GetString("unroutableAddress.HelpString"));
			this.unroutableAddress.Location = new System.Drawing.Point(45, 193);
			this.unroutableAddress.Name = "unroutableAddress";
			this.helpProvider.SetShowHelp(this.unroutableAddress, true);
			this.unroutableAddress.Size = new System.Drawing.Size(246, 21);
			this.unroutableAddress.TabIndex = 8;
			this.unroutableAddress.TextChanged += new System.EventHandler(this.unroutableAddress_TextChanged);
			// 
			// label32
			// 
			this.label32.AutoSize = true;
			this.helpProvider.SetHelpString(this.label32, resources.GetString("label32.HelpString"));
			this.label32.Location = new System.Drawing.Point(28, 177);
			this.label32.Name = "label32";
			this.helpProvider.SetShowHelp(this.label32, true);
			this.label32.Size = new System.Drawing.Size(150, 13);
			this.label32.TabIndex = 7;
			this.label32.Text = "Send &unroutable messages to:";
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.helpProvider.SetHelpString(this.label29, "This setting is applicable for \"Dynamic addressing\" rule only. Destination address" +
			        "es will be taken from \"To\" and \"Cc\" message header fields. Only addresses from" +
			        " specified domain will be used. ");
			this.label29.Location = new System.Drawing.Point(42, 147);
			this.label29.Name = "label29";
			this.helpProvider.SetShowHelp(this.label29, true);
			this.label29.Size = new System.Drawing.Size(18, 13);
			this.label29.TabIndex = 5;
			this.label29.Text = "@";
			// 
			// domainName
			// 
			this.helpProvider.SetHelpString(this.domainName, "This setting is applicable for \"Dynamic addressing\" rule only. Destination address" +
			        "es will be taken from \"To\" and \"Cc\" message header fields. Only addresses from" +
			        " specified domain will be used. ");
			this.domainName.Location = new System.Drawing.Point(66, 144);
			this.domainName.Name = "domainName";
			this.helpProvider.SetShowHelp(this.domainName, true);
			this.domainName.Size = new System.Drawing.Size(225, 21);
			this.domainName.TabIndex = 6;
			this.domainName.TextChanged += new System.EventHandler(this.domainName_TextChanged);
			// 
			// label24
			// 
			this.label24.AutoSize = true;
			this.helpProvider.SetHelpString(this.label24, "This setting is applicable for \"Dynamic addressing\" rule only. Destination address" +
			        "es will be taken from \"To\" and \"Cc\" message header fields. Only addresses from" +
			        " specified domain will be used. ");
			this.label24.Location = new System.Drawing.Point(28, 128);
			this.label24.Name = "label24";
			this.helpProvider.SetShowHelp(this.label24, true);
			this.label24.Size = new System.Drawing.Size(95, 13);
			this.label24.TabIndex = 4;
			this.label24.Text = "Mail domain &name:";
			// 
			// dynamicAddressingOption
			// 
			this.dynamicAddressingOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider.SetHelpString(this.dynamicAddressingOption, "This addressing rule is applicable for global or \"catch-all\" mailboxes shared be" +
			        "tween multiple users. Destination recipient will be determined dynamically from" +
			        " header fields of message.");
			this.dynamicAddressingOption.Location = new System.Drawing.Point(12, 101);
			this.dynamicAddressingOption.Name = "dynamicAddressingOption";
			this.helpProvider.SetShowHelp(this.dynamicAddressingOption, true);
			this.dynamicAddressingOption.Size = new System.Drawing.Size(292, 24);
			this.dynamicAddressingOption.TabIndex = 3;
			this.dynamicAddressingOption.Text = "D&ynamic addressing";
			this.dynamicAddressingOption.CheckedChanged += new System.EventHandler(this.dynamicAddressingOption_CheckedChanged);
			// 
			// deliveryAddress
			// 
			this.helpProvider.SetHelpString(this.deliveryAddress, "This setting is applicable for \"Static addressing\" rule only. All messages downlo" +
			        "aded from the mailbox will be delivered to specified address regardless of their" +
			        " content and header fields. ");
			this.deliveryAddress.Location = new System.Drawing.Point(31, 58);
			this.deliveryAddress.Name = "deliveryAddress";
			this.helpProvider.SetShowHelp(this.deliveryAddress, true);
			this.deliveryAddress.Size = new System.Drawing.Size(260, 21);
			this.deliveryAddress.TabIndex = 2;
			this.deliveryAddress.TextChanged += new System.EventHandler(this.deliveryAddress_TextChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.helpProvider.SetHelpString(this.label5, "This setting is applicable for \"Static addressing\" rule only. All messages downlo" +
			        "aded from the mailbox will be delivered to specified address regardless of their" +
			        " content and header fields. ");
			this.label5.Location = new System.Drawing.Point(28, 42);
			this.label5.Name = "label5";
			this.helpProvider.SetShowHelp(this.label5, true);
			this.label5.Size = new System.Drawing.Size(88, 13);
			this.label5.TabIndex = 1;
			this.label5.Text = "&Delivery address:";
			// 
			// staticAddressingOption
			// 
			this.staticAddressingOption.Checked = true;
			this.staticAddressingOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider.SetHelpString(this.staticAddressingOption, "This addressing rule is applicable for single-user mailbox. Mailbox content will" +
			        " be delivered to defined SMTP address. ");
			this.staticAddressingOption.Location = new System.Drawing.Point(12, 15);
			this.staticAddressingOption.Name = "staticAddressingOption";
			this.helpProvider.SetShowHelp(this.staticAddressingOption, true);
			this.staticAddressingOption.Size = new System.Drawing.Size(292, 24);
			this.staticAddressingOption.TabIndex = 0;
			this.staticAddressingOption.TabStop = true;
			this.staticAddressingOption.Text = "S&tatic addressing";
			this.staticAddressingOption.CheckedChanged += new System.EventHandler(this.staticAddressingOption_CheckedChanged);
			// 
			// outgoingMailPage
			// 
			this.outgoingMailPage.Controls.Add(this.smtpUseSsl);
			this.outgoingMailPage.Controls.Add(this.outgoingPassword);
			this.outgoingMailPage.Controls.Add(this.label3);
			this.outgoingMailPage.Controls.Add(this.outgoingUserName);
			this.outgoingMailPage.Controls.Add(this.label4);
			this.outgoingMailPage.Controls.Add(this.outgoingAuthenticationOption);
			this.outgoingMailPage.Controls.Add(this.outgoingPort);
			this.outgoingMailPage.Controls.Add(this.label19);
			this.outgoingMailPage.Controls.Add(this.outgoingServer);
			this.outgoingMailPage.Controls.Add(this.label23);
			this.outgoingMailPage.Location = new System.Drawing.Point(4, 22);
			this.outgoingMailPage.Name = "outgoingMailPage";
			this.outgoingMailPage.Size = new System.Drawing.Size(320, 338);
			this.outgoingMailPage.TabIndex = 1;
			this.outgoingMailPage.Text = "Outgoing Mail";
			this.outgoingMailPage.UseVisualStyleBackColor = true;
			// 
			// outgoingPassword
			// 
			this.outgoingPassword.Enabled = false;
			this.helpProvider.SetHelpString(this.outgoingPassword, "Enter POP3 mailbox password here. ");
			this.outgoingPassword.Location = new System.Drawing.Point(97, 182);
			this.outgoingPassword.Name = "outgoingPassword";
			this.outgoingPassword.PasswordChar = '●';
			this.helpProvider.SetShowHelp(this.outgoingPassword, true);
			this.outgoingPassword.Size = new System.Drawing.Size(140, 20);
			this.outgoingPassword.TabIndex = 8;
			this.outgoingPassword.UseSystemPasswordChar = true;
			this.outgoingPassword.TextChanged += new System.EventHandler(this.outgoingPassword_TextChanged);
			this.outgoingPassword.Enter += new System.EventHandler(this.outgoingPassword_Enter);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.helpProvider.SetHelpString(this.label3, "Enter POP3 mailbox password here. ");
			this.label3.Location = new System.Drawing.Point(30, 185);
			this.label3.Name = "label3";
			this.helpProvider.SetShowHelp(this.label3, true);
			this.label3.Size = new System.Drawing.Size(56, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "&Password:";
			// 
			// outgoingUserName
			// 
			this.outgoingUserName.Enabled = false;
			this.helpProvider.SetHelpString(this.outgoingUserName, "Configure security credentials required by POP3 server to access the mailbox. Ent" +
			        "er POP3 mailbox login here. ");
			this.outgoingUserName.Location = new System.Drawing.Point(97, 158);
			this.outgoingUserName.Name = "outgoingUserName";
			this.helpProvider.SetShowHelp(this.outgoingUserName, true);
			this.outgoingUserName.Size = new System.Drawing.Size(140, 20);
			this.outgoingUserName.TabIndex = 6;
			this.outgoingUserName.TextChanged += new System.EventHandler(this.outgoingUserName_TextChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.helpProvider.SetHelpString(this.label4, "Configure security credentials required by POP3 server to access the mailbox. Ent" +
			        "er POP3 mailbox login here. ");
			this.label4.Location = new System.Drawing.Point(30, 161);
			this.label4.Name = "label4";
			this.helpProvider.SetShowHelp(this.label4, true);
			this.label4.Size = new System.Drawing.Size(61, 13);
			this.label4.TabIndex = 5;
			this.label4.Text = "&User name:";
			// 
			// outgoingAuthenticationOption
			// 
			this.outgoingAuthenticationOption.AutoSize = true;
			this.outgoingAuthenticationOption.Location = new System.Drawing.Point(16, 135);
			this.outgoingAuthenticationOption.Name = "outgoingAuthenticationOption";
			this.outgoingAuthenticationOption.Size = new System.Drawing.Size(232, 17);
			this.outgoingAuthenticationOption.TabIndex = 4;
			this.outgoingAuthenticationOption.Text = "Outgoing mail server requires &authentication";
			this.outgoingAuthenticationOption.UseVisualStyleBackColor = true;
			this.outgoingAuthenticationOption.CheckedChanged += new System.EventHandler(this.outgoingAuthenticationOption_CheckedChanged);
			// 
			// outgoingPort
			// 
			this.helpProvider.SetHelpString(this.outgoingPort, "Your outgoing mail server might use custom service port number. You can leave st" +
			        "andard value or enter custom port number if applicable. ");
			this.outgoingPort.Location = new System.Drawing.Point(126, 97);
			this.outgoingPort.Name = "outgoingPort";
			this.helpProvider.SetShowHelp(this.outgoingPort, true);
			this.outgoingPort.Size = new System.Drawing.Size(48, 20);
			this.outgoingPort.TabIndex = 3;
			this.outgoingPort.ValueChanged += new System.EventHandler(this.outgoingPort_ValueChanged);
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.helpProvider.SetHelpString(this.label19, "Your outgoing mail server might use custom service port number. You can leave st" +
			        "andard value or enter custom port number if applicable. ");
			this.label19.Location = new System.Drawing.Point(13, 99);
			this.label19.Name = "label19";
			this.helpProvider.SetShowHelp(this.label19, true);
			this.label19.Size = new System.Drawing.Size(105, 13);
			this.label19.TabIndex = 2;
			this.label19.Text = "&Service port number:";
			// 
			// outgoingServer
			// 
			this.helpProvider.SetHelpString(this.outgoingServer, resources.GetString("outgoingServer.HelpString"));
			this.outgoingServer.Location = new System.Drawing.Point(25, 36);
			this.outgoingServer.Name = "outgoingServer";
			this.helpProvider.SetShowHelp(this.outgoingServer, true);
			this.outgoingServer.Size = new System.Drawing.Size(272, 21);
			this.outgoingServer.TabIndex = 1;
			this.outgoingServer.TextChanged += new System.EventHandler(this.outgoingServer_TextChanged);
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.helpProvider.SetHelpString(this.label23, resources.GetString("label23.HelpString"));
			this.label23.Location = new System.Drawing.Point(13, 20);
			this.label23.Name = "label23";
			this.helpProvider.SetShowHelp(this.label23, true);
			this.label23.Size = new System.Drawing.Size(145, 13);
			this.label23.TabIndex = 0;
			this.label23.Text = "&Outgoing mail server (SMTP):";
			// 
			// applyButton
			// 
			this.applyButton.Enabled = false;
			this.applyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.applyButton.Location = new System.Drawing.Point(252, 380);
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = new System.Drawing.Size(80, 25);
			this.applyButton.TabIndex = 3;
			this.applyButton.Text = "Apply";
			this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.CausesValidation = false;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(168, 380);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 25);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okButton.Location = new System.Drawing.Point(84, 380);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 25);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// pop3UseSsl
			// 
			this.pop3UseSsl.AutoSize = true;
			this.pop3UseSsl.Location = new System.Drawing.Point(18, 168);
			this.pop3UseSsl.Name = "pop3UseSsl";
			this.pop3UseSsl.Size = new System.Drawing.Size(258, 17);
			this.pop3UseSsl.TabIndex = 13;
			this.pop3UseSsl.Text = "Use secure connection with SSL/TLS encryption";
			this.pop3UseSsl.UseVisualStyleBackColor = true;
			this.pop3UseSsl.CheckedChanged += new System.EventHandler(this.pop3UseSsl_CheckedChanged);
			// 
			// smtpUseSsl
			// 
			this.smtpUseSsl.AutoSize = true;
			this.smtpUseSsl.Location = new System.Drawing.Point(16, 74);
			this.smtpUseSsl.Name = "smtpUseSsl";
			this.smtpUseSsl.Size = new System.Drawing.Size(258, 17);
			this.smtpUseSsl.TabIndex = 14;
			this.smtpUseSsl.Text = "Use secure connection with SSL/TLS encryption";
			this.smtpUseSsl.UseVisualStyleBackColor = true;
			this.smtpUseSsl.CheckedChanged += new System.EventHandler(this.smtpUseSsl_CheckedChanged);
			// 
			// MailboxConfigurationDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(340, 414);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.tabs);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.helpProvider.SetHelpKeyword(this, "configuration-mailbox-properties-dialog.html");
			this.helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MailboxConfigurationDialog";
			this.helpProvider.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.Text = "MailboxConfigurationDialog";
			this.Load += new System.EventHandler(this.MailboxConfigurationDialog_Load);
			this.tabs.ResumeLayout(false);
			this.incomingMailPage.ResumeLayout(false);
			this.incomingMailPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.incomingPort)).EndInit();
			this.addressingPage.ResumeLayout(false);
			this.addressingPage.PerformLayout();
			this.outgoingMailPage.ResumeLayout(false);
			this.outgoingMailPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.outgoingPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Setting this always recomputes validity. Apply is enabled only when there are edits and
		/// the form is valid; OK is enabled whenever the form is valid, even without edits.
		/// </summary>
		private bool IsChanged
		{
			get { return isChanged; }
			set 
			{
				isChanged = value;
				bool isValid = IsValid;
				applyButton.Enabled = isChanged && isValid;
				okButton.Enabled = isValid;
			}
		}


		/// <summary>
		/// Runs ValidateDialog with a fresh CancelEventArgs; any failing check sets Cancel. As a
		/// side effect it refreshes every error icon.
		/// </summary>
		private bool IsValid
		{
			get 
			{
				CancelEventArgs e = new CancelEventArgs();
				ValidateDialog(e);
				return e.Cancel == false;
			}
		}


		/// <summary>
		/// Only empty text fails; whitespace-only text passes. A passing field has its icon
		/// cleared.
		/// </summary>
		private void ValidateRequiredField(Control control, CancelEventArgs e)
		{
			if (control.Text.Length == 0)  {
				errorProvider.SetError(control, "This field is required.");
				e.Cancel = true;
				return;
			}
			errorProvider.SetError(control, string.Empty);
		}

		private void ValidateEmailAddress(Control control, CancelEventArgs e)
		{
			if (control.Text.Length == 0)  {
				errorProvider.SetError(control, "This field is required.");
				e.Cancel = true;
				return;
			}
			if (control.Text.IndexOf("@") > -1 && control.Text.IndexOf(".", control.Text.IndexOf("@")) > control.Text.IndexOf("@"))
				errorProvider.SetError(control, string.Empty);
			else  {
				errorProvider.SetError(control, "E-mail address must be valid e-mail address format.\nFor example 'someone@company.com'");
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Runs every check without stopping at the first failure, so all invalid fields get icons
		/// at once. Fields of the inactive addressing mode have their icons cleared. In dynamic
		/// mode the unroutable address goes through ValidateEmailAddress, which rejects empty text.
		/// </summary>
		private void ValidateDialog(CancelEventArgs e)
		{
			ValidateRequiredField(mailboxName, e);
			ValidateRequiredField(incomingServer, e);
			ValidateRequiredField(incomingUserName, e);

			if (staticAddressingOption.Checked)  {
				ValidateEmailAddress(deliveryAddress, e);
				errorProvider.SetError(domainName, string.Empty);
				errorProvider.SetError(unroutableAddress, string.Empty);
			}
			if (dynamicAddressingOption.Checked)  {
				errorProvider.SetError(deliveryAddress, string.Empty);
				ValidateRequiredField(domainName, e);
				ValidateEmailAddress(unroutableAddress, e);
			}

			ValidateRequiredField(outgoingServer, e);
			if (outgoingAuthenticationOption.Checked)
				ValidateRequiredField(outgoingUserName, e);
			else
				errorProvider.SetError(outgoingUserName, string.Empty);
		}

		/// <summary>
		/// Switching radio buttons raises this and the dynamic handler, so each enables only its
		/// own fields.
		/// </summary>
		private void staticAddressingOption_CheckedChanged(object sender, System.EventArgs e)
		{
			if (staticAddressingOption.Checked)
				deliveryAddress.Enabled = true;
			else
				deliveryAddress.Enabled = false;
			IsChanged = true;
		}

		private void dynamicAddressingOption_CheckedChanged(object sender, System.EventArgs e)
		{
			if (dynamicAddressingOption.Checked)  {
				domainName.Enabled = true;
				unroutableAddress.Enabled = true;
			}
			else  {
				domainName.Enabled = false;
				unroutableAddress.Enabled = false;
			}
			IsChanged = true;
		}

		private void userName_TextChanged(object sender, System.EventArgs e)
		{
			// The test button needs a user name; it is disabled by the designer until this fires.
			testMailboxSettings.Enabled = incomingUserName.Text.Length > 0;
			IsChanged = true;
		}

		/// <summary>
		/// The port ranges are widened to 0–65535 before LoadConfiguration assigns Value, because
		/// NumericUpDown throws when Value is outside Minimum and Maximum (default Maximum is 100).
		/// </summary>
		private void MailboxConfigurationDialog_Load(object sender, System.EventArgs e)
		{
			incomingPort.Minimum = 0;
			incomingPort.Maximum = ushort.MaxValue;

			outgoingPort.Minimum = 0;
			outgoingPort.Maximum = ushort.MaxValue;

			tabs.SelectedTab = incomingMailPage;

			// Suggestions are added before LoadConfiguration sets the combo box text.
			incomingServer.Items.AddRange(setup.IncomingServers);

			deliveryAddress.Items.AddRange(setup.DeliveryAddresses);
			domainName.Items.AddRange(setup.DomainNames);
			unroutableAddress.Items.AddRange(setup.DeliveryAddresses);

			outgoingServer.Items.AddRange(setup.OutgoingServers);

			helpProvider.HelpNamespace = Help.HelpFileName;

			LoadConfiguration(mailbox);
		}

		private void mailboxName_TextChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void mailboxDisabledOption_CheckedChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void incomingServer_TextChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void incomingPort_ValueChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		/// <summary>
		/// Marks that the box holds a typed password rather than the placeholder.
		/// </summary>
		private void password_TextChanged(object sender, System.EventArgs e)
		{
			isIncomingPasswordChanged = true;
			IsChanged = true;
		}

		private void deliveryAddress_TextChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void domainName_TextChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void unroutableAddress_TextChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void outgoingServer_TextChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void outgoingPort_ValueChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void applyButton_Click(object sender, System.EventArgs e)
		{
			Apply();
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Saves first, then setting DialogResult closes the modal dialog.
			Apply();
			this.DialogResult = DialogResult.OK;
		}

		private void testMailboxSettings_Click(object sender, System.EventArgs e)
		{
			// Uses the current, unsaved control values; the stored mailbox password is used unless
			// a new one was typed, since the box only holds the placeholder.
			MailboxTester tester = new MailboxTester(incomingServer.Text, (int)incomingPort.Value,
				pop3UseSsl.Checked, incomingUserName.Text, isIncomingPasswordChanged ? incomingPassword.Text : mailbox.Password);
			tester.Execute(this);
		}

		private void doNotClean_CheckedChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void outgoingAuthenticationOption_CheckedChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
			// The credential boxes start disabled in the designer and follow this checkbox.
			outgoingUserName.Enabled = outgoingAuthenticationOption.Checked;
			outgoingPassword.Enabled = outgoingAuthenticationOption.Checked;
		}

		private void outgoingPassword_TextChanged(object sender, System.EventArgs e)
		{
			isOutgoingPasswordChanged = true;
			IsChanged = true;
		}

		private void incomingPassword_Enter(object sender, System.EventArgs e)
		{
			// On first focus the placeholder is cleared so the user types a fresh password. The
			// clear fires password_TextChanged, which sets the flag, so it is reset right after;
			// leaving the box empty then keeps the stored password on Apply.
			if (this.ActiveControl == incomingPassword && ! isIncomingPasswordChanged)  {
				incomingPassword.Text = string.Empty;
				isIncomingPasswordChanged = false;
			}
		}

		private void outgoingPassword_Enter(object sender, System.EventArgs e)
		{
			// Same placeholder clearing as for the incoming password, keeping outgoingPasswordText
			// unless something is typed.
			if (this.ActiveControl == outgoingPassword && ! isOutgoingPasswordChanged)  {
				outgoingPassword.Text = string.Empty;
				isOutgoingPasswordChanged = false;
			}
		}

		private void outgoingUserName_TextChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
		}

		private void pop3UseSsl_CheckedChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
			// The port swaps only when it equals the other protocol default, so a custom port
			// survives toggling SSL. The swap raises incomingPort_ValueChanged.
			if (pop3UseSsl.Checked)  {
				if (incomingPort.Value == Pop3Protocol.DefaultPort)
					incomingPort.Value = Pop3Protocol.DefaultSecurePort;
			}
			else  {
				if (incomingPort.Value == Pop3Protocol.DefaultSecurePort)
					incomingPort.Value = Pop3Protocol.DefaultPort;
			}
		}

		private void smtpUseSsl_CheckedChanged(object sender, System.EventArgs e)
		{
			IsChanged = true;
			// Same rule as for POP3, using the SMTP default and secure ports.
			if (smtpUseSsl.Checked)  {
				if (outgoingPort.Value == SmtpProtocol.DefaultPort)
					outgoingPort.Value = SmtpProtocol.DefaultSecurePort;
			}
			else  {
				if (outgoingPort.Value == SmtpProtocol.DefaultSecurePort)
					outgoingPort.Value = SmtpProtocol.DefaultPort;
			}

		}
	}
}
