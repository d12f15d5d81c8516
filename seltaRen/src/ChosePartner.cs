/*
 * Dialog that lists the names of the partners in the settings' catalog partner collection and lets
 * the user pick one. The constructor fills the list in collection order, so the chosen list index
 * equals the partner's index in m_catalogPartner. Confirming with the Ok button or a double click
 * stores that index in m_selectedPartner, sets DialogResult to OK and closes the form. The control
 * texts are localized on load.
 */
namespace seltaRen
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;


    /// <summary>
    ///    Zusammenfassende Beschreibung für ChosePartner.
    /// </summary>
    public class ChosePartner : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lbChosePartner;
        private System.Windows.Forms.ListBox lbPartner;
        private System.Windows.Forms.Button bOk;
        private Settings m_settings;
        /// <summary>
        /// Stays -1 unless the user confirms a selection, so callers should read it only after a
        /// DialogResult of OK.
        /// </summary>
        public int m_selectedPartner = -1;
        /// <summary>
        ///    Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ChosePartner(Settings settings)
        {
            m_settings = settings;
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            InitializeComponent();
            for (int i = 0; i < m_settings.m_catalogPartner.Count; i++)
            {
                PartnerDefinition pd = (PartnerDefinition)m_settings.m_catalogPartner[i];
                lbPartner.Items.Add(pd.m_name);
            }
        }

        private void pbOk_Click(object sender, System.EventArgs e)
        {

            // With nothing selected the dialog stays open and only shows a message.
            if (lbPartner.SelectedIndex==-1 )
            {
                MessageBox.Show("Bitte Partner auswählen!");
            }
            else
            {
                m_selectedPartner = lbPartner.SelectedIndex;
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void lbPartner_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Enables Ok once something is selected; nothing here disables it again.
            if (lbPartner.SelectedIndex >= 0)
            {
                bOk.Enabled = true;
            }
        }

        private void lbPartner_DoubleClick(object sender, System.EventArgs e)
        {
            if (lbPartner.SelectedIndex >= 0)
            {
                m_selectedPartner = lbPartner.SelectedIndex;
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }
        private void ChosePartner_Load(object sender, EventArgs e)
        {
            // Resources must be loaded before SetControlTexts. The title is formatted afterwards
            // because the localized Text is used as a format string, whose {0} receives the
            // assembly version.
            Globals.LoadRessources(GetType(), "seltaRen.Resources");

            Globals.RessourceHandler.SetControlTexts(this);
            Text = string.Format(Text, Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

    
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChosePartner));
            this.lbChosePartner = new System.Windows.Forms.Label();
            this.lbPartner = new System.Windows.Forms.ListBox();
            this.bOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lbChosePartner
            //
            this.lbChosePartner.AutoSize = true;
            this.lbChosePartner.Location = new System.Drawing.Point(20, 20);
            this.lbChosePartner.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbChosePartner.Name = "lbChosePartner";
            this.lbChosePartner.Size = new System.Drawing.Size(323, 20);
            this.lbChosePartner.TabIndex = 0;
            this.lbChosePartner.Text = "Bitte wählen Sie den zugehörigen Partner:";
            //
            // lbPartner
            //
            this.lbPartner.FormattingEnabled = true;
            this.lbPartner.ItemHeight = 20;
            this.lbPartner.Location = new System.Drawing.Point(20, 46);
            this.lbPartner.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lbPartner.Name = "lbPartner";
            this.lbPartner.Size = new System.Drawing.Size(743, 304);
            this.lbPartner.TabIndex = 1;
            this.lbPartner.SelectedIndexChanged += new System.EventHandler(this.lbPartner_SelectedIndexChanged);
            this.lbPartner.DoubleClick += new System.EventHandler(this.lbPartner_DoubleClick);
            //
            // bOk
            //
            this.bOk.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bOk.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bOk.ForeColor = System.Drawing.Color.Black;
            this.bOk.Location = new System.Drawing.Point(336, 360);
            this.bOk.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(54, 35);
            this.bOk.TabIndex = 2;
            this.bOk.Text = "Ok";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.pbOk_Click);
            //
            // ChosePartner
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(782, 398);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.lbPartner);
            this.Controls.Add(this.lbChosePartner);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(800, 445);
            this.MinimizeBox = false;
            this.Name = "ChosePartner";
            this.Text = "Partner auswählen";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ChosePartner_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
