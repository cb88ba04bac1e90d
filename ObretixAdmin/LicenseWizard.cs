/*
 * Walks the user through getting or installing a product license key in a six-page wizard dialog,
 * with page positions fixed by the index constants. The wizard control's Next, Back and PageShown
 * events drive the flow. Next decides how many pages to jump and checks the key file. PageShown
 * resets the buttons for each page and, on the last page, installs the key. The file name text box
 * is shared state read by both the check and the install. The welcome page's "don't show" flag is
 * loaded on Load and saved on Finish.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using UtilityLibrary.Wizards;
using Alvono.Licensing.VMI;
using System.Diagnostics;

namespace Alvono.Obretix.AdministrationApplication
{
    /// <summary>
    /// Summary description for LicenseWizard.
    /// </summary>
    public class LicenseWizard : System.Windows.Forms.Form, Alvono.Licensing.VMI.ILicenseInstaller
    {
        #region Constants and Variables

        /// <summary>
        /// These values must match each page's Index and its position in the Pages array built in
        /// InitializeComponent, because navigation adds and subtracts them. For example, moving
        /// from task selection to the web page is a step of 4 - 1 = 3.
        /// </summary>
        private const int TaskSelectionPageIndex = 1;
        private const int FileSelectionPageIndex = 2;
        private const int LicenseAgreementPageIndex = 3;
        private const int WebPageIndex = 4;
        private const int FinishPageIndex = 5;

        private UtilityLibrary.Wizards.WizardForm wizardForm;
        private UtilityLibrary.Wizards.WizardWelcomePage wizardWelcomePage;
        private UtilityLibrary.Wizards.WizardPageBase wizardTaskSelectionPage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private UtilityLibrary.Wizards.WizardPageBase wizardInstallKeyPage;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button browseButton;
        private UtilityLibrary.Wizards.WizardPageBase wizardAgreementPage;
        private System.Windows.Forms.Label label5;
        private UtilityLibrary.Wizards.WizardPageBase wizardWebPage;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.RadioButton taskPurchase;
        private System.Windows.Forms.RadioButton taskInstallKey;
        private System.Windows.Forms.RadioButton taskTry;
        private System.Windows.Forms.TextBox fileName;
        private System.Windows.Forms.OpenFileDialog openLicenseDialog;
        private System.Windows.Forms.CheckBox agreementAccepted;
        private System.Windows.Forms.CheckBox ownerConfirmed;
        private UtilityLibrary.Wizards.WizardFinalPage wizardFinalPage;
        private System.Windows.Forms.LinkLabel webPageLink;
        private System.Windows.Forms.TextBox licenseAgreement;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Used in the owner confirmation text and passed to ProductLicense when the key is
        /// installed.
        /// </summary>
        private HostName hostName;

        private const string SelectionMissingMessage = "Task must be selected to continue";
        /// <summary>
        /// {0} is the host name and {1} is the holder name read from the key file; the formatted
        /// text replaces the checkbox's design-time caption.
        /// </summary>
        private const string ConfirmationText = "Installation at computer {0} is done by or on behalf of license holder which is \"{1}\"";
        /// <summary>
        /// Filled in InstallLicenseKey from the installed license details; {3} takes the code
        /// converted with XmlConvert.
        /// </summary>
        private const string LicenseHolderText = "License holder: {0}\nLicensed product: {1} (x{2})\nLicense code: {3}";
        private const string PurchaseUrl = "http://www.vendor-store.example/obretix/buy/";
        private const string TrialUrl = "http://www.vendor-store.example/obretix/try/";

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Builds its own HostName; the other constructor takes one from the caller instead.
        /// </summary>
        public LicenseWizard()
        {
            InitializeComponent();
            hostName = new HostName();
        }

        public LicenseWizard(HostName hostName)
        {
            InitializeComponent();
            this.hostName = hostName;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseWizard));
            this.wizardForm = new UtilityLibrary.Wizards.WizardForm();
            this.wizardWelcomePage = new UtilityLibrary.Wizards.WizardWelcomePage();
            this.wizardTaskSelectionPage = new UtilityLibrary.Wizards.WizardPageBase();
            this.label3 = new System.Windows.Forms.Label();
            this.taskPurchase = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.taskInstallKey = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.taskTry = new System.Windows.Forms.RadioButton();
            this.wizardInstallKeyPage = new UtilityLibrary.Wizards.WizardPageBase();
            this.browseButton = new System.Windows.Forms.Button();
            this.fileName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.wizardAgreementPage = new UtilityLibrary.Wizards.WizardPageBase();
            this.licenseAgreement = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.ownerConfirmed = new System.Windows.Forms.CheckBox();
            this.agreementAccepted = new System.Windows.Forms.CheckBox();
            this.wizardWebPage = new UtilityLibrary.Wizards.WizardPageBase();
            this.webPageLink = new System.Windows.Forms.LinkLabel();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.wizardFinalPage = new UtilityLibrary.Wizards.WizardFinalPage();
            this.openLicenseDialog = new System.Windows.Forms.OpenFileDialog();
            this.wizardTaskSelectionPage.SuspendLayout();
            this.wizardInstallKeyPage.SuspendLayout();
            this.wizardAgreementPage.SuspendLayout();
            this.wizardWebPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardForm
            // 
            this.wizardForm.CausesValidation = false;
            this.wizardForm.Location = new System.Drawing.Point(0, 0);
            this.wizardForm.Name = "wizardForm";
            this.wizardForm.PageIndex = 0;
            this.wizardForm.Pages.AddRange(new UtilityLibrary.Wizards.WizardPageBase[] {
																						   this.wizardWelcomePage,
																						   this.wizardTaskSelectionPage,
																						   this.wizardInstallKeyPage,
																						   this.wizardAgreementPage,
																						   this.wizardWebPage,
																						   this.wizardFinalPage});
            this.wizardForm.Size = new System.Drawing.Size(496, 372);
            this.wizardForm.TabIndex = 0;
            this.wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack | UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bNext | UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
            this.wizardForm.WizardClosed += new System.EventHandler(this.wizardForm_WizardClosed);
            this.wizardForm.Finish += new UtilityLibrary.Wizards.WizardForm.WizardNextEventHandler(this.wizardForm_Finish);
            this.wizardForm.Back += new UtilityLibrary.Wizards.WizardForm.WizardNextEventHandler(this.wizardForm_Back);
            this.wizardForm.PageShown += new UtilityLibrary.Wizards.WizardForm.WizardNextEventHandler(this.wizardForm_PageShown);
            this.wizardForm.Next += new UtilityLibrary.Wizards.WizardForm.WizardNextEventHandler(this.wizardForm_Next);
            // 
            // wizardWelcomePage
            // 
            this.wizardWelcomePage.BackColor = System.Drawing.Color.White;
            this.wizardWelcomePage.Description = "This wizard will guide your through process of obtaining and installing license k" +
                "ey required for product activation.";
            this.wizardWelcomePage.Description2 = "";
            this.wizardWelcomePage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardWelcomePage.Index = 0;
            this.wizardWelcomePage.Location = new System.Drawing.Point(0, 0);
            this.wizardWelcomePage.Name = "wizardWelcomePage";
            this.wizardWelcomePage.Size = new System.Drawing.Size(496, 325);
            this.wizardWelcomePage.TabIndex = 0;
            this.wizardWelcomePage.Title = "Welcome to the License Wizard";
            this.wizardWelcomePage.WelcomePage = true;
            this.wizardWelcomePage.WizardPageParent = this.wizardForm;
            // 
            // wizardTaskSelectionPage
            // 
            this.wizardTaskSelectionPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																								  this.label3,
																								  this.taskPurchase,
																								  this.label2,
																								  this.taskInstallKey,
																								  this.label1,
																								  this.taskTry});
            this.wizardTaskSelectionPage.Description = "Select product activation task you want to achieve.";
            this.wizardTaskSelectionPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardTaskSelectionPage.Index = 1;
            this.wizardTaskSelectionPage.Location = new System.Drawing.Point(0, 0);
            this.wizardTaskSelectionPage.Name = "wizardTaskSelectionPage";
            this.wizardTaskSelectionPage.Size = new System.Drawing.Size(480, 261);
            this.wizardTaskSelectionPage.TabIndex = 0;
            this.wizardTaskSelectionPage.Title = "Choose Product Activation Task";
            this.wizardTaskSelectionPage.WizardPageParent = this.wizardForm;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(40, 104);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(400, 40);
            this.label3.TabIndex = 5;
            this.label3.Text = "Select this option if you want to purchase the software. After purchase you will " +
                "receive permanent license key which will alow you to use the software without an" +
                "y limitations.";
            // 
            // taskPurchase
            // 
            this.taskPurchase.Location = new System.Drawing.Point(24, 80);
            this.taskPurchase.Name = "taskPurchase";
            this.taskPurchase.Size = new System.Drawing.Size(432, 24);
            this.taskPurchase.TabIndex = 4;
            this.taskPurchase.Text = "Purchase permanent license key";
            this.taskPurchase.CheckedChanged += new System.EventHandler(this.task_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(40, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(400, 32);
            this.label2.TabIndex = 3;
            this.label2.Text = "Select this option if you already have your license key and want to activate prod" +
                "uct using it.";
            // 
            // taskInstallKey
            // 
            this.taskInstallKey.Location = new System.Drawing.Point(24, 16);
            this.taskInstallKey.Name = "taskInstallKey";
            this.taskInstallKey.Size = new System.Drawing.Size(432, 24);
            this.taskInstallKey.TabIndex = 2;
            this.taskInstallKey.Text = "Install my license key";
            this.taskInstallKey.CheckedChanged += new System.EventHandler(this.task_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(40, 184);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(400, 56);
            this.label1.TabIndex = 1;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // taskTry
            // 
            this.taskTry.Location = new System.Drawing.Point(24, 160);
            this.taskTry.Name = "taskTry";
            this.taskTry.Size = new System.Drawing.Size(432, 24);
            this.taskTry.TabIndex = 0;
            this.taskTry.Text = "Request free license key for 30-day trial version";
            this.taskTry.CheckedChanged += new System.EventHandler(this.task_CheckedChanged);
            // 
            // wizardInstallKeyPage
            // 
            this.wizardInstallKeyPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																								this.browseButton,
																								this.fileName,
																								this.label4});
            this.wizardInstallKeyPage.Description = "Enter the full path of license key file.";
            this.wizardInstallKeyPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardInstallKeyPage.Index = 2;
            this.wizardInstallKeyPage.Location = new System.Drawing.Point(0, 0);
            this.wizardInstallKeyPage.Name = "wizardInstallKeyPage";
            this.wizardInstallKeyPage.Size = new System.Drawing.Size(480, 261);
            this.wizardInstallKeyPage.TabIndex = 0;
            this.wizardInstallKeyPage.Title = "Select License Key File";
            this.wizardInstallKeyPage.WizardPageParent = this.wizardForm;
            // 
            // browseButton
            // 
            this.browseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.browseButton.Location = new System.Drawing.Point(360, 64);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(80, 25);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "&Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // fileName
            // 
            this.fileName.Location = new System.Drawing.Point(40, 64);
            this.fileName.Name = "fileName";
            this.fileName.Size = new System.Drawing.Size(312, 20);
            this.fileName.TabIndex = 1;
            this.fileName.TextChanged += new System.EventHandler(this.fileName_TextChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 40);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(432, 16);
            this.label4.TabIndex = 0;
            this.label4.Text = "&License key file location:";
            // 
            // wizardAgreementPage
            // 
            this.wizardAgreementPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																							  this.licenseAgreement,
																							  this.label5,
																							  this.ownerConfirmed,
																							  this.agreementAccepted});
            this.wizardAgreementPage.Description = "Read and accept End User License Agreement conditions";
            this.wizardAgreementPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardAgreementPage.Index = 3;
            this.wizardAgreementPage.Location = new System.Drawing.Point(0, 0);
            this.wizardAgreementPage.Name = "wizardAgreementPage";
            this.wizardAgreementPage.Size = new System.Drawing.Size(480, 261);
            this.wizardAgreementPage.TabIndex = 0;
            this.wizardAgreementPage.Title = "License Agreement";
            this.wizardAgreementPage.WizardPageParent = this.wizardForm;
            // 
            // licenseAgreement
            // 
            this.licenseAgreement.AcceptsReturn = true;
            this.licenseAgreement.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.licenseAgreement.Location = new System.Drawing.Point(40, 24);
            this.licenseAgreement.Multiline = true;
            this.licenseAgreement.Name = "licenseAgreement";
            this.licenseAgreement.ReadOnly = true;
            this.licenseAgreement.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.licenseAgreement.Size = new System.Drawing.Size(400, 168);
            this.licenseAgreement.TabIndex = 4;
            this.licenseAgreement.Text = "License Agreement text is not available. \r\nContact Quavatix Support.";
            this.licenseAgreement.WordWrap = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(24, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(171, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Software User License Agreement:";
            // 
            // ownerConfirmed
            // 
            this.ownerConfirmed.Location = new System.Drawing.Point(24, 216);
            this.ownerConfirmed.Name = "ownerConfirmed";
            this.ownerConfirmed.Size = new System.Drawing.Size(424, 32);
            this.ownerConfirmed.TabIndex = 1;
            this.ownerConfirmed.Text = "Installation at computer {0} is done by or on behalf of license holder which is \"" +
                "{1}\"";
            this.ownerConfirmed.CheckedChanged += new System.EventHandler(this.agreement_CheckedChanged);
            // 
            // agreementAccepted
            // 
            this.agreementAccepted.Location = new System.Drawing.Point(24, 200);
            this.agreementAccepted.Name = "agreementAccepted";
            this.agreementAccepted.Size = new System.Drawing.Size(424, 16);
            this.agreementAccepted.TabIndex = 0;
            this.agreementAccepted.Text = "I accept End User License Agreement conditions";
            this.agreementAccepted.CheckedChanged += new System.EventHandler(this.agreement_CheckedChanged);
            // 
            // wizardWebPage
            // 
            this.wizardWebPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.webPageLink,
																						this.label8,
																						this.label7,
																						this.label6});
            this.wizardWebPage.Description = "Complete action at opened web site page and return to License Wizard.";
            this.wizardWebPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardWebPage.Index = 4;
            this.wizardWebPage.Location = new System.Drawing.Point(0, 0);
            this.wizardWebPage.Name = "wizardWebPage";
            this.wizardWebPage.Size = new System.Drawing.Size(480, 261);
            this.wizardWebPage.TabIndex = 0;
            this.wizardWebPage.Title = "Web Site Opened";
            this.wizardWebPage.WizardPageParent = this.wizardForm;
            // 
            // webPageLink
            // 
            this.webPageLink.AutoSize = true;
            this.webPageLink.Location = new System.Drawing.Point(40, 128);
            this.webPageLink.Name = "webPageLink";
            this.webPageLink.Size = new System.Drawing.Size(55, 13);
            this.webPageLink.TabIndex = 3;
            this.webPageLink.TabStop = true;
            this.webPageLink.Text = "linkLabel1";
            this.webPageLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.webPageLink_LinkClicked);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(24, 112);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(110, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Web page address is:";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(24, 72);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(424, 32);
            this.label7.TabIndex = 1;
            this.label7.Text = "When you receive your license key file: return to License Wizard, click Back, and" +
                " finish installation of the license key.";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(24, 32);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(424, 32);
            this.label6.TabIndex = 0;
            this.label6.Text = "License Wizard has opened separate window of your internet browser. It contains w" +
                "eb site page which allows you to obtain license key file.";
            // 
            // wizardFinalPage
            // 
            this.wizardFinalPage.BackColor = System.Drawing.Color.White;
            this.wizardFinalPage.Description = "License Wizard successfully installed license key.";
            this.wizardFinalPage.Description2 = "";
            this.wizardFinalPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardFinalPage.FinishPage = true;
            this.wizardFinalPage.Index = 5;
            this.wizardFinalPage.Location = new System.Drawing.Point(0, 0);
            this.wizardFinalPage.Name = "wizardFinalPage";
            this.wizardFinalPage.Size = new System.Drawing.Size(496, 325);
            this.wizardFinalPage.TabIndex = 0;
            this.wizardFinalPage.Title = "License Key Installed";
            this.wizardFinalPage.WelcomePage = true;
            this.wizardFinalPage.WizardPageParent = this.wizardForm;
            // 
            // openLicenseDialog
            // 
            this.openLicenseDialog.DefaultExt = "vmi";
            this.openLicenseDialog.Filter = "License files (*.vmi)|*.vmi|All files (*.*)|*.*";
            this.openLicenseDialog.Title = "Select License File";
            // 
            // LicenseWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(494, 370);
            this.Controls.Add(this.wizardForm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseWizard";
            this.ShowInTaskbar = false;
            this.Text = "License Wizard";
            this.Load += new System.EventHandler(this.LicenseWizard_Load);
            this.wizardTaskSelectionPage.ResumeLayout(false);
            this.wizardInstallKeyPage.ResumeLayout(false);
            this.wizardInstallKeyPage.PerformLayout();
            this.wizardAgreementPage.ResumeLayout(false);
            this.wizardAgreementPage.PerformLayout();
            this.wizardWebPage.ResumeLayout(false);
            this.wizardWebPage.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Closing the wizard through its own close handling reports Cancel to whoever called
        /// ShowDialog; wizardForm_Finish reports OK.
        /// </summary>
        private void wizardForm_WizardClosed(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Process.Start on a URL hands it to the shell's default browser. The link label keeps the
        /// address so the user can reopen it from the web page.
        /// </summary>
        private void OpenWebPage(string url)
        {
            Process.Start(url);         
            webPageLink.Text = url;
        }

        /// <summary>
        /// e.Step is the number of pages to move forward; setting it to 0 keeps the user on the
        /// current page.
        /// </summary>
        private void wizardForm_Next(object sender, UtilityLibrary.Wizards.WizardForm.EventNextArgs e)
        {
            switch (wizardForm.PageIndex)
            {
                case TaskSelectionPageIndex:
                    // Step 1 goes from task selection (1) to the file page (2).
                    if (taskInstallKey.Checked)
                    {
                        e.Step = 1;
                    }

                    // The three radio buttons share one container, so checking one clears the
                    // others and at most one of these branches applies.
                    if (taskPurchase.Checked)
                    {
                        OpenWebPage(PurchaseUrl);
                        // A step of 4 - 1 = 3 skips the file and agreement pages and lands on the
                        // web instructions.
                        e.Step = WebPageIndex - wizardForm.PageIndex;
                    }
                    
                    if (taskTry.Checked)
                    {
                        OpenWebPage(TrialUrl);
                        e.Step = WebPageIndex - wizardForm.PageIndex;
                    }

                    break;

                case FileSelectionPageIndex:
                    // The default is to advance to the agreement page; each failed check below
                    // resets the step to 0.
                    e.Step = 1;
                    if (!System.IO.File.Exists(fileName.Text))
                    {
                        MessageBox.Show(this, 
                                        String.Format("Specified license key file {0} do not exist.", fileName.Text), 
                                        "File not found", 
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);
                        e.Step = 0;
                        break;
                    }

                    Alvono.Licensing.VMI.License license = new Alvono.Licensing.VMI.License(fileName.Text);
                    // A key is rejected if it does not report itself valid or if its ProductId
                    // differs from ProductLicense.ProductId.
                    if (license == null || (!license.IsValid) || (license.ProductId != ProductLicense.ProductId))
                    {
                        MessageBox.Show(this, 
                                        String.Format("License key file {0} is not valid.", fileName.Text), 
                                        "Invalid key file", 
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Error);
                        e.Step = 0;
                        break;
                    }

                    // The agreement page shows this text, so the user confirms ownership against
                    // the holder named in this particular file.
                    ownerConfirmed.Text = String.Format(ConfirmationText, hostName, license.Name);

                    break;

                case LicenseAgreementPageIndex:
                    // A step of 5 - 3 = 2 skips the web page and goes straight to the finish page.
                    e.Step = FinishPageIndex - wizardForm.PageIndex;
                    break;

                // The welcome page and any other page keep the wizard's own step.
                default:
                    break;
            }
        }

        private void browseButton_Click(object sender, System.EventArgs e)
        {
            // Seeds the dialog with the typed path so it opens there.
            openLicenseDialog.FileName = fileName.Text;
            if (openLicenseDialog.ShowDialog(this) == DialogResult.OK)
            {
                fileName.Text = openLicenseDialog.FileName;
            }
        }

        /// <summary>
        /// Re-evaluates Next as the user types.
        /// </summary>
        private void fileName_TextChanged(object sender, System.EventArgs e)
        {
            SetFileSelectionPageButtons();
        }

        private void wizardForm_Finish(object sender, UtilityLibrary.Wizards.WizardForm.EventNextArgs e)
        {
            // Save current configuration
            FormConfiguration currentConfiguration = new FormConfiguration(this.Name);
            // Stored under the form's Name; LicenseWizard_Load reads the same key.
            currentConfiguration.Set("wizardWelcomePage.DontShow", wizardWelcomePage.DontShow);
            currentConfiguration.Save();

            DialogResult = DialogResult.OK;
        }

        private void SetTaskSelectionPageButtons()
        {
            // Next stays disabled until one task is chosen.
            if (!taskInstallKey.Checked && !taskPurchase.Checked && !taskTry.Checked)
            {
                wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
            }
            else
            {
                wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bNext |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
            }
        }

        private void SetAgreementPageButtons()
        {
            // Both check boxes must be ticked before Next is enabled.
            if (agreementAccepted.Checked && ownerConfirmed.Checked)
            {
                wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bNext |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
            }
            else
            {
                wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
            }
        }

        private void SetFileSelectionPageButtons()
        {
            // Only emptiness is checked here; whether the file exists is checked in
            // wizardForm_Next.
            if (fileName.Text.Length == 0)
            {
                wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
            }
            else
            {
                wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bNext |
                                            UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
            }
        }

        private void wizardForm_PageShown(object sender, UtilityLibrary.Wizards.WizardForm.EventNextArgs e)
        {
            // Resetting to the full set first gives pages without a case below, such as the
            // welcome page, Back, Next and Cancel.
            wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                        UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bNext |
                                        UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;

            switch (e.CurrentPage.Index)
            {
                case TaskSelectionPageIndex:
                    SetTaskSelectionPageButtons();
                    break;

                case FileSelectionPageIndex:
                    SetFileSelectionPageButtons();
                    break;

                case LicenseAgreementPageIndex:
                    SetAgreementPageButtons();
                    break;

                case WebPageIndex:
                    // The web page offers no Next; label7 tells the user to click Back after
                    // receiving the key file.
                    wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bBack |
                                                UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bCancel;
                    break;

                case FinishPageIndex:
                    // Change Next button to Finish
                    InstallLicenseKey();    
                    wizardForm.WizardButtons = UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bNext |
                                                UtilityLibrary.Wizards.WizardForm.TWizardsButtons.bFinish;
                    break;
            }
        }

        private void InstallLicenseKey()
        {
            // Installs from whatever path is in the file name box, which wizardForm_Next has
            // already validated on the normal route.
            ProductLicense license = new ProductLicense(hostName);
            license.Install(fileName.Text);

            // Description2 receives the holder, product, count and code so the finish page can
            // show what was installed.
            wizardFinalPage.Description2 = String.Format(LicenseHolderText, license.Details.Name, license.Details.ProductName, license.Details.Count, XmlConvert.ToString(license.Details.Code));
        }

        private void task_CheckedChanged(object sender, System.EventArgs e)
        {
            SetTaskSelectionPageButtons();
        }

        private void wizardForm_Back(object sender, UtilityLibrary.Wizards.WizardForm.EventNextArgs e)
        {
            if (wizardForm.PageIndex == WebPageIndex)
            {
                // Back from the web page jumps 4 - 1 = 3 pages to task selection, skipping the
                // agreement and file pages that the forward route bypassed.
                e.Step = WebPageIndex - TaskSelectionPageIndex;
            }
        }

        private void agreement_CheckedChanged(object sender, System.EventArgs e)
        {
            SetAgreementPageButtons();
        }

        private void webPageLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Reopens the address last set by OpenWebPage.
            OpenWebPage(webPageLink.Text);
        }

        private void LicenseWizard_Load(object sender, System.EventArgs e)
        {
            // Load configuration
            FormConfiguration currentConfiguration = new FormConfiguration(this.Name);
            // Defaults to false, so the welcome page is shown when nothing is stored yet.
            wizardWelcomePage.DontShow = currentConfiguration.GetBool("wizardWelcomePage.DontShow", false);

            // If the user chose not to see the welcome page, the wizard starts on task selection
            // instead.
            wizardForm.PageIndex = wizardWelcomePage.DontShow ? TaskSelectionPageIndex : 0;

            // Load License Agreement text
            try
            {
                // Replaces the placeholder agreement text. If the file cannot be read, an error is
                // shown and the placeholder stays.
                using (System.IO.StreamReader textReader = new System.IO.StreamReader(Help.LicenseFileName))
                    licenseAgreement.Text = textReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                                String.Format("License Agreement text file {0} can not be loaded. {1}", Help.LicenseFileName, ex.Message),
                                "Problem",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        #region ILicenseInstaller Members

        /// <summary>
        /// Entry point for ILicenseInstaller callers. It presets the path and the install task,
        /// then shows the wizard modally. Page buttons are still recomputed by PageShown as each
        /// page appears.
        /// </summary>
        public void InstallLicenseKey(string fileName)
        {
            this.fileName.Text = fileName;
            this.taskInstallKey.Checked = true;
            this.ShowDialog();
        }

        #endregion
    }
}
