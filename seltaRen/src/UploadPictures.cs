/*
 * Lets the user build a list of folders, image files and ZIP archives, then hands the list to
 * selriToProgressBar for upload. Each add button opens its dialog on a separate STA thread, which
 * posts each chosen path back to the form thread through Invoke into addListItem, the single place
 * that skips duplicates and refreshes the count label. The start button spawns a worker that walks
 * the list, sizes each entry still present on disk, and passes index-aligned name and size lists
 * plus their total to the progress dialog. The image-type pattern from the shared Settings is
 * applied only to single files; folders and ZIPs are listed without it. Entries that are neither
 * an existing folder nor an existing file at upload time are skipped without notice.
 */
using System;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Drawing.Imaging;
using seltaRen.Properties;

namespace seltaRen
{
    /// <summary>
    /// Collects folders, image files and ZIP archives, then uploads them through a progress dialog.
    /// </summary>
    public class UploadPictures : Form
    {
        /// <summary>
        /// Shared settings; supplies the image-type pattern and the partner state read at upload
        /// time, and is passed on to the progress dialog.
        /// </summary>
        Settings m_settings;
        /// <summary>
        /// Holds the most recently started dialog thread; each add button replaces it, so only the
        /// last one stays referenced.
        /// </summary>
        Thread m_dlgThread;
        Thread m_parentThread;

        private ListBox lbFiles;
        private Button pbAddDirectory;
        private Button pbAddFile;
        private Button pbStartUpload;
        private Button pbRemoveEntry;
        private GroupBox gbFiles;
        private Label fileCountLabel;
        private Button pb_addZIP;
        private IContainer components = null;

        /// <summary>
        /// Signature used with Control.Invoke so the dialog threads can run addListItem on the
        /// form's own thread.
        /// </summary>
        private delegate void addListItemDelegate(string item);

        public UploadPictures(Settings settings)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            m_settings = settings;
        }

        /// <summary>
        /// Dialogs run on their own STA thread, which common dialogs require, and copy the UI
        /// culture so they show the same language.
        /// </summary>
        private void pbAddDirectory_Click(object sender, EventArgs e)
        {
            m_parentThread = Thread.CurrentThread;
            m_dlgThread = new Thread(new ThreadStart(showSelectFolderDialog));
            m_dlgThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            m_dlgThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_dlgThread.SetApartmentState(ApartmentState.STA);
            // The handler returns at once and the dialog runs on its own thread, so the form is
            // not blocked and a second click can open another dialog while the first is still
            // showing.
            m_dlgThread.Start();
        }

