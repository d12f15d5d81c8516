/*
 * Shows one job and lets the current role act on it. The constructor fills the labels and enables
 * accept, refuse or abort from the job's raw status and settings.m_userRole, and bForward sends
 * the chosen action with the reason through Globals.sendHttpRequest. The log buttons download the
 * logs into the work folder only when no local copy exists, then open them in ShowLog. Every
 * downloaded or derived file path goes into a static list shared by all instances, and an
 * ApplicationExit handler deletes those files when the program ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace seltaRen
{
    /// <summary>
    /// Opened from the job list: shows the job, downloads and shows its error log and change log,
    /// and carries out accept, refuse or abort (mode updatejob). The seller accepts or refuses a
    /// job waiting for the seller's commit and aborts an open job; the buyer accepts or refuses
    /// a job waiting for the buyer's commit.
    /// </summary>
    public class EditJob : System.Windows.Forms.Form
    {
        // the states in which a job is over, as Menu.findUnfinishedJob lists them
        private static readonly string[] s_finishedStates = { "finished", "seller-rejected", "buyer-rejected", "expired", "superseded", "canceled-by-dig", "canceled-by-timeout", "canceled-by-seller" };
        // downloaded logs, deleted when the program closes
        private static readonly List<string> s_downloadedLogs = new List<string>();

        private Menu mainMenu;
        private Settings settings;
        private Job job;
        private string m_logDestPath;
        private string m_changeLogDestPath;
        private System.Windows.Forms.GroupBox gbJob;
        private System.Windows.Forms.Label lbSeller;
        private System.Windows.Forms.Label lSeller;
        private System.Windows.Forms.Label lbBuyer;
        private System.Windows.Forms.Label lBuyer;
        private System.Windows.Forms.Label lbJobModus;
        private System.Windows.Forms.Label lJobModus;
        private System.Windows.Forms.Label lbJobStatus;
        private System.Windows.Forms.Label lJobStatus;
        private System.Windows.Forms.Label lbArticleCount;
        private System.Windows.Forms.Label lArticleCount;
        private System.Windows.Forms.Button pbShowLog;
        private System.Windows.Forms.Button pbErrorLog;
        private System.Windows.Forms.Button pbDownloadLog;
        private System.Windows.Forms.RadioButton rbAccept;
        private System.Windows.Forms.RadioButton rbRefuse;
        private System.Windows.Forms.RadioButton rbAbort;
        private System.Windows.Forms.Label lReason;
        private System.Windows.Forms.TextBox tbReason;
        private System.Windows.Forms.Button bForward;

        public EditJob(Form prevForm, Settings settings, Job job, Menu menu)
        {
            InitializeComponent();
            this.settings = settings;
            this.job = job;
            // A Menu as the previous form takes precedence over the menu argument; otherwise
            // mainMenu is the argument, and if that is null bForward_Click skips the job list
            // refresh.
            mainMenu = prevForm is Menu ? prevForm as Menu : menu;
            if (prevForm != null)
                this.Location = prevForm.Location;

            // Both local copies are named after the job id in the work folder, e.g. id 4711 gives
            // 4711.log and 4711.chglog.
            m_logDestPath = Path.Combine(settings.m_workFolder, job.m_id + ".log");
            m_changeLogDestPath = Path.Combine(settings.m_workFolder, job.m_id + ".chglog");

            lSeller.Text = job.m_seller;
            lBuyer.Text = job.m_buyer;
            lJobModus.Text = job.m_mode;
            lJobStatus.Text = job.m_status;
            lArticleCount.Text = job.m_new + " / " + job.m_update + " / " + job.m_delete;

            // Decided on m_origStatus, the server's raw status, because m_status is localized
            // text; any status not in s_finishedStates, unknown ones included, counts as open.
            bool open = Array.IndexOf(s_finishedStates, job.m_origStatus) < 0;
            if (settings.m_userRole == "seller")
            {
                rbAccept.Enabled = rbRefuse.Enabled = job.m_origStatus == "waiting-for-seller-commit";
                rbAbort.Enabled = open;
            }
            else
            {
                // Any role other than "seller" takes this branch, where abort is never offered.
                rbAccept.Enabled = rbRefuse.Enabled = job.m_origStatus == "waiting-for-buyer-commit";
                rbAbort.Enabled = false;
            }
            // Sets bForward's starting state: no choice is checked yet, so it stays disabled until
            // the user picks an enabled one.
            rbChoice_CheckedChanged(null, null);
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Row i of the job group sits at y = 28 + i*28, so the fifth row lands at 140 inside the
        /// 170 high box; choice i sits at y = 250 + i*26.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditJob));
            this.gbJob = new System.Windows.Forms.GroupBox();
            this.lbSeller = new System.Windows.Forms.Label();
            this.lSeller = new System.Windows.Forms.Label();
            this.lbBuyer = new System.Windows.Forms.Label();
            this.lBuyer = new System.Windows.Forms.Label();
            this.lbJobModus = new System.Windows.Forms.Label();
            this.lJobModus = new System.Windows.Forms.Label();
            this.lbJobStatus = new System.Windows.Forms.Label();
            this.lJobStatus = new System.Windows.Forms.Label();
            this.lbArticleCount = new System.Windows.Forms.Label();
            this.lArticleCount = new System.Windows.Forms.Label();
            this.pbShowLog = new System.Windows.Forms.Button();
            this.pbErrorLog = new System.Windows.Forms.Button();
            this.pbDownloadLog = new System.Windows.Forms.Button();
            this.rbAccept = new System.Windows.Forms.RadioButton();
            this.rbRefuse = new System.Windows.Forms.RadioButton();
            this.rbAbort = new System.Windows.Forms.RadioButton();
            this.lReason = new System.Windows.Forms.Label();
            this.tbReason = new System.Windows.Forms.TextBox();
            this.bForward = new System.Windows.Forms.Button();
            this.gbJob.SuspendLayout();
            this.SuspendLayout();
            //
            // gbJob with the job's data, a caption label and a value label per line
            //
            Label[] captions = { lbSeller, lbBuyer, lbJobModus, lbJobStatus, lbArticleCount };
            Label[] values = { lSeller, lBuyer, lJobModus, lJobStatus, lArticleCount };
            string[] names = { "Seller", "Buyer", "JobModus", "JobStatus", "ArticleCount" };
            string[] texts = { "Lieferant:", "Einkäufer:", "Modus:", "Status:", "Betroffene Artikel:" };
            for (int i = 0; i < captions.Length; i++)
            {
                captions[i].ForeColor = Color.Black;
                captions[i].Location = new System.Drawing.Point(12, 28 + i * 28);
                captions[i].Name = "lb" + names[i];
                captions[i].Size = new System.Drawing.Size(300, 20);
                captions[i].Text = texts[i];
                values[i].ForeColor = Color.Black;
                values[i].Location = new System.Drawing.Point(320, 28 + i * 28);
                values[i].Name = "l" + names[i];
                values[i].Size = new System.Drawing.Size(270, 20);
                this.gbJob.Controls.Add(captions[i]);
                this.gbJob.Controls.Add(values[i]);
            }
            this.gbJob.ForeColor = Color.Gray;
            this.gbJob.Location = new System.Drawing.Point(16, 16);
            this.gbJob.Name = "gbJob";
            this.gbJob.Size = new System.Drawing.Size(600, 170);
            this.gbJob.TabStop = false;
            this.gbJob.Text = "Auftrag";
            //
            // pbShowLog, pbErrorLog, pbDownloadLog
            //
            Globals.InitializeButton(this.pbShowLog, "pbShowLog", "Änderungsprotokoll", 16, 200, 192, 0);
            Globals.InitializeButton(this.pbErrorLog, "pbErrorLog", "Fehlerprotokoll", 220, 200, 192, 1);
            Globals.InitializeButton(this.pbDownloadLog, "pbDownloadLog", "Protokolle herunterladen", 424, 200, 192, 2);
            this.pbShowLog.Click += new System.EventHandler(this.pbShowLog_Click);
            this.pbErrorLog.Click += new System.EventHandler(this.pbErrorLog_Click);
            this.pbDownloadLog.Click += new System.EventHandler(this.pbDownloadLog_Click);
            //
            // rbAccept, rbRefuse, rbAbort: one group of choices, carried out by bForward
            //
            RadioButton[] choices = { rbAccept, rbRefuse, rbAbort };
            string[] choiceNames = { "rbAccept", "rbRefuse", "rbAbort" };
            string[] choiceTexts = { "Katalog akzeptieren", "Katalog ablehnen", "Bearbeitung abbrechen" };
            for (int i = 0; i < choices.Length; i++)
            {
                choices[i].ForeColor = Color.Black;
                choices[i].Location = new System.Drawing.Point(20, 250 + i * 26);
                choices[i].Name = choiceNames[i];
                choices[i].Size = new System.Drawing.Size(280, 24);
                choices[i].Text = choiceTexts[i];
                choices[i].CheckedChanged += new System.EventHandler(this.rbChoice_CheckedChanged);
            }
            //
            // lReason, tbReason
            //
            this.lReason.ForeColor = Color.Black;
            this.lReason.Location = new System.Drawing.Point(320, 250);
            this.lReason.Name = "lReason";
            this.lReason.Size = new System.Drawing.Size(290, 20);
            this.lReason.Text = "Begründung:";
            this.tbReason.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbReason.Location = new System.Drawing.Point(320, 274);
            this.tbReason.Multiline = true;
            this.tbReason.Name = "tbReason";
            this.tbReason.Size = new System.Drawing.Size(296, 56);
            //
            // bForward
            //
            Globals.InitializeButton(this.bForward, "bForward", "&Ausführen", 424, 345, 192, 3);
            this.bForward.Click += new System.EventHandler(this.bForward_Click);
            //
            // EditJob
            //
            this.BackColor = Color.White;
            this.ClientSize = new System.Drawing.Size(634, 395);
            this.Controls.Add(this.gbJob);
            this.Controls.Add(this.pbShowLog);
            this.Controls.Add(this.pbErrorLog);
            this.Controls.Add(this.pbDownloadLog);
            this.Controls.Add(this.rbAccept);
            this.Controls.Add(this.rbRefuse);
            this.Controls.Add(this.rbAbort);
            this.Controls.Add(this.lReason);
            this.Controls.Add(this.tbReason);
            this.Controls.Add(this.bForward);
            this.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditJob";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Job bearbeiten";
            this.Load += new System.EventHandler(this.EditJob_Load);
            this.gbJob.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void EditJob_Load(object sender, EventArgs e)
        {
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            // After SetControlTexts the title may hold a {0} placeholder, which receives the
            // assembly version; a title without one stays unchanged.
            this.Text = String.Format(this.Text, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        private void rbChoice_CheckedChanged(object sender, EventArgs e)
        {
            // A choice counts only when it is both checked and enabled, so a choice the job's
            // status rules out cannot be sent.
            bForward.Enabled = (rbAccept.Checked && rbAccept.Enabled) || (rbRefuse.Checked && rbRefuse.Enabled) || (rbAbort.Checked && rbAbort.Enabled);
        }

        private void bForward_Click(object sender, EventArgs e)
        {
            Hashtable args = new Hashtable();
            args["user"] = settings.m_userName;
            args["magic"] = settings.m_cryptMagic;
            args["mode"] = "updatejob";
            args["job"] = job.m_id;
            // Neither accept nor refuse checked means abort, reachable only when rbAbort is
            // checked and enabled; the reason goes along even when empty.
            args["action"] = rbAccept.Checked ? "accept" : rbRefuse.Checked ? "refuse" : "abort";
            args["reason"] = tbReason.Text;

            HttpReply reply = Globals.sendHttpRequest(settings, settings.m_uploadURL, args, null);
            // On failure the form stays open with the choice intact, so the user can send again.
            if (reply.success == false)
            {
                MessageBox.Show(Globals.RessourceHandler.GetError("serverError", reply.errMsg), Globals.RessourceHandler.GetString("MessageBox_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (mainMenu != null)
                mainMenu.RefreshJobs();
            Close();
        }

        /// <summary>
        /// Downloads the job's logs into the working folder (packlogs, downloadfile) and counts
        /// the change log's rows for the export.
        /// </summary>
        private void pbDownloadLog_Click(object sender, EventArgs e)
        {
            downloadLogs();
        }

        private void downloadLogs()
        {
            selriToProgressBar download = new selriToProgressBar(settings, job.m_log, job.m_chglog, m_logDestPath, m_changeLogDestPath, 0, 0, 0, 0);
            download.ShowDialog();
            // Paths are remembered whether or not the files exist, since deleteDownloadedLogs
            // checks existence; the extra names swap the extension, e.g. 4711.chglog gives
            // 4711.mdb and 4711.log gives 4711.archive.zip and 4711.xls.
            rememberLog(m_logDestPath);
            rememberLog(m_changeLogDestPath);
            rememberLog(m_changeLogDestPath.Replace(".chglog", ".mdb"));
            rememberLog(m_logDestPath.Replace(".log", ".archive.zip"));
            rememberLog(m_logDestPath.Replace(".log", ".xls"));
            // One line is left out and the result kept at zero or more: 101 lines give 100, an
            // empty file gives 0.
            if (File.Exists(m_changeLogDestPath))
                settings.m_changeRowCount = Math.Max(0, File.ReadAllLines(m_changeLogDestPath).Length - 1);
        }

        private void pbErrorLog_Click(object sender, EventArgs e)
        {
            // Downloads only when no local copy exists, so later views reuse the file fetched
            // before.
            if (!File.Exists(m_logDestPath))
                downloadLogs();
            new ShowLog(m_logDestPath, false, settings).ShowDialog();
        }

        private void pbShowLog_Click(object sender, EventArgs e)
        {
            if (!File.Exists(m_changeLogDestPath))
                downloadLogs();
            new ShowLog(m_changeLogDestPath, true, settings).ShowDialog();
        }

        private static void rememberLog(string path)
        {
            lock (s_downloadedLogs)
            {
                // The first path added to an empty list subscribes the handler; since the handler
                // clears the list and unsubscribes, the event does not carry it twice.
                if (s_downloadedLogs.Count == 0)
                    Application.ApplicationExit += new EventHandler(deleteDownloadedLogs);
                if (!s_downloadedLogs.Contains(path))
                    s_downloadedLogs.Add(path);
            }
        }

        /// <summary>
        /// The downloaded logs are deleted when the program closes, as downloadLogsDone tells the
        /// user; a file that can't be deleted is reported.
        /// </summary>
        private static void deleteDownloadedLogs(object sender, EventArgs e)
        {
            // Failures are gathered and reported after the lock is released, so the message box
            // does not hold it.
            List<string> failed = new List<string>();
            lock (s_downloadedLogs)
            {
                foreach (string path in s_downloadedLogs)
                {
                    try
                    {
                        if (File.Exists(path))
                            File.Delete(path);
                    }
                    catch (Exception)
                    {
                        failed.Add(path);
                    }
                }
                s_downloadedLogs.Clear();
                // A new delegate for the same static method equals the one added in rememberLog,
                // so this removes that subscription.
                Application.ApplicationExit -= new EventHandler(deleteDownloadedLogs);
            }
            if (failed.Count > 0)
                MessageBox.Show(Globals.RessourceHandler.GetError("failedToDeleteLogfiles", String.Join(", ", failed.ToArray())), Globals.RessourceHandler.GetString("MessageBox_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
