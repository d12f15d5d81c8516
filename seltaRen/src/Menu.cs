/*
 * Shows a window that lists jobs in a ListView, with three combo boxes that filter by job
 * category, seller or buyer, and status, plus buttons that open dialogs to create, edit, view
 * history, set preferences and upload images. Each reload starts from a filter change, the refresh
 * button, the constructor or a one-second countdown timer, and runs showProgressBar on a new
 * thread. That method holds the static m_refreshJobs lock while a modal progress dialog performs
 * the load. The public helpers in the job view region check InvokeRequired and re-invoke
 * themselves, so they can be called from that load thread to fill rows, filters and the no-data
 * label. The shared flag m_initComplete is false while a load runs, which mutes the seller/buyer
 * handler and allows a status to be preselected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Timers;

using Language;

using seltaRen.Dialogs;

namespace seltaRen
{
    public class Menu : Form
    {
        #region member vars
        /// <summary>
        /// Static, so the lock is shared by every Menu instance, not just this one. Loads started
        /// from any of them run one after another.
        /// </summary>
        public static Object m_refreshJobs = new Object();
        /// <summary>
        /// The form that opened this menu. The constructor copies its position and hides it, and
        /// bBack_Click shows it again. It may be null.
        /// </summary>
        Form prevForm;
        /// <summary>
        /// Stays null unless the constructor received a Login. In that case bLogout_Click does
        /// nothing.
        /// </summary>
        Form loginForm;
        /// <summary>
        /// Supplies the user role, language and open transactions read in this form, and is handed
        /// on to every dialog opened from it.
        /// </summary>
        Settings m_settings;

        /// <summary>
        /// Filled through addJobList and emptied by clearListBox, and searched by
        /// findUnfinishedJob. It is kept apart from the ListView rows: adding a job here adds no
        /// row, and addJobRow adds nothing here.
        /// </summary>
        public List<Job> m_jobs = new List<Job>();

        /// <summary>
        /// Cell positions inside the rowData arrays passed to addJobRow. Date is also the column
        /// used for the default newest-first sort.
        /// </summary>
        public enum eColumns
        {
            Date = 0,
            Seller = 1,
            Buyer = 2,
            Mode = 3,
            Status = 4,
            /// <summary>
            /// Shares the value 4 with Status, so both names pick the same cell.
            /// </summary>
            ImageStatus = 4,
            JobId = 5
        }
        #endregion

        #region contructors/destructor
        /// <summary>
        /// prevForm may be null. Then no position is copied, nothing is hidden, and both back and
        /// logout do nothing.
        /// </summary>
        public Menu(Form prevForm, Settings settings)
        {
            m_settings = settings;
            this.prevForm = prevForm;
            this.VisibleChanged += new EventHandler(Menu_VisibleChanged);
            // Logout can only go back to the login form when the form passed in was a Login.
            if (prevForm is Login)
            {
                loginForm = prevForm;
            }

            // Must run before any control is touched. pbCreateJob and timer below are null until
            // it has built them.
            InitializeComponent();
            if (prevForm != null)
            {
                this.Location = prevForm.Location;
                // Hiding the caller leaves only the menu on screen. bBack_Click reverses this.
                prevForm.Hide();
            }

            // Only the exact role "buyer" disables creation here. Menu_Load also hides the button
            // for any role that does not contain "seller".
            if (m_settings.m_userRole == "buyer")
            {
                this.pbCreateJob.Enabled = false;
            }

            // This replaces the 60000 ms set in InitializeComponent. Each one-second tick lowers
            // m_timerCountDown by one, so starting from 60 the list reloads about once a minute,
            // and the button shows the seconds left.
            this.timer.Interval = 1000;

            // The first job load runs on a separate thread so the constructor returns at once. The
            // thread takes the caller's cultures so text formatted in the progress dialog matches
            // the UI language.
            System.Threading.Thread progressThread = new System.Threading.Thread(new System.Threading.ThreadStart(showProgressBar));

            //copy culture information to progressThread Thread object
            progressThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            progressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Runs on the UI thread and finishes before progressThread.Start, so whatever it
            // prepares on this form exists before the load thread begins.
            Globals.CreateHandles(this);
            // A new Thread is a foreground thread by default, so this load keeps the process alive
            // until its progress dialog closes.
            progressThread.Start();
        }
        #endregion

        private void Menu_VisibleChanged(object sender, EventArgs e)
        {
            // The selection is cleared every time the form is shown or hidden, so a stale row is
            // never edited.
            this.liJobView.SelectedItems.Clear();
        }

        /// <summary>
        /// Elapsed runs on the UI thread because the timer's SynchronizingObject is this form. The
        /// countdown only advances while the form is visible and m_imageUpload is false, so a
        /// hidden menu keeps its remaining seconds.
        /// </summary>
        void timer_elapsed(object sender, ElapsedEventArgs e)
        {
            // The tick comes with the timer thread's UI culture; the countdown text and the reload
            // thread need the chosen language, as Login_Load sets it.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(m_settings.m_language, true);
            if (this.Visible && !m_imageUpload)
            {
                // Example: starting from 60, the 60th visible tick brings the count to 0 and
                // starts a reload.
                --m_timerCountDown;

                // The button reads as the localized refresh text followed by the seconds left in
                // brackets, such as "(42)".
                this.pbRefresh.Text = Globals.RessourceHandler.GetString("Menu_pbRefresh") + "(" + m_timerCountDown + ")";

                // Only exactly zero starts a reload. While that load runs, the next ticks take the
                // count to -1, -2 and so on, and the button shows those values. No second timer
                // reload starts until showProgressBar sets the count back to 60.
                if (m_timerCountDown == 0)
                {
                    // The reload runs on its own thread because showProgressBar blocks in
                    // ShowDialog until loading ends. The countdown is only reset to 60 once that
                    // dialog closes.
                    System.Threading.Thread progressThread = new System.Threading.Thread(new System.Threading.ThreadStart(showProgressBar));

                    //copy culture information to progressThread Thread object
                    progressThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    progressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    progressThread.Start();
                }
            }
        }

        /// <summary>
        /// Starts false, so the seller/buyer filter handler stays muted until the first load has
        /// finished.
        /// </summary>
        public bool m_initComplete = false;

        /// <summary>
        /// This runs on a worker thread, never the UI thread. The lock lets only one load run at a
        /// time; a second trigger waits until the first dialog closes and then loads again. While
        /// it runs, m_initComplete is false, which mutes the seller/buyer filter handler and allows
        /// SelectItemInStatusFilter to preselect a status.
        /// </summary>
        void showProgressBar()
        {
            // When this returns true the method does nothing. m_initComplete and m_timerCountDown
            // keep their values, so a running countdown keeps going below zero.
            if (!Settings.isUnattendedUpload())
            {
                // A second caller blocks here on its own thread, not on the UI thread, until the
                // first progress dialog has closed.
                lock (m_refreshJobs)
                {
                    string s = Convert.ToString(this.cbStatus.SelectedItem);
                    m_initComplete = false;
                    // The dialog is created on this worker thread, and ShowDialog runs a message
                    // loop on it that returns only when the dialog closes. It gets this menu and
                    // the LoadJobs action.
                    selriToProgressBar progressBar = new selriToProgressBar(m_settings, this, selriToProgressBar.eDo.LoadJobs);
                    progressBar.ShowDialog();

                    // Reached only when ShowDialog returns normally. If it throws, the lock
                    // statement still releases the lock, but m_initComplete stays false and the
                    // countdown is not reset.
                    m_initComplete = true;

                    // The next automatic reload is due 60 one-second ticks after this load ends.
                    m_timerCountDown = 60;
                }
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components in the container are released only on an explicit Dispose, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds all controls and wires every event handler used in this class. The timer's
        /// Enabled is never set here, so it stays stopped until cbDisableUpdate is checked. Its
        /// 60000 ms interval is replaced by the constructor. The ListView starts with Sorting
        /// Ascending, single selection and full-row selection.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Menu));
            this.gbJobs = new System.Windows.Forms.GroupBox();
            this.cbDisableUpdate = new System.Windows.Forms.CheckBox();
            this.bHistory = new System.Windows.Forms.Button();
            this.lbNoDataFound = new System.Windows.Forms.Label();
            this.cbStatus = new System.Windows.Forms.ComboBox();
            this.lbStatus = new System.Windows.Forms.Label();
            this.lbSellerBuyer = new System.Windows.Forms.Label();
            this.cbSellerBuyer = new System.Windows.Forms.ComboBox();
            this.cbJobs = new System.Windows.Forms.ComboBox();
            this.pbRefresh = new System.Windows.Forms.Button();
            this.liJobView = new System.Windows.Forms.ListView();
            this.cDate = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.cSellerBuyer = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.cMode = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.cStatus = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.cJobId = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.pbEditJob = new System.Windows.Forms.Button();
            this.pbCreateJob = new System.Windows.Forms.Button();
            this.timer = new System.Timers.Timer();
            this.bLogout = new System.Windows.Forms.Button();
            this.pbImageUpload = new System.Windows.Forms.Button();
            this.bExit = new System.Windows.Forms.Button();
            this.bPrefs = new System.Windows.Forms.Button();
            this.bHelp = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.gbJobs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timer)).BeginInit();
            this.SuspendLayout();
            // 
            // gbJobs
            // 
            this.gbJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbJobs.Controls.Add(this.cbDisableUpdate);
            this.gbJobs.Controls.Add(this.bHistory);
            this.gbJobs.Controls.Add(this.lbNoDataFound);
            this.gbJobs.Controls.Add(this.cbStatus);
            this.gbJobs.Controls.Add(this.lbStatus);
            this.gbJobs.Controls.Add(this.lbSellerBuyer);
            this.gbJobs.Controls.Add(this.cbSellerBuyer);
            this.gbJobs.Controls.Add(this.cbJobs);
            this.gbJobs.Controls.Add(this.pbRefresh);
            this.gbJobs.Controls.Add(this.liJobView);
            this.gbJobs.Controls.Add(this.pbEditJob);
            this.gbJobs.Controls.Add(this.pbCreateJob);
            this.gbJobs.ForeColor = System.Drawing.Color.Gray;
            this.gbJobs.Location = new System.Drawing.Point(12, 156);
            this.gbJobs.Name = "gbJobs";
            this.gbJobs.Size = new System.Drawing.Size(608, 269);
            this.gbJobs.TabIndex = 7;
            this.gbJobs.TabStop = false;
            this.gbJobs.Text = "Jobs";
            // 
            // cbDisableUpdate
            // 
            this.cbDisableUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbDisableUpdate.AutoSize = true;
            this.cbDisableUpdate.ForeColor = System.Drawing.Color.Black;
            this.cbDisableUpdate.Location = new System.Drawing.Point(339, 244);
            this.cbDisableUpdate.Name = "cbDisableUpdate";
            this.cbDisableUpdate.Size = new System.Drawing.Size(127, 17);
            this.cbDisableUpdate.TabIndex = 12;
            this.cbDisableUpdate.Text = "autom. Aktualisierung";
            this.cbDisableUpdate.UseVisualStyleBackColor = true;
            this.cbDisableUpdate.CheckedChanged += new System.EventHandler(this.cbDisableUpdate_CheckedChanged);
            // 
            // bHistory
            // 
            this.bHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bHistory.BackColor = System.Drawing.SystemColors.Window;
            this.bHistory.Enabled = false;
            this.bHistory.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bHistory.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bHistory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bHistory.ForeColor = System.Drawing.Color.Black;
            this.bHistory.Location = new System.Drawing.Point(179, 240);
            this.bHistory.Name = "bHistory";
            this.bHistory.Size = new System.Drawing.Size(86, 23);
            this.bHistory.TabIndex = 11;
            this.bHistory.Text = "Verlauf";
            this.bHistory.UseVisualStyleBackColor = false;
            this.bHistory.Click += new System.EventHandler(this.bHistory_Click);
            // 
            // lbNoDataFound
            // 
            this.lbNoDataFound.AutoSize = true;
            this.lbNoDataFound.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNoDataFound.Location = new System.Drawing.Point(11, 128);
            this.lbNoDataFound.Name = "lbNoDataFound";
            this.lbNoDataFound.Size = new System.Drawing.Size(70, 26);
            this.lbNoDataFound.TabIndex = 10;
            this.lbNoDataFound.Text = "label1";
            this.lbNoDataFound.Visible = false;
            // 
            // cbStatus
            // 
            this.cbStatus.FormattingEnabled = true;
            this.cbStatus.Location = new System.Drawing.Point(428, 19);
            this.cbStatus.Name = "cbStatus";
            this.cbStatus.Size = new System.Drawing.Size(165, 21);
            this.cbStatus.TabIndex = 9;
            this.cbStatus.SelectedIndexChanged += new System.EventHandler(this.cbStatus_SelectedIndexChanged);
            // 
            // lbStatus
            // 
            this.lbStatus.AutoSize = true;
            this.lbStatus.ForeColor = System.Drawing.Color.Black;
            this.lbStatus.Location = new System.Drawing.Point(382, 22);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(40, 13);
            this.lbStatus.TabIndex = 8;
            this.lbStatus.Text = "Status:";
            // 
            // lbSellerBuyer
            // 
            this.lbSellerBuyer.AutoSize = true;
            this.lbSellerBuyer.ForeColor = System.Drawing.Color.Black;
            this.lbSellerBuyer.Location = new System.Drawing.Point(156, 22);
            this.lbSellerBuyer.Name = "lbSellerBuyer";
            this.lbSellerBuyer.Size = new System.Drawing.Size(16, 13);
            this.lbSellerBuyer.TabIndex = 7;
            this.lbSellerBuyer.Text = "...";
            // 
            // cbSellerBuyer
            // 
            this.cbSellerBuyer.FormattingEnabled = true;
            this.cbSellerBuyer.Location = new System.Drawing.Point(214, 19);
            this.cbSellerBuyer.Name = "cbSellerBuyer";
            this.cbSellerBuyer.Size = new System.Drawing.Size(162, 21);
            this.cbSellerBuyer.TabIndex = 6;
            this.cbSellerBuyer.SelectedIndexChanged += new System.EventHandler(this.cbSellerBuyer_SelectedIndexChanged);
            // 
            // cbJobs
            // 
            this.cbJobs.Location = new System.Drawing.Point(7, 19);
            this.cbJobs.Name = "cbJobs";
            this.cbJobs.Size = new System.Drawing.Size(121, 21);
            this.cbJobs.TabIndex = 5;
            this.cbJobs.SelectedIndexChanged += new System.EventHandler(this.cbJobs_SelectedIndexChanged);
            // 
            // pbRefresh
            // 
            this.pbRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pbRefresh.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbRefresh.ForeColor = System.Drawing.Color.Black;
            this.pbRefresh.Location = new System.Drawing.Point(472, 240);
            this.pbRefresh.Name = "pbRefresh";
            this.pbRefresh.Size = new System.Drawing.Size(120, 23);
            this.pbRefresh.TabIndex = 4;
            this.pbRefresh.Text = "Ansicht aktualiseren";
            this.pbRefresh.UseVisualStyleBackColor = true;
            this.pbRefresh.Click += new System.EventHandler(this.pbRefresh_Click);
            // 
            // liJobView
            // 
            this.liJobView.AllowColumnReorder = true;
            this.liJobView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.liJobView.BackColor = System.Drawing.Color.White;
            this.liJobView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cDate,
            this.cSellerBuyer,
            this.cMode,
            this.cStatus,
            this.cJobId});
            this.liJobView.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.liJobView.FullRowSelect = true;
            this.liJobView.Location = new System.Drawing.Point(7, 52);
            this.liJobView.MultiSelect = false;
            this.liJobView.Name = "liJobView";
            this.liJobView.Size = new System.Drawing.Size(586, 182);
            this.liJobView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.liJobView.TabIndex = 1;
            this.liJobView.UseCompatibleStateImageBehavior = false;
            this.liJobView.View = System.Windows.Forms.View.Details;
            this.liJobView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.liJobView_ColumnClick);
            this.liJobView.SelectedIndexChanged += new System.EventHandler(this.liJobView_SelectedIndexChanged);
            this.liJobView.DoubleClick += new System.EventHandler(this.liJobView_DoubleClick);
            // 
            // cDate
            // 
            this.cDate.Text = "Date";
            this.cDate.Width = 90;
            // 
            // cSellerBuyer
            // 
            this.cSellerBuyer.Text = "Kunde";
            this.cSellerBuyer.Width = 120;
            // 
            // cMode
            // 
            this.cMode.Text = "Mode";
            this.cMode.Width = 70;
            // 
            // cStatus
            // 
            this.cStatus.Text = "Status";
            this.cStatus.Width = 200;
            // 
            // cJobId
            // 
            this.cJobId.Text = "JobId";
            this.cJobId.Width = 50;
            // 
            // pbEditJob
            // 
            this.pbEditJob.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pbEditJob.BackColor = System.Drawing.SystemColors.Window;
            this.pbEditJob.Enabled = false;
            this.pbEditJob.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbEditJob.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbEditJob.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbEditJob.ForeColor = System.Drawing.Color.Black;
            this.pbEditJob.Location = new System.Drawing.Point(87, 240);
            this.pbEditJob.Name = "pbEditJob";
            this.pbEditJob.Size = new System.Drawing.Size(86, 23);
            this.pbEditJob.TabIndex = 3;
            this.pbEditJob.Text = "Bearbeiten";
            this.pbEditJob.UseVisualStyleBackColor = false;
            this.pbEditJob.Click += new System.EventHandler(this.pbEditJob_Click);
            // 
            // pbCreateJob
            // 
            this.pbCreateJob.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pbCreateJob.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbCreateJob.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbCreateJob.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.pbCreateJob.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.pbCreateJob.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbCreateJob.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbCreateJob.ForeColor = System.Drawing.Color.Black;
            this.pbCreateJob.Location = new System.Drawing.Point(6, 240);
            this.pbCreateJob.Name = "pbCreateJob";
            this.pbCreateJob.Size = new System.Drawing.Size(75, 23);
            this.pbCreateJob.TabIndex = 2;
            this.pbCreateJob.Text = "Neu";
            this.pbCreateJob.UseVisualStyleBackColor = true;
            this.pbCreateJob.Click += new System.EventHandler(this.pbCreateJob_Click);
            // 
            // timer
            // 
            this.timer.Interval = 60000D;
            this.timer.SynchronizingObject = this;
            this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_elapsed);
            // 
            // bLogout
            // 
            this.bLogout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bLogout.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bLogout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bLogout.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bLogout.ForeColor = System.Drawing.Color.Black;
            this.bLogout.Location = new System.Drawing.Point(471, 448);
            this.bLogout.Name = "bLogout";
            this.bLogout.Size = new System.Drawing.Size(75, 23);
            this.bLogout.TabIndex = 11;
            this.bLogout.Text = "Abme&lden";
            this.bLogout.Click += new System.EventHandler(this.bLogout_Click);
            // 
            // pbImageUpload
            // 
            this.pbImageUpload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pbImageUpload.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbImageUpload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbImageUpload.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbImageUpload.ForeColor = System.Drawing.Color.Black;
            this.pbImageUpload.Location = new System.Drawing.Point(203, 448);
            this.pbImageUpload.Name = "pbImageUpload";
            this.pbImageUpload.Size = new System.Drawing.Size(120, 23);
            this.pbImageUpload.TabIndex = 10;
            this.pbImageUpload.Text = "Bilderupload";
            this.pbImageUpload.UseVisualStyleBackColor = true;
            this.pbImageUpload.Click += new System.EventHandler(this.pbImageUpload_Click);
            // 
            // bExit
            // 
            this.bExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bExit.ForeColor = System.Drawing.Color.Black;
            this.bExit.Location = new System.Drawing.Point(552, 448);
            this.bExit.Name = "bExit";
            this.bExit.Size = new System.Drawing.Size(75, 23);
            this.bExit.TabIndex = 4;
            this.bExit.Text = "&Beenden";
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            // 
            // bPrefs
            // 
            this.bPrefs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bPrefs.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bPrefs.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bPrefs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bPrefs.ForeColor = System.Drawing.Color.Black;
            this.bPrefs.Location = new System.Drawing.Point(89, 448);
            this.bPrefs.Name = "bPrefs";
            this.bPrefs.Size = new System.Drawing.Size(108, 23);
            this.bPrefs.TabIndex = 6;
            this.bPrefs.Text = "Einstellungen...";
            this.bPrefs.UseVisualStyleBackColor = true;
            this.bPrefs.Click += new System.EventHandler(this.bPrefs_Click);
            // 
            // bHelp
            // 
            this.bHelp.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bHelp.ForeColor = System.Drawing.Color.Black;
            this.bHelp.Location = new System.Drawing.Point(8, 448);
            this.bHelp.Name = "bHelp";
            this.bHelp.Size = new System.Drawing.Size(75, 23);
            this.bHelp.TabIndex = 5;
            this.bHelp.Text = "&Hilfe";
            this.bHelp.Visible = false;
            this.bHelp.Click += new System.EventHandler(this.bHelp_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.BackgroundImage = global::seltaRen.Properties.Resources.catman_logo_new;
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel2.Location = new System.Drawing.Point(11, 10);
            this.panel2.MaximumSize = new System.Drawing.Size(630, 150);
            this.panel2.MinimumSize = new System.Drawing.Size(500, 150);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(604, 150);
            this.panel2.TabIndex = 3;
            // 
            // Menu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(622, 470);
            this.Controls.Add(this.bLogout);
            this.Controls.Add(this.pbImageUpload);
            this.Controls.Add(this.gbJobs);
            this.Controls.Add(this.bExit);
            this.Controls.Add(this.bPrefs);
            this.Controls.Add(this.bHelp);
            this.Controls.Add(this.panel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(99999, 999999);
            this.MinimumSize = new System.Drawing.Size(638, 508);
            this.Name = "Menu";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "seltaRen - Job View";
            this.Load += new System.EventHandler(this.Menu_Load);
            this.gbJobs.ResumeLayout(false);
            this.gbJobs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timer)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region buttons

        /// <summary>
        /// Hides the menu and shows the form that opened it, but only when one was given.
        /// </summary>
        private void bBack_Click(object sender, System.EventArgs e)
        {
            if (prevForm != null)
            {
                this.Hide();
                prevForm.Show();
            }
        }

        private void bExit_Click(object sender, System.EventArgs e)
        {
            // The application exits only when Globals.queryExit returns true. Otherwise the menu
            // stays open.
            if (Globals.queryExit())
                Globals.exitApplication();
        }

        private void bPrefs_Click(object sender, System.EventArgs e)
        {
            // Modal, so the menu waits here until preferences are closed.
            Prefs prefs = new Prefs(this, m_settings);
            prefs.ShowDialog();
        }

        private void bHelp_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show(Globals.RessourceHandler.GetMessage("noHelp"));
        }

        private void tbJobView_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        #endregion

        #region job filter and view

        private void liJobView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // MultiSelect is off, so the count is 0 or 1. Edit and history are enabled exactly
            // when one row is selected.
            this.bHistory.Enabled = (this.liJobView.SelectedIndices.Count > 0);
            this.pbEditJob.Enabled = this.bHistory.Enabled;
        }

        private void liJobView_DoubleClick(object sender, System.EventArgs e)
        {
            // A double-click that leaves no row selected opens nothing.
            if (this.liJobView.SelectedIndices.Count > 0)
            {
                editJob();
            }
        }

        private void pbEditJob_Click(object sender, System.EventArgs e)
        {
            editJob();
        }

        private void editJob()
        {
            // With MultiSelect off, lvItem[0] is the only selected row.
            ListView.SelectedListViewItemCollection lvItem = this.liJobView.SelectedItems;

            if (lvItem.Count > 0)
            {
                if (lvItem[0] != null)
                {
                    // Tag is read with "as", so a row whose Tag is not a Job passes null to
                    // EditJob. The menu is passed both as the first argument and as the last.
                    EditJob editJob = new EditJob(this, m_settings, lvItem[0].Tag as Job, this);
                    editJob.ShowDialog();
                    // Edit and history stay disabled after the dialog closes until the user picks
                    // a row again.
                    this.pbEditJob.Enabled = false;
                    this.bHistory.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The click already runs on the UI thread. Invoke there calls the chosen method directly
        /// and returns only after its modal dialog closes.
        /// </summary>
        private void pbCreateJob_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.MethodInvoker m;
            
            // Open transactions take priority: the user is sent to resume one instead of picking a
            // new partner.
            if (m_settings.m_openTransaction.Count > 0)
                m = new MethodInvoker(createPageResumeTransaction);
            else
                m = new MethodInvoker(createPageSelectPartner);

            this.Invoke(m);
        }

        private void createPageSelectPartner()
        {
            // Modal partner choice. It receives the settings and this menu twice, as with EditJob.
            SelectPartner selectPartner = new SelectPartner(this, m_settings, this);
            selectPartner.ShowDialog();
        }

        private void createPageResumeTransaction()
        {
            // Shown instead of partner selection when m_settings holds at least one open
            // transaction.
            ResumeTransaction resumeTransaction = new ResumeTransaction(this, m_settings, this);
            resumeTransaction.ShowDialog();
        }

        #endregion job filter/view

		private void pbRefresh_Click(object sender, System.EventArgs e)
		{
            // Runs on the UI thread, which RefreshJobs needs because it touches cbStatus directly.
            RefreshJobs();
		}


        /// <summary>
        /// Public, but it clears cbStatus without checking InvokeRequired, so callers must be on
        /// the UI thread.
        /// </summary>
        public void RefreshJobs()
        {
            // The status list is emptied before reloading, so the load refills it with
            // fillStatusFilter.
            cbStatus.Items.Clear();
            // Same pattern as the constructor: a new thread with the caller's cultures runs
            // showProgressBar, and the lock queues it behind any running load.
            System.Threading.Thread progressThread = new System.Threading.Thread(new System.Threading.ThreadStart(showProgressBar));

            //copy culture information to progressThread Thread object
            progressThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            progressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            progressThread.Start();
        }

        private void cbJobs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A reload is only started when the chosen job category has text.
            if (this.cbJobs.GetItemText((this.cbJobs.SelectedItem)) != "")
            {
                System.Threading.Thread progressThread = new System.Threading.Thread(new System.Threading.ThreadStart(showProgressBar));

                //copy culture information to progressThread Thread object
                progressThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                progressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                progressThread.Start();
            }
        }
        private void cbSellerBuyer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Loads fill this combo themselves, so a selection change only starts a reload once
            // the current load has finished.
            if (this.m_initComplete)
            {
                System.Threading.Thread progressThread = new System.Threading.Thread(new System.Threading.ThreadStart(showProgressBar));

                //copy culture information to progressThread Thread object
                progressThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                progressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                progressThread.Start();
            }
            
        }

        /// <summary>
        /// Every user change of status starts a reload. fillStatusFilter and
        /// SelectItemInStatusFilter detach this handler while they set the index, so their own
        /// changes start none.
        /// </summary>
        private void cbStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            System.Threading.Thread progressThread = new System.Threading.Thread(new System.Threading.ThreadStart(showProgressBar));

            //copy culture information to progressThread Thread object
            progressThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            progressThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            progressThread.Start();
        }

        /// <summary>
        /// Each header click flips the sort direction and sorts by the clicked column.
        /// </summary>
        private void liJobView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The designer sets Sorting to Ascending, so the first header click sorts descending.
            // If Sorting is None, neither branch runs and the click changes nothing.
            if (liJobView.Sorting == SortOrder.Ascending)
            {
                liJobView.Sorting = System.Windows.Forms.SortOrder.Descending;
                liJobView.ListViewItemSorter = new ListViewItemComparer(e.Column, liJobView.Sorting);
            }
            else
                if (liJobView.Sorting == SortOrder.Descending)
                {
                    liJobView.Sorting = System.Windows.Forms.SortOrder.Ascending;
                    liJobView.ListViewItemSorter = new ListViewItemComparer(e.Column, liJobView.Sorting);
                }
        }

        // threadsafe method to clear the joblist and the listboxes for the job view
        public void clearListBox()
        {
            // All of these helpers can be called from the load thread. Each re-invokes itself on
            // the UI thread when needed, because the controls may only be touched there.
            if (this.liJobView.InvokeRequired)
                this.liJobView.Invoke(new clearListBoxDelegate(clearListBox));
            else
            {
                // Rows and m_jobs are cleared together, so a reload starts with neither list
                // holding stale jobs.
                liJobView.Items.Clear();
                this.m_jobs.Clear();
            }
        }

        delegate void clearListBoxDelegate();

        // threadsafe method to begin the update of the job view list
        public void beginUpdate()
        {
            if (this.liJobView.InvokeRequired)
                this.liJobView.Invoke(new beginupdateListBoxDelegate(beginUpdate));
            else
            {
                // Stops the ListView from redrawing until endUpdate is called. Each call here
                // should be paired with one endUpdate.
                this.liJobView.BeginUpdate();
            }
        }

        delegate void beginupdateListBoxDelegate();

        // threadsafe method to end the update of the job view list
        public void endUpdate()
        {
            if (this.liJobView.InvokeRequired)
                this.liJobView.Invoke(new endupdateListBoxDelegate(endUpdate));
            else
            {
                // Redraws the list once with every row added since beginUpdate.
                this.liJobView.EndUpdate();
            }
        }

        delegate void endupdateListBoxDelegate();

        // adds a job to the job list
        public void addJobList(Job job)
        {
            // Unlike the helpers around it, this does not re-invoke on the UI thread. It changes
            // only m_jobs and adds no visible row.
            m_jobs.Add(job);
        }

        /// <summary>
        /// Returns the first job in m_jobs whose original status is not one of the listed end
        /// states and whose change profile and server id both match pd. Returns null when there is
        /// no such job.
        /// </summary>
        public Job findUnfinishedJob(PartnerDefinition pd)
        {
            foreach (Job jobEntry in m_jobs)
            {
                // The comparisons use string ==, so they are exact and case-sensitive. A job whose
                // status is "Finished" in capitals counts as unfinished, and so does one whose
                // status is null.
                if (jobEntry.m_origStatus != "finished" &&
                    jobEntry.m_origStatus != "seller-rejected" &&
                    jobEntry.m_origStatus != "buyer-rejected" &&
                    jobEntry.m_origStatus != "expired" &&
                    jobEntry.m_origStatus != "superseded" &&
                    jobEntry.m_origStatus != "canceled-by-dig" &&
                    jobEntry.m_origStatus != "canceled-by-timeout" &&
                    jobEntry.m_origStatus != "canceled-by-seller")
                {
                    // Example: a job in status "open" is returned only if both its change profile
                    // and its server id equal those of pd. Otherwise the loop goes on to the next
                    // job.
                    if (jobEntry.m_articleChangeProfile == pd.m_articleChangeProfile &&
                        jobEntry.m_serverId == pd.m_serverId)
                    {
                        return jobEntry;
                    }
                }
            }
            return null;
        }

        // threadsafe method to add Jobs to the list
        public void addJobRow(string[] rowData, Job job)
        {
            // Invoke is synchronous, so the calling thread waits until the row is in the list.
            if (this.liJobView.InvokeRequired)
                this.liJobView.Invoke(new addJobRowDelegate(addJobRow), new object[] { rowData, job });
            else
            {
                // The Job is kept in Tag so that edit and history can get it back from the
                // selected row.
                System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(rowData);
                item.Tag = job;

                // The length check keeps rows with fewer than five cells from being indexed at the
                // Status position. Any status text containing "error" turns the row red.
                if (rowData.Length > 4 && rowData[(int)eColumns.Status].Contains("error"))
                {
                    item.BackColor = System.Drawing.Color.Red;
                }

                // Added rows keep the order in which the loader supplied them until the sorter
                // below is set.
                this.liJobView.Items.Add(item);
                // Setting the comparer for every added row resorts the whole list by date, newest
                // first.
                this.liJobView.ListViewItemSorter = new ListViewItemComparer((int)eColumns.Date, SortOrder.Descending);
            }
        }

        delegate void addJobRowDelegate(string[] rowData, Job job);

        public int getJobRowCount()
        {
            // Invoke returns an object, which is unboxed to the count read on the UI thread.
            if (this.liJobView.InvokeRequired)
                return (int)this.liJobView.Invoke(new getJobRowCountDelegate(getJobRowCount));
            else
            {
                return liJobView.Items.Count;
            }
        }

        delegate int getJobRowCountDelegate();

        public void setNoRowsLabel(bool visible)
        {
            // Each of these helpers uses the same test: the control's InvokeRequired decides
            // whether to re-invoke with the same arguments or to act directly.
            if (this.lbNoDataFound.InvokeRequired)
                this.lbNoDataFound.Invoke(new setNoRowsLabelDelegate(setNoRowsLabel), new object[] { visible });
            else
            {
                lbNoDataFound.Visible = visible;
                // The text is reloaded on every call, including calls that hide the label.
                this.lbNoDataFound.Text = Globals.RessourceHandler.GetMessage("noDataFound");
            }
        }

        delegate void setNoRowsLabelDelegate(bool visible);

        // fill filter for job status
        public void fillStatusFilter(string[] state)
        {
            if (this.cbStatus.InvokeRequired)
                this.cbStatus.Invoke(new fillStatusFilterDelegate(fillStatusFilter), new object[] { state });
            else
            {
                // The handler is detached while the list is rebuilt so that setting SelectedIndex
                // does not start another load from inside a load.
                cbStatus.SelectedIndexChanged -= new EventHandler(this.cbStatus_SelectedIndexChanged);

                this.cbStatus.BeginUpdate();
                cbStatus.Items.Clear();

                // Items are replaced in the order given, so the first string in state becomes the
                // default selection below.
                this.cbStatus.Items.AddRange(state);
                // The state array must hold at least one entry, or setting index 0 throws.
                cbStatus.SelectedIndex = 0;

                this.cbStatus.EndUpdate();

                // Reattached only after EndUpdate, so the whole rebuild runs with the handler
                // detached. The subscription and unsubscription use the same method, so the
                // handler stays attached once rather than twice.
                cbStatus.SelectedIndexChanged += new EventHandler(this.cbStatus_SelectedIndexChanged);
            }
        }

        delegate void fillStatusFilterDelegate(string[] state);

        private delegate void SelectItemInStatusFilterDelegate(string state);

        public void SelectItemInStatusFilter(string state)
        {
            if (this.cbStatus.InvokeRequired)
            {
                // The worker thread waits here until the selection step has run on the UI thread.
                this.cbStatus.Invoke(new SelectItemInStatusFilterDelegate(SelectItemInStatusFilter), new object[] { state });

            }
            else
            {
                // The status is only preselected while a load is running. After that the user's
                // own choice is left alone.
                if (!m_initComplete)
                {
                    // Detached so that choosing a matching entry starts no reload. It is
                    // reattached after the loop.
                    cbStatus.SelectedIndexChanged -= new EventHandler(this.cbStatus_SelectedIndexChanged);

                    for (int index = 0; index < cbStatus.Items.Count; index++)
                    {
                        string item = this.cbStatus.GetItemText(this.cbStatus.Items[index]);
                        // Matching uses Contains, so the first item whose text includes state is
                        // chosen, and a partial string can match. When nothing matches, the
                        // selection stays as it was.
                        if (item.Contains(state))
                        {
                            this.cbStatus.SelectedIndex = index;
                            break;
                        }
                    }

                    cbStatus.SelectedIndexChanged += new EventHandler(this.cbStatus_SelectedIndexChanged);
                }
            }
        }

        // fill filter for sellers/buyers
        public void fillSellerBuyerFilter(string[] sellerBuyer)
        {
            if (this.cbSellerBuyer.InvokeRequired)
                this.cbSellerBuyer.Invoke(new fillSellerBuyerFilterDelegate(fillSellerBuyerFilter), new object[] { sellerBuyer });
            else
            {
                // Detached so that rebuilding and reselecting the list starts no new load from
                // inside the running one.
                this.cbSellerBuyer.SelectedIndexChanged -= new EventHandler(this.cbSellerBuyer_SelectedIndexChanged);
                this.cbSellerBuyer.BeginUpdate();
                // The old index is reused after the rebuild. A combo that had no selection, or
                // whose entry is beyond the new list, gets the first entry.
                int selectedSellerBuyerIndex = this.cbSellerBuyer.SelectedIndex;

                cbSellerBuyer.Items.Clear();

                this.cbSellerBuyer.Items.AddRange(sellerBuyer);

                // Example: if entry 3 was selected and the new list has only 2 entries, 3 >= 2, so
                // the first entry is chosen. If it has 5 entries, index 3 is kept, even if it now
                // holds a different name.
                if (selectedSellerBuyerIndex == -1 || selectedSellerBuyerIndex >= cbSellerBuyer.Items.Count)
                {
                    // Requires at least one entry in sellerBuyer. With an empty array, setting
                    // index 0 throws.
                    cbSellerBuyer.SelectedIndex = 0;
                }
                else
                {
                    this.cbSellerBuyer.SelectedIndex = selectedSellerBuyerIndex;
                }

                // DropDownList makes all three combos non-editable, so their text is always one of
                // their listed items. Every call sets this again.
                this.cbSellerBuyer.DropDownStyle = ComboBoxStyle.DropDownList;
                this.cbJobs.DropDownStyle = ComboBoxStyle.DropDownList;
                this.cbStatus.DropDownStyle = ComboBoxStyle.DropDownList;

                this.cbSellerBuyer.EndUpdate();
                this.cbSellerBuyer.SelectedIndexChanged += new EventHandler(this.cbSellerBuyer_SelectedIndexChanged);
            }
        }

        delegate void fillSellerBuyerFilterDelegate(string[] state);
	
        public string getCurrentTextOfCbSellerBuyer()
        {
            string s = "";
            // When called from a worker thread, the call is marshalled to the UI thread and that
            // thread's result is returned.
            if (cbSellerBuyer.InvokeRequired)
                s = (string)cbSellerBuyer.Invoke(new getCurrentTextOfCbSellerBuyerDelegate(getCurrentTextOfCbSellerBuyer));
            else
            {
                // With no selection the method returns an empty string, the same value as for the
                // no-selection entry.
                if (cbSellerBuyer.SelectedIndex >= 0)
                {
                    s = Convert.ToString(this.cbSellerBuyer.SelectedItem);
                    // The bracketed no-selection entry is reported as an empty string, so callers
                    // treat it as "no filter".
                    if (s == "[" + Globals.RessourceHandler.GetString("iNoSelection") + "]")
                    {
                        s = "";
                    }
                }
            }
            return s;
        }

        delegate string getCurrentTextOfCbSellerBuyerDelegate();

        public string getCurrentTextOfCbStatus()
        {
            // Follows the same rules as getCurrentTextOfCbSellerBuyer: an empty string stands for
            // no selection or for the bracketed no-selection entry.
            string s = "";
            if (cbStatus.InvokeRequired)
                s = (string)cbStatus.Invoke(new getCurrentTextOfCbStatusDelegate(getCurrentTextOfCbStatus));
            else
            {
                if (cbStatus.SelectedIndex >= 0)
                {
                    s = Convert.ToString(this.cbStatus.SelectedItem);
                    if (s == "[" + Globals.RessourceHandler.GetString("iNoSelection") + "]")
                    {
                        s = "";
                    }
                }
            }
            return s;
        }

        delegate string getCurrentTextOfCbStatusDelegate();

        public JobStatusEnum getCurrentTextOfCbJob()
        {
            // OpenJobs is the fallback, so callers always receive a category, even before
            // Menu_Load fills cbJobs.
            JobStatusEnum s = JobStatusEnum.OpenJobs;
            if (cbJobs.InvokeRequired)
                s = (JobStatusEnum)cbJobs.Invoke(new getCurrentTextOfCbJobDelegate(getCurrentTextOfCbJob));
            else
            {
                // Only JobStatus items carry a status. Anything else, or no selection, returns
                // OpenJobs.
                if (cbJobs.SelectedIndex >= 0 && cbJobs.SelectedItem is JobStatus)
                {
                    s = ((JobStatus)this.cbJobs.SelectedItem).Status;
                }
            }
            return s;
        }

        delegate JobStatusEnum getCurrentTextOfCbJobDelegate();

        private void pbImageUpload_Click(object sender, EventArgs e)
        {
            // The upload dialog gets its own thread, so the click handler returns at once.
            System.Threading.Thread imageUploadThread = new System.Threading.Thread(new ThreadStart(showImageUpload));

            //copy culture information to progressThread Thread object
            imageUploadThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            imageUploadThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            imageUploadThread.Start();
        }

        private void showImageUpload()
        {
            UploadPictures uploadPictures = new UploadPictures(m_settings);
            // Set only after the dialog object exists and before it is shown. While it is true,
            // timer_elapsed stops the countdown.
            m_imageUpload = true;
            uploadPictures.ShowDialog();
            // Cleared when the dialog closes, so the countdown resumes from the value it had. If
            // ShowDialog throws, the flag stays true and the countdown stays paused.
            m_imageUpload = false;
        }

        private void bLogout_Click(object sender, EventArgs e)
        {
            // Without a login form, logout leaves the menu open and does nothing.
            if (loginForm != null)
            {
                this.Hide();
                Globals.showPageAgain(loginForm);
            }
        }

        private void bHistory_Click(object sender, EventArgs e)
        {
            if (this.liJobView.SelectedItems.Count > 0)
            {
                // Every row added through addJobRow carries a Job in its Tag.
                Job job = (Job)this.liJobView.SelectedItems[0].Tag;
                // The dialog receives only the selected job's history and is shown modally with
                // the menu as its owner.
                JobHistory jobHistory = new JobHistory(job.m_jobHistory);
                jobHistory.ShowDialog(this);
            }
        }
        
        private void cbDisableUpdate_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box starts the countdown timer and unchecking stops it. The Enabled
            // checks keep the timer from being started or stopped twice.
            if (this.cbDisableUpdate.Checked && !timer.Enabled)
            {
                timer.Start();
            }
            else if (!this.cbDisableUpdate.Checked && timer.Enabled)
            {
                timer.Stop();
            }
        }

        private void Menu_Load(object sender, EventArgs e)
        {
            // Resources must be loaded before any GetString or GetMessage call below.
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            // The title text is used as a format string, and any {0} in it is replaced by the
            // assembly version.
            this.Text = string.Format(this.Text, Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // The column headers are set one by one here. The seller/buyer column gets its text
            // below, according to the role.
            this.cJobId.Text = Globals.RessourceHandler.GetString("Menu_cJobId");
            this.cStatus.Text = Globals.RessourceHandler.GetString("Menu_cStatus");
            this.cMode.Text = Globals.RessourceHandler.GetString("Menu_cMode");
            this.cDate.Text = Globals.RessourceHandler.GetString("Menu_cDate");

            // The three categories are JobStatus items that carry their enum value, which
            // getCurrentTextOfCbJob reads back.
            this.cbJobs.Items.Add(new JobStatus(Globals.RessourceHandler.GetString("iOpenJobs"), JobStatusEnum.OpenJobs));
            this.cbJobs.Items.Add(new JobStatus(Globals.RessourceHandler.GetString("iFinishedJobs"), JobStatusEnum.FinishedJobs));
            this.cbJobs.Items.Add(new JobStatus(Globals.RessourceHandler.GetString("iAllJobs"), JobStatusEnum.AllJobs));
            // Selecting the first entry fires cbJobs_SelectedIndexChanged, which starts a load
            // because the entry text is not empty.
            this.cbJobs.SelectedIndex = 0;

            this.cSellerBuyer.Width = 120;

            // Contains, not equality: any role text containing "seller" takes this branch.
            // Example: "buyer" goes to the else branch and hides the create button, on top of the
            // constructor disabling it.
            if (m_settings.m_userRole.Contains("seller"))
            {
                this.cSellerBuyer.Text = Globals.RessourceHandler.GetString("Menu_lBuyer");
                this.lbSellerBuyer.Text = Globals.RessourceHandler.GetString("Menu_lBuyer") + ":";
                this.pbCreateJob.Visible = true;
                // Sellers get the create button, so edit sits to its right. For other roles, edit
                // takes the create button's place.
                this.pbEditJob.Location = new System.Drawing.Point(87, 240);
                this.pbImageUpload.Visible = true;
            }
            else
            {
                this.cSellerBuyer.Text = Globals.RessourceHandler.GetString("Menu_lSeller");
                this.lbSellerBuyer.Text = Globals.RessourceHandler.GetString("Menu_lSeller") + ":";
                this.pbCreateJob.Visible = false;
                // Edit moves to the create button's designer position, (6, 240).
                this.pbEditJob.Location = this.pbCreateJob.Location;
                this.pbImageUpload.Visible = false;
            }

            // When a profile is given on the command line, partner selection opens straight after
            // loading.
            if (Settings.hasParam(Settings.CommandKeys.Profile))
            {
                SelectPartner selectPartner = new SelectPartner(this, m_settings, this);
                selectPartner.ShowDialog();
            }
        }

        /// <summary>
        /// Seconds left until the next automatic reload. Ticks on the UI thread lower it, and
        /// showProgressBar sets it back to 60 on the load thread.
        /// </summary>
        int m_timerCountDown = 60;

        /// <summary>
        /// Written by the upload thread and read by the timer handler on the UI thread. It is true
        /// only while the upload dialog is open.
        /// </summary>
        bool m_imageUpload = false;

        private System.Windows.Forms.GroupBox gbJobs;

        private System.Windows.Forms.Button pbCreateJob;
        private System.Windows.Forms.Button pbEditJob;
        private System.Windows.Forms.Button bPrefs;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.Button bHelp;
        private System.Windows.Forms.ListView liJobView;
        private System.Windows.Forms.ColumnHeader cJobId;
        private System.Windows.Forms.ColumnHeader cSellerBuyer;
        private System.Windows.Forms.ColumnHeader cStatus;      
		private System.Windows.Forms.ColumnHeader cMode;
		private System.Windows.Forms.Button pbRefresh;
		private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ColumnHeader cDate;
		private System.Windows.Forms.ComboBox cbStatus;
		private System.Windows.Forms.Label lbStatus;
		private System.Windows.Forms.Label lbSellerBuyer;
		private System.Windows.Forms.ComboBox cbSellerBuyer;
		private System.Windows.Forms.ComboBox cbJobs;
		private System.Windows.Forms.Button pbImageUpload;
        /// <summary>
        /// Designer container. Dispose releases it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// A System.Timers.Timer whose SynchronizingObject is this form, so Elapsed is raised
        /// through the form on the UI thread.
        /// </summary>
        private System.Timers.Timer timer;
        private Label lbNoDataFound;
        private Button bLogout;
        private Button bHistory;
        private CheckBox cbDisableUpdate;
    }
}
