/*
 * Lets the user pick the catalog file, the update or replace mode, an immediate or dated commit
 * and whether prices are zeroed. The constructor fills the controls from the Settings object that
 * the pages share. Forward checks the file, writes the choices back into that object, asks before
 * replacing the partner's unfinished job and opens VerifyCatalog modally. Back hides this page and
 * shows the form that opened it. In an unattended run, Load takes the file and mode from the
 * command line and opens VerifyCatalog with no user input.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace seltaRen
{
    /// <summary>
    /// Wizard page after SelectPartner: the catalog file (BMEcat XML or Excel), the upload mode,
    /// the commit time and whether prices are set to zero. Forward opens VerifyCatalog. In an
    /// unattended run the page takes the file and mode from the command line and goes on by
    /// itself.
    /// </summary>
    public class SelectCatalog : System.Windows.Forms.Form
    {
        /// <summary>
        /// The form that Back shows again; when it is null, Back is disabled.
        /// </summary>
        private System.Windows.Forms.Form prevForm;
        /// <summary>
        /// Taken from prevForm when that is a Menu, else from the menu argument, and null if
        /// neither gives one; it is searched for unfinished jobs and handed on to VerifyCatalog.
        /// </summary>
        private Menu mainMenu = null;
        private Settings settings;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bHelp;
        private System.Windows.Forms.Button bBack;
        private System.Windows.Forms.Button bForward;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbSelectCatalog;
        private System.Windows.Forms.Label lPath;
        private System.Windows.Forms.TextBox tbPath;
        private System.Windows.Forms.Button bBrowse;
        private System.Windows.Forms.GroupBox gbMode;
        private System.Windows.Forms.Label lbModus;
        private System.Windows.Forms.ComboBox cbMode;
        private System.Windows.Forms.GroupBox gbCommit;
        private System.Windows.Forms.RadioButton rbCommitInstant;
        private System.Windows.Forms.RadioButton rbCommitDelayed;
        private System.Windows.Forms.DateTimePicker dtpCommit;
        private System.Windows.Forms.CheckBox cbNullifyPrices;

        public SelectCatalog(System.Windows.Forms.Form prevForm, Settings settings, Menu menu)
        {
            InitializeComponent();
            this.settings = settings;
            this.prevForm = prevForm;
            if (prevForm is Menu)
            {
                mainMenu = prevForm as Menu;
            }
            else if (menu != null)
            {
                mainMenu = menu;
            }
            if (prevForm != null)
            {
                // The page opens where the previous one stood, and that one is hidden, so only one
                // page is on screen.
                this.Location = prevForm.Location;
                prevForm.Hide();
                this.bBack.Enabled = true;
            }
            else
                this.bBack.Enabled = false;

            tbPath.Text = settings.m_pathCatalog;
            // The designer adds "update" at index 0 and "replace" at index 1, so a true m_update
            // selects index 0.
            cbMode.SelectedIndex = settings.m_update ? 0 : 1;
            cbNullifyPrices.Checked = settings.m_nullifyPrices;
            // Setting Text raises TextChanged only when the text changes, and the designer checks
            // rbCommitInstant before attaching the handler, so both handlers run here to set the
            // first state. With an empty saved path, Forward starts disabled, and the date picker
            // starts disabled too.
            tbPath_TextChanged(null, null);
            rbCommit_CheckedChanged(null, null);
        }

        #region Vom Windows Form-Designer generierter Code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectCatalog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.bHelp = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.bForward = new System.Windows.Forms.Button();
            this.bExit = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gbSelectCatalog = new System.Windows.Forms.GroupBox();
            this.lPath = new System.Windows.Forms.Label();
            this.tbPath = new System.Windows.Forms.TextBox();
            this.bBrowse = new System.Windows.Forms.Button();
            this.gbMode = new System.Windows.Forms.GroupBox();
            this.lbModus = new System.Windows.Forms.Label();
            this.cbMode = new System.Windows.Forms.ComboBox();
            this.gbCommit = new System.Windows.Forms.GroupBox();
            this.rbCommitInstant = new System.Windows.Forms.RadioButton();
            this.rbCommitDelayed = new System.Windows.Forms.RadioButton();
            this.dtpCommit = new System.Windows.Forms.DateTimePicker();
            this.cbNullifyPrices = new System.Windows.Forms.CheckBox();
            this.gbSelectCatalog.SuspendLayout();
            this.gbMode.SuspendLayout();
            this.gbCommit.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BackgroundImage = global::seltaRen.Properties.Resources.catman_logo_new;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Location = new System.Drawing.Point(18, 15);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1008, 219);
            this.panel1.TabIndex = 0;
            //
            // bHelp, bBack, bForward, bExit
            //
            Globals.InitializeButton(this.bHelp, "bHelp", "&Hilfe", 13, 655, 120, 7);
            Globals.InitializeButton(this.bBack, "bBack", "<< &Zurück", 576, 655, 120, 6);
            Globals.InitializeButton(this.bForward, "bForward", "&Weiter >>", 704, 655, 120, 4);
            Globals.InitializeButton(this.bExit, "bExit", "&Beenden", 883, 655, 120, 5);
            this.bBack.Click += new System.EventHandler(this.bBack_Click);
            this.bForward.Click += new System.EventHandler(this.bForward_Click);
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            //
            // groupBox1
            //
            this.groupBox1.Location = new System.Drawing.Point(0, 643);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1024, 3);
            this.groupBox1.TabStop = false;
            //
            // gbSelectCatalog
            //
            this.gbSelectCatalog.Controls.Add(this.lPath);
            this.gbSelectCatalog.Controls.Add(this.tbPath);
            this.gbSelectCatalog.Controls.Add(this.bBrowse);
            this.gbSelectCatalog.ForeColor = Color.Gray;
            this.gbSelectCatalog.Location = new System.Drawing.Point(19, 244);
            this.gbSelectCatalog.Name = "gbSelectCatalog";
            this.gbSelectCatalog.Size = new System.Drawing.Size(960, 100);
            this.gbSelectCatalog.TabIndex = 0;
            this.gbSelectCatalog.TabStop = false;
            this.gbSelectCatalog.Text = "Katalogdatei auswählen";
            //
            // lPath
            //
            this.lPath.ForeColor = Color.Black;
            this.lPath.Location = new System.Drawing.Point(10, 28);
            this.lPath.Name = "lPath";
            this.lPath.Size = new System.Drawing.Size(600, 20);
            this.lPath.Text = "Pfad";
            //
            // tbPath
            //
            this.tbPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbPath.Location = new System.Drawing.Point(10, 55);
            this.tbPath.Name = "tbPath";
            this.tbPath.Size = new System.Drawing.Size(800, 26);
            this.tbPath.TabIndex = 0;
            this.tbPath.TextChanged += new System.EventHandler(this.tbPath_TextChanged);
            //
            // bBrowse
            //
            Globals.InitializeButton(this.bBrowse, "bBrowse", "...", 820, 52, 120, 1);
            this.bBrowse.Click += new System.EventHandler(this.bBrowse_Click);
            //
            // gbMode
            //
            this.gbMode.Controls.Add(this.lbModus);
            this.gbMode.Controls.Add(this.cbMode);
            this.gbMode.ForeColor = Color.Gray;
            this.gbMode.Location = new System.Drawing.Point(19, 354);
            this.gbMode.Name = "gbMode";
            this.gbMode.Size = new System.Drawing.Size(470, 100);
            this.gbMode.TabIndex = 1;
            this.gbMode.TabStop = false;
            this.gbMode.Text = "Uploadmodus";
            //
            // lbModus
            //
            this.lbModus.ForeColor = Color.Black;
            this.lbModus.Location = new System.Drawing.Point(10, 40);
            this.lbModus.Name = "lbModus";
            this.lbModus.Size = new System.Drawing.Size(120, 20);
            this.lbModus.Text = "Modus";
            //
            // cbMode: update or replace, the catalogmode sent with the upload
            //
            this.cbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMode.Items.AddRange(new object[] { "update", "replace" });
            this.cbMode.Location = new System.Drawing.Point(140, 37);
            this.cbMode.Name = "cbMode";
            this.cbMode.Size = new System.Drawing.Size(200, 28);
            this.cbMode.TabIndex = 0;
            //
            // gbCommit
            //
            this.gbCommit.Controls.Add(this.rbCommitInstant);
            this.gbCommit.Controls.Add(this.rbCommitDelayed);
            this.gbCommit.Controls.Add(this.dtpCommit);
            this.gbCommit.ForeColor = Color.Gray;
            this.gbCommit.Location = new System.Drawing.Point(509, 354);
            this.gbCommit.Name = "gbCommit";
            this.gbCommit.Size = new System.Drawing.Size(470, 100);
            this.gbCommit.TabIndex = 2;
            this.gbCommit.TabStop = false;
            this.gbCommit.Text = "Inproduktivnahme";
            //
            // rbCommitInstant
            //
            this.rbCommitInstant.Checked = true;
            this.rbCommitInstant.ForeColor = Color.Black;
            this.rbCommitInstant.Location = new System.Drawing.Point(10, 28);
            this.rbCommitInstant.Name = "rbCommitInstant";
            this.rbCommitInstant.Size = new System.Drawing.Size(440, 24);
            this.rbCommitInstant.TabIndex = 0;
            this.rbCommitInstant.Text = "sofort nach Freigabe";
            this.rbCommitInstant.CheckedChanged += new System.EventHandler(this.rbCommit_CheckedChanged);
            //
            // rbCommitDelayed
            //
            this.rbCommitDelayed.ForeColor = Color.Black;
            this.rbCommitDelayed.Location = new System.Drawing.Point(10, 60);
            this.rbCommitDelayed.Name = "rbCommitDelayed";
            this.rbCommitDelayed.Size = new System.Drawing.Size(200, 24);
            this.rbCommitDelayed.TabIndex = 1;
            this.rbCommitDelayed.Text = "an diesem Datum";
            this.rbCommitDelayed.CheckedChanged += new System.EventHandler(this.rbCommit_CheckedChanged);
            //
            // dtpCommit
            //
            this.dtpCommit.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpCommit.Location = new System.Drawing.Point(220, 58);
            this.dtpCommit.MinDate = DateTime.Today;
            this.dtpCommit.Name = "dtpCommit";
            this.dtpCommit.Size = new System.Drawing.Size(200, 26);
            this.dtpCommit.TabIndex = 2;
            //
            // cbNullifyPrices
            //
            this.cbNullifyPrices.ForeColor = Color.Black;
            this.cbNullifyPrices.Location = new System.Drawing.Point(29, 470);
            this.cbNullifyPrices.Name = "cbNullifyPrices";
            this.cbNullifyPrices.Size = new System.Drawing.Size(600, 24);
            this.cbNullifyPrices.TabIndex = 3;
            this.cbNullifyPrices.Text = "Preise auf Null setzen";
            //
            // SelectCatalog
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.BackColor = Color.White;
            this.ClientSize = new System.Drawing.Size(1026, 727);
            this.Controls.Add(this.gbSelectCatalog);
            this.Controls.Add(this.gbMode);
            this.Controls.Add(this.gbCommit);
            this.Controls.Add(this.cbNullifyPrices);
            this.Controls.Add(this.bExit);
            this.Controls.Add(this.bForward);
            this.Controls.Add(this.bBack);
            this.Controls.Add(this.bHelp);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox1);
            this.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SelectCatalog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "selriTo Upload";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SelectCatalog_Closing);
            this.Load += new System.EventHandler(this.SelectCatalog_Load);
            this.gbSelectCatalog.ResumeLayout(false);
            this.gbMode.ResumeLayout(false);
            this.gbCommit.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void bExit_Click(object sender, System.EventArgs e)
        {
            if (Globals.queryExit())
                Globals.exitApplication();
        }

        private void SelectCatalog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a visible page asks, so a close while the page is hidden goes ahead without a
            // question; answering no cancels the close.
            if (Visible && !Globals.queryExit())
                e.Cancel = true;
        }

        private void bBack_Click(object sender, System.EventArgs e)
        {
            if (prevForm != null)
            {
                this.Hide();
                Globals.showPageAgain(prevForm);
            }
        }

        private void tbPath_TextChanged(object sender, System.EventArgs e)
        {
            // A path of only spaces trims to length 0 and keeps Forward disabled.
            bForward.Enabled = tbPath.Text.Trim().Length > 0;
        }

        private void rbCommit_CheckedChanged(object sender, System.EventArgs e)
        {
            dtpCommit.Enabled = rbCommitDelayed.Checked;
        }

        private void bBrowse_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Kataloge (*.xml;*.xls;*.xlsx)|*.xml;*.xls;*.xlsx|BMEcat (*.xml)|*.xml|Excel (*.xls;*.xlsx)|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
                tbPath.Text = openFileDialog.FileName;
            openFileDialog.Dispose();
        }

        private void bForward_Click(object sender, System.EventArgs e)
        {
            string path = tbPath.Text.Trim();
            // The error message shows the default message of a new FileNotFoundException as its
            // detail, and the page stays open.
            if (!File.Exists(path))
            {
                MessageBox.Show(String.Format(Globals.RessourceHandler.GetError("failedToOpenFile"), path, new FileNotFoundException().Message),
                    Globals.RessourceHandler.GetString("lError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            settings.m_pathCatalog = path;
            // Any index other than 1 counts as update.
            settings.m_update = cbMode.SelectedIndex != 1;
            // An empty string means an immediate commit; otherwise only the date part of the
            // picker's value is kept.
            settings.m_delayedCommitDate = rbCommitDelayed.Checked ? dtpCommit.Value.ToString("yyyy-MM-dd") : "";
            settings.m_nullifyPrices = cbNullifyPrices.Checked;

            // A job of this partner that is not finished yet is replaced by the new upload, so the
            // user is asked first.
            if (mainMenu != null && mainMenu.findUnfinishedJob(settings.m_selectedPartner) != null
                && MessageBox.Show(Globals.RessourceHandler.GetMessage("unfinishedJob"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                // Answering no leaves the user on this page, with the choices already stored in
                // settings.
                return;
            }

            VerifyCatalog vc = new VerifyCatalog(this, settings, mainMenu);
            vc.ShowDialog();
        }

        private void SelectCatalog_Load(object sender, EventArgs e)
        {
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            // If the title from the resources holds a format placeholder, the assembly version
            // fills it.
            this.Text = String.Format(this.Text, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            if (Settings.isUnattendedUpload())
            {
                settings.m_pathCatalog = Settings.getParam(Settings.CommandKeys.CatalogPath);
                // The mode is update unless the UploadMode parameter is exactly "replace";
                // "Replace" or a missing parameter gives update.
                settings.m_update = !(Settings.hasParam(Settings.CommandKeys.UploadMode) && "replace".Equals(Settings.getParam(Settings.CommandKeys.UploadMode)));
                if (!File.Exists(settings.m_pathCatalog))
                {
                    Globals.WriteLogForEmail("catalog file not found : " + settings.m_pathCatalog);
                    settings.sendEMailLog(false);
                    // A missing file is logged, the log is mailed with false as the argument, and
                    // the process ends with exit code 0.
                    Environment.Exit(0);
                }
                VerifyCatalog vc = new VerifyCatalog(this, settings, mainMenu);
                vc.enableCommandLineMode();
                vc.ShowDialog();
            }
        }
    }
}
