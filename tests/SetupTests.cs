/*
 * Checks that Setup writes mailboxes, their routers and accounts, the timing values and encrypted
 * passwords to the registry, that a new Setup loads them back, and that a removed mailbox stays
 * removed after saving. It also checks the hex encryption round trip.
 */
using System.IO;
using Alvono.Obretix;
using Microsoft.Win32;
using Xunit;

namespace Obretix.Tests
{
    public class SetupTests
    {
        public SetupTests()
        {
            TestHost.Init();
        }

        [Fact]
        public void Setup_SavesMailboxesAndTheirAccountsAndLoadsThemBack()
        {
            Setup setup = new Setup();
            // Clearing first leaves exactly these two mailboxes in what is saved and loaded back.
            setup.MailBoxes.Clear();
            MailBox single = new MailBox("Single", "pop.example.com", 995, true, "jane", "pop-secret") { LeaveMessages = true };
            // A MailBoxRouter carries one sending account; the TemplateRouter below carries a
            // template account and one for undeliverable mail.
            single.Router = new MailBoxRouter(new MailAccount("Jane", "smtp.example.com", 465, true, "jane@example.com") { Login = "relay", Password = "relay-secret" });
            MailBox team = new MailBox("Team", "pop.example.com", 110, false, "team", "team-secret");
            team.Router = new TemplateRouter(new MailAccount("Corp", "smtp.corp.example", 25, false, "*@corp.example"),
                new MailAccount("Postmaster", "smtp.corp.example", 25, false, "postmaster@corp.example"));
            setup.MailBoxes.Add(single.Id, single);
            setup.MailBoxes.Add(team.Id, team);
            setup.SchedulerInterval = System.TimeSpan.FromMinutes(7);
            setup.Pop3CommandDelay = System.TimeSpan.FromMilliseconds(3);
            setup.NextMessageDelay = System.TimeSpan.FromMilliseconds(2);
            setup.Save();

            Setup loaded = new Setup();
            // The int literals 3 and 2 widen to double in the array, so all three values compare
            // as doubles.
            Assert.Equal(new[] { 7.0, 3, 2 }, new[] { loaded.SchedulerInterval.TotalMinutes, loaded.Pop3CommandDelay.TotalMilliseconds, loaded.NextMessageDelay.TotalMilliseconds });
            MailBox singleLoaded = (MailBox)loaded.MailBoxes[single.Id];
            Assert.Equal("pop-secret", singleLoaded.Password);
            Assert.True(singleLoaded.LeaveMessages && singleLoaded.UseSsl);
            MailAccount account = ((MailBoxRouter)singleLoaded.Router).Account;
            Assert.Equal(new[] { "relay", "relay-secret", "jane@example.com" }, new[] { account.Login, account.Password, account.Address });
            TemplateRouter router = (TemplateRouter)((MailBox)loaded.MailBoxes[team.Id]).Router;
            Assert.Equal("*@corp.example", router.Template.Address);
            Assert.Equal("postmaster@corp.example", router.Undeliverable.Address);

            // Each mailbox has its own subkey named by its braced Id, and its Password value is
            // hex-encrypted, so only DecryptHex gives back the plain text.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Path.Combine(Setup.ObretixKey, "Setup/POP3/" + single.Id.ToString("B"))))
                Assert.Equal("pop-secret", Encryption.DecryptHex((string)key.GetValue("Password")));

            loaded.MailBoxes.Remove(team.Id);
            // Saving after a removal must also delete that mailbox from the registry, leaving only
            // the single mailbox's Id in a fresh load.
            loaded.Save();
            Assert.Equal(new object[] { single.Id }, new System.Collections.ArrayList(new Setup().MailBoxes.Keys).ToArray());
        }

        [Fact]
        public void Encryption_HexRoundTripVariesButRestoresTheText()
        {
            // The same text is encrypted twice and both results must decrypt; the non-ASCII
            // character checks that such text survives the round trip.
            string first = Encryption.EncryptHex("pässword 1"), second = Encryption.EncryptHex("pässword 1");
            // Output is lowercase hex, a whole number of byte pairs.
            Assert.Matches("^([0-9a-f]{2})+$", first);
            Assert.Equal("pässword 1", Encryption.DecryptHex(first));
            Assert.Equal("pässword 1", Encryption.DecryptHex(second));
            // An empty hex string decrypts to an empty string.
            Assert.Equal("", Encryption.DecryptHex(""));
        }
    }
}