        private void showSelectFolderDialog()
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.RootFolder = Environment.SpecialFolder.Desktop;
            fbd.ShowNewFolderButton = true;

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                // The list box belongs to the form's thread, so items are added through Invoke.
                this.lbFiles.Invoke(new addListItemDelegate(addListItem), fbd.SelectedPath);
            }
        }

        /// <summary>
        /// Ignores paths already listed, so picking one twice adds it once.
        /// </summary>
        private void addListItem(string item)
        {
            if (!lbFiles.Items.Contains(item))
            {
                lbFiles.Items.Add(item);
            }
            // The count covers every listed entry, so a folder counts as one item regardless of
            // how many files it holds.
            fileCountLabel.Text = lbFiles.Items.Count.ToString() + " Dateien ausgewählt";
        }

        private void pbAddFile_Click(object sender, EventArgs e)
        {
            m_parentThread = Thread.CurrentThread;
            m_dlgThread = new Thread(new ThreadStart(showSelectFileDialog));
            m_dlgThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            m_dlgThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_dlgThread.SetApartmentState(ApartmentState.STA);
            m_dlgThread.Start();
        }

        private void showSelectFileDialog()
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Multiselect = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                CheckFileExists = true,
                CheckPathExists = true
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // GetLength(0) on the one-dimensional FileNames array is simply its element count.
                Console.WriteLine("selected files count " + ofd.FileNames.GetLength(0).ToString());
                foreach (string item in ofd.FileNames)
                {
                    // A pattern beginning with "*" is a wildcard list converted to a regex;
                    // anything else is used as a regex as is.
                    String imageTypeRegex = m_settings.m_imageTypes.StartsWith("*") ? selriToProgressBar.convertImageTypes2Regex(m_settings.m_imageTypes) : m_settings.m_imageTypes;
                    // The regex is rebuilt for every selected file from the current m_imageTypes;
                    // files that do not match are dropped without any message.
                    Regex regexp = new Regex(imageTypeRegex, RegexOptions.IgnoreCase);
                    // Match is unanchored, so the pattern can hit anywhere in the full path.
                    if (regexp.Match(item).Success)
                    {
                        // Invoke blocks this dialog thread until addListItem has run on the form
                        // thread, so the count logged after the loop already includes every added
                        // file.
                        lbFiles.Invoke(new addListItemDelegate(addListItem), item);
                    }
                }
                Console.WriteLine("added files count " + lbFiles.Items.Count.ToString());
            }
        }

        private void pbRemoveEntry_Click(object sender, EventArgs e)
        {
            if (lbFiles.SelectedIndex >= 0)
            {
                // Removes only the one selected entry; with nothing selected, only the label is
                // refreshed.
                lbFiles.Items.Remove(this.lbFiles.SelectedItem);
            }
            fileCountLabel.Text = lbFiles.Items.Count.ToString() + " Dateien ausgewählt";
        }

        /// <summary>
        /// Uploads on a worker thread so the form stays responsive while sizes are summed.
        /// </summary>
        private void pbStartUpload_Click(object sender, EventArgs e)
        {
            if (lbFiles.Items.Count > 0)
            {
                Thread t = new Thread(new ThreadStart(uploadPictures));
                // The worker copies the form's cultures so the progress dialog it opens shows the
                // same language.
                t.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                t.Start();
            }
        }

        /// <summary>
        /// Runs off the UI thread and reads lbFiles directly, relying on the disabled cross-thread
        /// check.
        /// </summary>
        private void uploadPictures()
        {
            Console.WriteLine("uploadPictures item count " + lbFiles.Items.Count.ToString());
            if (lbFiles.Items.Count > 0)
            {
                Int64 totalSize = 0;

                List<String> selectedCompleteFolderNamesWithPictures = new List<String>();
                List<Int64> sizeOfSelectedCompleteFolders = new List<Int64>();

                // Each entry is tested as a directory first, then as a file; e.g. a folder holding
                // files of 2 MB and 1 MB yields one entry of size 3 MB.
                for (int i = 0; i < lbFiles.Items.Count; i++)
                {
                    if (Directory.Exists(lbFiles.Items[i].ToString()))
                    {
                        Int64 folderSize = 0;
                        DirectoryInfo di = new DirectoryInfo(lbFiles.Items[i].ToString());
                        // Sums only the top-level files of a folder; subfolders are not counted.
                        foreach (FileInfo fi in di.GetFiles())
                        {
                            folderSize += fi.Length;
                        }
                        selectedCompleteFolderNamesWithPictures.Add(lbFiles.Items[i].ToString());
                        sizeOfSelectedCompleteFolders.Add(folderSize);
                        totalSize += folderSize;
                    }
                    else if (File.Exists(lbFiles.Items[i].ToString()))
                    {
                        FileInfo fileInfo = new FileInfo(lbFiles.Items[i].ToString());
                        // A single image or ZIP contributes its own length as one entry, next to
                        // folders in the same lists.
                        totalSize += fileInfo.Length;
                        selectedCompleteFolderNamesWithPictures.Add(lbFiles.Items[i].ToString());
                        sizeOfSelectedCompleteFolders.Add(fileInfo.Length);
                    }
                }
                // The name and size lists stay index-aligned: one size per entry, e.g. a 3 MB
                // folder and a 1 MB file give a total of 4 MB.
                if (selectedCompleteFolderNamesWithPictures.Count > 0)
                {
                    // Receives the total plus the two parallel lists in this order; the name list
                    // mixes folder paths and file paths, which the progress dialog must tell apart
                    // itself.
                    selriToProgressBar pb = new selriToProgressBar(m_settings,
                                                                      selriToProgressBar.eDo.UploadImage,
                                                                        totalSize,
                                                                          selectedCompleteFolderNamesWithPictures,
                                                                            sizeOfSelectedCompleteFolders);

                    // Shows progress only when exactly one partner exists or one has been chosen;
                    // otherwise nothing is shown and the form stays open.
                    if(m_settings.m_catalogPartner.Count == 1 || m_settings.m_selectedPartner != null)
                    {
                        // ShowDialog blocks this worker until the progress dialog closes; the
                        // upload form is closed afterwards.
                        pb.ShowDialog();
                        pb.Dispose();
                        Close();
                    }
                }

            }
        }

        private void UploadPictures_Load(object sender, EventArgs e)
        {
            // Resources must be loaded before SetControlTexts applies them to this form's
            // controls, replacing the texts set in InitializeComponent.
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            // The form title is a format string whose {0} is filled with the assembly version.
            this.Text = String.Format(
                        this.Text,
                        Assembly
                          .GetExecutingAssembly()
                            .GetName().Version.ToString());
        }

        private void pb_addZIP_Click(object sender, EventArgs e)
        {
            m_parentThread = Thread.CurrentThread;
            m_dlgThread = new Thread(new ThreadStart(showSelectZIPDialog));
            m_dlgThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            m_dlgThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_dlgThread.SetApartmentState(ApartmentState.STA);
            // Same threading pattern as the folder and file buttons, with its own dialog method.
            m_dlgThread.Start();
        }

        private void showSelectZIPDialog()
        {
            // The filter only limits what the dialog shows; the extension is checked again below.
            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = "ZIP Files|*.zip",
                Multiselect = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                CheckFileExists = true,
                CheckPathExists = true
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                Console.WriteLine("selected files count " + ofd.FileNames.GetLength(0).ToString());
                foreach (string item in ofd.FileNames)
                {
                    // Re-checks the extension, since the user can type a name past the *.zip
                    // filter.
                    if (item.ToLower().EndsWith(".zip"))
                    {
                        // ZIP archives bypass the image-type pattern and are listed exactly as
                        // chosen.
                        lbFiles.Invoke(new addListItemDelegate(addListItem), item);
                        Console.WriteLine("add ZIP file " + item);
                    }
                }
                Console.WriteLine("added files count " + lbFiles.Items.Count.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here and only the
            // base disposal runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires each button's Click and the form's Load; lbFiles,
        /// fileCountLabel and the add and remove buttons sit inside gbFiles, while pbStartUpload
        /// sits directly on the form.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UploadPictures));
            this.lbFiles = new ListBox();
            this.pbAddDirectory = new Button();
            this.pbAddFile = new Button();
            this.pbStartUpload = new Button();
            this.pbRemoveEntry = new Button();
            this.gbFiles = new GroupBox();
            this.fileCountLabel = new Label();
            this.pb_addZIP = new Button();
            this.gbFiles.SuspendLayout();
            this.SuspendLayout();
            //
            // lbFiles
            //
            this.lbFiles.FormattingEnabled = true;
            this.lbFiles.Location = new Point(6, 19);
            this.lbFiles.Name = "lbFiles";
            this.lbFiles.Size = new Size(508, 199);
            this.lbFiles.TabIndex = 0;
            //
            // pbAddDirectory
            //
            this.pbAddDirectory.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbAddDirectory.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
            this.pbAddDirectory.FlatStyle = FlatStyle.Flat;
            this.pbAddDirectory.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.pbAddDirectory.Location = new Point(6, 226);
            this.pbAddDirectory.Name = "pbAddDirectory";
            this.pbAddDirectory.Size = new Size(160, 23);
            this.pbAddDirectory.TabIndex = 1;
            this.pbAddDirectory.Text = "Verzeichnis hinzufügen...";
            this.pbAddDirectory.UseVisualStyleBackColor = true;
            this.pbAddDirectory.Click += new EventHandler(this.pbAddDirectory_Click);
            //
            // pbAddFile
            //
            this.pbAddFile.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbAddFile.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
            this.pbAddFile.FlatStyle = FlatStyle.Flat;
            this.pbAddFile.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.pbAddFile.Location = new Point(6, 255);
            this.pbAddFile.Name = "pbAddFile";
            this.pbAddFile.Size = new Size(160, 23);
            this.pbAddFile.TabIndex = 2;
            this.pbAddFile.Text = "Datei hinzufügen...";
            this.pbAddFile.UseVisualStyleBackColor = true;
            this.pbAddFile.Click += new EventHandler(this.pbAddFile_Click);
            //
            // pbStartUpload
            //
            this.pbStartUpload.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbStartUpload.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
            this.pbStartUpload.FlatStyle = FlatStyle.Flat;
            this.pbStartUpload.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.pbStartUpload.Location = new Point(395, 303);
            this.pbStartUpload.Name = "pbStartUpload";
            this.pbStartUpload.Size = new Size(137, 23);
            this.pbStartUpload.TabIndex = 3;
            this.pbStartUpload.Text = "Upload starten";
            this.pbStartUpload.UseVisualStyleBackColor = true;
            this.pbStartUpload.Click += new EventHandler(this.pbStartUpload_Click);
            //
            // pbRemoveEntry
            //
            this.pbRemoveEntry.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbRemoveEntry.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
            this.pbRemoveEntry.FlatStyle = FlatStyle.Flat;
            this.pbRemoveEntry.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.pbRemoveEntry.Location = new Point(377, 226);
            this.pbRemoveEntry.Name = "pbRemoveEntry";
            this.pbRemoveEntry.Size = new Size(137, 23);
            this.pbRemoveEntry.TabIndex = 4;
            this.pbRemoveEntry.Text = "Eintrag entfernen";
            this.pbRemoveEntry.UseVisualStyleBackColor = true;
            this.pbRemoveEntry.Click += new EventHandler(this.pbRemoveEntry_Click);
            //
            // gbFiles
            //
            this.gbFiles.Controls.Add(this.pb_addZIP);
            this.gbFiles.Controls.Add(this.fileCountLabel);
            this.gbFiles.Controls.Add(this.pbRemoveEntry);
            this.gbFiles.Controls.Add(this.lbFiles);
            this.gbFiles.Controls.Add(this.pbAddDirectory);
            this.gbFiles.Controls.Add(this.pbAddFile);
            this.gbFiles.Location = new Point(12, 12);
            this.gbFiles.Name = "gbFiles";
            this.gbFiles.Size = new Size(520, 285);
            this.gbFiles.TabIndex = 5;
            this.gbFiles.TabStop = false;
            this.gbFiles.Text = "Bilder auswählen";
            //
            // fileCountLabel
            //
            this.fileCountLabel.AutoSize = true;
            this.fileCountLabel.BackColor = Color.White;
            this.fileCountLabel.Location = new Point(206, 226);
            this.fileCountLabel.Name = "fileCountLabel";
            this.fileCountLabel.Size = new Size(0, 13);
            this.fileCountLabel.TabIndex = 5;
            //
            // pb_addZIP
            //
            this.pb_addZIP.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pb_addZIP.FlatAppearance.BorderColor = Color.FromArgb(224, 224, 224);
            this.pb_addZIP.FlatStyle = FlatStyle.Flat;
            this.pb_addZIP.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.pb_addZIP.Location = new Point(187, 255);
            this.pb_addZIP.Name = "pb_addZIP";
            this.pb_addZIP.Size = new Size(160, 23);
            this.pb_addZIP.TabIndex = 6;
            this.pb_addZIP.Text = "ZIP hinzufügen...";
            this.pb_addZIP.UseVisualStyleBackColor = true;
            this.pb_addZIP.Click += new EventHandler(this.pb_addZIP_Click);
            //
            // UploadPictures
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(544, 333);
            this.Controls.Add(this.pbStartUpload);
            this.Controls.Add(this.gbFiles);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "UploadPictures";
            this.Text = "selriTo Picture Upload";
            this.Load += new EventHandler(this.UploadPictures_Load);
            this.gbFiles.ResumeLayout(false);
            this.gbFiles.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
