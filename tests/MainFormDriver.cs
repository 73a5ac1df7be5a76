// The forms share Mono's one message loop, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Access_Control.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Starts MainForm on the stand-in as the program does, with a descriptor store of the test's
    /// own, and drives it by its controls' names.
    /// </summary>
    public abstract class MainFormDriver : IDisposable
    {
        protected readonly MainForm form;
        private readonly string store = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid());

        protected MainFormDriver()
        {
            WindowsSecurityStandIn.StandIn.Install();
            Environment.SetEnvironmentVariable("WINDOWS_SECURITY_STORE", store);
            form = new MainForm();
            form.Show();
        }

        public virtual void Dispose()
        {
            form.Dispose();
            if (Directory.Exists(store)) Directory.Delete(store, true);
        }

        /// <summary>
        /// The current user as account names show it, "MACHINE\name".
        /// </summary>
        protected string User
        {
            get { return Environment.MachineName + "\\" + Environment.UserName; }
        }

        /// <summary>
        /// The current user's SID as the Who Am I? group shows it.
        /// </summary>
        protected string Sid
        {
            get { return Find<TextBox>("currentSIDTextBox").Text; }
        }

        protected T Find<T>(string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Clicks the button; what read takes from each modal form that the click opens comes
        /// back in turn, and each form is closed.
        /// </summary>
        protected List<TResult> ClickThrough<TResult>(string button, Func<Form, TResult> read)
        {
            List<TResult> results = new List<TResult>();
            List<Form> seen = new List<Form>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (!open.Modal || seen.Contains(open)) continue;
                    seen.Add(open);
                    results.Add(read(open));
                    open.Close();
                    return;
                }
            };
            timer.Start();

            try
            {
                Find<Button>(button).PerformClick();
            }
            finally
            {
                timer.Dispose();
            }

            return results;
        }

        /// <summary>
        /// The texts of the message boxes that the click shows.
        /// </summary>
        protected List<string> MessagesOf(string button)
        {
            return ClickThrough(button, box => (string)box.GetType()
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
        }

        /// <summary>
        /// The rows ("Type|Name|Rights"), then the SDDL text and the caption, of the rules dialog
        /// that the click shows; null when none opens.
        /// </summary>
        protected List<string> RulesOf(string button)
        {
            return ClickThrough(button, dialog =>
            {
                List<string> rows = new List<string>();
                foreach (DataGridViewRow row in ((DataGridView)dialog.Controls.Find("rulesDataGridView", true)[0]).Rows)
                {
                    rows.Add(row.Cells[0].Value + "|" + row.Cells[1].Value + "|" + row.Cells[2].Value);
                }
                rows.Add(dialog.Controls.Find("sddlTextBox", true)[0].Text);
                rows.Add(dialog.Text);
                return rows;
            }).FirstOrDefault();
        }

        /// <summary>
        /// The inheritance text and the grid's object of the object information window that the
        /// click opens, which is then closed.
        /// </summary>
        protected Tuple<string, object> ObjectInfoOf(string button)
        {
            Find<Button>(button).PerformClick();
            foreach (Form open in Application.OpenForms)
            {
                ObjectInformationForm info = open as ObjectInformationForm;
                if (info == null) continue;
                Tuple<string, object> shown = Tuple.Create(info.inheritanceTextBox.Text, info.objectPropertyGrid.SelectedObject);
                info.Close();
                return shown;
            }
            return null;
        }
    }
}
