/*
 * Performs one POP3 transfer for a mailbox on a worker thread, while the calling thread watches
 * for inactivity. Execute holds the mailbox's monitor, starts the worker and polls every 100 ms.
 * It terminates the worker when lastActivity, refreshed by protocol activity events and after each
 * message, falls further behind than the configured session timeout. The worker logs in, counts
 * messages, walks them by index under a 30-second keep-alive timer, and uses MessageRecords so
 * that completed messages and addresses are not delivered again. Wrapped errors are logged and
 * reported through Activity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvono.Obretix.Mail;
using Alvono.Mail.Pop3;
using System.Threading;
using System.IO;

namespace Alvono.Obretix
{
    /// <summary>
    /// Represents separate POP3 session.
    /// </summary>
    public class Session
    {
        private MailBox mailbox;
        private Thread thread;

        /// <summary>
        /// Count and size are read after login and again after the message loop; the loop bound and
        /// progress texts use Count.
        /// </summary>
        private MailBoxStatistic total;
        /// <summary>
        /// Written by the worker thread and by activity events, and read by Execute's watch loop.
        /// </summary>
        private DateTime lastActivity;

        /// <summary>
        /// volatile so the worker's message loop sees the flag set by Terminate on another thread
        /// without locking.
        /// </summary>
        private volatile bool stopRequested;

        /// <summary>
        /// Initializes a new instance of the <see cref="Session"/> class.
        /// </summary>
        /// <param name="mailbox">The mailbox.</param>
        public Session(MailBox mailbox)
        {
            this.mailbox = mailbox;
            // A Thread can be started only once, so each Session serves a single Execute; Service
            // creates a new Session on every tick.
            this.thread = new Thread(new ThreadStart(this.thread_Start));
        }

        /// <summary>
        /// Executes mail transfer for the <see cref="MailBox"/>.
        /// </summary>
        public void Execute()
        {
            // The lock is taken on the mailbox object itself, so a second session for the same
            // mailbox returns at once instead of running alongside the first.
            if (!Monitor.TryEnter(this.mailbox))
                return;
            try
            {
                // Reset before starting so the timeout counts from the start of this session.
                this.lastActivity = DateTime.Now;
                this.stopRequested = false;
                this.thread.Start();

                while (this.thread.IsAlive)
                {
                    // With a five-minute SessionTimeout, a worker that has raised no activity for
                    // just over five minutes is terminated; any activity event resets the clock.
                    TimeSpan currentInterval = DateTime.Now - this.lastActivity;
                    if (currentInterval > Setup.Current.SessionTimeout)
                    {
                        Log.Report(Service.ApplicationCode,
                            string.Format("Mail transfer session for {0} does not respond within defined timeout. Aborting.",
                            this.mailbox.Name), System.Diagnostics.EventLogEntryType.Warning);
                        this.Terminate();
                        break;
                    }
                    else
                        Thread.Sleep(100);
                }
            }
            finally
            {
                // Released in finally, so a failure or an aborted worker still lets later ticks
                // run this mailbox.
                Monitor.Exit(this.mailbox);
            }
        }

        /// <summary>
        /// Attempts to abort the session.
        /// </summary>
        public void Terminate()
        {
            this.stopRequested = true;
            // Setting the flag first lets the worker leave its loop between messages; if it has
            // not ended within 5 seconds, the thread is aborted.
            if (this.thread.IsAlive && !this.thread.Join(5000))
                this.thread.Abort();
        }


        private void thread_Start()
        {
            try
            {
                this.TransferMailbox();
            }
            catch (Exception error)
            {
                Exception failure = error;
                StringBuilder report = new StringBuilder();
                // ApplicationException comes from the wrappers below, whose messages already name
                // the failing step, so the stack trace is left out; any other exception includes
                // it.
                if (failure is ApplicationException)
                    report.Append(failure.Message);
                else
                    report.AppendFormat("{0}\nException stack:\n{1}", failure.Message, failure.StackTrace);
                // Appends each inner exception's message in turn; a failed login reads "Can not
                // connect to <name>." followed by the underlying error text.
                while (failure != null)
                {
                    if (failure.InnerException != null)
                        report.AppendFormat(" {0}", failure.InnerException.Message);
                    failure = failure.InnerException;
                }
                // Activity receives the original exception, not the formatted report.
                Activity.ReportFailure(this.mailbox.Id, error);
                Log.Report(Service.ApplicationCode, report.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        private void protocol_ReportActivity(object sender, EventArgs e)
        {
            // Handles activity events from the POP3 protocol and from deliveries, keeping the
            // watch loop in Execute from timing out during real work.
            this.lastActivity = DateTime.Now;
        }

        private void TransferMailbox()
        {
            Log.Report(Service.ApplicationCode,
                string.Format("Started mail transfer session for {0}.",
                this.mailbox.Name), System.Diagnostics.EventLogEntryType.Information);
            Pop3Protocol pop3 = new Pop3Protocol(this.mailbox, Setup.Current.Pop3CommandDelay);
            // The subscription ties protocol traffic to the inactivity clock, so a long download
            // does not count as a hang.
            pop3.ReportActivity += new EventHandler(protocol_ReportActivity);

            try
            {
                this.Login(pop3);
                this.total = this.GetStatistic(pop3);
                Log.Report(Service.ApplicationCode,
                    string.Format("Connected successfully to {0}. {1} message{2} ({3} B) awaiting.",
                    this.mailbox.Name, this.total.Count, this.total.Count == 1 ? string.Empty : "s", this.total.Size), System.Diagnostics.EventLogEntryType.Information);

                TimeSpan keepAliveInterval = TimeSpan.FromSeconds(30);
                // Every 30 seconds the timer pings the server on a pool thread, keeping the
                // connection in use while the session is busy between commands, for example during
                // a slow delivery.
                Timer watchDog = new Timer(new TimerCallback(this.pop3_KeepAlive), pop3,
                    keepAliveInterval, keepAliveInterval);
                try
                {
                    Dictionary<string, bool> existingMessageIds = new Dictionary<string, bool>();
                    // The stop flag is checked before each message, so the message in progress is
                    // finished first.
                    for (int index = 0; index < this.total.Count && !this.stopRequested; index++)
                    {
                        // The id comes back only for messages left on the server; deleted messages
                        // return null. existingMessageIds therefore ends up holding exactly the
                        // records still needed.
                        string messageId = this.TransferMessage(pop3, index);
                        if (messageId != null)
                            existingMessageIds.Add(messageId, true);

                        // Bumped after each message, so Execute measures the gap between messages
                        // rather than the total session length.
                        this.lastActivity = DateTime.Now;
                        if (Setup.Current.NextMessageDelay > TimeSpan.Zero)
                            Thread.Sleep(Setup.Current.NextMessageDelay);
                    }
                    // Counted again after deletions; once the mailbox is empty, every record for
                    // it is dropped.
                    this.total = GetStatistic(pop3);
                    if (this.total.Count == 0)
                        MessageRecords.Clear(this.mailbox.Id);
                    // When stopped early, messages not yet visited are missing from the
                    // dictionary, so pruning is skipped to keep their records.
                    if (!this.stopRequested)
                        MessageRecords.Clear(this.mailbox.Id, existingMessageIds);
                }
                finally
                {
                    watchDog.Dispose();
                }

                // Reached only when the loop finished without an exception; a failure skips logout
                // and goes to the catch below.
                this.Logout(pop3);
            }
            catch
            {
                // drops the connection that a failed session leaves open
                pop3.Dispose();
                // A bare throw keeps the original stack, and thread_Start logs it.
                throw;
            }
            // Success means no exception escaped; individual delivery failures are reported per
            // message and do not stop this.
            Activity.ReportSuccess(this.mailbox.Id);
            Log.Report(Service.ApplicationCode,
                string.Format("Finished mail transfer session for {0}.",
                this.mailbox.Name), System.Diagnostics.EventLogEntryType.Information);
        }

        private void pop3_KeepAlive(object stateInfo)
        {
            try
            {
                Pop3Protocol pop3 = stateInfo as Pop3Protocol;
                if (pop3 != null)
                {
                    // The ping is skipped while a command is running, because this callback runs
                    // on a pool thread alongside the transfer.
                    if (!pop3.IsExecuting)
                        pop3.KeepAlive();
                }
            }
            catch
            {
            }
        }

        private void Login(Pop3Protocol pop3)
        {
            try
            {
                Activity.ReportAction(this.mailbox.Id, "logging in");
                pop3.Open();
            }
            catch (Exception error)
            {
                // Wrapping in ApplicationException gives thread_Start an operator-facing message
                // and keeps the cause as the inner exception.
                throw new ApplicationException(
                    string.Format("Can not connect to {0}.",
                    this.mailbox.Name),
                    error);
            }
        }

        private void Logout(Pop3Protocol pop3)
        {
            try
            {
                Activity.ReportAction(this.mailbox.Id, "logging out");
                pop3.Close();
            }
            catch (Exception error)
            {
                throw new ApplicationException(
                    string.Format("Can not disconnect from {0}.",
                    this.mailbox.Name),
                    error);
            }
        }

        private MailBoxStatistic GetStatistic(Pop3Protocol pop3)
        {
            try
            {
                Activity.ReportAction(this.mailbox.Id, "retrieving statistics");
                // Count and Size both come from the open connection.
                return new MailBoxStatistic(pop3.Count, pop3.Size);
            }
            catch (Exception error)
            {
                throw new ApplicationException(
                    string.Format("Can not retrieve mailbox statistics from {0}.",
                    this.mailbox.Name),
                    error);
            }
        }

        private string GetMessageId(Pop3Protocol pop3, int messageNumber)
        {
            try
            {
                Activity.ReportAction(this.mailbox.Id, string.Format("querying message {0} of {1}",
                    messageNumber + 1, this.total.Count));
                // This id keys the message's MessageRecords entry, so it must stay the same for
                // the same message across sessions.
                return pop3.GetMessageData(messageNumber).Id;
            }
            catch (Exception error)
            {
                throw new ApplicationException(
                    string.Format("Can not get unique identifier of message #{0} from {1}.",
                    messageNumber + 1, this.mailbox.Name),
                    error);
            }
        }

        private TemporaryFile Download(Pop3Protocol pop3, int messageNumber)
        {
            TemporaryFile file = null;
            try
            {
                Activity.ReportAction(this.mailbox.Id, string.Format("downloading message {0} of {1}",
                    messageNumber + 1, this.total.Count));
                // The message is saved to a temporary file so its stream can be read again for the
                // header and for every delivery.
                file = new TemporaryFile();
                pop3.SaveMessage(messageNumber, file.Stream);
                // Closed after writing and reopened by TransferMessage before reading.
                file.Close();
                return file;
            }
            catch (Exception error)
            {
                // A partly written file is removed before the wrapped error propagates.
                if (file != null)
                    file.CleanUp();
                throw new ApplicationException(
                    string.Format("Can not download message #{0} from {1}.",
                    messageNumber + 1, this.mailbox.Name),
                    error);
            }
        }

        private void Delete(Pop3Protocol pop3, int messageNumber)
        {
            try
            {
                Activity.ReportAction(this.mailbox.Id, string.Format("deleting message {0} of {1}",
                    messageNumber + 1, this.total.Count));
                pop3.DeleteMessage(messageNumber);
            }
            catch (Exception error)
            {
                throw new ApplicationException(
                    string.Format("Can not delete message #{0} from {1}.",
                    messageNumber + 1, this.mailbox.Name),
                    error);
            }
        }

        private string TransferMessage(Pop3Protocol pop3, int messageNumber)
        {
            string messageId = GetMessageId(pop3, messageNumber);
            string messageIdResult = messageId;
            // Records are keyed by mailbox id and message id.
            MessageRecords records = new MessageRecords(this.mailbox.Id, messageId);
            // IsCompleted true means every delivery of this message succeeded in an earlier
            // session.
            if (!records.IsCompleted)
            {
                TemporaryFile file = Download(pop3, messageNumber);
                try
                {
                    file.Open();
                    Header header = new Header(messageId, file.Stream);
                    // The same file stream feeds the header parse and all deliveries.
                    Delivery[] deliveries = this.mailbox.GetDeliveries(header, file.Stream, new EventHandler(this.protocol_ReportActivity));
                    bool deliveryCompleted = true;
                    StringBuilder deliveryReport = new StringBuilder();
                    foreach (Delivery delivery in deliveries)
                    {
                        // A per-address flag lets a retry skip destinations already reached: for a
                        // message to A and B where B failed, the next session delivers only to B.
                        if (!records[delivery.Address])
                        {
                            delivery.Process();
                            deliveryReport.Append(delivery.ToString() + "\n");
                            // A failed delivery leaves its flag unset, so it is retried in the
                            // next session.
                            if (delivery.Failed)
                                deliveryCompleted = false;
                            else
                                records[delivery.Address] = true;
                        }
                        else
                            deliveryReport.AppendFormat("{0}:\nAlready delivered. Skipping.\n", delivery.Address);
                    }
                    // Completed only if every attempted delivery succeeded; an empty delivery list
                    // also counts as completed, so such a message is deleted unless LeaveMessages
                    // is set.
                    records.IsCompleted = deliveryCompleted;
                    if (deliveryCompleted && !this.mailbox.LeaveMessages)
                    {
                        Delete(pop3, messageNumber);
                        // A null result tells the caller the message is gone and its record may be
                        // pruned.
                        messageIdResult = null;
                    }

                    // Logged as SuccessAudit or FailureAudit according to the delivery status.
                    Log.Report(Service.ApplicationCode,
                        string.Format("Report for message {0} of {1} from {2}.\n\n" +
                        "Delivery report:\n" +
                        "Status: {3}\n" +
                        "{4}\n" +
                        "Message details:\n" +
                        "Id: {5} ({6})\n" +
                        "Size: {7}\n" +
                        "Subject: {8}\n" +
                        "From: {9}\n" +
                        "To: {10}\n" +
                        "Cc: {11}",
                        messageNumber + 1, this.total.Count, this.mailbox.Name,
                        deliveryCompleted ? "Completed" : "Not completed",
                        deliveryReport,
                        header.MessageId, messageId,
                        file.Stream.Length,
                        header.Subject, header.From, header.To, header.Cc),
                        deliveryCompleted ? System.Diagnostics.EventLogEntryType.SuccessAudit : System.Diagnostics.EventLogEntryType.FailureAudit);
                }
                finally
                {
                    // The temporary file is removed whether delivery succeeded or threw.
                    file.CleanUp();
                }
            }
            else if (!this.mailbox.LeaveMessages)
            {
                // The message was completed earlier but is still on the server, for example
                // because deletion failed after the record was written. With LeaveMessages set,
                // nothing happens and the id is returned so its record survives.
                Log.Report(Service.ApplicationCode,
                    string.Format("Message identified as {0} was successfully processed in " +
                    "previous mail transfer sessions for {1}. Deleting message from mailbox.",
                    messageId, this.mailbox.Name), System.Diagnostics.EventLogEntryType.Information);
                Delete(pop3, messageNumber);
                messageIdResult = null;
            }

            // Either the message id, keeping its record, or null when the message was deleted.
            return messageIdResult;
        }
    }
}
