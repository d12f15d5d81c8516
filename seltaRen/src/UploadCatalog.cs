/*
 * Uploads a catalog file to the server from a worker thread that the constructor starts, so the
 * transfer runs as soon as the form is created. A new upload gzips the catalog into a temp file,
 * hashes it, opens a server transaction with an encrypted request and renames the file after the
 * returned transaction ID; a resumed upload reuses that file and sends only the parts the server
 * still lacks. Each control change from the worker goes through Globals.onFormThread, Invoke or
 * setPbNewUploadVisible. m_transOpen records whether a server transaction may still be open;
 * bBack_Click uses it to route to ResumeTransaction. Abort, Back, Exit and Close all end the
 * worker through stopUpload.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Xml;

namespace seltaRen
{
    /// <summary>
    /// Zusammenfassung für UploadCatalog.
    /// </summary>
    public class UploadCatalog : Form
    {
        // Form, die vorher aufgerufen wurde
        private Form prevForm = null;
        // Hauptmenu
        private Menu mainMenu = null;
        // Globale Einstellungen
        private Settings m_settings;
        // Thread für den eigentlichen Upload
        private Thread m_tUpload;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button bHelp;
        private System.Windows.Forms.Button bBack;
        private System.Windows.Forms.Button pbImageUpload;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.GroupBox gbTransfer;
        private System.Windows.Forms.Label lAction;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.TextBox tbMessages;
        private System.Windows.Forms.Label lState;
        private System.Windows.Forms.Button bAbort;
        private System.Windows.Forms.Button pbNewUpload;
        private System.Windows.Forms.Panel panel2;

        // offene Transaktion?
        private bool m_transOpen = false;

        // im Kommandozeilenmodus
        private bool commandLineMode = false;

        private System.ComponentModel.Container components = null;

        // Pb-Werte
        private static int pbCompressStart = 1;
        /// <summary>
        /// Progress bar phases on one 0..100 scale: compression moves from 1 to 20, hashing shows
        /// 21, and part upload moves from 22 to 100, which is also the bar's Maximum.
        /// </summary>
        private static int pbCompressEnd = 20;
        private static int pbHash = 21;
        private static int pbUploadStart = 22;
        private static int pbUploadEnd = 100;

        /// <summary>
        /// When prevForm is a Menu it is used as the main menu and the menu argument is ignored;
        /// otherwise the menu argument is used if it is not null.
        /// </summary>
        public UploadCatalog(Form prevForm, Settings settings, Menu menu, bool commandLineMode)
        {
            this.commandLineMode = commandLineMode;
            InitializeComponent();

            // Übergebene Werte zuweisen
            this.m_settings = settings;
            this.prevForm = prevForm;

            if (prevForm is Menu)
            {
                this.mainMenu = prevForm as Menu;

            }
            else if (menu != null)
            {
                this.mainMenu = menu;

            }

            // In command-line mode prevForm is neither hidden nor used for the location, and bBack
            // keeps its designer state.
            if (!commandLineMode)
            {
                // Wenn übergeben wurde, dann Back aktivieren
                if (prevForm != null)
                {
                    Location = this.prevForm.Location;
                    this.prevForm.Hide();
                    this.bBack.Enabled = true;
                }
                else
                {
                    this.bBack.Enabled = false;
                }
            }
            // Image upload stays disabled until uploadCatalog finishes the transfer successfully.
            pbImageUpload.Enabled = false;
            m_transOpen = false;

            // Controls initialisieren
            lAction.Text = "";
            tbMessages.Text = "";
            progressBar.Minimum = 0;
            progressBar.Maximum = pbUploadEnd;
            progressBar.Value = 0;

            // Transfer starten
            Globals.CreateHandles(this);
            // Globals.CreateHandles runs before the worker starts, because the worker's first step
            // already posts a status text to this form.
            m_tUpload = new Thread(new ThreadStart(uploadCatalog));
            // The worker copies both cultures so the messages it loads from resources are in the
            // same language as the UI.
            m_tUpload.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            m_tUpload.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_tUpload.Start();
            bAbort.Visible = true;

        }

        /// <summary> 
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadCatalog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.bHelp = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.pbImageUpload = new System.Windows.Forms.Button();
            this.bExit = new System.Windows.Forms.Button();
            this.gbTransfer = new System.Windows.Forms.GroupBox();
            this.lState = new System.Windows.Forms.Label();
            this.tbMessages = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lAction = new System.Windows.Forms.Label();
            this.bAbort = new System.Windows.Forms.Button();
            this.pbNewUpload = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.gbTransfer.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(0, 440);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(640, 2);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            // 
            // bHelp
            // 
            this.bHelp.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bHelp.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            this.bHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bHelp.ForeColor = System.Drawing.Color.Black;
            this.bHelp.Location = new System.Drawing.Point(8, 448);
            this.bHelp.Name = "bHelp";
            this.bHelp.Size = new System.Drawing.Size(75, 23);
            this.bHelp.TabIndex = 5;
            this.bHelp.Text = "&Hilfe";
            // 
            // bBack
            // 
            this.bBack.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bBack.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bBack.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bBack.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            this.bBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bBack.ForeColor = System.Drawing.Color.Black;
            this.bBack.Location = new System.Drawing.Point(345, 448);
            this.bBack.Name = "bBack";
            this.bBack.Size = new System.Drawing.Size(75, 23);
            this.bBack.TabIndex = 6;
            this.bBack.Text = "<< &Zurück";
            this.bBack.Click += new System.EventHandler(this.bBack_Click);
            // 
            // pbImageUpload
            // 
            this.pbImageUpload.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbImageUpload.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbImageUpload.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.pbImageUpload.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            this.pbImageUpload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbImageUpload.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbImageUpload.ForeColor = System.Drawing.Color.Black;
            this.pbImageUpload.Location = new System.Drawing.Point(426, 448);
            this.pbImageUpload.Name = "pbImageUpload";
            this.pbImageUpload.Size = new System.Drawing.Size(120, 23);
            this.pbImageUpload.TabIndex = 7;
            this.pbImageUpload.Text = "Bilderupload";
            this.pbImageUpload.Click += new System.EventHandler(this.bForward_Click);
            // 
            // bExit
            // 
            this.bExit.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bExit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bExit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            this.bExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bExit.ForeColor = System.Drawing.Color.Black;
            this.bExit.Location = new System.Drawing.Point(552, 448);
            this.bExit.Name = "bExit";
            this.bExit.Size = new System.Drawing.Size(75, 23);
            this.bExit.TabIndex = 8;
            this.bExit.Text = "&Beenden";
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            // 
            // gbTransfer
            // 
            this.gbTransfer.Controls.Add(this.lState);
            this.gbTransfer.Controls.Add(this.tbMessages);
            this.gbTransfer.Controls.Add(this.progressBar);
            this.gbTransfer.Controls.Add(this.lAction);
            this.gbTransfer.ForeColor = System.Drawing.Color.Gray;
            this.gbTransfer.Location = new System.Drawing.Point(16, 156);
            this.gbTransfer.Name = "gbTransfer";
            this.gbTransfer.Size = new System.Drawing.Size(600, 268);
            this.gbTransfer.TabIndex = 9;
            this.gbTransfer.TabStop = false;
            this.gbTransfer.Text = "Übertragung";
            // 
            // lState
            // 
            this.lState.ForeColor = System.Drawing.Color.Black;
            this.lState.Location = new System.Drawing.Point(13, 80);
            this.lState.Name = "lState";
            this.lState.Size = new System.Drawing.Size(100, 16);
            this.lState.TabIndex = 4;
            this.lState.Text = "Statusmeldungen";
            // 
            // tbMessages
            // 
            this.tbMessages.BackColor = System.Drawing.Color.White;
            this.tbMessages.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbMessages.ForeColor = System.Drawing.Color.Black;
            this.tbMessages.Location = new System.Drawing.Point(16, 99);
            this.tbMessages.Multiline = true;
            this.tbMessages.Name = "tbMessages";
            this.tbMessages.ReadOnly = true;
            this.tbMessages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbMessages.Size = new System.Drawing.Size(568, 163);
            this.tbMessages.TabIndex = 3;
            // 
            // progressBar
            // 
            this.progressBar.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.progressBar.Location = new System.Drawing.Point(16, 54);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(568, 23);
            this.progressBar.TabIndex = 1;
            // 
            // lAction
            // 
            this.lAction.ForeColor = System.Drawing.Color.Black;
            this.lAction.Location = new System.Drawing.Point(13, 16);
            this.lAction.Name = "lAction";
            this.lAction.Size = new System.Drawing.Size(568, 35);
            this.lAction.TabIndex = 0;
            this.lAction.Text = "Aktion";
            // 
            // bAbort
            // 
            this.bAbort.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bAbort.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bAbort.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bAbort.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            this.bAbort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bAbort.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bAbort.ForeColor = System.Drawing.Color.Black;
            this.bAbort.Location = new System.Drawing.Point(88, 448);
            this.bAbort.Name = "bAbort";
            this.bAbort.Size = new System.Drawing.Size(152, 23);
            this.bAbort.TabIndex = 10;
            this.bAbort.Text = "Übertragung &abbrechen";
            this.bAbort.Visible = false;
            this.bAbort.Click += new System.EventHandler(this.bAbort_Click);
            // 
            // pbNewUpload
            // 
            this.pbNewUpload.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbNewUpload.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbNewUpload.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.pbNewUpload.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            this.pbNewUpload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbNewUpload.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbNewUpload.ForeColor = System.Drawing.Color.Black;
            this.pbNewUpload.Location = new System.Drawing.Point(231, 448);
            this.pbNewUpload.Name = "pbNewUpload";
            this.pbNewUpload.Size = new System.Drawing.Size(108, 23);
            this.pbNewUpload.TabIndex = 12;
            this.pbNewUpload.Text = "Jobansicht";
            this.pbNewUpload.UseVisualStyleBackColor = true;
            this.pbNewUpload.Visible = false;
            this.pbNewUpload.Click += new System.EventHandler(this.pbNewUpload_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BackgroundImage = global::seltaRen.Properties.Resources.catman_logo_new;
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel2.Location = new System.Drawing.Point(13, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(630, 150);
            this.panel2.TabIndex = 3;
            // 
            // UploadCatalog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 478);
            this.Controls.Add(this.pbNewUpload);
            this.Controls.Add(this.bAbort);
            this.Controls.Add(this.gbTransfer);
            this.Controls.Add(this.bExit);
            this.Controls.Add(this.pbImageUpload);
            this.Controls.Add(this.bBack);
            this.Controls.Add(this.bHelp);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel2);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UploadCatalog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "selriTo Upload";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.UploadCatalog_Closing);
            this.Load += new System.EventHandler(this.UploadCatalog_Load);
            this.gbTransfer.ResumeLayout(false);
            this.gbTransfer.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private void bExit_Click(object sender, EventArgs e)
        {
            if (Globals.queryExit())
            {
                stopUpload();
                Globals.exitApplication();
            }
        }

        /// <summary>
        /// Returns true only if the worker was still running. Thread.Abort is asynchronous, so the
        /// loop waits for the thread to end; it calls Application.DoEvents while waiting because
        /// the worker may be blocked in Invoke on this form and would never finish if the UI thread
        /// only slept. Any exception during this is swallowed, and true is still returned.
        /// </summary>
        private bool stopUpload()
        {
            if (m_tUpload.IsAlive)
            {
                try
                {
                    m_tUpload.Abort();
                    bAbort.Visible = false;

                    Form f = new PleaseWait(this);
                    f.Show();
                    Application.DoEvents();

                    while (m_tUpload.IsAlive)
                    {
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }
                    f.Hide();
                    f.Close();
                    bBack.Enabled = true;

                }
                catch { }

                return true;
            }

            return false;
        }

        /// <summary>
        /// A form that is hidden closes without asking; a visible one asks Globals.queryExit and
        /// cancels the close on "no". Either way the worker is stopped before the form goes.
        /// </summary>
        private void UploadCatalog_Closing(object sender, CancelEventArgs e)
        {
            if (this.Visible && !Globals.queryExit())
                e.Cancel = true;
            else
                stopUpload();
        }

        /// <summary>
        /// Returns true whenever the user confirms, even if the worker ended before stopUpload ran;
        /// the abort message is appended only when a running worker was actually stopped.
        /// </summary>
        private bool queryStopUpload()
        {
            if (MessageBox.Show(Globals.RessourceHandler.GetMessage("abortUploadVerify"),
                                 Globals.RessourceHandler.GetString("MessageBox_Abort"),
                                 MessageBoxButtons.YesNo,
                                 MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (stopUpload())
                    tbMessages.AppendText(Globals.RessourceHandler.GetMessage("abortUploadMessage"));

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Back is allowed when no upload runs or the user confirms stopping it. If a transaction
        /// may be open, the list of open transactions is fetched again; if it is not empty, the
        /// user goes to ResumeTransaction (an open one is refreshed and shown, otherwise a new one
        /// is opened modally) and prevForm is not shown. Otherwise the previous form is shown
        /// again.
        /// </summary>
        private void bBack_Click(object sender, System.EventArgs e)
        {
            if (!m_tUpload.IsAlive || queryStopUpload())
            {
                if (m_transOpen)
                {
                    Form f = new PleaseWait(this);
                    f.Show();
                    Application.DoEvents();

                    Login.getOpenTransactions(m_settings);
                    if (m_settings.m_openTransaction.Count > 0)
                    {
                        this.Hide();

                        Form frm = Globals.getOpenForm(typeof(ResumeTransaction));
                        if (frm != null)
                        {
                            f.Hide();
                            f.Close();
                            (frm as ResumeTransaction).UpdateContents();
                            Globals.showPageAgain(frm);
                        }
                        else
                        {
                            f.Hide();
                            f.Close();
                            new ResumeTransaction(Globals.getOpenForm(typeof(Login)), this.m_settings, this.mainMenu).ShowDialog();
                        }
                        return;
                    }

                    f.Hide();
                    f.Close();
                }

                if (prevForm != null)
                {
                    this.Hide();
                    Globals.showPageAgain(prevForm);
                }
            }
        }


        /// <summary>
        /// Worker thread body. Every error path posts its message to tbMessages, hides bAbort and
        /// returns; the compressed file is deleted unless a server transaction was opened, so it
        /// can later be resumed.
        /// </summary>
        private void uploadCatalog()
        {
            // Upload Catalog
            string res = null;

            // Create temporary directory for this application.
            try
            {
                // The temp directory is needed for both the compressed output and the resume file;
                // errors here are ignored and surface later when the file is opened.
                Directory.CreateDirectory(Path.Combine(m_settings.m_startDir, Globals.catalogTempDir));
            }
            catch { }

            string filename;

            // A null m_resumeTransaction means a fresh upload; otherwise compression and the
            // newupload request are skipped and the file from the earlier run is sent.
            if (m_settings.m_resumeTransaction == null)
            {
                // Komprimieren
                Globals.onFormThread(this, delegate { lAction.Text = Globals.RessourceHandler.GetMessage("compressUpload"); });
                Random r = new Random();
                // The temp file name is a hex hash of the current time plus a random number, so
                // concurrent or repeated runs do not collide before the transaction ID is known.
                string random = Globals.ba2hs(Globals.getHash(Globals.s2ba(Convert.ToString(DateTime.Now.ToBinary()) + r.Next().ToString())));
                string inFilename = m_settings.m_pathCatalog;
                filename = Path.Combine(Path.Combine(m_settings.m_startDir, Globals.catalogTempDir), random + ".gz");
                // compressFile returns null on success and an error text otherwise; a partly
                // written .gz is deleted.
                if ((res = compressFile(inFilename, filename, progressBar, pbCompressStart, pbCompressEnd)) != null)
                {
                    Globals.DeleteFile(filename);
                    Globals.onFormThread(this, delegate
                    {
                        tbMessages.AppendText(res + Environment.NewLine);
                        bAbort.Visible = false;
                    });
                    return;
                }

                // Hash berechnen
                Globals.onFormThread(this, delegate
                {
                    progressBar.Value = pbHash;
                    lAction.Text = Globals.RessourceHandler.GetMessage("calcChecksum");
                });
                string hash;
                // Globals.getFileHash returns null on failure; the hash of the whole compressed
                // file is sent to the server with the newupload request.
                if ((hash = Globals.getFileHash(filename)) == null)
                {
                    Globals.DeleteFile(filename);
                    Globals.onFormThread(this, delegate
                    {
                        tbMessages.AppendText(Globals.RessourceHandler.GetError("fileHashError", new string[] { filename }) + Environment.NewLine) ;
                        bAbort.Visible = false;
                    });
                    return;
                }

                // Server starten
                Globals.onFormThread(this, delegate
                {
                    progressBar.Value = pbUploadStart;
                    lAction.Text = Globals.RessourceHandler.GetMessage("startUpload");
                });

                FileInfo fi = new FileInfo(filename);
                // Ceiling division: with partSize 100, a 250-byte file gives (250 + 99) / 100 = 3
                // parts, the last holding 50 bytes. uploadFile computes the same count.
                long parts = (fi.Length + Globals.partSize - 1) / Globals.partSize;
                fi = null;

                // Plain fields travel with the request; the partner, hash, part count, file name
                // and type go in the encrypted body built below.
                Hashtable ht = new Hashtable();
                ht["user"] = m_settings.m_userName;
                ht["magic"] = m_settings.m_cryptMagic;
                ht["mode"] = "newupload";

                ht["overwrite_buyer_aid"] = m_settings.m_selectedPartner.m_overwriteBuyerAid;
                ht["overwrite_pref"] = m_settings.m_selectedPartner.m_overwritePref;

                string plain = "<PARTNER>" + m_settings.m_selectedPartner.m_id.ToString() + "</PARTNER>" +
                                "<HASH>" + hash + "</HASH>" +
                                "<PARTS>" + parts.ToString() + "</PARTS>" +
                                "<FILENAME>" + Path.GetFileName(inFilename) + "</FILENAME>" +
                                "<FILETYPE>" + (Globals.isExcelFile(inFilename) ? "excel" : "bmecat") + "</FILETYPE>";
                // cryptlen is the character count of the plain text before encryption.
                ht["cryptlen"] = Convert.ToString(plain.Length);

                HttpReply reply = Globals.sendHttpRequest(m_settings, m_settings.m_uploadURL, ht, Globals.encryptData(Globals.s2ba(plain), m_settings.m_cryptKey, m_settings.m_cryptIV));
                if (!reply.success)
                    res = reply.errMsg;
                else
                {
                    // Once the server has answered, the transaction counts as open even if parsing
                    // the reply fails, so the compressed file is kept.
                    m_transOpen = true;
                    res = parseNewUploadResponse(Globals.ba2s(reply.reply));
                }

                if (res != null)
                {
                    if (!m_transOpen)
                        Globals.DeleteFile(filename);

                    Globals.onFormThread(this, delegate
                    {
                        tbMessages.AppendText(Globals.RessourceHandler.GetError("uploadError", new string[] { res }) + Environment.NewLine);
                        bAbort.Visible = false;
                    });
                    return;
                }
                string prevName = filename;
                // Renaming the file to <transactionID>.gz lets a later resume find it through the
                // resume branch below.
                filename = Path.Combine(Path.Combine(m_settings.m_startDir, Globals.catalogTempDir), m_settings.m_transactionID + ".gz");
                File.Move(prevName, filename);
            }
            else
            {
                // The resume branch expects <transactionID>.gz to still exist in the temp
                // directory from the earlier run.
                m_transOpen = true;
                filename = Path.Combine(Path.Combine(m_settings.m_startDir, Globals.catalogTempDir), m_settings.m_transactionID + ".gz");
            }

            // Transfer starten
            if ((res = uploadFile(filename, lAction, progressBar, pbUploadStart, pbUploadEnd)) != null)
            {
                Globals.onFormThread(this, delegate
                {
                    tbMessages.AppendText(res + Environment.NewLine);
                    bAbort.Visible = false;
                });

                Globals.WriteLogForEmail("catalog uploaded failed");
                Globals.WriteLogForEmail(res);
                m_settings.sendEMailLog(false);
            }
            else
            {
                // Only a complete transfer clears m_transOpen and deletes the compressed file.
                m_transOpen = false;
                Globals.DeleteFile(filename);
                Globals.onFormThread(this, delegate
                {
                    progressBar.Value = pbUploadEnd;
                    lAction.Text = Globals.RessourceHandler.GetMessage("uploadDone");
                    bAbort.Visible = false;
                    bBack.Enabled = false;
                    pbImageUpload.Enabled = true;
                });
                // setPbNewUploadVisible does its own marshalling to the UI thread, so it is called
                // directly from the worker.
                this.setPbNewUploadVisible(true);

                if (commandLineMode)
                {
                    Globals.WriteLogForEmail("catalog uploaded successfully");
                    m_settings.sendEMailLog(true);

                    // rename completed catalog file
                    m_settings.renameCatalogFile();

                    Thread.Sleep(3000);
                    // Ends the process: under Mono, Application.Exit on this worker thread leaves the
                    // modal pages of the UI thread open.
                    Environment.Exit(0);
                }
            }
        }

        private void bAbort_Click(object sender, System.EventArgs e)
        {
            if (m_tUpload.IsAlive)
                queryStopUpload();
        }

        /// <summary>
        /// Returns null when a TRANSACTION ID was found, otherwise an error text. node holds the
        /// path of open elements joined by '#', e.g. "REPLY#TRANSACTION"; only a root element with
        /// the exact path "TRANSACTION" sets the ID.
        /// </summary>
        private string parseNewUploadResponse(string xmlInfos)
        {
            StringReader sr = new StringReader(xmlInfos);
            XmlTextReader xmlr = null;
            string node = "";

            // Cleared first so that a reply without the element is detected by the null check
            // after the loop.
            m_settings.m_transactionID = null;
            try
            {
                xmlr = new XmlTextReader(sr);
                xmlr.WhitespaceHandling = WhitespaceHandling.None;

                while (xmlr.Read())
                {
                    if (xmlr.NodeType == XmlNodeType.Element)
                    {
                        node = node + (node.Length > 0 ? "#" : "") + xmlr.Name;
                        // MoveToContent returns XmlNodeType.None, which is 0, when there is no
                        // content node. ReadString leaves the reader on the end tag, which the
                        // next check handles in the same pass because it is a separate if.
                        if (node == "TRANSACTION" && xmlr.MoveToContent() != 0)
                            m_settings.m_transactionID = xmlr.ReadString();
                    }
                    if (xmlr.NodeType == XmlNodeType.EndElement)
                        if (node.EndsWith(xmlr.Name))
                        {
                            // Pops the last name from the path: "A#B" becomes "A", then the
                            // separator is removed below.
                            node = node.Substring(0, node.Length - xmlr.Name.Length);
                            if (node.EndsWith("#"))
                                node = node.Substring(0, node.Length - 1); // wg. #
                        }
                }

                if (m_settings.m_transactionID == null)
                    return Globals.RessourceHandler.GetError("incompleteServerReply");

            }
            catch (Exception exc)
            {
                return exc.Message;
            }
            finally
            {
                if (xmlr != null) xmlr.Close();
            }

            return null;
        }

        // -> null, error message otherwise
        private string compressFile(string inFilename, string outFilename, ProgressBar pb, int pbStart, int pbEnd)
        {
            // Gzips inFilename into outFilename and moves pb from pbStart to pbEnd; all progress
            // updates are posted to the UI thread.
            FileStream fin = null;
            FileStream fout = null;
            GZipStream z = null;

            try
            {
                long readByteCounter;
                int readBytePart;

                if (pb != null)
                    Globals.onFormThread(this, delegate { pb.Value = pbStart; });

                fin = new FileStream(inFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
                fout = new FileStream(outFilename, FileMode.Create, FileAccess.Write, FileShare.None);

                z = new GZipStream(fout, CompressionMode.Compress);

                byte[] buffer = new byte[4096];

                readByteCounter = 0;
                long filesize = fin.Length;
                // part is the number of bytes per progress step. For 1,000,000 bytes with steps
                // 1..20: 20 steps, part = 50,000 + 1 = 50,001, so after 500,000 bytes the bar
                // shows 1 + 9 = 10. The +1 keeps part above zero for empty files and keeps the
                // value below pbEnd until the final set.
                long part = (pb != null) ? filesize / (pbEnd - pbStart + 1) + 1 : 0;
                while ((readBytePart = fin.Read(buffer, 0, buffer.Length)) != 0)
                {
                    z.Write(buffer, 0, readBytePart);
                    readByteCounter += readBytePart;

                    if (pb != null)
                    {
                        int newPartNum = (int)(pbStart + readByteCounter / part);
                        // Posting only on change keeps cross-thread calls to about one per step.
                        if (pb.Value != newPartNum)
                            Globals.onFormThread(this, delegate { pb.Value = newPartNum; });
                    }
                }

                fin.Close();
                fin = null;
                // Closing the GZipStream writes the gzip trailer and also closes fout, since the
                // stream was created without leaveOpen.
                z.Close();
                z = null;

                // A byte count that differs from the length read at the start means the file
                // changed or was cut short while being read.
                if (readByteCounter != filesize)
                    throw new Exception(Globals.RessourceHandler.GetError("failedToReadFile", new string[] { inFilename }));

                if (pb != null)
                    Globals.onFormThread(this, delegate { pb.Value = pbEnd; });
            }
            catch (Exception exc)
            {
                return Globals.RessourceHandler.GetError("uploadError", new string[] { exc.Message });
            }
            finally
            {
                if (fin != null) fin.Close();
                if (z != null)z.Close();
            }
            return null;
        }

        // -> null, error message otherwise
        private string uploadFile(string filename, Label status, ProgressBar pb, int pbStart, int pbEnd)
        {
            // Sends the file part by part with the newupload transaction ID and returns null on
            // success or an error text. The progress style is set back in finally, whatever the
            // outcome.
            FileStream fin = null;
            try
            {
                if (pb != null)
                {
                    this.Invoke(Globals.cpt, new object[] { pb, ProgressBarStyle.Blocks });
                    Globals.onFormThread(this, delegate { pb.Value = pbStart; });
                }

                // The read buffer holds exactly one part, so each request carries at most partSize
                // bytes.
                int bufSize = (int)Globals.partSize;
                fin = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

                byte[] buf = new byte[bufSize], outData;
                int readBytePart;
                long readByteCounter = 0;
                long filesize = fin.Length;
                long parts = (filesize + Globals.partSize - 1) / Globals.partSize;
                // Same step size as in compressFile; with 22..100 there are 79 steps.
                long part = (pb != null) ? filesize / (pbEnd - pbStart + 1) + 1 : 0;

                // dynamic part
                string hash;
                bool last;
                HttpReply reply;
                Hashtable ht = new Hashtable();

                // These fields stay the same for every part; cryptlen, part and hash are
                // overwritten for each part in the loop.
                ht["user"] = m_settings.m_userName;
                ht["magic"] = m_settings.m_cryptMagic;
                ht["mode"] = "upload";
                ht["transaction"] = m_settings.m_transactionID;
                ht["catalogmode"] = (m_settings.m_update ? "update" : "replace");
                ht["delay"] = m_settings.m_delayedCommitDate;

                ht["artchangeprof"] = m_settings.m_selectedPartner.m_articleChangeProfile;
                ht["serverid"] = m_settings.m_selectedPartner.m_serverId;

                for (int i = 0; i < parts; i++)
                {
                    // Before the last part the bar switches to Marquee style; errors from that
                    // Invoke are ignored.
                    last = i >= parts - 1;
                    if (last)
                    {
                        try {
                            this.Invoke(Globals.cpt, new object[] { progressBar, ProgressBarStyle.Marquee });
                        } catch{}
                    }

                    if (status != null)
                        Globals.onFormThread(this, delegate { status.Text = String.Format(!last ?
                                                    Globals.RessourceHandler.GetMessage("uploadStatus") :
                                                    Globals.RessourceHandler.GetMessage("uploadStatusLast"), i + 1, parts); });

                    // Part numbers sent to the server are 1-based; on resume only the parts listed
                    // in missingParts are read and sent.
                    if (m_settings.m_resumeTransaction == null || m_settings.m_resumeTransaction.missingParts.Contains(i + 1))
                    {
                        // The explicit seek is needed because skipped parts only advance the
                        // counter without reading the stream.
                        fin.Seek(readByteCounter, SeekOrigin.Begin);
                        readBytePart = fin.Read(buf, 0, buf.Length);
                        readByteCounter += readBytePart;
                        // Only the last part may be shorter than the buffer; a short read earlier
                        // means the file is smaller than expected.
                        if (i < parts - 1 && readBytePart != buf.Length)
                            throw new Exception(Globals.RessourceHandler.GetError("failedToReadFile", new string[] { filename }));

                        // The hash and cryptlen describe the plain part before encryption.
                        hash = Globals.ba2hs(Globals.getHash(buf, 0, readBytePart));
                        outData = Globals.encryptData(buf, 0, readBytePart, m_settings.m_cryptKey, m_settings.m_cryptIV);

                        ht["cryptlen"] = Convert.ToString(readBytePart);
                        ht["part"] = Convert.ToString(i + 1);
                        ht["hash"] = hash;

                        reply = Globals.sendHttpRequest(m_settings, m_settings.m_uploadURL, ht, outData);
                        if (!reply.success)
                            throw new Exception(reply.errMsg);
                    }
                    else
                        readByteCounter += Math.Min(buf.Length, filesize - readByteCounter); // just increase counter, the last part may be short

                    if (pb != null)
                    {
                        int newPartNum = (int)(pbStart + readByteCounter / part);
                        if (pb.Value != newPartNum)
                            Globals.onFormThread(this, delegate { pb.Value = newPartNum; });
                    }
                }

                fin.Close();
                fin = null;

                // After all parts the counter must reach the file size, or the file was shorter
                // than the part count implied.
                if(readByteCounter < filesize)
                    throw new Exception(Globals.RessourceHandler.GetError("failedToReadFile", new string[] { filename }));

                if (pb != null)
                    Globals.onFormThread(this, delegate { pb.Value = pbEnd; });

            }
            catch (Exception exc)
            {
                return Globals.RessourceHandler.GetError("uploadError", new string[] { exc.Message });
            }
            finally
            {
                try
                {
                    this.Invoke(Globals.cpt, new object[] { progressBar, ProgressBarStyle.Blocks });

                } catch{}

                if (fin != null) fin.Close();
            }
            return null;
        }
        /// <summary>
        /// Returns to the main menu and reloads its job list.
        /// </summary>
        private void pbNewUpload_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            Globals.showPageAgain(mainMenu);
            mainMenu.RefreshJobs();
        }

        delegate void setPbNewUploadDelegate(bool visible);
        /// <summary>
        /// Can be called from any thread: when called off the UI thread it re-invokes itself there
        /// through the button.
        /// </summary>
        internal void setPbNewUploadVisible(bool visible)
        {
            if(this.pbNewUpload.InvokeRequired)
                this.pbNewUpload.Invoke(new setPbNewUploadDelegate(this.setPbNewUploadVisible), new object[] { visible });
            else
            {
                this.pbNewUpload.Visible = visible;
            }
        }

        /// <summary>
        /// The image upload dialog runs on its own thread with the same cultures; ShowDialog there
        /// has its own message loop, so this form keeps responding.
        /// </summary>
        private void bForward_Click(object sender, EventArgs e)
        {
            Thread t = new Thread(new ThreadStart(showImageUpload));
            t.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            t.Start();
        }

        private void showImageUpload()
        {
            UploadPictures frmUploadPics = new UploadPictures(this.m_settings);
            frmUploadPics.ShowDialog();
        }

        /// <summary>
        /// Resource texts replace the designer texts before the title is used as a format string
        /// that receives the assembly version.
        /// </summary>
        private void UploadCatalog_Load(object sender, EventArgs e)
        {
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            this.Text = String.Format(this.Text, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        /// <summary>
        /// Only sets the flag; the constructor has already handled prevForm and bBack, so enabling
        /// it later only changes what uploadCatalog does after a successful transfer.
        /// </summary>
        internal void enableCommandLineMode()
        {
            this.commandLineMode = true;
        }
    }
}
