/*
 * A modal Windows Forms dialog for one mail transfer host. It edits the host's settings through a
 * Setup object, starts and stops its Windows service through HostController, lists the service's
 * Application event log entries, and shows, installs or removes the product license. Load copies
 * the Setup values into the controls and clears IsChanged. After that, edits set IsChanged, which
 * enables Apply, and Apply writes the values back, saves them and restarts the service when it
 * can. Changing tabs calls UpdateTabs, which refreshes only the visible page and runs the 500 ms
 * status timer only while the Service page is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Text;

using UtilityLibrary.Wizards;

namespace Alvono.Obretix.AdministrationApplication
{
	/// <summary>
	/// Summary description for HostConfigurationDialog.
	/// </summary>
	public class HostConfigurationDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl pages;
		private System.Windows.Forms.TabPage serviceTab;
		private System.Windows.Forms.TabPage licenseTab;
		private System.Windows.Forms.TabPage troubleshootingTab;
		private System.Windows.Forms.Label label1;
		private InformingNumericUpDown transferInterval;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.TabPage logTab;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.LinkLabel supportEmailLink;
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.CheckBox disableServiceMonitoringCheckbox;
		private System.Windows.Forms.CheckBox disableConcurrentConnectionsCheckbox;
		private System.Windows.Forms.Button restartButton;
		private System.Windows.Forms.Button stopButton;
		private System.Windows.Forms.Button startButton;
		private System.Windows.Forms.Timer serviceStatusUpdateTimer;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ListView eventList;
		private System.Windows.Forms.TextBox eventDetails;
		private System.Windows.Forms.ColumnHeader timeHeader;
		private System.Windows.Forms.ColumnHeader eventHeader;
		private System.Windows.Forms.ImageList smallIcons;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox userName;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox productName;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox quantity;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox licenseCode;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox licenseValid;
		private System.Windows.Forms.CheckBox skipInformationEventsCheckbox;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox supportValid;
		private System.Windows.Forms.Button removeLicenseButton;
		private System.Windows.Forms.Button viewAgreementButton;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button refreshButton;
		private System.Windows.Forms.Button copyButton;
		private System.Windows.Forms.Button enterLicenseButton;
		private System.Windows.Forms.HelpProvider helpProvider;
		private LineFrame lineFrame1;
		private System.Windows.Forms.Label label8;
		private InformingNumericUpDown sessionTimeout;
    private System.Windows.Forms.Label timeoutMinutesLabel;
    private System.Windows.Forms.Label transferMinutesLabel;
		private System.ComponentModel.IContainer components;

    /// <summary>
    /// Backing field for IsChanged; assign through the property so the Apply button stays in step
    /// with it.
    /// </summary>
    bool isChanged;

    /// <summary>
    /// Identifies the host for every HostController, ProductLicense and LicenseWizard created here,
    /// while setup supplies the display name, the event log machine name and the stored settings.
    /// </summary>
    HostName hostName;
    Setup setup;
    
    /// <summary>
    /// Image indexes into smallIcons; the numbers must match the order of the three images stored
    /// in the ImageList stream.
    /// </summary>
    public class Icons
    {
      public const int Information = 0, Warning = 1, Error = 2;

      private Icons() {}
    }

    /// <summary>
    /// Fields are assigned before the form is shown, so Load can read setup.
    /// </summary>
    public HostConfigurationDialog(HostName hostName, Setup setup)
    {
      InitializeComponent();

      this.hostName = hostName;
      this.setup = setup;      
    }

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HostConfigurationDialog));
      this.pages = new System.Windows.Forms.TabControl();
      this.serviceTab = new System.Windows.Forms.TabPage();
      this.timeoutMinutesLabel = new System.Windows.Forms.Label();
      this.sessionTimeout = new InformingNumericUpDown();
      this.label8 = new System.Windows.Forms.Label();
      this.lineFrame1 = new UtilityLibrary.Wizards.LineFrame();
      this.transferMinutesLabel = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.transferInterval = new InformingNumericUpDown();
      this.statusLabel = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.restartButton = new System.Windows.Forms.Button();
      this.stopButton = new System.Windows.Forms.Button();
      this.startButton = new System.Windows.Forms.Button();
      this.logTab = new System.Windows.Forms.TabPage();
      this.skipInformationEventsCheckbox = new System.Windows.Forms.CheckBox();
      this.refreshButton = new System.Windows.Forms.Button();
      this.copyButton = new System.Windows.Forms.Button();
      this.label6 = new System.Windows.Forms.Label();
      this.eventDetails = new System.Windows.Forms.TextBox();
      this.eventList = new System.Windows.Forms.ListView();
      this.timeHeader = new System.Windows.Forms.ColumnHeader();
      this.eventHeader = new System.Windows.Forms.ColumnHeader();
      this.smallIcons = new System.Windows.Forms.ImageList(this.components);
      this.label5 = new System.Windows.Forms.Label();
      this.licenseTab = new System.Windows.Forms.TabPage();
      this.viewAgreementButton = new System.Windows.Forms.Button();
      this.removeLicenseButton = new System.Windows.Forms.Button();
      this.enterLicenseButton = new System.Windows.Forms.Button();
      this.supportValid = new System.Windows.Forms.TextBox();
      this.label13 = new System.Windows.Forms.Label();
      this.licenseValid = new System.Windows.Forms.TextBox();
      this.label12 = new System.Windows.Forms.Label();
      this.licenseCode = new System.Windows.Forms.TextBox();
      this.label11 = new System.Windows.Forms.Label();
      this.quantity = new System.Windows.Forms.TextBox();
      this.label10 = new System.Windows.Forms.Label();
      this.productName = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.userName = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.troubleshootingTab = new System.Windows.Forms.TabPage();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label14 = new System.Windows.Forms.Label();
      this.supportEmailLink = new System.Windows.Forms.LinkLabel();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.disableServiceMonitoringCheckbox = new System.Windows.Forms.CheckBox();
      this.disableConcurrentConnectionsCheckbox = new System.Windows.Forms.CheckBox();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.serviceStatusUpdateTimer = new System.Windows.Forms.Timer(this.components);
      this.applyButton = new System.Windows.Forms.Button();
      this.helpProvider = new System.Windows.Forms.HelpProvider();
      this.pages.SuspendLayout();
      this.serviceTab.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sessionTimeout)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.transferInterval)).BeginInit();
      this.logTab.SuspendLayout();
      this.licenseTab.SuspendLayout();
      this.troubleshootingTab.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // pages
      // 
      this.pages.Controls.Add(this.serviceTab);
      this.pages.Controls.Add(this.logTab);
      this.pages.Controls.Add(this.licenseTab);
      this.pages.Controls.Add(this.troubleshootingTab);
      this.pages.Location = new System.Drawing.Point(8, 8);
      this.pages.Name = "pages";
      this.pages.SelectedIndex = 0;
      this.pages.Size = new System.Drawing.Size(328, 364);
      this.pages.TabIndex = 0;
      this.pages.SelectedIndexChanged += new System.EventHandler(this.pages_SelectedIndexChanged);
      // 
      // serviceTab
      // 
      this.serviceTab.Controls.Add(this.timeoutMinutesLabel);
      this.serviceTab.Controls.Add(this.sessionTimeout);
      this.serviceTab.Controls.Add(this.label8);
      this.serviceTab.Controls.Add(this.lineFrame1);
      this.serviceTab.Controls.Add(this.transferMinutesLabel);
      this.serviceTab.Controls.Add(this.label1);
      this.serviceTab.Controls.Add(this.transferInterval);
      this.serviceTab.Controls.Add(this.statusLabel);
      this.serviceTab.Controls.Add(this.label2);
      this.serviceTab.Controls.Add(this.restartButton);
      this.serviceTab.Controls.Add(this.stopButton);
      this.serviceTab.Controls.Add(this.startButton);
      this.helpProvider.SetHelpString(this.serviceTab, "");
      this.serviceTab.Location = new System.Drawing.Point(4, 22);
      this.serviceTab.Name = "serviceTab";
      this.helpProvider.SetShowHelp(this.serviceTab, false);
      this.serviceTab.Size = new System.Drawing.Size(320, 338);
      this.serviceTab.TabIndex = 0;
      this.serviceTab.Text = "Service";
      this.serviceTab.UseVisualStyleBackColor = true;
      // 
      // timeoutMinutesLabel
      // 
      this.timeoutMinutesLabel.AutoSize = true;
      this.helpProvider.SetHelpString(this.timeoutMinutesLabel, "This value configures lenght of session timeout (in minutes).");
      this.timeoutMinutesLabel.Location = new System.Drawing.Point(160, 48);
      this.timeoutMinutesLabel.Name = "timeoutMinutesLabel";
      this.helpProvider.SetShowHelp(this.timeoutMinutesLabel, true);
      this.timeoutMinutesLabel.Size = new System.Drawing.Size(43, 13);
      this.timeoutMinutesLabel.TabIndex = 11;
      this.timeoutMinutesLabel.Text = "minutes";
      // 
      // sessionTimeout
      // 
      this.helpProvider.SetHelpString(this.sessionTimeout, "This value configures lenght of session timeout (in minutes).");
      this.sessionTimeout.Location = new System.Drawing.Point(120, 48);
      this.sessionTimeout.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
      this.sessionTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.sessionTimeout.Name = "sessionTimeout";
      this.helpProvider.SetShowHelp(this.sessionTimeout, true);
      this.sessionTimeout.Size = new System.Drawing.Size(40, 20);
      this.sessionTimeout.TabIndex = 2;
      this.sessionTimeout.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.sessionTimeout.TextBoxTextChanged += new System.EventHandler(this.sessionTimeout_TextBoxTextChanged);
      this.sessionTimeout.ValueChanged += new System.EventHandler(this.sessionTimeout_ValueChanged);
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.helpProvider.SetHelpString(this.label8, "This value configures lenght of session timeout (in minutes).");
      this.label8.Location = new System.Drawing.Point(12, 48);
      this.label8.Name = "label8";
      this.helpProvider.SetShowHelp(this.label8, true);
      this.label8.Size = new System.Drawing.Size(84, 13);
      this.label8.TabIndex = 9;
      this.label8.Text = "S&ession timeout:";
      // 
      // lineFrame1
      // 
      this.lineFrame1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
      this.lineFrame1.Location = new System.Drawing.Point(8, 80);
      this.lineFrame1.Name = "lineFrame1";
      this.lineFrame1.Size = new System.Drawing.Size(296, 4);
      this.lineFrame1.TabIndex = 3;
      this.lineFrame1.TabStop = false;
      this.lineFrame1.Text = "lineFrame1";
      // 
      // transferMinutesLabel
      // 
      this.transferMinutesLabel.AutoSize = true;
      this.helpProvider.SetHelpString(this.transferMinutesLabel, "This value configures lenght of wait time interval (in minutes) between every mai" +
              "l transfer session.");
      this.transferMinutesLabel.Location = new System.Drawing.Point(160, 20);
      this.transferMinutesLabel.Name = "transferMinutesLabel";
      this.helpProvider.SetShowHelp(this.transferMinutesLabel, true);
      this.transferMinutesLabel.Size = new System.Drawing.Size(43, 13);
      this.transferMinutesLabel.TabIndex = 2;
      this.transferMinutesLabel.Text = "minutes";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.helpProvider.SetHelpString(this.label1, "This value configures lenght of wait time interval (in minutes) between every mai" +
              "l transfer session.");
      this.label1.Location = new System.Drawing.Point(12, 20);
      this.label1.Name = "label1";
      this.helpProvider.SetShowHelp(this.label1, true);
      this.label1.Size = new System.Drawing.Size(99, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "&Transfer mail every:";
      // 
      // transferInterval
      // 
      this.helpProvider.SetHelpString(this.transferInterval, "This value configures lenght of wait time interval (in minutes) between every mai" +
              "l transfer session.");
      this.transferInterval.Location = new System.Drawing.Point(120, 20);
      this.transferInterval.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
      this.transferInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.transferInterval.Name = "transferInterval";
      this.helpProvider.SetShowHelp(this.transferInterval, true);
      this.transferInterval.Size = new System.Drawing.Size(40, 20);
      this.transferInterval.TabIndex = 1;
      this.transferInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.transferInterval.TextBoxTextChanged += new System.EventHandler(this.transferInterval_TextBoxTextChanged);
      this.transferInterval.ValueChanged += new System.EventHandler(this.transferInterval_ValueChanged);
      this.transferInterval.TextChanged += new System.EventHandler(this.transferInterval_ValueChanged);
      // 
      // statusLabel
      // 
      this.helpProvider.SetHelpString(this.statusLabel, "Describes current system service status.");
      this.statusLabel.Location = new System.Drawing.Point(56, 96);
      this.statusLabel.Name = "statusLabel";
      this.helpProvider.SetShowHelp(this.statusLabel, true);
      this.statusLabel.Size = new System.Drawing.Size(240, 24);
      this.statusLabel.TabIndex = 5;
      this.statusLabel.Text = "Not installed";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.helpProvider.SetHelpString(this.label2, "Describes current system service status.");
      this.label2.Location = new System.Drawing.Point(12, 96);
      this.label2.Name = "label2";
      this.helpProvider.SetShowHelp(this.label2, true);
      this.label2.Size = new System.Drawing.Size(40, 13);
      this.label2.TabIndex = 4;
      this.label2.Text = "Status:";
      // 
      // restartButton
      // 
      this.restartButton.Enabled = false;
      this.restartButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.restartButton, "This buttons allows you to restart Pelnolio POP3 Connector system service at mail" +
              " transfer host. ");
      this.restartButton.Location = new System.Drawing.Point(12, 128);
      this.restartButton.Name = "restartButton";
      this.helpProvider.SetShowHelp(this.restartButton, true);
      this.restartButton.Size = new System.Drawing.Size(80, 25);
      this.restartButton.TabIndex = 6;
      this.restartButton.Text = "&Restart";
      this.restartButton.Click += new System.EventHandler(this.restartButton_Click);
      // 
      // stopButton
      // 
      this.stopButton.Enabled = false;
      this.stopButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.stopButton, "This buttons allows you to stop Pelnolio POP3 Connector system service at mail tr" +
              "ansfer host. ");
      this.stopButton.Location = new System.Drawing.Point(12, 192);
      this.stopButton.Name = "stopButton";
      this.helpProvider.SetShowHelp(this.stopButton, true);
      this.stopButton.Size = new System.Drawing.Size(80, 25);
      this.stopButton.TabIndex = 8;
      this.stopButton.Text = "Sto&p";
      this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
      // 
      // startButton
      // 
      this.startButton.Enabled = false;
      this.startButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.startButton, "This buttons allows you to start Pelnolio POP3 Connector system service at mail t" +
              "ransfer host. ");
      this.startButton.Location = new System.Drawing.Point(12, 160);
      this.startButton.Name = "startButton";
      this.helpProvider.SetShowHelp(this.startButton, true);
      this.startButton.Size = new System.Drawing.Size(80, 25);
      this.startButton.TabIndex = 7;
      this.startButton.Text = "&Start";
      this.startButton.Click += new System.EventHandler(this.startButton_Click);
      // 
      // logTab
      // 
      this.logTab.Controls.Add(this.skipInformationEventsCheckbox);
      this.logTab.Controls.Add(this.refreshButton);
      this.logTab.Controls.Add(this.copyButton);
      this.logTab.Controls.Add(this.label6);
      this.logTab.Controls.Add(this.eventDetails);
      this.logTab.Controls.Add(this.eventList);
      this.logTab.Controls.Add(this.label5);
      this.logTab.Location = new System.Drawing.Point(4, 22);
      this.logTab.Name = "logTab";
      this.logTab.Size = new System.Drawing.Size(320, 338);
      this.logTab.TabIndex = 3;
      this.logTab.Text = "Log";
      this.logTab.UseVisualStyleBackColor = true;
      // 
      // skipInformationEventsCheckbox
      // 
      this.skipInformationEventsCheckbox.AutoSize = true;
      this.helpProvider.SetHelpString(this.skipInformationEventsCheckbox, "When selected Pelnolio POP3 Connector will not report detailed information event" +
              "s to system\'s Application event log. ");
      this.skipInformationEventsCheckbox.Location = new System.Drawing.Point(12, 272);
      this.skipInformationEventsCheckbox.Name = "skipInformationEventsCheckbox";
      this.helpProvider.SetShowHelp(this.skipInformationEventsCheckbox, true);
      this.skipInformationEventsCheckbox.Size = new System.Drawing.Size(204, 17);
      this.skipInformationEventsCheckbox.TabIndex = 4;
      this.skipInformationEventsCheckbox.Text = "Do not log detailed &information events";
      this.skipInformationEventsCheckbox.UseVisualStyleBackColor = true;
      this.skipInformationEventsCheckbox.Click += new System.EventHandler(this.skipInformationEventsCheckbox_Click);
      // 
      // refreshButton
      // 
      this.refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.refreshButton, "Refreshes Service events list. ");
      this.refreshButton.Location = new System.Drawing.Point(96, 296);
      this.refreshButton.Name = "refreshButton";
      this.helpProvider.SetShowHelp(this.refreshButton, true);
      this.refreshButton.Size = new System.Drawing.Size(80, 25);
      this.refreshButton.TabIndex = 6;
      this.refreshButton.Text = "&Refresh";
      this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
      // 
      // copyButton
      // 
      this.copyButton.Enabled = false;
      this.copyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.copyButton, "Copies text from Event details field to Clipboard. ");
      this.copyButton.Location = new System.Drawing.Point(12, 296);
      this.copyButton.Name = "copyButton";
      this.helpProvider.SetShowHelp(this.copyButton, true);
      this.copyButton.Size = new System.Drawing.Size(80, 25);
      this.copyButton.TabIndex = 5;
      this.copyButton.Text = "&Copy";
      this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.helpProvider.SetHelpString(this.label6, "Detailed description of event selected in Service events list. ");
      this.label6.Location = new System.Drawing.Point(12, 158);
      this.label6.Name = "label6";
      this.helpProvider.SetShowHelp(this.label6, true);
      this.label6.Size = new System.Drawing.Size(71, 13);
      this.label6.TabIndex = 2;
      this.label6.Text = "Event &details:";
      // 
      // eventDetails
      // 
      this.helpProvider.SetHelpString(this.eventDetails, "Detailed description of event selected in Service events list. ");
      this.eventDetails.Location = new System.Drawing.Point(12, 176);
      this.eventDetails.Multiline = true;
      this.eventDetails.Name = "eventDetails";
      this.eventDetails.ReadOnly = true;
      this.eventDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.helpProvider.SetShowHelp(this.eventDetails, true);
      this.eventDetails.Size = new System.Drawing.Size(292, 88);
      this.eventDetails.TabIndex = 3;
      // 
      // eventList
      // 
      this.eventList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.timeHeader,
            this.eventHeader});
      this.eventList.FullRowSelect = true;
      this.eventList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.helpProvider.SetHelpString(this.eventList, "List of events reported by Pelnolio POP3 Connector service to system\'s Application " +
              "event log. ");
      this.eventList.Location = new System.Drawing.Point(12, 36);
      this.eventList.Name = "eventList";
      this.helpProvider.SetShowHelp(this.eventList, true);
      this.eventList.Size = new System.Drawing.Size(292, 112);
      this.eventList.SmallImageList = this.smallIcons;
      this.eventList.TabIndex = 1;
      this.eventList.UseCompatibleStateImageBehavior = false;
      this.eventList.View = System.Windows.Forms.View.Details;
      this.eventList.SelectedIndexChanged += new System.EventHandler(this.eventList_SelectedIndexChanged);
      // 
      // timeHeader
      // 
      this.timeHeader.Text = "Time";
      this.timeHeader.Width = 80;
      // 
      // eventHeader
      // 
      this.eventHeader.Text = "Event";
      this.eventHeader.Width = 240;
      // 
      // smallIcons
      // 
      this.smallIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallIcons.ImageStream")));
      this.smallIcons.TransparentColor = System.Drawing.Color.Transparent;
      this.smallIcons.Images.SetKeyName(0, "");
      this.smallIcons.Images.SetKeyName(1, "");
      this.smallIcons.Images.SetKeyName(2, "");
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.helpProvider.SetHelpString(this.label5, "List of events reported by Pelnolio POP3 Connector service to system\'s Application " +
              "event log. ");
      this.label5.Location = new System.Drawing.Point(12, 18);
      this.label5.Name = "label5";
      this.helpProvider.SetShowHelp(this.label5, true);
      this.label5.Size = new System.Drawing.Size(81, 13);
      this.label5.TabIndex = 0;
      this.label5.Text = "Service &events:";
      // 
      // licenseTab
      // 
      this.licenseTab.Controls.Add(this.viewAgreementButton);
      this.licenseTab.Controls.Add(this.removeLicenseButton);
      this.licenseTab.Controls.Add(this.enterLicenseButton);
      this.licenseTab.Controls.Add(this.supportValid);
      this.licenseTab.Controls.Add(this.label13);
      this.licenseTab.Controls.Add(this.licenseValid);
      this.licenseTab.Controls.Add(this.label12);
      this.licenseTab.Controls.Add(this.licenseCode);
      this.licenseTab.Controls.Add(this.label11);
      this.licenseTab.Controls.Add(this.quantity);
      this.licenseTab.Controls.Add(this.label10);
      this.licenseTab.Controls.Add(this.productName);
      this.licenseTab.Controls.Add(this.label9);
      this.licenseTab.Controls.Add(this.userName);
      this.licenseTab.Controls.Add(this.label7);
      this.licenseTab.Location = new System.Drawing.Point(4, 22);
      this.licenseTab.Name = "licenseTab";
      this.licenseTab.Size = new System.Drawing.Size(320, 338);
      this.licenseTab.TabIndex = 1;
      this.licenseTab.Text = "License";
      this.licenseTab.UseVisualStyleBackColor = true;
      // 
      // viewAgreementButton
      // 
      this.viewAgreementButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.viewAgreementButton, "This button opens software license agreement text.");
      this.viewAgreementButton.Location = new System.Drawing.Point(216, 304);
      this.viewAgreementButton.Name = "viewAgreementButton";
      this.helpProvider.SetShowHelp(this.viewAgreementButton, true);
      this.viewAgreementButton.Size = new System.Drawing.Size(88, 25);
      this.viewAgreementButton.TabIndex = 16;
      this.viewAgreementButton.Text = "&View Agreement";
      this.viewAgreementButton.UseVisualStyleBackColor = false;
      this.viewAgreementButton.Click += new System.EventHandler(this.viewAgreementButton_Click);
      // 
      // removeLicenseButton
      // 
      this.removeLicenseButton.Enabled = false;
      this.removeLicenseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.removeLicenseButton, "This button allows you to remove unused license key from mail transfer host ");
      this.removeLicenseButton.Location = new System.Drawing.Point(92, 304);
      this.removeLicenseButton.Name = "removeLicenseButton";
      this.helpProvider.SetShowHelp(this.removeLicenseButton, true);
      this.removeLicenseButton.Size = new System.Drawing.Size(80, 25);
      this.removeLicenseButton.TabIndex = 15;
      this.removeLicenseButton.Text = "&Remove Key";
      this.removeLicenseButton.UseVisualStyleBackColor = false;
      this.removeLicenseButton.Click += new System.EventHandler(this.removeLicenseButton_Click);
      // 
      // enterLicenseButton
      // 
      this.enterLicenseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.helpProvider.SetHelpString(this.enterLicenseButton, "This button allows you to install valid license key provided by Quavatix.");
      this.enterLicenseButton.Location = new System.Drawing.Point(8, 304);
      this.enterLicenseButton.Name = "enterLicenseButton";
      this.helpProvider.SetShowHelp(this.enterLicenseButton, true);
      this.enterLicenseButton.Size = new System.Drawing.Size(80, 25);
      this.enterLicenseButton.TabIndex = 14;
      this.enterLicenseButton.Text = "&Enter Key...";
      this.enterLicenseButton.UseVisualStyleBackColor = false;
      this.enterLicenseButton.Click += new System.EventHandler(this.enterLicenseButton_Click);
      // 
      // supportValid
      // 
      this.supportValid.Location = new System.Drawing.Point(100, 228);
      this.supportValid.Name = "supportValid";
      this.supportValid.ReadOnly = true;
      this.supportValid.Size = new System.Drawing.Size(204, 20);
      this.supportValid.TabIndex = 13;
      // 
      // label13
      // 
      this.label13.AutoSize = true;
      this.label13.Location = new System.Drawing.Point(12, 228);
      this.label13.Name = "label13";
      this.label13.Size = new System.Drawing.Size(78, 13);
      this.label13.TabIndex = 12;
      this.label13.Text = "Support status:";
      // 
      // licenseValid
      // 
      this.licenseValid.Location = new System.Drawing.Point(100, 204);
      this.licenseValid.Name = "licenseValid";
      this.licenseValid.ReadOnly = true;
      this.licenseValid.Size = new System.Drawing.Size(204, 20);
      this.licenseValid.TabIndex = 11;
      // 
      // label12
      // 
      this.label12.AutoSize = true;
      this.label12.Location = new System.Drawing.Point(12, 204);
      this.label12.Name = "label12";
      this.label12.Size = new System.Drawing.Size(78, 13);
      this.label12.TabIndex = 10;
      this.label12.Text = "License status:";
      // 
      // licenseCode
      // 
      this.licenseCode.Location = new System.Drawing.Point(12, 172);
      this.licenseCode.Name = "licenseCode";
      this.licenseCode.ReadOnly = true;
      this.licenseCode.Size = new System.Drawing.Size(292, 20);
      this.licenseCode.TabIndex = 9;
      // 
      // label11
      // 
      this.label11.AutoSize = true;
      this.label11.Location = new System.Drawing.Point(12, 156);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(74, 13);
      this.label11.TabIndex = 8;
      this.label11.Text = "License code:";
      // 
      // quantity
      // 
      this.quantity.Location = new System.Drawing.Point(256, 116);
      this.quantity.Name = "quantity";
      this.quantity.ReadOnly = true;
      this.quantity.Size = new System.Drawing.Size(48, 20);
      this.quantity.TabIndex = 7;
      this.quantity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(228, 116);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(26, 13);
      this.label10.TabIndex = 6;
      this.label10.Text = "Qty:";
      // 
      // productName
      // 
      this.productName.Location = new System.Drawing.Point(12, 116);
      this.productName.Name = "productName";
      this.productName.ReadOnly = true;
      this.productName.Size = new System.Drawing.Size(192, 20);
      this.productName.TabIndex = 5;
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(12, 100);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(209, 13);
      this.label9.TabIndex = 4;
      this.label9.Text = "The license is valid for following product(s):";
      // 
      // userName
      // 
      this.userName.Location = new System.Drawing.Point(12, 64);
      this.userName.Name = "userName";
      this.userName.ReadOnly = true;
      this.userName.Size = new System.Drawing.Size(292, 20);
      this.userName.TabIndex = 3;
      // 
      // label7
      // 
      this.label7.Location = new System.Drawing.Point(12, 20);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(288, 40);
      this.label7.TabIndex = 0;
      this.label7.Text = "This computer program is protected by copyrights law and is licensed according to" +
          " End User License Agreement issued for:";
      // 
      // troubleshootingTab
      // 
      this.troubleshootingTab.Controls.Add(this.panel1);
      this.troubleshootingTab.Controls.Add(this.label4);
      this.troubleshootingTab.Controls.Add(this.label3);
      this.troubleshootingTab.Controls.Add(this.disableServiceMonitoringCheckbox);
      this.troubleshootingTab.Controls.Add(this.disableConcurrentConnectionsCheckbox);
      this.troubleshootingTab.Location = new System.Drawing.Point(4, 22);
      this.troubleshootingTab.Name = "troubleshootingTab";
      this.troubleshootingTab.Size = new System.Drawing.Size(320, 338);
      this.troubleshootingTab.TabIndex = 2;
      this.troubleshootingTab.Text = "Troubleshooting";
      this.troubleshootingTab.UseVisualStyleBackColor = true;
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.SystemColors.Info;
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panel1.Controls.Add(this.label14);
      this.panel1.Controls.Add(this.supportEmailLink);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel1.Location = new System.Drawing.Point(0, 298);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(320, 40);
      this.panel1.TabIndex = 4;
      // 
      // label14
      // 
      this.label14.AutoSize = true;
      this.label14.Location = new System.Drawing.Point(8, 12);
      this.label14.Name = "label14";
      this.label14.Size = new System.Drawing.Size(136, 13);
      this.label14.TabIndex = 0;
      this.label14.Text = "Technical Support contact:";
      // 
      // supportEmailLink
      // 
      this.supportEmailLink.AutoSize = true;
      this.supportEmailLink.Location = new System.Drawing.Point(148, 12);
      this.supportEmailLink.Name = "supportEmailLink";
      this.supportEmailLink.Size = new System.Drawing.Size(117, 13);
      this.supportEmailLink.TabIndex = 1;
      this.supportEmailLink.TabStop = true;
      this.supportEmailLink.Text = "support@alvono.example";
      this.supportEmailLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.supportEmailLink_LinkClicked);
      // 
      // label4
      // 
      this.label4.Location = new System.Drawing.Point(28, 128);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(276, 104);
      this.label4.TabIndex = 3;
      this.label4.Text = resources.GetString("label4.Text");
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(28, 38);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(276, 52);
      this.label3.TabIndex = 1;
      this.label3.Text = resources.GetString("label3.Text");
      // 
      // disableServiceMonitoringCheckbox
      // 
      this.disableServiceMonitoringCheckbox.AutoSize = true;
      this.disableServiceMonitoringCheckbox.Location = new System.Drawing.Point(12, 20);
      this.disableServiceMonitoringCheckbox.Name = "disableServiceMonitoringCheckbox";
      this.disableServiceMonitoringCheckbox.Size = new System.Drawing.Size(149, 17);
      this.disableServiceMonitoringCheckbox.TabIndex = 0;
      this.disableServiceMonitoringCheckbox.Text = "Disable service &monitoring";
      this.disableServiceMonitoringCheckbox.UseVisualStyleBackColor = false;
      this.disableServiceMonitoringCheckbox.CheckedChanged += new System.EventHandler(this.disableServiceMonitoringCheckbox_CheckedChanged);
      // 
      // disableConcurrentConnectionsCheckbox
      // 
      this.disableConcurrentConnectionsCheckbox.AutoSize = true;
      this.disableConcurrentConnectionsCheckbox.Location = new System.Drawing.Point(12, 108);
      this.disableConcurrentConnectionsCheckbox.Name = "disableConcurrentConnectionsCheckbox";
      this.disableConcurrentConnectionsCheckbox.Size = new System.Drawing.Size(207, 17);
      this.disableConcurrentConnectionsCheckbox.TabIndex = 2;
      this.disableConcurrentConnectionsCheckbox.Text = "Disable concurrent POP3 &connections";
      this.disableConcurrentConnectionsCheckbox.UseVisualStyleBackColor = false;
      this.disableConcurrentConnectionsCheckbox.CheckedChanged += new System.EventHandler(this.disableConcurrentConnectionsCheckbox_CheckedChanged);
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
      // cancelButton
      // 
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cancelButton.Location = new System.Drawing.Point(168, 380);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(80, 25);
      this.cancelButton.TabIndex = 2;
      this.cancelButton.Text = "Cancel";
      // 
      // serviceStatusUpdateTimer
      // 
      this.serviceStatusUpdateTimer.Interval = 500;
      this.serviceStatusUpdateTimer.Tick += new System.EventHandler(this.serviceStatusUpdateTimer_Tick);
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
      // HostConfigurationDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(342, 416);
      this.Controls.Add(this.applyButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.pages);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.helpProvider.SetHelpKeyword(this, "configuration-host-properties-dialog.html");
      this.helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "HostConfigurationDialog";
      this.helpProvider.SetShowHelp(this, true);
      this.ShowInTaskbar = false;
      this.Text = "HostConfigurationDialog";
      this.Load += new System.EventHandler(this.HostConfigurationDialog_Load);
      this.pages.ResumeLayout(false);
      this.serviceTab.ResumeLayout(false);
      this.serviceTab.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sessionTimeout)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.transferInterval)).EndInit();
      this.logTab.ResumeLayout(false);
      this.logTab.PerformLayout();
      this.licenseTab.ResumeLayout(false);
      this.licenseTab.PerformLayout();
      this.troubleshootingTab.ResumeLayout(false);
      this.troubleshootingTab.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);

		}
		#endregion

    /// <summary>
    /// Load runs after the constructor and fills the controls from setup. Both interval values must
    /// lie within the controls' 1 to 60 minute range, because NumericUpDown rejects any other Value
    /// with an exception.
    /// </summary>
    private void HostConfigurationDialog_Load(object sender, System.EventArgs e)
    {
      Text = string.Format("Mail Transfer Host: {0}", setup.DisplayHostName);

      transferInterval.Value = (decimal) setup.SchedulerInterval.TotalMinutes;
      sessionTimeout.Value = (decimal) setup.SessionTimeout.TotalMinutes;
      skipInformationEventsCheckbox.Checked = !setup.VerboseLog;
      disableConcurrentConnectionsCheckbox.Checked = setup.DisableConcurrentConnections;
      disableServiceMonitoringCheckbox.Checked = setup.DisableReporting;
      
      helpProvider.HelpNamespace = Help.HelpFileName;

      // Setting Value and Checked above fires the change handlers, which set IsChanged to true; it
      // is reset here so a freshly opened dialog shows Apply disabled.
      IsChanged = false;

      pages.SelectedTab = serviceTab;

      // Called directly because selecting a tab that is already selected raises no
      // SelectedIndexChanged.
      UpdateTabs();
    }

    /// <summary>
    /// The cases follow the order the tabs were added: 0 Service, 1 Log, 2 License. Troubleshooting
    /// (3) needs no refresh. The timer is switched off first, so it stays off on every page except
    /// Service.
    /// </summary>
    private void UpdateTabs()
    {
      serviceStatusUpdateTimer.Enabled = false;
      
      switch (pages.SelectedIndex)
      {
        case 0:
          UpdateServiceStatus();
          serviceStatusUpdateTimer.Enabled = true;
          break;
        case 1:
          UpdateLogView();
          break;
        case 2:
          UpdateLicenseDetails();
          break;
      }
    }

    private void UpdateButtons()
    {
      applyButton.Enabled = isChanged;
    }

    /// <summary>
    /// Builds a new HostController per call and maps its status to a label text. Any exception
    /// while reading status is shown as the label text instead.
    /// </summary>
    private void UpdateServiceStatus()
    {
      lock (this)
      {
        HostController controller = new HostController(hostName);

        try
        { 
          switch (controller.Status)
          {
            case ServiceControllerStatus.ContinuePending:
              statusLabel.Text = "Continue is pending";
              break;
            case ServiceControllerStatus.Paused:
              statusLabel.Text = "Paused";
              break;
            case ServiceControllerStatus.PausePending:
              statusLabel.Text = "Pause is pending";
              break;
            case ServiceControllerStatus.Running:
              statusLabel.Text = "Running";
              break;
            case ServiceControllerStatus.StartPending:
              statusLabel.Text = "Starting";
              break;
            case ServiceControllerStatus.Stopped:
              statusLabel.Text = "Stopped";
              break;
            case ServiceControllerStatus.StopPending:
              statusLabel.Text = "Stopping";
              break;
            default:
              // Any status not listed above is shown by its enum name.
              statusLabel.Text = controller.Status.ToString();
              break;
          }
        }
        catch (Exception exc)
        {
          statusLabel.Text = exc.Message;
        }

        // These run after the try block, so the buttons are updated even when reading the status
        // failed.
        restartButton.Enabled = controller.CanRestart;
        startButton.Enabled = controller.CanStart;
        stopButton.Enabled = controller.CanStop;
      }
    }

    private void serviceStatusUpdateTimer_Tick(object sender, System.EventArgs e)
    {
      UpdateServiceStatus();
    }

    /// <summary>
    /// Shows a wait cursor around the restart, then refreshes at once instead of waiting for the
    /// next timer tick.
    /// </summary>
    private void restartButton_Click(object sender, System.EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      new HostController(hostName).Restart();
      Cursor.Current = Cursors.Default;

      UpdateServiceStatus();
    }

    private void startButton_Click(object sender, System.EventArgs e)
    {
      // The service is started only with a valid license.
      if (new ProductLicense(hostName).IsValid)
      {
        new HostController(hostName).Start();
        UpdateServiceStatus();
      }
      else
      {
        // Otherwise the License tab is selected, which refreshes the license details through
        // UpdateTabs, before the message is shown.
        pages.SelectedTab = licenseTab;

        MessageBox.Show(this,
                        "Valid license key is required for service operation.",
                        "Unlicensed copy",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
      }
    }

    private void stopButton_Click(object sender, System.EventArgs e)
    {
      new HostController(hostName).Stop();
      UpdateServiceStatus();
    }

    /// <summary>
    /// Reads the Application log on the host's machine and keeps only entries whose Source is
    /// "ObretixSvc".
    /// </summary>
    private void UpdateLogView()
    {
      Cursor.Current = Cursors.WaitCursor;

      EventLog log = new EventLog("Application", setup.HostName, "ObretixSvc");
      eventList.BeginUpdate();
      eventList.Items.Clear();

      foreach (EventLogEntry logEntry in log.Entries)
      {
        if (logEntry.Source == "ObretixSvc")
        {
          // Column 0 is the time and column 1 the message; eventList_SelectedIndexChanged copies
          // column 1 into the details box.
          ListViewItem item = new ListViewItem(new string[] {logEntry.TimeGenerated.ToString(),
                                                             logEntry.Message});
          
          // Entry types other than these three keep the default ImageIndex and show no icon.
          switch (logEntry.EntryType)
          {
            case EventLogEntryType.Information:
              item.ImageIndex = Icons.Information;
              break;
            case EventLogEntryType.Warning:
              item.ImageIndex = Icons.Warning;
              break;
            case EventLogEntryType.Error:
              item.ImageIndex = Icons.Error;
              break;
          }
          // Inserting at index 0 reverses the enumeration order, so the newest entries come first
          // when Entries runs oldest to newest.
          eventList.Items.Insert(0, item);
        }  
      }

      // A width of -1 sizes the column to its longest item, and -2 sizes the last column to its
      // header and fills the remaining width.
      timeHeader.Width = -1;
      eventHeader.Width = -2;
      eventList.EndUpdate();
      log.Close();

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Fills the read-only license fields when the key is valid and shows "NOT LICENSED" otherwise.
    /// </summary>
    private void UpdateLicenseDetails()
    {
      ProductLicense license = new ProductLicense(hostName);
      
      if (license.IsValid)
      {
        userName.Text = license.Details.Name;
        productName.Text = license.Details.ProductName;
        quantity.Text = license.Details.Count.ToString();
        licenseCode.Text = System.Xml.XmlConvert.ToString(license.Details.Code);
        if (license.Details.IsUnlimited)
        {
          licenseValid.Text = string.Format("from {0} (active)", license.Details.Start.ToShortDateString());
        }
        else
        {
          licenseValid.Text = string.Format("from {0} to {1} ({2})",
                                            license.Details.Start.ToShortDateString(),
                                            license.Details.End.ToShortDateString(),
                                            license.Details.IsValid ? "active" : "EXPIRED");
        }

        // An unlimited license gets support for 180 days from its start. For example, starting on
        // day D, support runs to D+180 and still counts as active on that day, because the check
        // is >= today. A limited license gets support until its own end date.
        DateTime supportEndDate = license.Details.IsUnlimited ? license.Details.Start.AddDays(180) : 
                                                                license.Details.End;

        supportValid.Text = string.Format("from {0} to {1} ({2})",
                                          license.Details.Start.ToShortDateString(),
                                          supportEndDate.ToShortDateString(),
                                          supportEndDate >= DateTime.Today ? "active" : "EXPIRED");
      }
      else
      {
        userName.Text = string.Empty;
        productName.Text = string.Empty;
        quantity.Text = string.Empty;
        licenseCode.Text = string.Empty;
        licenseValid.Text = "NOT LICENSED";
        supportValid.Text = "INACTIVE";
      }

      // Uses IsAvailable rather than IsValid, so a key that is present but not valid can still be
      // removed.
      removeLicenseButton.Enabled = license.IsAvailable;
    }

    /// <summary>
    /// The wizard is disposed after use, and the details are refreshed only when it closes with OK.
    /// </summary>
    private void EnterLicenseKey()
    {
      using (LicenseWizard wizard = new LicenseWizard(hostName))
      {
        if (wizard.ShowDialog() == DialogResult.OK)
        {
          UpdateLicenseDetails();
        }
      }
    }

    /// <summary>
    /// Confirmation is asked only for a valid key, and No is the default button; a key that is not
    /// valid is removed without asking.
    /// </summary>
    private void RemoveLicenseKey()
    {
      ProductLicense license = new ProductLicense(hostName);

      if (license.IsValid)
      {
        if (MessageBox.Show(this,
                            "Are you sure to remove valid license key? This action can not be undone without entering the key again.",
                            "Warning",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button2) != DialogResult.Yes)
        {
          return;
        }  
      }

      try
      {
        license.Uninstall();

        UpdateLicenseDetails();
      }
      catch (Exception exc)
      {
        // A failed uninstall is reported and the dialog stays open with the old details shown.
        MessageBox.Show(this,
                        string.Format("Can not remove license key. {0}", exc.Message),
                        "Problem",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
      } 
    }

    private void pages_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      UpdateTabs();
    }

    /// <summary>
    /// Shows the message of the first selected item and enables Copy only while something is
    /// selected.
    /// </summary>
    private void eventList_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (eventList.SelectedItems.Count > 0)
      {
        eventDetails.Text = eventList.SelectedItems[0].SubItems[1].Text;
        copyButton.Enabled = true;
      }
      else
      {
        eventDetails.Text = string.Empty;
        copyButton.Enabled = false;
      }
    }

    private void refreshButton_Click(object sender, System.EventArgs e)
    {
      UpdateLogView();
    }

    private void copyButton_Click(object sender, System.EventArgs e)
    {
      // Passing true keeps the text on the clipboard after the application exits.
      Clipboard.SetDataObject(eventDetails.Text, true);
    }

    private void enterLicenseButton_Click(object sender, System.EventArgs e)
    {
      EnterLicenseKey();
    }

    private void supportEmailLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      // Opens the default mail handler with the link's text as the recipient.
      Process.Start("mailto:" + supportEmailLink.Text);
    }

    /// <summary>
    /// Both ValueChanged and TextChanged are wired to this handler, so one edit may call
    /// TransferIntervalChanged more than once; it only sets the label and the flag, so repeated
    /// calls do no harm.
    /// </summary>
    private void transferInterval_ValueChanged(object sender, System.EventArgs e)
    {
      TransferIntervalChanged();
    }

    private void skipInformationEventsCheckbox_CheckedChanged(object sender, System.EventArgs e)
    {
      IsChanged = true;
    }

    private void disableServiceMonitoringCheckbox_CheckedChanged(object sender, System.EventArgs e)
    {
      IsChanged = true;
    }

    private void disableConcurrentConnectionsCheckbox_CheckedChanged(object sender, System.EventArgs e)
    {
      IsChanged = true;
    }

    /// <summary>
    /// Apply runs first; setting DialogResult then closes the modal dialog.
    /// </summary>
    private void okButton_Click(object sender, System.EventArgs e)
    {
      Apply();
      DialogResult = DialogResult.OK;
    }

    private void applyButton_Click(object sender, System.EventArgs e)
    {
      Apply();
    }

    /// <summary>
    /// Does nothing unless something was edited. Otherwise it writes all five values to setup and
    /// saves them.
    /// </summary>
    private void Apply()
    {
      if (IsChanged)
      {
        setup.SchedulerInterval = TimeSpan.FromMinutes((double) transferInterval.Value);
        setup.SessionTimeout = TimeSpan.FromMinutes((double) sessionTimeout.Value);
        setup.VerboseLog = !skipInformationEventsCheckbox.Checked;
        setup.DisableConcurrentConnections = disableConcurrentConnectionsCheckbox.Checked;
        setup.DisableReporting = disableServiceMonitoringCheckbox.Checked;
        
        setup.Save();
        
        // Takes the flag from setup after Save, so Apply stays enabled if setup still reports
        // changes.
        IsChanged = setup.IsChanged;

        HostController controller = new HostController(hostName);

        // Only a service that can be restarted is restarted to pick up the new settings; a stopped
        // service is not started here.
        if (controller.CanRestart)
        {
          controller.Restart();
        }  
      }
    }

    /// <summary>
    /// The setter always calls UpdateButtons, so assigning this property is the way to keep the
    /// Apply button in step.
    /// </summary>
    private bool IsChanged
    {
      get
      {
        return isChanged;
      }

      set
      {
        isChanged = value;
        UpdateButtons();
      }
    }

    private void removeLicenseButton_Click(object sender, System.EventArgs e)
    {
      RemoveLicenseKey();
    }

    /// <summary>
    /// Opens the license agreement file with its associated program.
    /// </summary>
    private void viewAgreementButton_Click(object sender, System.EventArgs e)
    {
      Process.Start(Help.LicenseFileName);
    }

    private void sessionTimeout_ValueChanged(object sender, System.EventArgs e)
    {
      SessionTimeoutChanged();
    }

    private void transferInterval_TextBoxTextChanged(object sender, System.EventArgs e)
    {
      TransferIntervalChanged();
    }

    /// <summary>
    /// Chooses singular or plural: a value of 1 gives "minute", and 5 gives "minutes".
    /// </summary>
    private void TransferIntervalChanged()
    {
      transferMinutesLabel.Text = "minute" + (transferInterval.Value == 1 ? string.Empty : "s");
      IsChanged = true;
    }

    private void SessionTimeoutChanged()
    {
      timeoutMinutesLabel.Text = "minute" + (sessionTimeout.Value == 1 ? string.Empty : "s");
      IsChanged = true;
    }

    private void sessionTimeout_TextBoxTextChanged(object sender, System.EventArgs e)
    {
      SessionTimeoutChanged();
    }

    /// <summary>
    /// The checkbox is wired through Click rather than CheckedChanged, so setting Checked in Load
    /// does not mark the dialog as changed; only a user click does.
    /// </summary>
    private void skipInformationEventsCheckbox_Click(object sender, System.EventArgs e)
    {
      IsChanged = true;
    }
  }
}
