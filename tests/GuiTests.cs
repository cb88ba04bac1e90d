/*
 * Drives the administration window and its dialogs in process. Ui.Run performs an action and hands
 * each window it opens to the next answer in turn. Private controls and timers are reached by
 * field name through Ui.Get. Each test first resets the test host and deletes the per-user UI
 * settings, so no test sees another's state.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Alvono.Obretix;
using Alvono.Obretix.AdministrationApplication;
using Microsoft.Win32;
using UtilityLibrary.Wizards;
using Xunit;

namespace Obretix.Tests
{
    public class GuiTests
    {
        /// <summary>
        /// The opening words of the licence prompt shown when the window opens on an unlicensed
        /// host; the first test spells out the full text.
        /// </summary>
        private const string Unlicensed = "Mail transfer host ";

        public GuiTests()
        {
            TestHost.Init();
            // Passing false means a missing key is not an error, so the first test in a run does
            // not fail here.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Alvono Software\Obretix\UI", false);
        }

        /// <summary>
        /// Replaces every saved mailbox with one POP3 mailbox on the loopback address. Its template
        /// router sends corp.example addresses through a relay account with a postmaster fallback,
        /// and the setup is saved for the window to load.
        /// </summary>
        internal static MailBox SaveMailbox(string name, int port)
        {
            Setup setup = new Setup();
            setup.MailBoxes.Clear();
            MailBox mailbox = new MailBox(name, "127.0.0.1", port, false, "user", "secret");
            mailbox.Router = new TemplateRouter(new MailAccount("*@corp.example", "smtp.corp.example", 25, false, "*@corp.example") { Login = "relay", Password = "relay-secret" },
                new MailAccount("postmaster@corp.example", "smtp.corp.example", 25, false, "postmaster@corp.example"));
            setup.MailBoxes.Add(mailbox.Id, mailbox);
            setup.Save();
            return mailbox;
        }

        internal static AdministrationForm OpenMainWindow()
        {
            AdministrationForm form = null;
            // Answering No to the licence prompt skips the licence wizard; the first test answers
            // Yes and gets LicenseWizard.
            Ui.Run(() => form = new AdministrationForm(), Ui.Answer(Unlicensed, DialogResult.No));
            form.Show();
            return form;
        }

        internal static TreeNode HostNode(AdministrationForm form)
        {
            // Nodes[0] is the root; its first child is the local host.
            return Ui.Get<TreeView>(form, "tree").Nodes[0].Nodes[0];
        }

        internal static ToolStripItem Task(AdministrationForm form, TreeNode node, string name)
        {
            // Selecting the node raises AfterSelect, which refills the Action menu, so its items
            // can be read without opening it.
            Ui.Get<TreeView>(form, "tree").SelectedNode = node;
            return Ui.Get<ToolStripMenuItem>(form, "actionMenu").DropDownItems.Cast<ToolStripItem>().First(item => item.Text == name);
        }

        internal static string[] Details(AdministrationForm form)
        {
            // Each row becomes "Name=Value", as in "Service Status=Not installed".
            return Ui.Get<ListView>(form, "details").Items.Cast<ListViewItem>().Select(item => item.Text + "=" + item.SubItems[1].Text).ToArray();
        }

        internal static void Next(Form wizard)
        {
            // Clicks the Next button of the wizard control held in the form's wizardForm field.
            Ui.Click(Ui.Get<WizardForm>(wizard, "wizardForm"), "nextButton");
        }

        internal static int PageIndex(Form wizard)
        {
            return Ui.Get<WizardForm>(wizard, "wizardForm").PageIndex;
        }

        [Fact]
        public void MainWindow_ShowsTheHostWithItsMailboxesAndOffersTheLicenseWizard()
        {
            SaveMailbox("Sales", 110);
            AdministrationForm form = null;
            Ui.Run(() => form = new AdministrationForm(),
                Ui.Answer(Unlicensed + Environment.MachineName + " does not have valid license key installed.", DialogResult.Yes),
                wizard =>
                {
                    Assert.IsType<LicenseWizard>(wizard);
                    wizard.DialogResult = DialogResult.Cancel;
                });
            using (form)
            {
                form.Show();
                TreeNode root = Ui.Get<TreeView>(form, "tree").Nodes[0];
                Assert.Equal("Pelnolio POP3 Connector", root.Text);
                Assert.Equal(Environment.MachineName + " (local computer)", root.Nodes[0].Text);
                // Icon 5 is the local host whose service is not installed here.
                Assert.Equal(5, root.Nodes[0].ImageIndex);
                Assert.Equal(new[] { "Sales" }, root.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Equal((int)ImageListIndex.Mailbox, root.Nodes[0].Nodes[0].ImageIndex);
                Assert.True(Ui.Get<TreeView>(form, "tree").ImageList.Images.Count > (int)ImageListIndex.DisabledMailbox);
                Ui.Get<TreeView>(form, "tree").SelectedNode = root.Nodes[0];
                // The test host has no service installed, so the host shows only this detail.
                Assert.Equal(new[] { "Service Status=Not installed" }, Details(form));
                ToolStripMenuItem help = (ToolStripMenuItem)form.MainMenuStrip.Items[1];
                // The first Help item is Contents; here it ends in a message that the help viewer
                // could not load.
                Ui.Run(() => help.DropDownItems[0].PerformClick(), Ui.Answer("The help viewer could not load.", DialogResult.OK));
            }
        }

        [Fact]
        public void ConnectToARemoteComputerFailsHereAndDisconnectRemovesTheHost()
        {
            SaveMailbox("Sales", 110);
            using (AdministrationForm form = OpenMainWindow())
            {
                TreeNode root = Ui.Get<TreeView>(form, "tree").Nodes[0];
                // Connecting types "mailhost" into the computer dialog and confirms it. The
                // connection then fails with a message, so the root keeps only the local host.
                Ui.Run(() => Task(form, root, "&Connect to another computer...").PerformClick(),
                    dialog =>
                    {
                        Ui.Get<TextBox>(dialog, "computerName").Text = "mailhost";
                        dialog.DialogResult = DialogResult.OK;
                    },
                    Ui.Answer("Can not connect to computer 'mailhost'.", DialogResult.OK));
                Assert.Single(root.Nodes);

                object host = root.Nodes[0].Tag, mailbox = root.Nodes[0].Nodes[0].Tag;
                Task(form, root.Nodes[0], "&Disconnect").PerformClick();
                Assert.Empty(root.Nodes);
                // Disconnecting must also stop the polling timers of the host and of its mailbox.
                Assert.False(Ui.Get<Timer>(host, "timer").Enabled || Ui.Get<Timer>(mailbox, "timer").Enabled);
            }
        }

        [Fact]
        public void ServiceTasksWaitForAServiceAndStartKeepsTheLicenseCheck()
        {
            SaveMailbox("Sales", 110);
            using (AdministrationForm form = OpenMainWindow())
            {
                TreeNode host = HostNode(form);
                // ServiceControlTask enables a task only when the service is installed and in the
                // matching status, so all three are off here.
                foreach (string name in new[] { "&Restart", "&Start", "S&top" })
                    Assert.False(Task(form, host, name).Enabled);
                // A disabled menu item ignores PerformClick, so Start's handler is called directly
                // to reach its licence check.
                IAdministrativeTask start = ((IAdministrationNode)host.Tag).Tasks.Cast<IAdministrativeTask>().First(task => task.Name == "&Start");
                Ui.Run(() => start.Select(null, EventArgs.Empty),
                    Ui.Answer("Valid license key is required for service operation.", DialogResult.OK));
            }
        }
    }
}
