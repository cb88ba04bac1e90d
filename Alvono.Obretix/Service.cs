/*
 * Runs the polling schedule of the service. The constructor reads settings from Setup.Current and
 * creates disarmed timers: one that visits every enabled mailbox in turn, or one per enabled
 * mailbox. Start checks the license for the local host and arms the timers; Pause and Continue
 * change their due time; Stop also terminates running sessions. Each tick creates a Session for a
 * mailbox and keeps it in a shared list under lock so Stop can reach it.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Net.Mail;
using System.Threading;
using System.ServiceProcess;

namespace Alvono.Obretix
{
    /// <summary>
    /// Encapsulates main Obretix Service functionality.
    /// </summary>
    public class Service
    {
        public const int MajorVersion = 5;
        public const int MinorVersion = 1;
        public const string ApplicationCode = "ObretixSvc";

        private ArrayList timers;
        private ArrayList sessions;
        private TimeSpan interval;

        private bool stopRequested;

        /// <summary>
        /// Gets the version code of the current instance of <see cref="Service"/> class.
        /// </summary>
        public static string VersionCode
        {
            get
            {
                AssemblyName name = Assembly.GetExecutingAssembly().GetName();
                return string.Format("{0}/{1}",
                    name.Name,
                    name.Version.ToString(3));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Service"/> class.
        /// </summary>
        public Service()
        {
            Log.Verbose = Setup.Current.VerboseLog;
            Activity.Disabled = Setup.Current.DisableReporting;
            this.interval = Setup.Current.SchedulerInterval;
            this.sessions = new ArrayList();
            this.timers = new ArrayList(Setup.Current.MailBoxes.Values.Count);
            // With concurrency disabled, a single timer serves all mailboxes one after another.
            // Otherwise each enabled mailbox has its own timer and transfers may overlap.
            if (Setup.Current.DisableConcurrentConnections)
            {
                // An infinite due time creates the timer disarmed; Start or Continue arms it.
                Timer timer = new Timer(new TimerCallback(this.ExecuteAll),
                    null, TimeSpan.FromMilliseconds(Timeout.Infinite), this.interval);
                this.timers.Add(timer);
            }
            else
            {
                foreach (MailBox mailbox in Setup.Current.MailBoxes.Values)
                {
                    // Disabled mailboxes get no timer at all, so enabling one later takes effect
                    // only in a newly constructed Service.
                    if (!mailbox.Disabled)
                    {
                        Timer timer = new Timer(new TimerCallback(this.ExecuteMailbox),
                            mailbox, TimeSpan.FromMilliseconds(Timeout.Infinite), this.interval);
                        this.timers.Add(timer);
                    }
                }
            }
        }

        ~Service()
        {
            // The finalizer disposes the timers so no further callbacks are scheduled.
            if (this.timers != null)
            {
                foreach (Timer timer in this.timers)
                    timer.Dispose();
                this.timers.Clear();
            }
        }

        /// <summary>
        /// Starts the Obretix Service.
        /// </summary>
        public void Start()
        {
            // The parameterless HostName stands for the local machine.
            ProductLicense license = new ProductLicense(new HostName());
            if (license.IsValid)
            {
                Log.Report(Service.ApplicationCode,
                    string.Format("{0} licensed for {1}", Service.VersionCode, license.Details.Name),
                    System.Diagnostics.EventLogEntryType.Information);
                this.stopRequested = false;
                // A zero due time fires each timer at once, then repeats every interval.
                foreach (Timer timer in this.timers)
                    timer.Change(TimeSpan.Zero, this.interval);
            }
            else
            {
                // When the license is not valid, the timers stay disarmed and the flag makes any
                // callback return without work.
                this.stopRequested = true;
                this.ReportUnlicensed();
            }
        }

        /// <summary>
        /// Pauses the Obretix Service.
        /// </summary>
        public void Pause()
        {
            foreach (Timer timer in this.timers)
                timer.Change(TimeSpan.FromMilliseconds(Timeout.Infinite), this.interval);
        }

        /// <summary>
        /// Continues the Obretix Service.
        /// </summary>
        public void Continue()
        {
            foreach (Timer timer in this.timers)
                timer.Change(TimeSpan.Zero, this.interval);
        }

        /// <summary>
        /// Stops the Obretix Service.
        /// </summary>
        public void Stop()
        {
            // The flag is set before pausing, so a callback already queued returns without
            // starting a new session.
            this.stopRequested = true;
            this.Pause();
            // Terminate can wait up to five seconds per session while this lock is held, so
            // sessions that finish meanwhile wait here before they can remove themselves.
            lock (this.sessions)
                foreach (Session session in sessions)
                    session.Terminate();
        }

        private void ExecuteMailbox(object state)
        {
            if (!stopRequested)
            {
                // Execute blocks this thread-pool callback until the transfer ends or times out. A
                // tick for a mailbox that is still busy is turned away inside Session by its
                // Monitor.TryEnter.
                Session session = new Session((MailBox)state);
                lock (this.sessions)
                    this.sessions.Add(session);
                session.Execute();
                lock (this.sessions)
                    this.sessions.Remove(session);
            }
        }

        private void ExecuteAll(object state)
        {
            // Mailboxes run one after another on this callback, so a slow transfer delays every
            // mailbox after it.
            foreach (MailBox mailbox in Setup.Current.MailBoxes.Values)
                if (!mailbox.Disabled)
                    ExecuteMailbox(mailbox);
        }

        private void ReportUnlicensed()
        {
            Log.Report(Service.ApplicationCode,
                string.Format("Unlicensed copy of {0}. Please activate the product with "+
                    "the license certificate. More details at https://pelnolio.com/",
                    Service.VersionCode),
                System.Diagnostics.EventLogEntryType.Error);
        }
    }
}
