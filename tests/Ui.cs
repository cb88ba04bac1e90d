/*
 * Runs an action that opens modal forms and answers each newly shown form with the next step,
 * using a background watcher thread. Forms open before the call are snapshotted so they are never
 * taken as steps. Each step is posted onto its form's own thread with BeginInvoke. The first
 * exception from any step or timeout is kept in shared state and rethrown after the call returns.
 * The reflection helpers reach private controls and fields that the steps need.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Obretix.Tests
{
    /// <summary>
    /// Answers the modal forms that a call opens: each step gets the next form that opens, on that form's thread.
    /// </summary>
    public static class Ui
    {
        public static void Run(Action call, params Action<Form>[] steps)
        {
            // Starts with every form already open, so only forms the call opens count as steps;
            // each matched form is added too, so a form is used by at most one step.
            var handled = new List<Form>();
            foreach (Form open in Application.OpenForms)
                handled.Add(open);
            Exception failure = null;
            // The watcher runs beside call(), which blocks on the calling thread while a modal
            // form is shown, so the steps cannot run inline.
            var watcher = new Thread(() =>
            {
                foreach (Action<Form> step in steps)
                {
                    Form form = null;
                    // Polls every 50 ms for up to 20 s per step, and stops early once any failure
                    // is recorded.
                    for (DateTime end = DateTime.Now.AddSeconds(20); form == null && failure == null && DateTime.Now < end; Thread.Sleep(50))
                    {
                        try
                        {
                            // Enumerating OpenForms from this thread can throw
                            // InvalidOperationException while forms open or close on the UI
                            // thread; such a pass is just retried.
                            foreach (Form open in Application.OpenForms)
                                if (open.Visible && !handled.Contains(open))
                                    form = open;
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                    if (form == null)
                    {
                        failure = failure ?? new TimeoutException("No form opened for step " + (handled.Count + 1));
                        return;
                    }
                    handled.Add(form);
                    Thread.Sleep(100);
                    // Posts the step onto the form's own thread, as controls must be touched
                    // there; the watcher moves straight on to wait for the next form, which may be
                    // a box the step itself opens.
                    form.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            step(form);
                        }
                        catch (Exception error)
                        {
                            // Only the first failure is kept, and the form is closed so that the
                            // blocked ShowDialog returns and call() can finish.
                            failure = failure ?? error;
                            form.Close();
                        }
                    }));
                }
            }) { IsBackground = true };
            watcher.Start();
            call();
            // Waits at most 30 s for the remaining steps; a background thread still waiting after
            // that does not keep the process alive.
            watcher.Join(TimeSpan.FromSeconds(30));
            if (failure != null)
                throw new Exception("A step failed: " + failure.Message, failure);
        }

        /// <summary>A private field of a form or control.</summary>
        public static T Get<T>(object owner, string name)
        {
            // Walks up the base types because GetField with NonPublic does not return private
            // fields declared on a base class, for example a field declared by a base form.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>Clicks a button of a form or control.</summary>
        public static void Click(object owner, string button)
        {
            Get<Button>(owner, button).PerformClick();
        }

        /// <summary>The text of a message box.</summary>
        public static string Message(Form messageBox)
        {
            // Reads the private field msgbox_text of the message box form; a form without it makes
            // GetField return null and this line throw.
            return (string)messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(messageBox);
        }

        /// <summary>A step that checks a message box's text and answers it.</summary>
        public static Action<Form> Answer(string expectedStart, DialogResult result)
        {
            return form =>
            {
                string text = Message(form);
                // The box is dismissed before the assertion, so a wrong text still closes it; the
                // assertion error then reaches Run's catch and is reported as the failure.
                form.DialogResult = result;
                form.Close();
                Xunit.Assert.StartsWith(expectedStart, text);
            };
        }
    }
}
