/*
 * Prefs is a modal settings dialog that shows and edits proxy, language and password settings held
 * in a Settings object. Prefs_Load copies the settings into the controls and sets which proxy
 * fields are enabled. bSave_Click checks the port and the password, can send a password change to
 * the server through ChangePassword, writes the control values back into the settings and saves
 * them. The two CheckedChanged handlers keep the proxy inputs enabled or disabled to match the
 * checkboxes.
 */
namespace seltaRen
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog um Nutzereinstellungen vorzunehmen.
    /// </summary>
    public class Prefs : System.Windows.Forms.Form
    {
        #region DESIGNER-GENERATED
        /// <summary>
        /// Settings instance given to the constructor; Prefs_Load reads it, bSave_Click writes to
        /// it and then calls save on it.
        /// </summary>
        private Settings settings;
        private System.Windows.Forms.Button bSave;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.GroupBox gbProxy;
        private System.Windows.Forms.Label lPassword;
        private System.Windows.Forms.Label lUser;
        private System.Windows.Forms.Label lPort;
        private System.Windows.Forms.Label lAddress;
        private System.Windows.Forms.TextBox tbProxyPass;
        private System.Windows.Forms.TextBox tbProxyPort;
        private System.Windows.Forms.TextBox tbProxyUser;
        private System.Windows.Forms.TextBox tbProxyHost;
        private System.Windows.Forms.CheckBox cbProxyActive;
        private System.Windows.Forms.GroupBox gbPassword;
        private System.Windows.Forms.Label lReenterPassword;
        private System.Windows.Forms.Label lNewPassword;
        private System.Windows.Forms.TextBox tbReenterPassword;
        private System.Windows.Forms.TextBox tbNewPassword;
        private System.Windows.Forms.CheckBox cbChangePassword;
        private System.Windows.Forms.CheckBox cbDefaultProxy;
        private System.Windows.Forms.CheckBox cbUseDefaultCredentials;
        private System.Windows.Forms.Label lConfigScript;
        private System.Windows.Forms.TextBox tbProxyConfigScript;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lLanguage;
        private System.Windows.Forms.ComboBox cbLanguage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Hilfskonstuktor der die Hauptform und die Einstellungen entgegen nimmt
        /// </summary>
        /// <param name="parent">
        /// Hauptform zum zen trieren des Dialogs
        /// </param>
        /// <param name="settings">
        /// Persönliche Einstellungen des Nutzers
        /// </param>
        public Prefs(Form parent, Settings settings)
        {
            // Must run before centring, because the centring below uses this.Size, which
            // InitializeComponent sets through ClientSize.
            InitializeComponent();
            
            // zentrieren
            Point place = new Point();
            // Centres the dialog over the parent, using integer division; for example a parent at
            // X=100 with width 800 and a dialog 313 wide gives 100 + 487/2 = 343. StartPosition is
            // Manual, so this Location is kept when the form is shown.
            place.X = parent.Location.X + (parent.Size.Width  - this.Size.Width ) / 2;
            place.Y = parent.Location.Y + (parent.Size.Height - this.Size.Height) / 2;
            Location = place;

            this.settings = settings;
        }


        /// <summary>
        /// Verwirft die Änderungen und schließt den Dialog
        /// </summary>
        private void bCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Speichert die Änderungen, prüft Passwörter auf Korrektheit und Länge, bei falschen Werten wird der Dialog nicht geschlossen. 
        /// Bei richtigen Werten werden sie in eine Datei gespeichert und der Dialog wird geschlossen.
        /// </summary>
        private void bSave_Click(object sender, System.EventArgs e)
        {
            // The proxy fields are copied only while the proxy is switched on; otherwise the
            // stored host, port, user and password keep their old values and only m_proxyActive
            // changes further down.
            if (this.cbProxyActive.Checked)
            {
                try
                {
                    // Convert.ToInt32 throws on empty or non-numeric text such as "80a". The catch
                    // then returns before any other field is written, so the dialog stays open.
                    settings.m_proxyPort = Convert.ToInt32(tbProxyPort.Text);
                }
                catch
                {
                    MessageBox.Show(Globals.RessourceHandler.GetError("portNumericError"), Globals.RessourceHandler.GetString("MessageBox_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                settings.m_proxyHost = this.tbProxyHost.Text;
                settings.m_proxyUser = this.tbProxyUser.Text;
                settings.m_proxyPass = this.tbProxyPass.Text;
                settings.m_proxyAutomaticConfigScript = this.tbProxyConfigScript.Text;
                settings.m_useDefaultCredentials = cbUseDefaultCredentials.Checked;
                settings.m_useDefaultProxy = cbDefaultProxy.Checked;
            }

            // If a password check fails, the dialog stays open and save is not called, but the
            // proxy values above have already been written into the settings object in memory.
            if (this.cbChangePassword.Checked)
            {
                if (this.tbNewPassword.Text != this.tbReenterPassword.Text)
                {
                    MessageBox.Show("Passwort wurde falsch eingegeben");
                    return;
                }
                // Checked only after the match test, so two equal 7-character entries get the
                // length message.
                if (this.tbNewPassword.Text.Length < 8)
                {
                    MessageBox.Show("Passwort muss mindestens 8 Zeichen lang sein!");
                    return;
                }
                // A server failure inside ChangePassword only shows a message and returns
                // normally, so the remaining settings are still saved and the dialog closes.
                ChangePassword(tbNewPassword.Text);
            }

            settings.m_proxyActive = this.cbProxyActive.Checked;
            // One of the items added in Prefs_Load, such as "de" or "en"; with none selected the
            // language stays as it was.
            if (this.cbLanguage.SelectedItem != null)
                settings.m_language = this.cbLanguage.SelectedItem.ToString();
            // Overwrites the stored upload URL with Globals.uploadURLreal on every save.
            settings.m_uploadURL = Globals.uploadURLreal;

            // Writes the settings to persistent storage; Close follows only after this call
            // returns.
            settings.save();

            Close();
        }

        /// <summary>
        /// Nutzt die Server API zum ändern des Passwortes um es neu sichern zu können
        /// Wenn eine Fehlermeldung zurückkommt, so wird diese durch einen Dialog dem Nutzer mitgeteilt.
        /// </summary>
        /// <param name="newPwd">
        /// neues Passwort
        /// </param>
        private void ChangePassword(string newPwd)
        {
            string msg = "";
            // Form fields for the server request; the user is identified by m_userName together
            // with m_cryptMagic rather than by the old password.
            Hashtable args = new Hashtable();
            args["user"] = settings.m_userName;
            args["magic"] = settings.m_cryptMagic;
            args["mode"] = "updateusersettings";
            args["action"] = "changepassword";
            args["newpwd"] = newPwd;

            // Sent to settings.m_uploadURL as stored at this point, which is before bSave_Click
            // replaces it with Globals.uploadURLreal.
            HttpReply reply = Globals.sendHttpRequest(settings, settings.m_uploadURL, args, null);
            // Only a failed reply is handled; a successful one gives no confirmation to the user.
            if (reply.success == false)
            {
                msg = reply.errMsg;
                MessageBox.Show(Globals.RessourceHandler.GetError("serverError", msg), Globals.RessourceHandler.GetString("MessageBox_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// deaktiviert die Fenstereingaben bei nichtvorhandensein eines Proxyservers
        /// </summary>
        private void cbProxyActive_CheckedChanged(object sender, System.EventArgs e)
        {
            // The configuration script box is not part of this list, so it stays enabled whatever
            // the proxy checkbox says.
            bool _enabled = cbProxyActive.Checked;
            tbProxyHost.Enabled = _enabled;
            tbProxyPort.Enabled = _enabled;
            tbProxyUser.Enabled = _enabled;
            tbProxyPass.Enabled = _enabled;
            // This sets user and password enabled whenever the proxy is on, even with default
            // credentials checked; for that reason Prefs_Load calls
            // cbUseDefaultCredentials_CheckedChanged after this handler.
            cbDefaultProxy.Enabled = _enabled;
            cbUseDefaultCredentials.Enabled = _enabled;
        }

        /// <summary>
        /// deaktiviert die Fenstereingaben bei falscher Auswahl der Standard Anmeldedaten
        /// </summary>
        private void cbUseDefaultCredentials_CheckedChanged(object sender, System.EventArgs e)
        {
            // User and password are enabled only when the proxy is on and default credentials are
            // off; every other combination disables them.
            if(cbUseDefaultCredentials.Checked && cbProxyActive.Checked )
            {
                tbProxyUser.Enabled = false;
                tbProxyPass.Enabled = false;
            }
            else
            {
                if( cbProxyActive.Checked == true )
                {
                    tbProxyUser.Enabled = true;
                    tbProxyPass.Enabled = true;
                }
                else
                {
                    tbProxyUser.Enabled = false;
                    tbProxyPass.Enabled = false;
                }
            }
        }

        /// <summary>
        /// setzt die Texte aus der Ressource, setzt die Versionsnummer des Programms zum Fenstertitel,
        /// lädt die Proxyeinstellungen aus den Vorgaben des Nutzers ein. Setzt die Möglichkeiten die Sprache zu wählen.
        /// </summary>
        private void Prefs_Load(object sender, System.EventArgs e)
        {
            // Resources must be loaded before SetControlTexts replaces the designer texts with the
            // localized ones.
            Globals.LoadRessources(GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            // The version is filled in only if the localized title holds a {0} placeholder; the
            // designer title "Einstellungen" has none and would stay unchanged.
            Text = string.Format(Text, Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // load proxy settings
            this.cbProxyActive.Checked    = settings.m_proxyActive;
            this.tbProxyHost.Text         = settings.m_proxyHost;
            this.tbProxyPort.Text         = Convert.ToString(settings.m_proxyPort);
            this.tbProxyUser.Text         = settings.m_proxyUser;
            this.tbProxyPass.Text         = settings.m_proxyPass;
            this.tbProxyConfigScript.Text = settings.m_proxyAutomaticConfigScript;
            this.cbDefaultProxy.Checked   = settings.m_useDefaultProxy;
            this.cbUseDefaultCredentials.Checked = settings.m_useDefaultCredentials;

            // Items are added on each Load, so each new Prefs instance starts with exactly these
            // two entries.
            this.cbLanguage.Items.Add("de");
            this.cbLanguage.Items.Add("en");
            // If m_language matches neither item, nothing is selected.
            this.cbLanguage.SelectedItem = settings.m_language;
            // Called directly because setting Checked raises CheckedChanged only when the value
            // changes; a loaded false on an unchecked box would leave the enabled states
            // untouched. The order matters, because the second call overrides the user and
            // password states set by the first.
            this.cbProxyActive_CheckedChanged(null, null);
            this.cbUseDefaultCredentials_CheckedChanged(null, null);
        }
        #endregion
        #region DESIGNER-GENERATED
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes designer components only on explicit disposal, not from a finalizer.
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.bSave = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.gbProxy = new System.Windows.Forms.GroupBox();
            this.tbProxyConfigScript = new System.Windows.Forms.TextBox();
            this.lConfigScript = new System.Windows.Forms.Label();
            this.cbUseDefaultCredentials = new System.Windows.Forms.CheckBox();
            this.cbDefaultProxy = new System.Windows.Forms.CheckBox();
            this.cbProxyActive = new System.Windows.Forms.CheckBox();
            this.lPassword = new System.Windows.Forms.Label();
            this.lUser = new System.Windows.Forms.Label();
            this.lPort = new System.Windows.Forms.Label();
            this.lAddress = new System.Windows.Forms.Label();
            this.tbProxyPass = new System.Windows.Forms.TextBox();
            this.tbProxyPort = new System.Windows.Forms.TextBox();
            this.tbProxyUser = new System.Windows.Forms.TextBox();
            this.tbProxyHost = new System.Windows.Forms.TextBox();
            this.gbPassword = new System.Windows.Forms.GroupBox();
            this.cbChangePassword = new System.Windows.Forms.CheckBox();
            this.tbReenterPassword = new System.Windows.Forms.TextBox();
            this.tbNewPassword = new System.Windows.Forms.TextBox();
            this.lReenterPassword = new System.Windows.Forms.Label();
            this.lNewPassword = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lLanguage = new System.Windows.Forms.Label();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.gbProxy.SuspendLayout();
            this.gbPassword.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bSave
            // 
            this.bSave.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bSave.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bSave.ForeColor = System.Drawing.Color.Black;
            this.bSave.Location = new System.Drawing.Point(142, 377);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(75, 23);
            this.bSave.TabIndex = 8;
            this.bSave.Text = "&Speichern";
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // bCancel
            // 
            this.bCancel.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCancel.ForeColor = System.Drawing.Color.Black;
            this.bCancel.Location = new System.Drawing.Point(223, 377);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 9;
            this.bCancel.Text = "&Verwerfen";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // gbProxy
            // 
            this.gbProxy.Controls.Add(this.tbProxyConfigScript);
            this.gbProxy.Controls.Add(this.lConfigScript);
            this.gbProxy.Controls.Add(this.cbUseDefaultCredentials);
            this.gbProxy.Controls.Add(this.cbDefaultProxy);
            this.gbProxy.Controls.Add(this.cbProxyActive);
            this.gbProxy.Controls.Add(this.lPassword);
            this.gbProxy.Controls.Add(this.lUser);
            this.gbProxy.Controls.Add(this.lPort);
            this.gbProxy.Controls.Add(this.lAddress);
            this.gbProxy.Controls.Add(this.tbProxyPass);
            this.gbProxy.Controls.Add(this.tbProxyPort);
            this.gbProxy.Controls.Add(this.tbProxyUser);
            this.gbProxy.Controls.Add(this.tbProxyHost);
            this.gbProxy.ForeColor = System.Drawing.Color.Gray;
            this.gbProxy.Location = new System.Drawing.Point(12, 12);
            this.gbProxy.Name = "gbProxy";
            this.gbProxy.Size = new System.Drawing.Size(286, 204);
            this.gbProxy.TabIndex = 2;
            this.gbProxy.TabStop = false;
            this.gbProxy.Text = "Proxy";
            // 
            // tbProxyConfigScript
            // 
            this.tbProxyConfigScript.Location = new System.Drawing.Point(114, 66);
            this.tbProxyConfigScript.Name = "tbProxyConfigScript";
            this.tbProxyConfigScript.Size = new System.Drawing.Size(165, 20);
            this.tbProxyConfigScript.TabIndex = 11;
            // 
            // lConfigScript
            // 
            this.lConfigScript.AutoSize = true;
            this.lConfigScript.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lConfigScript.Location = new System.Drawing.Point(6, 69);
            this.lConfigScript.Name = "lConfigScript";
            this.lConfigScript.Size = new System.Drawing.Size(102, 13);
            this.lConfigScript.TabIndex = 10;
            this.lConfigScript.Text = "Konfigurationsskript:";
            // 
            // cbUseDefaultCredentials
            // 
            this.cbUseDefaultCredentials.AutoSize = true;
            this.cbUseDefaultCredentials.ForeColor = System.Drawing.Color.Black;
            this.cbUseDefaultCredentials.Location = new System.Drawing.Point(9, 120);
            this.cbUseDefaultCredentials.Name = "cbUseDefaultCredentials";
            this.cbUseDefaultCredentials.Size = new System.Drawing.Size(193, 17);
            this.cbUseDefaultCredentials.TabIndex = 9;
            this.cbUseDefaultCredentials.Text = "Standard Anmeldedaten vewenden";
            this.cbUseDefaultCredentials.UseVisualStyleBackColor = true;
            this.cbUseDefaultCredentials.CheckedChanged += new System.EventHandler(this.cbUseDefaultCredentials_CheckedChanged);
            // 
            // cbDefaultProxy
            // 
            this.cbDefaultProxy.AutoSize = true;
            this.cbDefaultProxy.ForeColor = System.Drawing.Color.Black;
            this.cbDefaultProxy.Location = new System.Drawing.Point(9, 43);
            this.cbDefaultProxy.Name = "cbDefaultProxy";
            this.cbDefaultProxy.Size = new System.Drawing.Size(185, 17);
            this.cbDefaultProxy.TabIndex = 8;
            this.cbDefaultProxy.Text = "Einstellungen von IE übernehmen";
            this.cbDefaultProxy.UseVisualStyleBackColor = true;
            // 
            // cbProxyActive
            // 
            this.cbProxyActive.AutoSize = true;
            this.cbProxyActive.ForeColor = System.Drawing.Color.Black;
            this.cbProxyActive.Location = new System.Drawing.Point(9, 19);
            this.cbProxyActive.Name = "cbProxyActive";
            this.cbProxyActive.Size = new System.Drawing.Size(108, 17);
            this.cbProxyActive.TabIndex = 0;
            this.cbProxyActive.Text = "&Proxy verwenden";
            this.cbProxyActive.UseVisualStyleBackColor = true;
            this.cbProxyActive.CheckedChanged += new System.EventHandler(this.cbProxyActive_CheckedChanged);
            // 
            // lPassword
            // 
            this.lPassword.AutoSize = true;
            this.lPassword.ForeColor = System.Drawing.Color.Black;
            this.lPassword.Location = new System.Drawing.Point(5, 171);
            this.lPassword.Name = "lPassword";
            this.lPassword.Size = new System.Drawing.Size(50, 13);
            this.lPassword.TabIndex = 7;
            this.lPassword.Text = "&Passwort";
            // 
            // lUser
            // 
            this.lUser.AutoSize = true;
            this.lUser.ForeColor = System.Drawing.Color.Black;
            this.lUser.Location = new System.Drawing.Point(6, 145);
            this.lUser.Name = "lUser";
            this.lUser.Size = new System.Drawing.Size(49, 13);
            this.lUser.TabIndex = 6;
            this.lUser.Text = "&Benutzer";
            // 
            // lPort
            // 
            this.lPort.AutoSize = true;
            this.lPort.ForeColor = System.Drawing.Color.Black;
            this.lPort.Location = new System.Drawing.Point(211, 96);
            this.lPort.Name = "lPort";
            this.lPort.Size = new System.Drawing.Size(26, 13);
            this.lPort.TabIndex = 5;
            this.lPort.Text = "&Port";
            // 
            // lAddress
            // 
            this.lAddress.AutoSize = true;
            this.lAddress.ForeColor = System.Drawing.Color.Black;
            this.lAddress.Location = new System.Drawing.Point(6, 96);
            this.lAddress.Name = "lAddress";
            this.lAddress.Size = new System.Drawing.Size(45, 13);
            this.lAddress.TabIndex = 4;
            this.lAddress.Text = "&Adresse";
            // 
            // tbProxyPass
            // 
            this.tbProxyPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbProxyPass.Location = new System.Drawing.Point(61, 169);
            this.tbProxyPass.Name = "tbProxyPass";
            this.tbProxyPass.Size = new System.Drawing.Size(144, 20);
            this.tbProxyPass.TabIndex = 4;
            this.tbProxyPass.UseSystemPasswordChar = true;
            // 
            // tbProxyPort
            // 
            this.tbProxyPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbProxyPort.Location = new System.Drawing.Point(243, 94);
            this.tbProxyPort.Name = "tbProxyPort";
            this.tbProxyPort.Size = new System.Drawing.Size(36, 20);
            this.tbProxyPort.TabIndex = 2;
            // 
            // tbProxyUser
            // 
            this.tbProxyUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbProxyUser.Location = new System.Drawing.Point(61, 143);
            this.tbProxyUser.Name = "tbProxyUser";
            this.tbProxyUser.Size = new System.Drawing.Size(144, 20);
            this.tbProxyUser.TabIndex = 3;
            // 
            // tbProxyHost
            // 
            this.tbProxyHost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbProxyHost.Location = new System.Drawing.Point(61, 94);
            this.tbProxyHost.Name = "tbProxyHost";
            this.tbProxyHost.Size = new System.Drawing.Size(144, 20);
            this.tbProxyHost.TabIndex = 1;
            // 
            // gbPassword
            // 
            this.gbPassword.Controls.Add(this.cbChangePassword);
            this.gbPassword.Controls.Add(this.tbReenterPassword);
            this.gbPassword.Controls.Add(this.tbNewPassword);
            this.gbPassword.Controls.Add(this.lReenterPassword);
            this.gbPassword.Controls.Add(this.lNewPassword);
            this.gbPassword.ForeColor = System.Drawing.Color.Gray;
            this.gbPassword.Location = new System.Drawing.Point(12, 273);
            this.gbPassword.Name = "gbPassword";
            this.gbPassword.Size = new System.Drawing.Size(286, 98);
            this.gbPassword.TabIndex = 9;
            this.gbPassword.TabStop = false;
            this.gbPassword.Text = "Passwort";
            // 
            // cbChangePassword
            // 
            this.cbChangePassword.AutoSize = true;
            this.cbChangePassword.ForeColor = System.Drawing.Color.Black;
            this.cbChangePassword.Location = new System.Drawing.Point(9, 19);
            this.cbChangePassword.Name = "cbChangePassword";
            this.cbChangePassword.Size = new System.Drawing.Size(105, 17);
            this.cbChangePassword.TabIndex = 5;
            this.cbChangePassword.Text = "Passwort ändern";
            this.cbChangePassword.UseVisualStyleBackColor = true;
            // 
            // tbReenterPassword
            // 
            this.tbReenterPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbReenterPassword.Location = new System.Drawing.Point(125, 68);
            this.tbReenterPassword.Name = "tbReenterPassword";
            this.tbReenterPassword.PasswordChar = '*';
            this.tbReenterPassword.Size = new System.Drawing.Size(150, 20);
            this.tbReenterPassword.TabIndex = 7;
            // 
            // tbNewPassword
            // 
            this.tbNewPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbNewPassword.Location = new System.Drawing.Point(125, 42);
            this.tbNewPassword.Name = "tbNewPassword";
            this.tbNewPassword.PasswordChar = '*';
            this.tbNewPassword.Size = new System.Drawing.Size(150, 20);
            this.tbNewPassword.TabIndex = 6;
            // 
            // lReenterPassword
            // 
            this.lReenterPassword.AutoSize = true;
            this.lReenterPassword.ForeColor = System.Drawing.Color.Black;
            this.lReenterPassword.Location = new System.Drawing.Point(6, 70);
            this.lReenterPassword.Name = "lReenterPassword";
            this.lReenterPassword.Size = new System.Drawing.Size(113, 13);
            this.lReenterPassword.TabIndex = 6;
            this.lReenterPassword.Text = "Passwort wiederholen:";
            // 
            // lNewPassword
            // 
            this.lNewPassword.AutoSize = true;
            this.lNewPassword.ForeColor = System.Drawing.Color.Black;
            this.lNewPassword.Location = new System.Drawing.Point(6, 44);
            this.lNewPassword.Name = "lNewPassword";
            this.lNewPassword.Size = new System.Drawing.Size(87, 13);
            this.lNewPassword.TabIndex = 4;
            this.lNewPassword.Text = "Neues Passwort:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lLanguage);
            this.groupBox1.Controls.Add(this.cbLanguage);
            this.groupBox1.ForeColor = System.Drawing.Color.Gray;
            this.groupBox1.Location = new System.Drawing.Point(12, 222);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(286, 45);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Sprache";
            // 
            // lLanguage
            // 
            this.lLanguage.AutoSize = true;
            this.lLanguage.ForeColor = System.Drawing.Color.Black;
            this.lLanguage.Location = new System.Drawing.Point(6, 21);
            this.lLanguage.Name = "lLanguage";
            this.lLanguage.Size = new System.Drawing.Size(50, 13);
            this.lLanguage.TabIndex = 12;
            this.lLanguage.Text = "Sprache:";
            // 
            // cbLanguage
            // 
            this.cbLanguage.FormattingEnabled = true;
            this.cbLanguage.Location = new System.Drawing.Point(125, 19);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(144, 21);
            this.cbLanguage.TabIndex = 0;
            // 
            // Prefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(307, 412);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.gbPassword);
            this.Controls.Add(this.gbProxy);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Prefs";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Einstellungen";
            this.Load += new System.EventHandler(this.Prefs_Load);
            this.gbProxy.ResumeLayout(false);
            this.gbProxy.PerformLayout();
            this.gbPassword.ResumeLayout(false);
            this.gbPassword.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
