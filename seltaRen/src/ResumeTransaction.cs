/*
 * Lists the open uploads from settings.m_openTransaction and leads into SelectPartner for a new
 * upload or into UploadCatalog to resume the selected one. Resuming stores the chosen transaction,
 * its id and the matching partner in settings before UploadCatalog opens; a new upload sets
 * m_resumeTransaction to null. After UploadCatalog returns, the open transactions are fetched
 * again and the list rebuilt, so its order keeps matching settings.m_openTransaction, which
 * bForward indexes by the list's selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace seltaRen
{
    /// <summary>
    /// Wizard page shown instead of SelectPartner while uploads are open on the server: the user
    /// resumes one of them (only the missing parts are sent) or starts a new upload. The page
    /// hides rather than closes, so that UploadCatalog's Back finds it again.
    /// </summary>
    public class ResumeTransaction : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Form prevForm;
        private Menu mainMenu = null;
        private Settings settings;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bHelp;
        private System.Windows.Forms.Button bBack;
        private System.Windows.Forms.Button bForward;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbOpenTransfers;
        private System.Windows.Forms.ListBox lbTransfers;
        private System.Windows.Forms.RadioButton rbResume;
        private System.Windows.Forms.RadioButton rbNew;

        public ResumeTransaction(System.Windows.Forms.Form prevForm, Settings settings, Menu menu)
        {
            InitializeComponent();
            this.settings = settings;
            this.prevForm = prevForm;
            // mainMenu is the previous form if that is a Menu, otherwise the menu argument, and
            // stays null when neither applies.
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
                this.Location = prevForm.Location;
                // The previous page is hidden, not closed, and Back shows it again through
                // Globals.showPageAgain.
                prevForm.Hide();
                this.bBack.Enabled = true;
            }
            else
                this.bBack.Enabled = false;

            UpdateContents();
        }

        /// <summary>
        /// Lists settings.m_openTransaction again, which Login.getOpenTransactions has replaced.
        /// </summary>
        public void UpdateContents()
        {
            lbTransfers.Items.Clear();
            foreach (OpenTransaction trans in settings.m_openTransaction)
            {
                // Example: 5 parts with parts 2 and 4 missing read as 3 of 5 transferred.
                lbTransfers.Items.Add(String.Format("{0} (angelegt {1}, {2} von {3} Teilen übertragen)",
                    trans.partnerName, trans.created, trans.parts - trans.missingParts.Count, trans.parts));
            }
            if (lbTransfers.Items.Count > 0)
                lbTransfers.SelectedIndex = 0;
            rbResume.Enabled = lbTransfers.Items.Count > 0;
            // With no open upload, resume is disabled and new upload checked, so Forward stays
            // usable.
            if (!rbResume.Enabled)
                rbNew.Checked = true;
            // Called directly because setting the same selection or check state again raises no
            // change event.
            updateForward(null, null);
        }

        #region Vom Windows Form-Designer generierter Code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResumeTransaction));
            this.panel1 = new System.Windows.Forms.Panel();
            this.bHelp = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.bForward = new System.Windows.Forms.Button();
            this.bExit = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gbOpenTransfers = new System.Windows.Forms.GroupBox();
            this.lbTransfers = new System.Windows.Forms.ListBox();
            this.rbResume = new System.Windows.Forms.RadioButton();
            this.rbNew = new System.Windows.Forms.RadioButton();
            this.gbOpenTransfers.SuspendLayout();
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
            // gbOpenTransfers
            //
            this.gbOpenTransfers.Controls.Add(this.lbTransfers);
            this.gbOpenTransfers.ForeColor = Color.Gray;
            this.gbOpenTransfers.Location = new System.Drawing.Point(19, 244);
            this.gbOpenTransfers.Name = "gbOpenTransfers";
            this.gbOpenTransfers.Size = new System.Drawing.Size(960, 300);
            this.gbOpenTransfers.TabStop = false;
            this.gbOpenTransfers.Text = "Offene Übertragungen";
            //
            // lbTransfers
            //
            this.lbTransfers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbTransfers.ForeColor = Color.Black;
            this.lbTransfers.ItemHeight = 20;
            this.lbTransfers.Location = new System.Drawing.Point(10, 28);
            this.lbTransfers.Name = "lbTransfers";
            this.lbTransfers.Size = new System.Drawing.Size(940, 262);
            this.lbTransfers.TabIndex = 0;
            this.lbTransfers.SelectedIndexChanged += new System.EventHandler(this.updateForward);
            //
            // rbResume
            //
            this.rbResume.Checked = true;
            this.rbResume.ForeColor = Color.Black;
            this.rbResume.Location = new System.Drawing.Point(29, 560);
            this.rbResume.Name = "rbResume";
            this.rbResume.Size = new System.Drawing.Size(600, 24);
            this.rbResume.TabIndex = 1;
            this.rbResume.Text = "Übertragung fortsetzen";
            this.rbResume.CheckedChanged += new System.EventHandler(this.updateForward);
            //
            // rbNew
            //
            this.rbNew.ForeColor = Color.Black;
            this.rbNew.Location = new System.Drawing.Point(29, 590);
            this.rbNew.Name = "rbNew";
            this.rbNew.Size = new System.Drawing.Size(600, 24);
            this.rbNew.TabIndex = 2;
            this.rbNew.Text = "Neue Übertragung";
            this.rbNew.CheckedChanged += new System.EventHandler(this.updateForward);
            //
            // ResumeTransaction
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.BackColor = Color.White;
            this.ClientSize = new System.Drawing.Size(1026, 727);
            this.Controls.Add(this.gbOpenTransfers);
            this.Controls.Add(this.rbResume);
            this.Controls.Add(this.rbNew);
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
            this.Name = "ResumeTransaction";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "selriTo Upload";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ResumeTransaction_Closing);
            this.Load += new System.EventHandler(this.ResumeTransaction_Load);
            this.gbOpenTransfers.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void ResumeTransaction_Load(object sender, EventArgs e)
        {
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            this.Text = String.Format(this.Text, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        private void bExit_Click(object sender, System.EventArgs e)
        {
            if (Globals.queryExit())
                Globals.exitApplication();
        }

        private void ResumeTransaction_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a visible page asks whether to quit; a hidden page closes without asking.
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

        private void updateForward(object sender, System.EventArgs e)
        {
            bForward.Enabled = rbNew.Checked || (rbResume.Checked && lbTransfers.SelectedIndex >= 0);
        }

        private void bForward_Click(object sender, System.EventArgs e)
        {
            if (rbNew.Checked)
            {
                settings.m_resumeTransaction = null;
                new SelectPartner(this, settings, mainMenu).ShowDialog();
                return;
            }

            // The list index matches settings.m_openTransaction because UpdateContents adds the
            // items in that order.
            OpenTransaction trans = (OpenTransaction)settings.m_openTransaction[lbTransfers.SelectedIndex];
            settings.m_resumeTransaction = trans;
            settings.m_transactionID = trans.transId;
            // No break: with several matching ids the last wins, and with none m_selectedPartner
            // keeps its previous value.
            foreach (PartnerDefinition partner in settings.m_catalogPartner)
            {
                if (partner.m_id == trans.partnerId)
                    settings.m_selectedPartner = partner;
            }
            // Modal, so the refresh below runs only once UploadCatalog has closed.
            new UploadCatalog(this, settings, mainMenu, false).ShowDialog();

            // A completed transfer is no longer open on the server, and the list shows that.
            Login.getOpenTransactions(settings);
            UpdateContents();
        }
    }
}
