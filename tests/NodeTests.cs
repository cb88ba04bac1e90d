/*
 * Drives the administration window through its tree of hosts and mailboxes. It checks that a saved
 * mailbox node shows its details, renames, deletes and tests its settings against a scripted POP3
 * server, and that the mailbox and host property dialogs validate and save their values. Each test
 * saves state through the GuiTests helpers, opens the main window, acts on controls looked up by
 * name, and reads the outcome back from a fresh Setup, which loads what was saved. Actions that
 * open modal dialogs go through Ui.Run, with one callback or Ui.Answer for each dialog the action
 * is expected to open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alvono.Obretix;
using Alvono.Obretix.AdministrationApplication;
using Xunit;

namespace Obretix.Tests
{
    public class NodeTests
    {
        public NodeTests()
        {
            // Calling Init runs TestHost's static constructor, so the registry and event log point
            // at the test folder before the window or Setup first touches them.
            TestHost.Init();
        }

        /// <summary>
        /// Reloads the mailbox by its Id from a new Setup, so assertions see what was persisted
        /// rather than the object the form is editing.
        /// </summary>
        private static MailBox Saved(MailBox mailbox)
        {
            return (MailBox)new Setup().MailBoxes[mailbox.Id];
        }

        [Fact]
        public void MailboxNode_ShowsItsDetailsRenamesAndDeletes()
        {
            MailBox mailbox = GuiTests.SaveMailbox("Sales", 110);
            using (AdministrationForm form = GuiTests.OpenMainWindow())
            {
                // The mailbox saved just above is the host node's only child, so it is Nodes[0].
                TreeNode host = GuiTests.HostNode(form), node = host.Nodes[0];
                // Selecting the node fills the details pane that GuiTests.Details reads back.
                Ui.Get<TreeView>(form, "tree").SelectedNode = node;
                // The details are compared as an ordered array, so an added, dropped or reordered
                // property line fails the test.
                Assert.Equal(new[]
                    {
                        "Last Report Time=" + DateTime.MinValue, "Last Status Reported=service is not installed",
                        "Receive From=pop3://user@127.0.0.1:110", "Send To=*@corp.example",
                        "Unroutable To=postmaster@corp.example", "Send By=smtp://smtp.corp.example:25"
                    }, GuiTests.Details(form));

                // The label-edit handler is non-public, so it is reached through reflection; the
                // sender is null and the event args carry the node and its new text.
                typeof(AdministrationForm).GetMethod("tree_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { null, new NodeLabelEditEventArgs(node, "Renamed") });
                Assert.Equal("Renamed", node.Text);
                // The rename has to reach the stored configuration, not just the tree text.
                Assert.Equal("Renamed", Saved(mailbox).Name);

                // The Tag is taken before the click because the node leaves the tree on delete;
                // its timer must be stopped afterwards.
                object deleted = node.Tag;
                // The confirmation names the mailbox by its new name and the host as "."; only
                // answering Yes lets the delete go ahead.
                Ui.Run(() => GuiTests.Task(form, node, "&Delete").PerformClick(),
                    Ui.Answer("Are you sure you want to remove mailbox Renamed from configuration of host .?", DialogResult.Yes));
                Assert.Empty(host.Nodes);
                Assert.False(Ui.Get<Timer>(deleted, "timer").Enabled);
                // A fresh Setup proves the removal was saved, not only shown.
                Assert.Empty(new Setup().MailBoxes);
            }
        }

        [Fact]
        public void MailboxNode_TestsItsSettingsAgainstThePop3Server()
        {
            // Pop3Script accepts the password "secret" unless changed, so the first test of the
            // settings succeeds.
            var pop3 = new Pop3Script();
            using (var server = new ScriptServer("+OK ready", pop3.Reply))
            {
                GuiTests.SaveMailbox("Sales", server.Port);
                using (AdministrationForm form = GuiTests.OpenMainWindow())
                {
                    TreeNode node = GuiTests.HostNode(form).Nodes[0];
                    Ui.Run(() => GuiTests.Task(form, node, "&Test Mailbox Settings").PerformClick(),
                        Ui.Answer("Successfuly opened mailbox pop3://user@127.0.0.1:" + server.Port + ".", DialogResult.OK));
                    // Changing the script's password makes its PASS reply "-ERR", so the same
                    // button now reports that the mailbox cannot be opened.
                    pop3.Password = "changed";
                    Ui.Run(() => GuiTests.Task(form, node, "&Test Mailbox Settings").PerformClick(),
                        Ui.Answer("Can not open mailbox pop3://user@127.0.0.1:" + server.Port + ". Connection to", DialogResult.OK));
                }
            }
        }

        [Fact]
        public void MailboxProperties_ValidateAndSaveKeepingPasswordsUnlessRetyped()
        {
            MailBox mailbox = GuiTests.SaveMailbox("Sales", 110);
            using (AdministrationForm form = GuiTests.OpenMainWindow())
            {
                TreeNode node = GuiTests.HostNode(form).Nodes[0];
                // Kept outside the callback so the test can check after Ui.Run returns that OK
                // closed and disposed the dialog.
                Form shown = null;
                Ui.Run(() => GuiTests.Task(form, node, "&Properties").PerformClick(), dialog =>
                {
                    shown = dialog;
                    Assert.Equal("Mailbox Properties: Sales", dialog.Text);
                    // The stored password is shown only as a mask, never as its text.
                    Assert.Equal("********", Ui.Get<TextBox>(dialog, "incomingPassword").Text);
                    // Choosing static addressing makes the delivery address required; until it is
                    // filled, OK and Apply stay disabled and the error provider marks the field.
                    Ui.Get<RadioButton>(dialog, "staticAddressingOption").Checked = true;
                    Assert.False(Ui.Get<Button>(dialog, "okButton").Enabled || Ui.Get<Button>(dialog, "applyButton").Enabled);
                    Assert.Equal("This field is required.", Ui.Get<ErrorProvider>(dialog, "errorProvider").GetError(Ui.Get<Control>(dialog, "deliveryAddress")));
                    Ui.Get<Control>(dialog, "deliveryAddress").Text = "sales@example.com";
                    // Turning on SSL for sending changes the outgoing port to 465.
                    Ui.Get<CheckBox>(dialog, "smtpUseSsl").Checked = true;
                    Assert.Equal(465, Ui.Get<NumericUpDown>(dialog, "outgoingPort").Value);
                    // Focusing the password fields and leaving them unchanged must not overwrite
                    // the stored passwords with the mask, as the saved values checked below show.
                    Ui.Get<TextBox>(dialog, "incomingPassword").Focus();
                    Ui.Get<TabControl>(dialog, "tabs").SelectedTab = Ui.Get<TabPage>(dialog, "outgoingMailPage");
                    Ui.Get<TextBox>(dialog, "outgoingPassword").Focus();
                    Ui.Click(dialog, "applyButton");
                    // A successful Apply saves and disables Apply until something changes again.
                    Assert.False(Ui.Get<Button>(dialog, "applyButton").Enabled);
                    MailBox applied = Saved(mailbox);
                    Assert.Equal("secret", applied.Password);
                    // With one delivery address the mailbox uses a MailBoxRouter, whose account
                    // holds the sending settings.
                    MailAccount account = ((MailBoxRouter)applied.Router).Account;
                    Assert.Equal(new object[] { "sales@example.com", 465, true, "relay-secret" }, new object[] { account.Address, account.Port, account.UseSsl, account.Password });
                    Ui.Get<NumericUpDown>(dialog, "incomingPort").Value = 1110;
                    Ui.Click(dialog, "applyButton");
                    // After the port change has been applied, a new change must enable Apply
                    // again.
                    Ui.Get<CheckBox>(dialog, "pop3UseSsl").Checked = true;
                    Assert.True(Ui.Get<Button>(dialog, "applyButton").Enabled);
                    Ui.Get<Control>(dialog, "mailboxName").Text = "Sales desk";
                    // Only a retyped password replaces the stored one.
                    Ui.Get<TextBox>(dialog, "incomingPassword").Text = "retyped";
                    Ui.Click(dialog, "okButton");
                });
                Assert.True(shown.IsDisposed);
                Assert.Equal("Sales desk", node.Text);
                // The details pane refreshes with the 465 port applied earlier.
                Assert.Contains("Send By=smtp://smtp.corp.example:465", GuiTests.Details(form));
                Assert.Equal(new[] { "Sales desk", "retyped" }, new[] { Saved(mailbox).Name, Saved(mailbox).Password });
            }
        }

        [Fact]
        public void HostProperties_SaveTheScheduleShowTheLogAndTheLicense()
        {
            GuiTests.SaveMailbox("Sales", 110);
            // The entry goes to the test folder's event log and must appear at the top of the
            // dialog's event list.
            EventLog.WriteEntry(Service.ApplicationCode, "Host dialog test entry", EventLogEntryType.Warning);
            // The key file sits under a relative folder, named by the product id in braced form.
            string keyFolder = Path.Combine("Alvono Software", "PID"), keyFile = Path.Combine(keyFolder, ProductLicense.ProductId.ToString("B") + ".vmi");
            Directory.CreateDirectory(keyFolder);
            // The copied key has fields that decode but a wrong checksum, so the dialog must
            // report the product as not licensed.
            File.Copy(TestHost.WriteInvalidKey(ProductLicense.ProductId, "Jane Roe"), keyFile, true);
            try
            {
                using (AdministrationForm form = GuiTests.OpenMainWindow())
                {
                    // Collects every dialog shown so that all of them can be checked for disposal
                    // at the end.
                    var shown = new System.Collections.Generic.List<Form>();
                    // Two callbacks: the first handles the properties dialog, the second the
                    // license wizard its Enter License button opens.
                    Ui.Run(() => GuiTests.Task(form, GuiTests.HostNode(form), "&Properties").PerformClick(), dialog =>
                    {
                        shown.Add(dialog);
                        Assert.Equal("Mail Transfer Host: My Computer", dialog.Text);
                        // No service is installed, so start, stop and restart are all disabled.
                        Assert.False(Ui.Get<Button>(dialog, "startButton").Enabled || Ui.Get<Button>(dialog, "stopButton").Enabled || Ui.Get<Button>(dialog, "restartButton").Enabled);
                        Ui.Get<NumericUpDown>(dialog, "transferInterval").Value = 9;
                        Ui.Get<NumericUpDown>(dialog, "sessionTimeout").Value = 3;
                        // This box is stored inverted, as VerboseLog false in the final check.
                        Ui.Get<CheckBox>(dialog, "skipInformationEventsCheckbox").Checked = true;
                        Ui.Get<CheckBox>(dialog, "disableConcurrentConnectionsCheckbox").Checked = true;
                        // Stored as DisableReporting true in the final check.
                        Ui.Get<CheckBox>(dialog, "disableServiceMonitoringCheckbox").Checked = true;
                        Ui.Click(dialog, "applyButton");

                        // Page 1 lists the event log with the newest entry first.
                        Ui.Get<TabControl>(dialog, "pages").SelectedIndex = 1;
                        ListView events = Ui.Get<ListView>(dialog, "eventList");
                        Assert.Equal("Host dialog test entry", events.Items[0].SubItems[1].Text);
                        Assert.Equal(1, events.Items[0].ImageIndex);
                        EventLog.WriteEntry(Service.ApplicationCode, "Newer entry", EventLogEntryType.Error);
                        // After Refresh the entry written since the dialog opened moves to the
                        // top; selecting it shows its text and enables Copy.
                        Ui.Click(dialog, "refreshButton");
                        events.Items[0].Selected = true;
                        Assert.Equal("Newer entry", Ui.Get<TextBox>(dialog, "eventDetails").Text);
                        Assert.True(Ui.Get<Button>(dialog, "copyButton").Enabled);

                        Ui.Get<TabControl>(dialog, "pages").SelectedIndex = 2;
                        // Page 2 shows the license state of the invalid key.
                        Assert.Equal("NOT LICENSED", Ui.Get<TextBox>(dialog, "licenseValid").Text);
                        // Removing deletes the key file and disables the button, as there is
                        // nothing left to remove.
                        Ui.Click(dialog, "removeLicenseButton");
                        Assert.False(File.Exists(keyFile));
                        Assert.False(Ui.Get<Button>(dialog, "removeLicenseButton").Enabled);
                        Ui.Click(dialog, "enterLicenseButton");
                        Ui.Click(dialog, "okButton");
                    }, wizard =>
                    {
                        shown.Add(wizard);
                        Assert.IsType<LicenseWizard>(wizard);
                        // Cancelling returns to the properties dialog, which the first callback
                        // then closes with OK.
                        wizard.DialogResult = DialogResult.Cancel;
                    });
                    Assert.True(shown.TrueForAll(dialog => dialog.IsDisposed));
                }
            }
            finally
            {
                // Removes the key even when an assertion fails, so later tests start without one.
                File.Delete(keyFile);
            }
            Setup saved = new Setup();
            // TotalMinutes is a double, so the expected minutes are written as 9.0 and 3.0 to
            // compare equal once boxed.
            Assert.Equal(new object[] { 9.0, 3.0, false, true, true },
                new object[] { saved.SchedulerInterval.TotalMinutes, saved.SessionTimeout.TotalMinutes, saved.VerboseLog, saved.DisableConcurrentConnections, saved.DisableReporting });
        }
    }
}
