/*
 * Lets the user pick German, checked by default, or English; bOk passes "en" or "de" to
 * Settings.saveLanguage and closes the form with DialogResult OK.
 */
namespace seltaRen
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shown on the first start, before any resources are loaded: the user picks the program
    /// language, which is kept in epu.ini through Settings.saveLanguage. Closed without a choice,
    /// nothing is saved, and the next start asks again.
    /// </summary>
    public class LanguageSelectForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lLanguage;
        private System.Windows.Forms.RadioButton rbGerman;
        private System.Windows.Forms.RadioButton rbEnglish;
        private System.Windows.Forms.Button bOk;
        private Settings m_settings;

        public LanguageSelectForm(Settings settings)
        {
            m_settings = settings;
            InitializeComponent();
        }

        private void bOk_Click(object sender, EventArgs e)
        {
            m_settings.saveLanguage(rbEnglish.Checked ? "en" : "de");
            // OK tells the caller a language was saved, unlike closing the window, which leaves
            // the default result.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.lLanguage = new System.Windows.Forms.Label();
            this.rbGerman = new System.Windows.Forms.RadioButton();
            this.rbEnglish = new System.Windows.Forms.RadioButton();
            this.bOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lLanguage
            //
            this.lLanguage.AutoSize = true;
            this.lLanguage.Location = new System.Drawing.Point(20, 20);
            this.lLanguage.Name = "lLanguage";
            this.lLanguage.Text = "Bitte wählen Sie die Sprache / Please choose the language:";
            //
            // rbGerman
            //
            this.rbGerman.AutoSize = true;
            this.rbGerman.Checked = true;
            this.rbGerman.Location = new System.Drawing.Point(30, 50);
            this.rbGerman.Name = "rbGerman";
            this.rbGerman.TabIndex = 0;
            this.rbGerman.Text = "Deutsch";
            //
            // rbEnglish
            //
            this.rbEnglish.AutoSize = true;
            this.rbEnglish.Location = new System.Drawing.Point(30, 75);
            this.rbEnglish.Name = "rbEnglish";
            this.rbEnglish.TabIndex = 1;
            this.rbEnglish.Text = "English";
            //
            // bOk
            //
            this.bOk.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bOk.Location = new System.Drawing.Point(160, 110);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 2;
            this.bOk.Text = "Ok";
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            //
            // LanguageSelectForm
            //
            this.AcceptButton = this.bOk;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(400, 150);
            this.Controls.Add(this.lLanguage);
            this.Controls.Add(this.rbGerman);
            this.Controls.Add(this.rbEnglish);
            this.Controls.Add(this.bOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LanguageSelectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "catman";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
