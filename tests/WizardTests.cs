/*
 * Drives the mailbox and license wizards end to end through Ui.Run, setting controls through their
 * private fields and pressing Next. It checks validation errors, the page index reached and which
 * pages are skipped. Afterwards it reloads the saved settings through a new Setup to confirm what
 * the wizard stored. Wizard pages run from 0 (welcome) to 9 (last); the static path skips page 6,
 * and the dynamic path skips page 5.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Alvono.Obretix;
using Alvono.Obretix.AdministrationApplication;
using Microsoft.Win32;
using UtilityLibrary.Wizards;
using Xunit;

namespace Obretix.Tests
{
    public class WizardTests
    {
        public WizardTests()
        {
            TestHost.Init();
            // Removes the per-user UI settings so state such as the welcome page's DontShow does
            // not carry over between tests; false keeps a missing key from throwing.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Alvono Software\Obretix\UI", false);
        }

        private static void Set(Form form, string control, string text)
        {
            Ui.Get<Control>(form, control).Text = text;
        }

        private static void Check(Form form, string option)
        {
            Ui.Get<RadioButton>(form, option).Checked = true;
        }

        private static string Error(Form form, string control)
        {
            // ErrorProvider.GetError returns an empty string when the control has no error, so the
            // asserts below compare exact messages.
            return Ui.Get<ErrorProvider>(form, "errorProvider").GetError(Ui.Get<Control>(form, control));
        }

        private static decimal Value(Form form, string control)
        {
            return Ui.Get<NumericUpDown>(form, control).Value;
        }

        [Fact]
        public void AddMailboxWizard_SavesAStaticMailboxThatShowsUnderTheHost()
        {
            // One mailbox exists beforehand, so the tree must end with two children in order.
            GuiTests.SaveMailbox("Sales", 110);
            using (AdministrationForm form = GuiTests.OpenMainWindow())
            {
                TreeNode host = GuiTests.HostNode(form);
                Form shown = null;
                Ui.Run(() => GuiTests.Task(form, host, "&Add Mailbox...").PerformClick(), wizard =>
                {
                    shown = wizard;
                    // Setting DontShow here is persisted; the second wizard at the end of this
                    // test therefore opens at page 1.
                    Ui.Get<WizardWelcomePage>(wizard, "wizardWelcomePage").DontShow = true;
                    GuiTests.Next(wizard);
                    // The second Next is refused with the name empty, leaving the wizard on page 1
                    // with a required-field error.
                    GuiTests.Next(wizard);
                    Assert.Equal(1, GuiTests.PageIndex(wizard));
                    Assert.Equal("This field is required.", Error(wizard, "mailboxName"));
                    Set(wizard, "mailboxName", "Support");
                    GuiTests.Next(wizard);
                    Set(wizard, "incomingServer", "pop.example.com");
                    // Choosing SSL switches the incoming port to 995; SMTP SSL below switches the
                    // outgoing port to 465.
                    Check(wizard, "pop3UseSsl");
                    Assert.Equal(995, Value(wizard, "incomingPort"));
                    GuiTests.Next(wizard);
                    Set(wizard, "incomingUserName", "support");
                    Set(wizard, "incomingPassword", "pop-secret");
                    GuiTests.Next(wizard);
                    GuiTests.Next(wizard);
                    Set(wizard, "deliveryAddress", "support");
                    GuiTests.Next(wizard);
                    Assert.Equal(5, GuiTests.PageIndex(wizard));
                    // An address without a domain part is refused and keeps the wizard on page 5.
                    Assert.StartsWith("E-mail address must be valid", Error(wizard, "deliveryAddress"));
                    Set(wizard, "deliveryAddress", "support@example.com");
                    GuiTests.Next(wizard);
                    // Static addressing jumps from page 5 to 7, skipping the dynamic domain page
                    // 6.
                    Assert.Equal(7, GuiTests.PageIndex(wizard));
                    Set(wizard, "outgoingServer", "smtp.example.com");
                    Check(wizard, "smtpUseSsl");
                    Assert.Equal(465, Value(wizard, "outgoingPort"));
                    GuiTests.Next(wizard);
                    Check(wizard, "outgoingAuthenticationEnabled");
                    GuiTests.Next(wizard);
                    // Enabling outgoing authentication makes the user name required.
                    Assert.Equal("This field is required.", Error(wizard, "outgoingUserName"));
                    Set(wizard, "outgoingUserName", "relay");
                    Set(wizard, "outgoingPassword", "relay-secret");
                    GuiTests.Next(wizard);
                    Assert.Equal(9, GuiTests.PageIndex(wizard));
                    // Next on page 9 finishes the wizard, which closes and disposes it.
                    GuiTests.Next(wizard);
                });
                Assert.True(shown.IsDisposed);
                Assert.Equal(new[] { "Sales", "Support" }, host.Nodes.Cast<TreeNode>().Select(node => node.Text));
            }
            // Single throws unless exactly one saved mailbox has this name.
            MailBox saved = new Setup().MailBoxes.Values.Cast<MailBox>().Single(mailbox => mailbox.Name == "Support");
            Assert.Equal(new object[] { "pop.example.com", 995, true, "support", "pop-secret" }, new object[] { saved.Host, saved.Port, saved.UseSsl, saved.Login, saved.Password });
            MailAccount account = ((MailBoxRouter)saved.Router).Account;
            Assert.Equal(new object[] { "support@example.com", "smtp.example.com", 465, true, "relay", "relay-secret" },
                new object[] { account.Address, account.Host, account.Port, account.UseSsl, account.Login, account.Password });

            // A fresh wizard starts on page 1 because DontShow was saved above.
            Ui.Run(() => new AddMailboxWizard(new Setup()).ShowDialog(), wizard =>
            {
                Assert.Equal(1, GuiTests.PageIndex(wizard));
                Ui.Click(Ui.Get<WizardForm>(wizard, "wizardForm"), "cancelButton");
            });
        }

        [Fact]
        public void AddMailboxWizard_SavesADynamicMailboxWithItsUnroutableAddress()
        {
            GuiTests.SaveMailbox("Sales", 110);
            DialogResult result = DialogResult.None;
            // The constructor cleared the UI settings, so this wizard starts on the welcome page
            // 0.
            Ui.Run(() => result = new AddMailboxWizard(new Setup()).ShowDialog(), wizard =>
            {
                GuiTests.Next(wizard);
                Set(wizard, "mailboxName", "Team");
                GuiTests.Next(wizard);
                Set(wizard, "incomingServer", "pop.example.com");
                GuiTests.Next(wizard);
                Set(wizard, "incomingUserName", "team");
                GuiTests.Next(wizard);
                Check(wizard, "dynamicAddressingOption");
                // Dynamic addressing jumps from page 4 to page 6, skipping the delivery address
                // page.
                GuiTests.Next(wizard);
                Assert.Equal(6, GuiTests.PageIndex(wizard));
                Set(wizard, "domainName", "");
                GuiTests.Next(wizard);
                Assert.Equal("This field is required.", Error(wizard, "domainName"));
                Set(wizard, "domainName", "team.example");
                Set(wizard, "unroutableAddress", "postmaster@team.example");
                GuiTests.Next(wizard);
                // Back from page 7 returns to page 6 rather than 5, following the same dynamic
                // path.
                Ui.Click(Ui.Get<WizardForm>(wizard, "wizardForm"), "backButton");
                Assert.Equal(6, GuiTests.PageIndex(wizard));
                GuiTests.Next(wizard);
                Set(wizard, "outgoingServer", "smtp.example.com");
                GuiTests.Next(wizard);
                GuiTests.Next(wizard);
                GuiTests.Next(wizard);
            });
            Assert.Equal(DialogResult.OK, result);
            MailBox saved = new Setup().MailBoxes.Values.Cast<MailBox>().Single(mailbox => mailbox.Name == "Team");
            TemplateRouter router = (TemplateRouter)saved.Router;
            // The template address is a wildcard over the domain; port 25 is the default without
            // SSL, and the login stays empty with authentication left off.
            Assert.Equal(new object[] { "*@team.example", "smtp.example.com", 25, "" }, new object[] { router.Template.Address, router.Template.Host, router.Template.Port, router.Template.Login });
            Assert.Equal("postmaster@team.example", router.Undeliverable.Address);
        }

        [Fact]
        public void LicenseWizard_StepsThroughItsTasksAndRefusesBadKeyFiles()
        {
            string invalidKey = TestHost.WriteInvalidKey(ProductLicense.ProductId, "Jane Roe");
            // Both message boxes open inside the first step, during its Next calls; the box's
            // modal loop runs on the wizard's thread, so the watcher still finds it and posts the
            // matching answer step there.
            Ui.Run(() => new LicenseWizard(new HostName()).ShowDialog(),
                wizard =>
                {
                    WizardForm wizardForm = Ui.Get<WizardForm>(wizard, "wizardForm");
                    Assert.StartsWith("Pelnolio POP3 Connector", Ui.Get<TextBox>(wizard, "licenseAgreement").Text);
                    GuiTests.Next(wizard);
                    // Next stays disabled on page 1 until a task is chosen.
                    Assert.False(Ui.Get<Button>(wizardForm, "nextButton").Enabled);
                    Check(wizard, "taskInstallKey");
                    GuiTests.Next(wizard);
                    Set(wizard, "fileName", invalidKey + ".missing");
                    GuiTests.Next(wizard);
                    Set(wizard, "fileName", invalidKey);
                    GuiTests.Next(wizard);
                    // After both refused key files the wizard remains on the file page 2.
                    Assert.Equal(2, wizardForm.PageIndex);
                    // Page 3 is entered directly; its Next button needs both check boxes ticked,
                    // as the two asserts after it show.
                    wizardForm.PageIndex = 3;
                    Ui.Get<CheckBox>(wizard, "agreementAccepted").Checked = true;
                    Assert.False(Ui.Get<Button>(wizardForm, "nextButton").Enabled);
                    Ui.Get<CheckBox>(wizard, "ownerConfirmed").Checked = true;
                    Assert.True(Ui.Get<Button>(wizardForm, "nextButton").Enabled);
                    Ui.Click(wizardForm, "cancelButton");
                },
                Ui.Answer("Specified license key file " + invalidKey + ".missing do not exist.", DialogResult.OK),
                Ui.Answer("License key file " + invalidKey + " is not valid.", DialogResult.OK));
        }

        [Fact]
        public void ImportVmi_HandsTheKeyFileToTheRegisteredLicenseWizard()
        {
            string fileName = TestHost.WriteInvalidKey(ProductLicense.ProductId, "Jane Roe");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ImportVmiTests.KeyName))
            {
                // Registers the license wizard's assembly and class under ImportVmiTests.KeyName;
                // the assertions below expect ImportVmi to open that wizard for the key file.
                key.SetValue("AssemblyLocation", typeof(LicenseWizard).Assembly.Location);
                key.SetValue("ClassName", typeof(LicenseWizard).FullName);
            }
            FormConfiguration configuration = new FormConfiguration("LicenseWizard");
            // Saving DontShow makes the wizard skip the welcome page, so it opens on page 1.
            configuration.Set("wizardWelcomePage.DontShow", true);
            configuration.Save();
            Ui.Run(() => ImportVmiTests.ImportVmi(fileName), wizard =>
            {
                Assert.Equal(1, GuiTests.PageIndex(wizard));
                Assert.True(Ui.Get<RadioButton>(wizard, "taskInstallKey").Checked);
                Assert.Equal(fileName, Ui.Get<TextBox>(wizard, "fileName").Text);
                Ui.Click(Ui.Get<WizardForm>(wizard, "wizardForm"), "cancelButton");
            });
        }
    }
}
