/*
 * Runs the login dialog: it takes the user's credentials, checks them against a server over HTTP,
 * loads the catalog partner definitions and brings local catalog data files up to date before it
 * opens the main menu form. On load, init() reads or creates an XML settings file under the
 * roaming application data folder, and readResources() fills the fields from it. The button click
 * or the Enter key calls forward(), which saves or clears the stored credentials and starts
 * getPartnerInfos on a background thread. That thread runs the version query, the "info" login,
 * the open-transaction list and the file downloads, in that order, and routes every UI change
 * through Globals.onFormThread. All of these steps share one Settings object that they read and
 * write, m_settings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Text;
using System.Xml;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Diagnostics;
using seltaRen.Properties;

namespace seltaRen {
  public class Login:Form {
    /// <summary>
    /// The form this dialog replaces; the constructor hides it and takes over its screen position.
    /// </summary>
    private Form prevForm;
    /// <summary>
    /// Settings shared with the forms opened from here; the login steps fill in credentials,
    /// partners and open transactions on it.
    /// </summary>
    private Settings m_settings;
    /// <summary>
    /// Worker thread that runs getPartnerInfos; forward() creates a new one for each login attempt.
    /// </summary>
    private Thread m_tComm;
    private Button bHelp;
    private Button bForward;
    private Button bExit;
    private GroupBox groupBox1;
    private GroupBox gbUser;
    private Label lUser;
    private TextBox tbUsername;
    private Label lPassword;
    private TextBox tbPassword;
    private GroupBox gbStatus;
    private Label lStatus;
    private ProgressBar progressBar;
    private Button bPrefs;
    private CheckBox cbSaveCredentials;
    private Label label_Version;
    private Button btnDownloadDbg;
    private Panel panel1;
    private Label lblBuildNumber;
    private Button bResetPasswortButton;

    ///
    /// Required designer variable.
    ///
    private System.ComponentModel.Container components = null;

    public Login(Form prevForm, Settings settings) {
      InitializeComponent();
      
      this.lblBuildNumber.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();

      this.panel1.BackgroundImageLayout = ImageLayout.None;

      // Moves the credentials group to a fixed position, overriding the layout applied from the
      // resources.
      this.gbUser.Location = new Point(16, 166);

      // Sets the same flat style, light grey border, bold font and dark grey text on each of the
      // five buttons, overriding the colors the designer code set.
      this.bHelp.BackgroundImage = Properties.Resources.button;
      this.bHelp.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
      this.bHelp.FlatStyle = FlatStyle.Flat;
      this.bHelp.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.bHelp.ForeColor = Color.FromArgb(64,64,64);

      this.bForward.BackgroundImage = Properties.Resources.button;
      this.bForward.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
      this.bForward.FlatStyle = FlatStyle.Flat;
      this.bForward.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.bForward.ForeColor = Color.FromArgb(64, 64, 64);

      this.bExit.BackgroundImage = Properties.Resources.button;
      this.bExit.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
      this.bExit.FlatStyle = FlatStyle.Flat;
      this.bExit.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.bExit.ForeColor = Color.FromArgb(64, 64, 64);
      
      this.bPrefs.BackgroundImage = Properties.Resources.button;
      this.bPrefs.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
      this.bPrefs.FlatStyle = FlatStyle.Flat;
      this.bPrefs.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.bPrefs.ForeColor = Color.FromArgb(64, 64, 64);
      
      this.bResetPasswortButton.BackgroundImage = Properties.Resources.button;
      this.bResetPasswortButton.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
      this.bResetPasswortButton.FlatStyle = FlatStyle.Flat;
      this.bResetPasswortButton.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.bResetPasswortButton.ForeColor = Color.FromArgb(64, 64, 64);

      m_settings = settings;

      this.prevForm = prevForm;
      // Opening over the previous form's position makes the new dialog appear in its place.
      if (prevForm != null) {
        Location = prevForm.Location;
        prevForm.Hide();
      }

      // A range of 0 to 1 is only a placeholder; getPartnerInfos sets Maximum to the number of
      // files to download once that number is known.
      progressBar.Minimum = 0;
      progressBar.Maximum = 1;
      progressBar.Value = 0;

      // Focus() has no effect before the form is shown; keyboard focus at startup follows the tab
      // order.
      tbUsername.Focus();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// This method is required for Windows Forms designer support.
    /// Do not change the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Login));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gbUser = new System.Windows.Forms.GroupBox();
            this.bResetPasswortButton = new System.Windows.Forms.Button();
            this.cbSaveCredentials = new System.Windows.Forms.CheckBox();
            this.lPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.lUser = new System.Windows.Forms.Label();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.gbStatus = new System.Windows.Forms.GroupBox();
            this.lStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnDownloadDbg = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblBuildNumber = new System.Windows.Forms.Label();
            this.label_Version = new System.Windows.Forms.Label();
            this.bPrefs = new System.Windows.Forms.Button();
            this.bExit = new System.Windows.Forms.Button();
            this.bForward = new System.Windows.Forms.Button();
            this.bHelp = new System.Windows.Forms.Button();
            this.gbUser.SuspendLayout();
            this.gbStatus.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // gbUser
            // 
            this.gbUser.Controls.Add(this.bResetPasswortButton);
            this.gbUser.Controls.Add(this.cbSaveCredentials);
            this.gbUser.Controls.Add(this.lPassword);
            this.gbUser.Controls.Add(this.tbPassword);
            this.gbUser.Controls.Add(this.lUser);
            this.gbUser.Controls.Add(this.tbUsername);
            this.gbUser.ForeColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.gbUser, "gbUser");
            this.gbUser.Name = "gbUser";
            this.gbUser.TabStop = false;
            // 
            // bResetPasswortButton
            // 
            this.bResetPasswortButton.BackgroundImage = global::seltaRen.Properties.Resources.button;
            resources.ApplyResources(this.bResetPasswortButton, "bResetPasswortButton");
            this.bResetPasswortButton.ForeColor = System.Drawing.Color.Black;
            this.bResetPasswortButton.Name = "bResetPasswortButton";
            this.bResetPasswortButton.UseVisualStyleBackColor = true;
            this.bResetPasswortButton.Click += new System.EventHandler(this.bResetPasswortButton_Click);
            // 
            // cbSaveCredentials
            // 
            resources.ApplyResources(this.cbSaveCredentials, "cbSaveCredentials");
            this.cbSaveCredentials.ForeColor = System.Drawing.Color.Black;
            this.cbSaveCredentials.Name = "cbSaveCredentials";
            this.cbSaveCredentials.UseVisualStyleBackColor = true;
            // 
            // lPassword
            // 
            this.lPassword.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.lPassword, "lPassword");
            this.lPassword.Name = "lPassword";
            // 
            // tbPassword
            // 
            this.tbPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.UseSystemPasswordChar = true;
            this.tbPassword.TextChanged += new System.EventHandler(this.tbUserPass_TextChanged);
            this.tbPassword.GotFocus += new System.EventHandler(this.tbPassword_GotFocus);
            this.tbPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPassword_KeyPress);
            // 
            // lUser
            // 
            this.lUser.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.lUser, "lUser");
            this.lUser.Name = "lUser";
            // 
            // tbUsername
            // 
            this.tbUsername.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbUsername, "tbUsername");
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.TextChanged += new System.EventHandler(this.tbUserPass_TextChanged);
            this.tbUsername.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPassword_KeyPress);
            // 
            // gbStatus
            // 
            this.gbStatus.Controls.Add(this.lStatus);
            this.gbStatus.Controls.Add(this.progressBar);
            this.gbStatus.ForeColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.gbStatus, "gbStatus");
            this.gbStatus.Name = "gbStatus";
            this.gbStatus.TabStop = false;
            // 
            // lStatus
            // 
            this.lStatus.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.lStatus, "lStatus");
            this.lStatus.Name = "lStatus";
            // 
            // progressBar
            // 
            this.progressBar.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // btnDownloadDbg
            // 
            this.btnDownloadDbg.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.btnDownloadDbg.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnDownloadDbg.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.btnDownloadDbg.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            resources.ApplyResources(this.btnDownloadDbg, "btnDownloadDbg");
            this.btnDownloadDbg.ForeColor = System.Drawing.Color.Black;
            this.btnDownloadDbg.Name = "btnDownloadDbg";
            this.btnDownloadDbg.UseVisualStyleBackColor = true;
            this.btnDownloadDbg.Click += new System.EventHandler(this.btnDownloadDbg_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BackgroundImage = global::seltaRen.Properties.Resources.catman_logo_new;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.lblBuildNumber);
            this.panel1.Controls.Add(this.label_Version);
            this.panel1.Name = "panel1";
            // 
            // lblBuildNumber
            // 
            resources.ApplyResources(this.lblBuildNumber, "lblBuildNumber");
            this.lblBuildNumber.Name = "lblBuildNumber";
            // 
            // label_Version
            // 
            resources.ApplyResources(this.label_Version, "label_Version");
            this.label_Version.Name = "label_Version";
            // 
            // bPrefs
            // 
            this.bPrefs.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bPrefs.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bPrefs.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bPrefs.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            resources.ApplyResources(this.bPrefs, "bPrefs");
            this.bPrefs.ForeColor = System.Drawing.Color.Black;
            this.bPrefs.Name = "bPrefs";
            this.bPrefs.UseVisualStyleBackColor = true;
            this.bPrefs.Click += new System.EventHandler(this.bPrefs_Click);
            // 
            // bExit
            // 
            this.bExit.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bExit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bExit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.bExit, "bExit");
            this.bExit.ForeColor = System.Drawing.Color.Black;
            this.bExit.Name = "bExit";
            this.bExit.UseVisualStyleBackColor = true;
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            // 
            // bForward
            // 
            this.bForward.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bForward.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bForward.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bForward.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.bForward, "bForward");
            this.bForward.ForeColor = System.Drawing.Color.Black;
            this.bForward.Name = "bForward";
            this.bForward.UseVisualStyleBackColor = true;
            this.bForward.Click += new System.EventHandler(this.bForward_Click);
            // 
            // bHelp
            // 
            this.bHelp.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bHelp.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.bHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.bHelp, "bHelp");
            this.bHelp.ForeColor = System.Drawing.Color.Black;
            this.bHelp.Name = "bHelp";
            this.bHelp.UseVisualStyleBackColor = true;
            // 
            // Login
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btnDownloadDbg);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.bPrefs);
            this.Controls.Add(this.gbStatus);
            this.Controls.Add(this.gbUser);
            this.Controls.Add(this.bExit);
            this.Controls.Add(this.bForward);
            this.Controls.Add(this.bHelp);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Login";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SelectCatalog_Closing);
            this.Load += new System.EventHandler(this.Login_Load);
            this.VisibleChanged += new System.EventHandler(this.Login_VisibleChanged);
            this.gbUser.ResumeLayout(false);
            this.gbUser.PerformLayout();
            this.gbStatus.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Selects any saved password, so typing replaces it rather than appending to it.
    /// </summary>
    private void tbPassword_GotFocus(object sender, System.EventArgs e) {
      tbPassword.SelectAll();
    }

    /// <summary>
    /// Handles KeyPress for both text boxes: Enter starts the login only when both fields have
    /// text, the same condition that enables bForward.
    /// </summary>
    private void tbPassword_KeyPress(object sender, KeyPressEventArgs e) {
      if(e.KeyChar == "\r".ToCharArray()[0] && tbUsername.Text.Length > 0 && tbPassword.Text.Length > 0) {
        try {
          // Exceptions from forward() are shown with their stack trace, and the form stays open.
          forward();
        } catch(Exception exc) {
          MessageBox.Show("Fehler: " + exc.Message + "\n" + exc.StackTrace);
        }
      }
    }


    private void bExit_Click(object sender, System.EventArgs e) {
      // Globals.queryExit asks the user to confirm; the application ends only if it returns true.
      if(Globals.queryExit())
        Application.Exit();
    }

    /// <summary>
    /// Closing a visible form needs the same confirmation as the exit button, and a refusal cancels
    /// the close; a hidden form closes without asking.
    /// </summary>
    private void SelectCatalog_Closing(object sender, CancelEventArgs e) {
      if(this.Visible) {
        if(!Globals.queryExit())
          e.Cancel = true;
      }
    }

    private void bForward_Click(object sender, System.EventArgs e) {
      try {
        forward();
      } catch(Exception exc) {
        MessageBox.Show("Fehler: " + exc.Message + "\n" + exc.StackTrace);
      }
    }

    private void bBack_Click(object sender, System.EventArgs e) {
      if(prevForm != null) {
        this.Hide();
        prevForm.Show();
      }
    }

    private void tbUserPass_TextChanged(object sender, System.EventArgs e) {
      // Enables the forward button only when both the user name and the password are non-empty.
      // Login_VisibleChanged also calls this handler, with null arguments, to restore the button
      // state.
      bForward.Enabled = (tbUsername.Text.Length > 0 && tbPassword.Text.Length > 0);
    }


    //  internal part

    private void getPartnerInfos() {
      // Stays "<unknown>" unless getOpenTransactions replaces it with its result; null from that
      // call means success.
      String errMsg = "<unknown>";
      try {
        // get all infos from server
        if(Globals.RessourceHandler != null) {
          // Runs on the worker thread, so every control update goes through Globals.onFormThread
          // instead of touching the control directly.
          Globals.onFormThread(this, delegate { lStatus.Text = Globals.RessourceHandler.GetMessage("queryAppServer"); });
        }

        //----------------------------------------------------------------
        typedCatmanData CatmanData = getCatmanVersion();
        string VersionNumber = string.Empty;
        string DownloadURL = string.Empty;

        // Pads month and day to two digits: month 3 and day 7 become "03" and "07". A version
        // numbered 12 then reads "<year>0307 / 12", and its download file name is "<year>0307_12"
        // followed by FileExtension.
        string CurrentVersionMonth = CatmanData.VersionDate.Month.ToString().Length == 1 ? "0" + CatmanData.VersionDate.Month.ToString() : CatmanData.VersionDate.Month.ToString();
        string CurrentVersionDay = CatmanData.VersionDate.Day.ToString().Length == 1 ? "0" + CatmanData.VersionDate.Day.ToString() : CatmanData.VersionDate.Day.ToString();

        // A VersionDate equal to default(DateTime) means the server sent no date or the query
        // failed, because getCatmanVersion then returns an empty struct.
        bool IsInitalVersion = CatmanData.VersionDate.CompareTo(new DateTime()) == 0;

        // A version counts as valid for ExpirationDuration days after its date, for example 30
        // days after the date when EXP_DUR is 30.
        bool blnValidVersion = IsInitalVersion || CatmanData.VersionDate.Add(new TimeSpan(CatmanData.ExpirationDuration, 0, 0, 0, 0)) > DateTime.Now;

        VersionNumber = CatmanData.VersionDate.Year.ToString() + CurrentVersionMonth + CurrentVersionDay + " / " + CatmanData.VersionNr.ToString();
        DownloadURL = CatmanData.VersionDate.Year.ToString() + CurrentVersionMonth + CurrentVersionDay + "_" + CatmanData.VersionNr.ToString() + CatmanData.FileExtension;
        DownloadURL = CatmanData.VersionUrl + DownloadURL;

        bool notLatestVersion = !IsInitalVersion && label_Version.Text.CompareTo("Version " + VersionNumber) != 0;

        // loginUser sends the "info" request and refills m_settings.m_catalogPartner; the steps
        // below need that partner list.
        bool loginFailed = !loginUser(DownloadURL);

        if (!loginFailed) {
          Globals.onFormThread(this, delegate { lStatus.Text = Globals.RessourceHandler.GetMessage("getOpenTransactions"); });
          // Runs after loginUser, because orphaned transactions are recognised by a partner id
          // that is missing from the newly loaded partner list.
          errMsg = Login.getOpenTransactions(m_settings);
          if (errMsg == null) {
            // get all local files
            Hashtable atts = checkFiles();
            // and check files for update
            Globals.onFormThread(this, delegate { progressBar.Maximum = atts.Count; });
            // True only when every download succeeded; on the first failure the status already
            // shows the error and the form is unlocked below.
            if (updateFiles(atts)) {
              //close this form and open Menu
              Globals.onFormThread(this, delegate { progressBar.Value = progressBar.Maximum; });
              MethodInvoker miDel = new MethodInvoker(createPageMenu);
              // Invoke runs createPageMenu on the UI thread and blocks this worker until the
              // menu's ShowDialog returns.
              Invoke(miDel);
              return;
            }
          } else {
            Globals.onFormThread(this, delegate { lStatus.Text = Globals.RessourceHandler.GetError("loginError", errMsg); });
          }
        }
        // an error happened, check ui
        Globals.onFormThread(this, delegate {
          tbUsername.Enabled = true;
          tbPassword.Enabled = true;
          bForward.Enabled = true;
          bPrefs.Enabled = true;
        });
      } catch(Exception e) {
        // Any unexpected exception on the worker is shown and then ends the whole application.
        Globals.onFormThread(this, delegate {
          MessageBox.Show("Fehler: " + e.Message + "\n" + e.StackTrace);
          Application.Exit();
        });
      }
    }

    /// <summary>
    /// Downloads each key of the table returned by checkFiles into the catalog data folder and
    /// moves the progress bar one step per file. Stops at the first failure and returns false;
    /// files downloaded before that remain on disk.
    /// </summary>
    private bool updateFiles(Hashtable files) {
      string localFile;
      foreach(string remoteFile in files.Keys) {
        try {

          // The folder is rebuilt and created on each pass, so the first download works on a fresh
          // install.
          string path = Path.Combine(m_settings.m_startDir, Globals.catalogDataDir);
          if(!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
          }

          localFile = Path.Combine(path, remoteFile);
          // File names come from the server, so a name such as "..\x" that would resolve outside
          // the data folder is rejected before anything is written.
          if(!isInsideFolder(path, localFile))
            throw new Exception(remoteFile + ": invalid file name");

          Globals.onFormThread(this, delegate { lStatus.Text = Globals.RessourceHandler.GetMessage("downloadFile", remoteFile); });
          // downloadFile returns null on success or the HTTP error text, which is turned into an
          // exception so that the catch below logs it.
          string result = downloadFile(remoteFile, localFile);
          if(result != null)
            throw new Exception(remoteFile + ": " + result);
          Globals.onFormThread(this, delegate { progressBar.Value++; });
        } catch(Exception e) {
          WriteLog("download error '" + remoteFile + "': " + e.Message);
          Globals.onFormThread(this, delegate { lStatus.Text = Globals.RessourceHandler.GetError("downloadError", e.Message); });
          return false;
        }
      }

      return true;            
    }

    /// <summary>
    /// Checks that candidate resolves to a path under baseDir. The separator appended to the root
    /// stops a sibling with a longer name from matching: for a root "C:\d\data\", "C:\d\database\f"
    /// fails while "C:\d\data\f" passes. The comparison ignores case.
    /// </summary>
    private static bool isInsideFolder(string baseDir, string candidate) {
      string root = Path.GetFullPath(baseDir);
      if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        root += Path.DirectorySeparatorChar;
      return Path.GetFullPath(candidate).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    private Hashtable checkFiles() {
      // specify files to check
      Hashtable fileList = new Hashtable();
      // Each partner names an eclass file and a template file; a name shared by several partners
      // is checked only once, because the null test skips keys already in the table.
      foreach(PartnerDefinition partner in m_settings.m_catalogPartner) {
        // get all file names from partner to check
        if(fileList[partner.m_eclassFile] == null)
          fileList[partner.m_eclassFile] = checkFile(partner.m_eclassFile, partner.m_eclassHash);
        if(fileList[partner.m_templateFile] == null)
          fileList[partner.m_templateFile] = checkFile(partner.m_templateFile, partner.m_templateHash);

      }
      // now check all files in list
      Hashtable missingFiles = new Hashtable();
      foreach(string filename in fileList.Keys) {
        // The value is checkFile's result; true marks a file that has to be downloaded.
        if((bool)fileList[filename])
          missingFiles.Add(filename, true);
      }
      return missingFiles;
    }

    /// <summary>
    /// Returns true when the local copy has to be fetched: it is missing (Globals.getFileHash gives
    /// null) or its hash differs from remoteHash, compared without regard to case.
    /// </summary>
    private bool checkFile(string remoteFile, string remoteHash) {
      // get local file name
      string localFile = Path.Combine(Path.Combine(m_settings.m_startDir, Globals.catalogDataDir), remoteFile);
      string localHash = Globals.getFileHash(localFile);
      if(localHash == null || localHash.ToLower().CompareTo(remoteHash.ToLower()) != 0)
        return true;

      return false;
    }

    /// <summary>
    /// Fetches the user's open transactions into settings.m_openTransaction, then drops those that
    /// can no longer be resumed. Returns null on success, or the HTTP or parse error text.
    /// </summary>
    public static String getOpenTransactions(Settings settings) {
      Hashtable postFields = new Hashtable();
      postFields["user"] = settings.m_userName;
      postFields["magic"] = settings.m_cryptMagic;
      postFields["mode"] = "listtrans";

      // Both fields are reset before the request, so no list from an earlier login survives a
      // failure.
      settings.m_resumeTransaction = null;
      settings.m_openTransaction = new ArrayList();
      HttpReply httpStatus = Globals.sendHttpRequest(settings, settings.m_uploadURL, postFields, null);
      if(httpStatus.success) {
        String res = parseTransactionsResponse(Globals.ba2s(httpStatus.reply), settings.m_openTransaction);
        if(res != null) 
          return res;

        // remove orphaned transaction data
        OpenTransaction trans;
        // The index advances only when an entry is kept; a removed entry shifts the next one into
        // slot i, and count shrinks to match. With three entries where the second is orphaned, i
        // goes 0, 1, 1, 2 is never reached, and the loop ends with two entries.
        for(int i = 0, count = settings.m_openTransaction.Count; i < count; ) {
          bool bMissingTrans = false;
          trans = (OpenTransaction)settings.m_openTransaction[i];
          // make sure we have partner data
          // get partner name
          bool bFoundPartner = false;
          // Besides the existence check, this copies the partner's display name onto the
          // transaction.
          foreach(PartnerDefinition partner in settings.m_catalogPartner) {
            if(partner.m_id == trans.partnerId) {
              trans.partnerName = partner.m_name;
              bFoundPartner = true;
              break;
            }
          }
          if(!bFoundPartner)
            bMissingTrans = true;
          if(!bMissingTrans) {
            // A transaction can be resumed only if its "<transId>.gz" file is still in the catalog
            // temp folder.
            String p = Path.Combine(Path.Combine(settings.m_startDir, Globals.catalogTempDir), trans.transId + ".gz");
            if(!File.Exists(p))
              bMissingTrans = true;
          }
          if(bMissingTrans) {
            // remove transaction from open list
            postFields["mode"] = "removetrans";
            postFields["transaction"] = trans.transId;
            Globals.sendHttpRequest(settings, settings.m_uploadURL, postFields, null);
            settings.m_openTransaction.RemoveAt(i);
            --count;
          } else ++i;
        }
        return null;
      } else return httpStatus.errMsg;
    }

    /// <summary>
    /// Posts a "download" request for remoteName and writes the gzip-compressed reply,
    /// decompressed, to localName, replacing any existing file. Returns null on success or the HTTP
    /// error message.
    /// </summary>
    private string downloadFile(string remoteName, string localName) {
      Hashtable postFields = new Hashtable();
      postFields["user"] = m_settings.m_userName;
      postFields["magic"] = m_settings.m_cryptMagic;
      postFields["mode"] = "download";
      postFields["filename"] = remoteName;
      HttpReply httpStatus = Globals.sendHttpRequest(m_settings, m_settings.m_uploadURL, postFields, null);
      if(httpStatus.success) {
        MemoryStream ms = new MemoryStream(httpStatus.reply);
        GZipStream gz = new GZipStream(ms, CompressionMode.Decompress);

        FileStream fs = new FileStream(localName, FileMode.Create, FileAccess.Write, FileShare.None);
        try {
          // Copies in 8 KB blocks until Read returns 0 at the end of the decompressed stream.
          byte[] d = new byte[8192];
          int count;
          while((count = gz.Read(d, 0, d.Length)) > 0)
            fs.Write(d, 0, count);
        } finally {
          // Closing in finally releases the output file even when decompression throws; the
          // exception still reaches updateFiles.
          gz.Close();
          fs.Close();
        }

        return null;
      } else return httpStatus.errMsg;
    }

    /// <summary>
    /// Runs on the UI thread through Invoke from getPartnerInfos; ShowDialog blocks until the menu
    /// closes.
    /// </summary>
    private void createPageMenu() {
      Menu menu = new Menu(this, m_settings);
      menu.ShowDialog();
    }

    private void createPageSelectPartner() {
      SelectPartner partner = new SelectPartner(this, m_settings, null);
      partner.ShowDialog();
    }

    private void createPageResumeTransaction() {
      ResumeTransaction resume = new ResumeTransaction(this, m_settings, null);
      resume.ShowDialog();
    }

    /// <summary>
    /// Version data parsed from the "getcatmanversion" reply. A default value, with a zero
    /// VersionNr, a default VersionDate and null strings, stands for "nothing received".
    /// </summary>
    struct typedCatmanData
    {
      public int VersionNr;
      public DateTime VersionDate;
      public string VersionUrl;
      public string ReleaseType;
      public int ExpirationDuration;
      public string FileExtension;      
    }

    /// <summary>
    /// Asks the server for the current version and parses the VERSION_INFO reply into a
    /// typedCatmanData. On an HTTP failure or any exception it shows a message and returns an empty
    /// struct instead of throwing.
    /// </summary>
    private typedCatmanData getCatmanVersion()
    {
      string errMsg = string.Empty;
      typedCatmanData result = new typedCatmanData();
      try
      {
        string strCurrentPath = string.Empty;

        Hashtable postFields = new Hashtable();
        // The typed credentials become the session credentials here, and the crypt key derived
        // from the password must be set before the request, because later requests reuse
        // m_cryptMagic.
        m_settings.m_userName = tbUsername.Text;
        m_settings.m_passWord = tbPassword.Text;
        m_settings.setCryptKeyAndIV(m_settings.m_passWord);
        postFields["user"] = m_settings.m_userName;
        postFields["magic"] = m_settings.m_cryptMagic;
        postFields["mode"] = "getcatmanversion";

        HttpReply httpStatus = Globals.sendHttpRequest(m_settings, m_settings.m_uploadURL, postFields, null);
        // Clears the partner selection and list; loginUser fills them again afterwards.
        m_settings.m_selectedPartner = null;
        m_settings.m_catalogPartner = new ArrayList();

        if (!httpStatus.success)
        {
          errMsg = httpStatus.errMsg;
          Globals.onFormThread(this, delegate { MessageBox.Show(Globals.RessourceHandler.GetError("httpError", errMsg), Globals.RessourceHandler.GetString("lError"), MessageBoxButtons.OK, MessageBoxIcon.Error); });
        }
        else
        {
          string xmlInfos = Globals.ba2s(httpStatus.reply);

          System.IO.StringReader xmlSR = new System.IO.StringReader(xmlInfos);
          XmlTextReader xmlReader = null;
          xmlReader = new XmlTextReader(xmlSR);
          // A null XmlResolver keeps the reader from loading any external resource that the reply
          // refers to.
          xmlReader.XmlResolver = null;
          xmlReader.WhitespaceHandling = WhitespaceHandling.None;
          while (xmlReader.Read())
          {
            if (xmlReader.NodeType == XmlNodeType.Element)
            {
              // The current element path is kept as names joined by "#", for example
              // "VERSION_INFO#VERSION_DATE".
              strCurrentPath += (strCurrentPath.Length > 0 ? "#" : "") + xmlReader.Name;
              if (strCurrentPath == "VERSION_INFO#VERSION_NR")
              {
                if (xmlReader.MoveToContent() != XmlNodeType.None)
                {
                  result.VersionNr = Convert.ToInt32(xmlReader.ReadString());
                  // This parser does not handle end elements, so the path is set back to the
                  // parent by hand after each value; without that the next sibling would be looked
                  // up as "VERSION_INFO#VERSION_NR#VERSION_DATE" and never match.
                  strCurrentPath = "VERSION_INFO";
                }
              }
              else if (strCurrentPath == "VERSION_INFO#VERSION_DATE")
              {
                if (xmlReader.MoveToContent() != XmlNodeType.None)
                {
                  // Convert.ToDateTime parses with the current culture, and a value it cannot
                  // parse throws; the catch below then returns an empty struct.
                  result.VersionDate = Convert.ToDateTime(xmlReader.ReadString());
                  strCurrentPath = "VERSION_INFO";
                }
              }
              else if (strCurrentPath == "VERSION_INFO#VERSION_URL")
              {
                if (xmlReader.MoveToContent() != XmlNodeType.None)
                {
                  result.VersionUrl = xmlReader.ReadString();
                  strCurrentPath = "VERSION_INFO";
                }
              }
              else if (strCurrentPath == "VERSION_INFO#RELEASE_TYPE")
              {
                if (xmlReader.MoveToContent() != XmlNodeType.None)
                {
                  result.ReleaseType = xmlReader.ReadString();
                  strCurrentPath = "VERSION_INFO";
                }
              }
              else if (strCurrentPath == "VERSION_INFO#EXP_DUR")
              {
                if (xmlReader.MoveToContent() != XmlNodeType.None)
                {
                  int res = 0;
                  // A value that does not parse leaves ExpirationDuration at 0, so the version
                  // counts as expired at its own date.
                  if (Int32.TryParse(xmlReader.ReadString(), out res))
                    result.ExpirationDuration = res;
                  strCurrentPath = "VERSION_INFO";
                }
              }
              else if (strCurrentPath == "VERSION_INFO#EXT")
              {
                if (xmlReader.MoveToContent() != XmlNodeType.None)
                {
                  result.FileExtension = xmlReader.ReadString();
                  strCurrentPath = "VERSION_INFO";
                }
              }
            }
          }
        }
        return result;
      }
      catch (Exception ex)
      {
        Globals.onFormThread(this, delegate { MessageBox.Show(string.Format("Message: {0}\nStacktrace: {1}", ex.Message, ex.StackTrace)); });
        return new typedCatmanData();
      }
    }

    /// <summary>
    /// Sends the "info" request and parses the partner list into m_settings.m_catalogPartner.
    /// Returns false, with the error in the status label, when the request or the parse fails.
    /// </summary>
    private bool loginUser(string downloadUrl) {
      try {
        // get catalog infos from server
        Hashtable postFields = new Hashtable();
        postFields["user"] = m_settings.m_userName;
        postFields["magic"] = m_settings.m_cryptMagic;
        postFields["mode"] = "info";

        HttpReply httpStatus = Globals.sendHttpRequest(m_settings, m_settings.m_uploadURL, postFields, null);
        // The list is replaced before the request, so a failed login leaves it empty rather than
        // holding the previous user's partners.
        m_settings.m_selectedPartner = null;
        m_settings.m_catalogPartner = new ArrayList();

        string errMsg = null;
        if(!httpStatus.success)
          errMsg = httpStatus.errMsg;
        else
          errMsg = parseInfoResponse(Globals.ba2s(httpStatus.reply), m_settings.m_catalogPartner);

        if(errMsg != null) {
          Globals.onFormThread(this, delegate { lStatus.Text = Globals.RessourceHandler.GetError("loginError", errMsg); });
          // A message box appears only when the error text has not already been translated for the
          // user; the status label shows it in either case.
          if(!httpStatus.translatedError)
            Globals.onFormThread(this, delegate { MessageBox.Show(Globals.RessourceHandler.GetError("serverError", errMsg), Globals.RessourceHandler.GetString("MessageBox_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error); });
          return false;
        }

        return true;
      } catch(Exception ex) {
        Globals.onFormThread(this, delegate { MessageBox.Show(string.Format("Message: {0}\nStacktrace: {1}", ex.Message, ex.StackTrace)); });
        return false;
      }
    }

    /// <summary>
    /// Parses the CATALOG reply: it sets the user role and permission on m_settings and appends one
    /// PartnerDefinition to defs for each PARTNER element. Returns null on success or a message
    /// with the stack trace when the parse throws.
    /// </summary>
    private string parseInfoResponse(string xmlInfos, ArrayList defs ) {
      System.IO.StringReader xmlSR = new System.IO.StringReader(xmlInfos);
      XmlTextReader xmlReader = null;
      string strCurrentPath = "";
      // data to parse
      string parseMapSrc = null;
      string parseMapDest = null;
      int UdFieldViewOrderParsed = 0;
      string UdFieldNameParsed = "";
      string UdFieldDefaultValParsed = "";
      string UdFieldMandatoryParsed = "";
      string UdFieldNameNGParsed = "";
      string ArticleChargeCustomNameParsed = "";
      string WebedmsMulitSupplierIdParsed = "";
      string WebedmsMultiNameParsed = "";
      PartnerDefinition addPartner = null;

      try {
        xmlReader = new XmlTextReader(xmlSR);
        xmlReader.XmlResolver = null;
        xmlReader.WhitespaceHandling = WhitespaceHandling.None;

        while(xmlReader.Read()) {
          if(xmlReader.NodeType == XmlNodeType.Element) {
            // The path grows by "#name" on each start tag and loses its last name on each end tag,
            // so it always names the current element, for example "CATALOG#PARTNER#TEMPLATE#FILE".
            strCurrentPath += (strCurrentPath.Length > 0 ? "#" : "") + xmlReader.Name;
            if(strCurrentPath == "CATALOG#PARTNER") {
              // Starts a new partner; every partner field below is ignored while no PARTNER
              // element is open.
              addPartner = new PartnerDefinition();
            } else if(strCurrentPath == "CATALOG#USER_ROLE") {
              if(xmlReader.MoveToContent() != XmlNodeType.None) {
                m_settings.m_userRole = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PERMISSION") {
              if(xmlReader.MoveToContent() != XmlNodeType.None) {
                m_settings.m_permission = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#ID") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                string strPartnerId = xmlReader.ReadString();
                // Convert.ToUInt64 throws on text that is not a number, and the catch turns that
                // into an error for the whole reply.
                addPartner.m_id = Convert.ToUInt64(strPartnerId);
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#NAME") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_name = xmlReader.ReadString();
                System.Console.WriteLine("PARTNER " + addPartner.m_name);
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#SERVER_ID") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_serverId = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#ARTICLE_CHANGE_PROFILE") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_articleChangeProfile = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#TEMPLATE#FILE") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_templateFile = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#TEMPLATE#HASH") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_templateHash = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#ECLASS#FILE") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_eclassFile = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#ECLASS#HASH") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_eclassHash = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#UNITMAP#SRC") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                parseMapSrc = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#UNITMAP#DEST") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                parseMapDest = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#UDFIELD#VIEWORDER") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                UdFieldViewOrderParsed = int.Parse(xmlReader.ReadString());
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#UDFIELD#NAME") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                UdFieldNameParsed = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#UDFIELDNG#NAME") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                UdFieldNameNGParsed = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#UDFIELD#DEFAULTVALUE") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                UdFieldDefaultValParsed = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#UDFIELD#MANDATORY") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                UdFieldMandatoryParsed = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#MAX_IMAGE_SIZE") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_maxImgSize = Convert.ToInt16(xmlReader.ReadString());
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#WANTED_PRICETYPE") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_wantedPriceType = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#WANTED_TAX") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_wantedTax = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#COMPRESS_LEVEL") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_imgCompressionLevel = Convert.ToInt16(xmlReader.ReadString());
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#OVERWRITE_PREF") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addPartner.m_overwritePref = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#USE_DEFAULT_ECLASS_KEY") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                // The flag is true only for the exact text "N"; any other value, including "n",
                // gives false.
                addPartner.m_eclassMandatory = (xmlReader.ReadString() == "N" ? true: false);
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#CLUSTER_PRICE_ENABLED") {
              if(addPartner != null) {
                // Compared after ToUpper, so both "y" and "Y" enable cluster prices.
                if(xmlReader.ReadString().ToUpper() == "Y") {
                  addPartner.m_clusterPriceEnabled = true;
                } else {
                  addPartner.m_clusterPriceEnabled = false;
                }
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#ARTICLECHARGE_CUSTOM#ID") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                ArticleChargeCustomNameParsed = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#WEBEDI_MULTI_SUPPLIER#ID") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                WebedmsMulitSupplierIdParsed = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "CATALOG#PARTNER#WEBEDI_MULTI_SUPPLIER#NAME") {
              if(addPartner != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                WebedmsMultiNameParsed = xmlReader.ReadString();
              }
            }
          }
          // This is a second if rather than an else: after ReadString on a leaf element the reader
          // sits on that element's end tag, so the same pass pops the leaf from the path.
          if(xmlReader.NodeType == XmlNodeType.EndElement) {
            if(strCurrentPath == "CATALOG#PARTNER") {
              // The partner is complete at its end tag and is added to defs only then.
              defs.Add(addPartner);
              addPartner = null;
            } else if(strCurrentPath == "CATALOG#PARTNER#UNITMAP" && addPartner != null) {
              // Unit codes are stored in upper case, and a repeated source unit replaces the
              // earlier target: "pcs"→"st" followed by "PCS"→"stk" leaves PCS→STK.
              parseMapSrc = parseMapSrc.ToUpper();
              parseMapDest = parseMapDest.ToUpper();
              if(!(addPartner.m_unitMap.ContainsKey(parseMapSrc)))
                addPartner.m_unitMap.Add(parseMapSrc, parseMapDest);
              else
                addPartner.m_unitMap[parseMapSrc] = parseMapDest;
              parseMapDest = null;
              parseMapSrc = null;
            } else if(strCurrentPath == "CATALOG#PARTNER#UDFIELD" && addPartner != null) {
              addPartner.AddAllowedUdField(UdFieldViewOrderParsed, 
                                           UdFieldNameParsed, UdFieldDefaultValParsed, 
                                           UdFieldMandatoryParsed);

            } else if(strCurrentPath == "CATALOG#PARTNER#UDFIELDNG" && addPartner != null) {
              addPartner.AddAllowedUdFieldNG(UdFieldNameNGParsed);

            } else if(strCurrentPath == "CATALOG#PARTNER#ARTICLECHARGE_CUSTOM" && addPartner != null) {
              addPartner.AddArticleChargeCustomId(ArticleChargeCustomNameParsed);

            } else if(strCurrentPath == "CATALOG#PARTNER#WEBEDI_MULTI_SUPPLIER" && addPartner != null) {
              addPartner.AddWebEDIMultiSupplier(WebedmsMulitSupplierIdParsed, WebedmsMultiNameParsed);
              // Any WEBEDI_MULTI_SUPPLIER record switches on the supplier check for this partner.
              addPartner.m_checkWebEDISupplier = true;

            }
            // Pops the closing element's name and the "#" before it: "CATALOG#PARTNER#ID" becomes
            // "CATALOG#PARTNER".
            if(strCurrentPath.EndsWith(xmlReader.Name)) {
              strCurrentPath = strCurrentPath.Substring(0, strCurrentPath.Length - xmlReader.Name.Length);
              if(strCurrentPath.EndsWith("#"))
                strCurrentPath = strCurrentPath.Substring(0, strCurrentPath.Length - 1);
            }
          }
        }
        return null;
      } catch(Exception e) {
        return String.Format("Message: {0}, Stacktrace. {1}", e.Message, e.StackTrace);
      } finally {
        if(xmlReader != null)
          xmlReader.Close();
      }
    }

    /// <summary>
    /// Parses the OPEN reply into OpenTransaction objects appended to trans, with id, partner id,
    /// creation text, part count and the list of missing part numbers. Returns null on success or
    /// the exception message.
    /// </summary>
    private static string parseTransactionsResponse(string xmlInfos, ArrayList trans) {
      System.IO.StringReader xmlSR = new System.IO.StringReader(xmlInfos);
      XmlTextReader xmlReader = null;
      string strCurrentPath = "";
      OpenTransaction addTrans = null;

      try {
        xmlReader = new XmlTextReader(xmlSR);
        xmlReader.XmlResolver = null;
        xmlReader.WhitespaceHandling = WhitespaceHandling.None;

        while(xmlReader.Read()) {
          if(xmlReader.NodeType == XmlNodeType.Element) {
            strCurrentPath += (strCurrentPath.Length > 0 ? "#" : "") + xmlReader.Name;
            if(strCurrentPath == "OPEN#TRANSACTION") {
              addTrans = new OpenTransaction();
            } else if(strCurrentPath == "OPEN#TRANSACTION#ID") {
              if(addTrans != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addTrans.transId = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "OPEN#TRANSACTION#PARTNER") {
              if(addTrans != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addTrans.partnerId = Convert.ToUInt64(xmlReader.ReadString());
              }
            } else if(strCurrentPath == "OPEN#TRANSACTION#CREATED") {
              if(addTrans != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addTrans.created = xmlReader.ReadString();
              }
            } else if(strCurrentPath == "OPEN#TRANSACTION#PARTS") {
              if(addTrans != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                addTrans.parts = Convert.ToInt32(xmlReader.ReadString());
              }
            } else if(strCurrentPath == "OPEN#TRANSACTION#PART") {
              if(addTrans != null && xmlReader.MoveToContent() != XmlNodeType.None) {
                // Each PART element adds one missing part number, so a transaction may list
                // several.
                addTrans.missingParts.Add(Convert.ToInt32(xmlReader.ReadString()));
              }
            }
          }
          if(xmlReader.NodeType == XmlNodeType.EndElement) {
            // The transaction is added to the list only when its end tag is reached.
            if(strCurrentPath == "OPEN#TRANSACTION") {
              trans.Add(addTrans);
              addTrans = null;
            }
            if(strCurrentPath.EndsWith(xmlReader.Name)) {
              strCurrentPath = strCurrentPath.Substring(0, strCurrentPath.Length - xmlReader.Name.Length);
              if(strCurrentPath.EndsWith("#"))
                strCurrentPath = strCurrentPath.Substring(0, strCurrentPath.Length - 1);
            }
          }
        }
        return null;
      } catch(Exception e) {
        return e.Message;
      } finally {
        if(xmlReader != null)
          xmlReader.Close();
      }
    }

    /// <summary>
    /// Each time the form becomes visible again, for example after the menu closes, it returns to
    /// its idle state: the info text, enabled inputs, the forward button recalculated from the
    /// fields, and an empty progress bar.
    /// </summary>
    private void Login_VisibleChanged(object sender, EventArgs e) {
      if(Visible) {
        lStatus.Text = Globals.RessourceHandler.GetMessage("loginInfo");
        tbUsername.Enabled = true;
        tbPassword.Enabled = true;
        bPrefs.Enabled = true;
        tbUserPass_TextChanged(null, null);
        progressBar.Value = 0;
      }
    }

    private void bPrefs_Click(object sender, System.EventArgs e) {
      Prefs prefsForm = new Prefs(this, m_settings);
      prefsForm.ShowDialog();
    }

    /// <summary>
    /// Applies the configured UI language, prepares the settings file and control texts, and starts
    /// the login straight away when a user name was given as a start parameter.
    /// </summary>
    private void Login_Load(object sender, System.EventArgs e) {

      // Set before readResources, so the resource texts are read in the configured language;
      // forward() copies this culture to the worker thread.
      Thread.CurrentThread.CurrentUICulture = new CultureInfo(m_settings.m_language, true);

      try {
        // init has to run before readResources, because it loads the saved user name, password and
        // save flag that readResources puts into the fields.
        init();
      } catch(Exception exc) {
        MessageBox.Show("Fehler: " + exc.Message + "\n" + exc.StackTrace);
        Application.Exit();
      }

      readResources();
      // With a user name given on start, the login starts with no user input; the password comes
      // from its own start parameter.
      if(Settings.hasParam(Settings.CommandKeys.Username)) {
          tbUsername.Text = Settings.getParam(Settings.CommandKeys.Username);
          tbPassword.Text = Settings.getParam(Settings.CommandKeys.Password);
        forward();
      }
    }

    private void readResources() {
      Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
      Globals.RessourceHandler.SetControlTexts(this);

      // Shows the values loaded by init; the password stays masked because the box uses the system
      // password character.
      tbUsername.Text = m_settings.m_userName;
      tbPassword.Text = m_settings.m_passWord;
      cbSaveCredentials.Checked = m_settings.m_saveCredentials;

      // The title text from the resources is used as a format string whose {0} receives the
      // assembly version.
      this.Text = String.Format(Text, Assembly.GetExecutingAssembly().GetName().Version.ToString());
    }

    /// <summary>
    /// Starts a login attempt: it locks the inputs so the attempt cannot start twice, updates or
    /// clears the stored credentials, and runs getPartnerInfos on a new background thread. It
    /// returns at once; the worker unlocks the inputs again if the login fails.
    /// </summary>
    private void forward() {
      tbUsername.Enabled = false;
      tbPassword.Enabled = false;
      bForward.Enabled = false;
      bPrefs.Enabled = false;

      progressBar.Value = 0;

      // With saving on, the settings file is rewritten only when the name or password differs from
      // what is stored; with saving off, the stored credentials are cleared and the file rewritten
      // on every attempt.
      if(cbSaveCredentials.Checked && (m_settings.m_userName != this.tbUsername.Text || m_settings.m_passWord != this.tbPassword.Text)) {
        m_settings.m_saveCredentials = cbSaveCredentials.Checked;
        m_settings.m_userName = tbUsername.Text;
        m_settings.m_passWord = tbPassword.Text;
        SaveCredentials();
      }
      else if(!cbSaveCredentials.Checked) {
        m_settings.m_saveCredentials = cbSaveCredentials.Checked;
        m_settings.m_userName = "";
        m_settings.m_passWord = "";
        SaveCredentials();
      }

      m_tComm = new Thread(new ThreadStart(getPartnerInfos));
      // The new thread gets this thread's cultures, so messages looked up on the worker use the
      // same language as the form.
      m_tComm.CurrentCulture = Thread.CurrentThread.CurrentCulture;
      m_tComm.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

      m_tComm.Start();
    }

    /// <summary>
    /// Makes sure the application data folder and its seltaRen.ini exist. An existing file supplies
    /// the working folder, image pattern and saved credentials; when the file is missing, the user
    /// picks a working folder and a new file is written with defaults and empty credentials. Folder
    /// or file failures are rethrown as ApplicationException, which Login_Load shows before
    /// exiting.
    /// </summary>
    private void init() {
      string appDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "catman");

      WriteLog("Start Login init filepath '" + appDataFolder + "'");

      bool bInitRequired = false;

      if(!Directory.Exists(appDataFolder)) {
        try {
          WriteLog("Creating dir '" + appDataFolder + "'");
          Directory.CreateDirectory(appDataFolder);
        } catch(IOException e) {
          WriteLog("Failed to create dir '" + appDataFolder + "'");
          throw new ApplicationException("Failed to create directory '" + appDataFolder + "'", e);
        }
      }

      string iniFileName = Path.Combine(appDataFolder, "seltaRen.ini");
      string currentUICulture = Thread.CurrentThread.CurrentUICulture.Name;

      if(File.Exists(iniFileName)) {
        // sample
        //<?xml version="1.0" encoding="UTF-8"?>
        //<INIT_FILE>
        // <WORKING_PATH>c:/temp</WORKING_PATH>
        // <IMAGE_TYPE>(jpg|jpeg|png)$</IMAGE_TYPE>
        //</INIT_FILE>

        // read settings from ini file
        System.Xml.XmlTextReader reader = null;
        try {
          WriteLog("Opening settings file '" + iniFileName + "'");
          reader = new System.Xml.XmlTextReader(iniFileName);
        } catch(IOException e) {
          throw new ApplicationException("Failed to load settings file '" + iniFileName + "'", e);
        }

        reader.XmlResolver = null;
        // The checks below are separate ifs because ReadElementString moves the reader past the
        // element, often onto the next element's start tag, which a later check in the same pass
        // can then read.
        while(reader.Read()) {
          if(reader.Name != "") {
            if(reader.NodeType == XmlNodeType.Element) {
              if(reader.Name == "WORKING_PATH") {
                string m_tempFolder = reader.ReadElementString();
                // The file's path is used only when the settings have none yet; an empty
                // WORKING_PATH in the file asks the user for a folder instead.
                if((m_settings.m_workFolder == null || m_settings.m_workFolder == "") && m_tempFolder != "") {
                  m_settings.m_workFolder = m_tempFolder;
                } else if(m_tempFolder == "") {
                      FolderBrowserDialog fbDialog = new FolderBrowserDialog();
                      DialogResult result = fbDialog.ShowDialog();

                      m_settings.m_workFolder = fbDialog.SelectedPath;

                      if (m_settings.m_workFolder == null || m_settings.m_workFolder == "")
                      {
                          // Cancelling the folder dialog leaves SelectedPath empty, so a "work"
                          // folder under the user's documents folder is used.
                          m_settings.m_workFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\work\\";

                      }

                      if (!Directory.Exists(m_settings.m_workFolder))
                      {
                          try
                          {
                              WriteLog("Creating work dir '" + m_settings.m_workFolder + "'");
                              Directory.CreateDirectory(m_settings.m_workFolder);
                          }
                          catch (IOException e)
                          {
                              throw new ApplicationException("Failed to create working directory '" + m_settings.m_workFolder + "'", e);
                          }
                      }
                      // The chosen folder exists only in memory so far; this flag makes
                      // SaveCredentials write it to the file once reading has finished.
                      bInitRequired = true;
                }
              }
              if(reader.Name == "IMAGE_TYPE") {
                // The pattern from the file is used only when the settings do not already hold
                // one.
                if(m_settings.m_imageTypes == null || m_settings.m_imageTypes == "") {
                  m_settings.m_imageTypes = reader.ReadElementString();
                }
              }
              if(reader.Name == "SAVECREDENTIALS") {
                // A value that does not parse as a boolean leaves the flag false, because TryParse
                // writes false on failure.
                bool.TryParse(reader.ReadElementString(), out m_settings.m_saveCredentials);
              }
              if(reader.Name == "USERNAME") {
                m_settings.m_userName = reader.ReadElementString();
              }
              if(reader.Name == "PASSWORD") {
                string recievedString = reader.ReadElementString();
                if(recievedString != "") {
                  // The stored password is encrypted; these parameters must match the EncryptAES
                  // call in SaveCredentials, or saved passwords will not decrypt.
                  m_settings.m_passWord = Globals.DecryptAES(recievedString, "PASSPHRASE_PLACEHOLDER", "SALT_PLACEHOLDER", "SHA1", 4, "IV_PLACEHOLDER16", 256);
                }
              }

            }
          }
        }
        reader.Close();

        if(bInitRequired) {
          SaveCredentials();
        }
 
      } else {
        // no init file found
        string ietspCulture2Char = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

        // set default locale
        if(ietspCulture2Char == "de") {
          MessageBox.Show("Bitte wählen Sie ein Arbeitsverzeichnis in dem Einstellungen und Katalog Protokolle gespeichert werden.");
        } else {
          MessageBox.Show("Please choose your working directory for catalog settings and temporary catalog files.");
        }

        FolderBrowserDialog fbDialog = new FolderBrowserDialog();
        DialogResult result = fbDialog.ShowDialog();

        m_settings.m_workFolder = fbDialog.SelectedPath;

        if(m_settings.m_workFolder == null || m_settings.m_workFolder == "") {
          m_settings.m_workFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\work\\";
        }

        if(!Directory.Exists(m_settings.m_workFolder)) {
          try {
            WriteLog("Creating work dir '" + m_settings.m_workFolder + "'");
            Directory.CreateDirectory(m_settings.m_workFolder);
          } catch(IOException e) {
            throw new ApplicationException("Failed to create working directory '" + m_settings.m_workFolder + "'", e);
          }
        }

        // The default pattern accepts file names that end in one of the listed image, document or
        // text extensions, compared with the case as written.
        m_settings.m_imageTypes = @"^.+\.(jpg|jpeg|gif|png|bmp|tif|eps|pdf|html|htm|doc|xls|docx|xlsx|ppt|pptx|txt|rtf|xps|odt)$";

        XmlWriterSettings settings = new XmlWriterSettings();
        settings.NewLineOnAttributes = true;
        settings.Encoding = System.Text.Encoding.UTF8;
        settings.NewLineChars = "\n";

        try {
          WriteLog("Writing settings file '" + iniFileName + "'");
          System.Xml.XmlWriter w = XmlWriter.Create(iniFileName, settings);

          w.WriteStartDocument(true);
          w.WriteStartElement("INIT_FILE");
          w.WriteElementString("WORKING_PATH", m_settings.m_workFolder);
          w.WriteElementString("IMAGE_TYPE", m_settings.m_imageTypes);
          // A new file starts with saving off and empty credentials.
          w.WriteElementString("SAVECREDENTIALS", "False");
          w.WriteElementString("USERNAME", "");
          w.WriteElementString("PASSWORD", "");
          w.WriteEndElement();
          w.Flush();
          w.Close();
        } catch(IOException e) {
          throw new ApplicationException("Failed to write settings file '" + iniFileName + "'.", e);
        }
      }
    }

    /// <summary>
    /// Rewrites the whole settings file from m_settings, keeping the working folder and image
    /// pattern. The user name and the AES-encrypted password are written only while saving is on;
    /// otherwise both are stored empty. Errors are shown in a message box and not rethrown.
    /// </summary>
    private void SaveCredentials() {
      try {
        string iniFileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "catman\\seltaRen.ini");
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.NewLineOnAttributes = true;
        settings.Encoding = System.Text.Encoding.UTF8;
        settings.NewLineChars = "\n";
        System.Xml.XmlWriter w = XmlWriter.Create(iniFileName, settings);

        w.WriteStartDocument(true);
        w.WriteStartElement("INIT_FILE");
        w.WriteElementString("WORKING_PATH", m_settings.m_workFolder);
        w.WriteElementString("IMAGE_TYPE", m_settings.m_imageTypes);
        w.WriteElementString("SAVECREDENTIALS", m_settings.m_saveCredentials.ToString());
        if(m_settings.m_saveCredentials) {
          w.WriteElementString("USERNAME", m_settings.m_userName);
          w.WriteElementString("PASSWORD", Globals.EncryptAES(m_settings.m_passWord, "PASSPHRASE_PLACEHOLDER", "SALT_PLACEHOLDER", "SHA1", 4, "IV_PLACEHOLDER16", 256));
        }
        else {
          w.WriteElementString("USERNAME", "");
          w.WriteElementString("PASSWORD", "");
        }
        w.WriteEndElement();
        w.Flush();
        w.Close();
      } catch(Exception e) {
        MessageBox.Show("Fehler beim Speichern der Credentials. (" + e.Message + " in + " + e.StackTrace );
      }
    }

    /// <summary>
    /// Shared by all instances, because the UI thread and the login worker can both write to the
    /// log.
    /// </summary>
    private static readonly object s_logLock = new object();

    /// <summary>
    /// Appends a timestamped line to the log file under the local application data folder. An
    /// attempt that fails, for example while another process holds the file, is retried after 100
    /// ms; with i starting at 0, "i++ &lt; 5" allows five attempts before the line is dropped
    /// without an error.
    /// </summary>
    private void WriteLog(string logline) {
      lock(s_logLock) {
        int i = 0;
        bool bComplete = false;

        while(i++ < 5 && !bComplete) {
          try {
            TextWriter tw = File.AppendText(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\catman\\catman.log");

            tw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd_HH:mm:ss") + " - " + logline);
            tw.Flush();
            tw.Close();
            bComplete = true;
          } catch(Exception) {
            Thread.Sleep(100);
          }
        }
      }
    }

    /// <summary>
    /// Queries the current version on the UI thread, using the typed credentials, and opens its
    /// debug build download address with the system's default handler for that address.
    /// </summary>
    private void btnDownloadDbg_Click(object sender, EventArgs e)
    {
      m_settings.setCryptKeyAndIV(m_settings.m_passWord);
      typedCatmanData CatmanData = getCatmanVersion();
      string VersionNumber = string.Empty;
      string DownloadURL = string.Empty;

      string CurrentVersionMonth = CatmanData.VersionDate.Month.ToString().Length == 1 ? "0" + CatmanData.VersionDate.Month.ToString() : CatmanData.VersionDate.Month.ToString();
      string CurrentVersionDay = CatmanData.VersionDate.Day.ToString().Length == 1 ? "0" + CatmanData.VersionDate.Day.ToString() : CatmanData.VersionDate.Day.ToString();

      bool blnValidVersion = CatmanData.VersionDate.Add(new TimeSpan(CatmanData.ExpirationDuration, 0, 0, 0, 0)) > DateTime.Now;

      VersionNumber = CatmanData.VersionDate.Year.ToString() + CurrentVersionMonth + CurrentVersionDay + " / " + CatmanData.VersionNr.ToString();
      DownloadURL = CatmanData.VersionDate.Year.ToString() + CurrentVersionMonth + CurrentVersionDay + "_" + CatmanData.VersionNr.ToString() + CatmanData.FileExtension;
      DownloadURL = CatmanData.VersionUrl + DownloadURL;
      // getCatmanVersion has shown why the version query failed
      if(CatmanData.VersionUrl == null)
        return;
      // "_DBG" goes before the file extension, or at the end of a name without one
      DownloadURL = DownloadURL.Insert(DownloadURL.Length - (CatmanData.FileExtension ?? "").Length, "_DBG");
      Process p1 = Process.Start(DownloadURL);
    }


    /// <summary>
    /// Opens the password reset web page with the system's default handler for web addresses.
    /// </summary>
    private void bResetPasswortButton_Click(object sender, EventArgs e)
    {
        Process.Start("https://portal.example/cat/catman_reset_password.php");
    }
  }
}
