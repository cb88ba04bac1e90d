/*
 * Checks a mailbox's POP3 settings by opening and then closing a connection, and reports the
 * outcome in a message box. The tester acts as its own settings and credentials source for the
 * Pop3Protocol it creates, so the values passed to the constructor are what the protocol works
 * with.
 */
using System;
using System.Windows.Forms;
using Alvono.Security;
using Alvono.Net;
using Alvono.Mail.Pop3;

namespace Alvono.Obretix.AdministrationApplication
{
	public class MailboxTester: IPop3Settings, ICredentials
	{
        #region Construction

        public MailboxTester(string host,
                             int port,
                             bool useSsl,
                             string login,
                             string password)
		{
            this.host = host;
            this.port = port;
            this.useSsl = useSsl;
            this.login = login;
            this.password = password;
            // The fields are assigned before the protocol is created with this object as its
            // settings. The command delay comes from the current global Setup.
            this.protocol = new Pop3Protocol(this, Setup.Current.Pop3CommandDelay);
		}
        
        #endregion

        #region Utility

        public bool Execute()
        {
            // No owner window is passed on to the message box.
            return this.Execute(null);
        }

        public bool Execute(IWin32Window owner)
        {
            // The connection is opened and closed without reading any mail, and an exception from
            // either call counts as a failure.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.protocol.Open();
                this.protocol.Close();
                // The wait cursor is reset on both the success and failure paths before the
                // message box is shown.
                Cursor.Current = Cursors.Default;
                MessageBox.Show(owner, string.Format("Successfuly opened mailbox {0}.", this.protocol), "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch(Exception e)
            {
                Cursor.Current = Cursors.Default;
                // The protocol's text and the exception message go into the error box, and the
                // method returns false instead of rethrowing.
                MessageBox.Show(owner, string.Format("Can not open mailbox {0}. {1}.", this.protocol, e.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        
        #endregion

        #region Implementation

        private string host;
        private int port;
        private string login;
        private string password;
        private Pop3Protocol protocol;
        private bool useSsl;

        #endregion

        #region IPop3Settings Members

        public int Port
        {
            get
            {
                return this.port;
            }
        }

        public string Host
        {
            get
            {
                return this.host;
            }
        }

        public bool UseSsl
        {
            get
            {
                return this.useSsl;
            }
            // Unlike the other settings, the SSL flag also has a setter.
            set
            {
                this.useSsl = value;
            }
        }

        public string Login
        {
            get
            {
                return this.login;
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
        }

        public string Domain
        {
            get
            {
                // The domain is always empty, so the credentials consist of the login and password
                // alone.
                return string.Empty;
            }
        }

        #endregion
    }
}
