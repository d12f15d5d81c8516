using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Data.OleDb;
using System.Threading;
using ADOX;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace seltaRen
{
    #region  Class selriToProgressBar 
    public partial class selriToProgressBar : Form
    {

        /// <summary>
        /// These delegate types exist only so setMinMaxValue, setValue and setLabelText can pass
        /// themselves to Control.Invoke when a worker thread calls them. Changing a setter's
        /// signature means changing its delegate as well.
        /// </summary>
        private delegate void setMinMaxValueDelegate(int min, int max);
        private delegate void setValueDelegate(int value);
        private delegate void setLabelTextDelegate(string text);
        /// <summary>
        /// Shared settings object handed in by the caller. This class reads the user name, crypt
        /// key, IV, magic value, upload URL, work folder and partner list from it. It writes back
        /// m_retry around uploads, m_selectedPartner after the partner choice and m_openJobExistent
        /// while loading jobs.
        /// </summary>
        private Settings m_settings = null;
        /// <summary>
        /// Menu dialog that loadJobs fills with job rows and filter entries. Only the constructor
        /// that takes a Menu sets it, so the LoadJobs task has to be created through that
        /// constructor.
        /// </summary>
        private Menu m_dlgMenu;
        /// <summary>
        /// Set to true by the Abort button. Within this class it is read back only through
        /// wasCanceled, and none of the worker methods here looks at it, so the caller decides what
        /// a cancel means.
        /// </summary>
        public bool m_exit = false;
        private Form m_parentForm;
        /// <summary>
        /// Source path whose use depends on the task. exportChangeLog opens it as the tab-separated
        /// change-log text, and getLogGzs sends the part before its first dot as the log prefix.
        /// </summary>
        private string m_logPath = "";
        private string m_changeLogPath = "";

        /// <summary>
        /// Where the downloaded log is written. The archive and XLS files get their names by
        /// replacing ".log" in this path with ".archive.zip" and ".xls".
        /// </summary>
        private string m_logDestPath = "";
        /// <summary>
        /// Target of the downloaded change log. createMdbFileFromChangeLogFile reads it back and
        /// names its database by replacing ".chglog" with ".mdb", and showChangeLogPathInfo opens
        /// the folder that contains it.
        /// </summary>
        private string m_changeLogDestPath = "";
        /// <summary>
        /// Files and folders chosen for upload. uploadPictures expands each folder to the files
        /// directly inside it.
        /// </summary>
        private List<string> m_pathList = null;
        private List<long> m_sizeList = null;
        /// <summary>
        /// Byte sizes of the four downloaded files. The constructor gives starting values, but
        /// getLogGzs overwrites each one from the matching *_SIZE element before that file's parts
        /// arrive. These sizes only set the progress range and the first buffer length in
        /// getLogFilePart.
        /// </summary>
        private long m_sizeLog = 0;
        private long m_sizeChangeLog = 0;

        private long m_sizeArchiveLog = 0;
        private long m_sizeXLSLog = 0;
        /// <summary>
        /// Divisor between a raw count and the progress bar's int range. It is 0 until
        /// setDivideValue first runs and at least 1 afterwards. Each range change recomputes it, so
        /// any value passed to setValue must be divided by the divisor that was current when the
        /// range was set.
        /// </summary>
        int m_divide = 0;
        /// <summary>
        /// Task selected by the constructor and read once, in doThis, when the form is shown.
        /// </summary>
        private eDo m_do = eDo.DownloadFiles;
        /// <summary>
        /// Shared by uploadZippedPictures and uploadBigZip. It is compared before each entry with
        /// the running nowSize estimate, not with the compressed size of the archive on disk.
        /// </summary>
        static long maxZipSize = 10485760;

        /// <summary>
        /// Index into m_settings.m_catalogPartner of the partner used for uploads. Every upload
        /// method reads that entry as a PartnerDefinition for the maximum image size, the
        /// compression level, the article change profile id and the server id. It stays 0 unless
        /// the partner dialog returns OK.
        /// </summary>
        private int m_catalogPartnerIndex = 0;
        /// <summary>
        /// Task codes for doThis. ShowChangeLog starts no worker, and each other value starts one
        /// thread that carries the UI thread's culture.
        /// </summary>
        public enum eDo
        {
            DownloadFiles = 0,
            ShowChangeLog = 1,
            LoadJobs = 2,
            UploadImage = 3,
            ExportChangeLog = 4
        }

        ///<summary>
        ///Creates a progress bar, which creates logfiles.
        ///</summary>
        public selriToProgressBar(Settings settings, string logPath, string changeLogPath, string logDestPath, string changeLogDestPath, long sizeLog, long sizeChgLog, long sizeArchiveLog, long sizeXLSLog)
        {
            // Download constructor. The fields are stored before InitializeComponent, and nothing
            // reads them until doThis starts downloadFileCreateDB. The size arguments are only
            // starting values that the server reply replaces.
            this.m_settings = settings;
            this.m_logDestPath = logDestPath;
            this.m_logPath = logPath;
            this.m_changeLogPath = changeLogPath;
            this.m_changeLogDestPath = changeLogDestPath;
            this.m_sizeChangeLog = sizeChgLog;
            this.m_sizeLog = sizeLog;
            this.m_sizeArchiveLog = sizeArchiveLog;
            this.m_sizeXLSLog = sizeXLSLog;
            m_do = eDo.DownloadFiles;
            InitializeComponent();
            this.Text = "seltaRen";

        }

        /// <summary>
        /// Only the task is set and no settings or paths are stored, so no worker method can run
        /// from an instance built this way.
        /// </summary>
        public selriToProgressBar()
        {
            InitializeComponent();
            m_do = eDo.ShowChangeLog;
        }

        public selriToProgressBar(Settings settings, Menu parent, eDo doThis)
        {
            // No paths or upload lists are stored here. Only tasks that need neither, such as
            // LoadJobs with its menu, get what they read from this instance.
            m_do = doThis;
            m_dlgMenu = parent;
            m_settings = settings;
            InitializeComponent();
        }

        ///<summary>
        ///Creates a progress bar for the given action
        ///</summary>
        ///<param name="settings">Settings of the main programm</param>
        ///<param name="parent">Parent Dialog</param>
        ///<param name="doThis">ActionID</param>
        ///<param name="logPath">Path of the logfile / changelogfile</param>
        public selriToProgressBar(Settings settings, Form parent, eDo doThis, string logPath)
        {
            // Export constructor. For ExportChangeLog, logPath is the change-log text file that
            // exportChangeLog reads line by line after the user picks the target workbook.
            m_do = doThis;
            m_parentForm = parent;
            m_settings = settings;
            m_logPath = logPath;
            InitializeComponent();
        }
        public selriToProgressBar(Settings settings, eDo doSmth, long totalUploadSize, List<string> pathList, List<long> sizeList)
        {
            // InitializeComponent runs first here because setMinMaxValue touches progressBar1,
            // which exists only after it.
            InitializeComponent();
            // The bar range first follows the total upload size. For 50000 bytes setDivideValue
            // gives 2 and the maximum becomes 25000. uploadPictures sets its own range by file
            // count once the worker starts.
            setDivideValue(totalUploadSize);
            this.setMinMaxValue(0, (int)(totalUploadSize / m_divide));
            m_pathList = pathList;
            m_sizeList = sizeList;
            m_do = doSmth;
            m_settings = settings;

            // With more than one partner, the choice dialog runs on its own thread and Join blocks
            // the constructor until it closes. If the user cancels, m_catalogPartnerIndex stays 0,
            // so the first partner is used.
            if (m_settings.m_catalogPartner.Count > 1)
            {
                Thread chosePartnerThread = new Thread(new ThreadStart(chosePartner));
                // The helper thread takes the UI thread's culture, so the partner dialog and its
                // error text use the same language as the rest of the program.
                chosePartnerThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                chosePartnerThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                chosePartnerThread.Start();
                chosePartnerThread.Join();
            }

        }

        private void chosePartner()
        {
            try
            {
                // Shows the partner choice modally on this helper thread. On OK, the index used by
                // the upload methods and m_settings.m_selectedPartner are set to the same entry.
                // Any other result leaves both unchanged.
                ChosePartner chosePartner = new ChosePartner(m_settings);
                DialogResult res = chosePartner.ShowDialog();
                if (res == DialogResult.OK)
                {
                    m_catalogPartnerIndex = chosePartner.m_selectedPartner;
                    m_settings.m_selectedPartner = (PartnerDefinition)m_settings.m_catalogPartner[m_catalogPartnerIndex];
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception while building or showing the dialog is reported with the localized
                // httpError text, filled with the exception message.
                MessageBox.Show(Globals.RessourceHandler.GetError("httpError", new object[] { ex.Message }), Globals.RessourceHandler.GetString("lError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The error path aborts the helper thread itself. Join above then returns, and
                // construction goes on.
                Thread.CurrentThread.Abort();
            }
        }

        /// <summary>
        /// Runs on Shown, so the form is visible before the worker thread starts. Every worker
        /// copies the UI thread's culture so resource strings and number formats match.
        /// </summary>
        private void doThis(object sender, System.EventArgs e)
        {
            switch (m_do)
            {
                // The download worker sets no label here. getLogGzs sets one as each size element
                // of the reply arrives.
                case eDo.DownloadFiles:
                    Thread down = new Thread(new ThreadStart(downloadFileCreateDB));
                    down.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    down.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    down.Start();
                    break;                
                // Show-change-log only starts the marquee and sets the label. No worker is started
                // here.
                case eDo.ShowChangeLog:
                    this.progressBar1.Style = ProgressBarStyle.Marquee;
                    this.setLabelText(Globals.RessourceHandler.GetMessage("loadingLog"));
                    break;
                case eDo.LoadJobs:
                    Thread load = new Thread(new ThreadStart(loadJobs));
                    load.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    load.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    load.Start();
                    // doThis runs on the UI thread, so this label call is applied directly, while
                    // the worker may already be reporting progress.
                    this.setLabelText(Globals.RessourceHandler.GetMessage("loadingJobs"));
                    break;
                // Upload sets no label here. uploadPictures sets "gatheringUploadFileInfos" as its
                // first step.
                case eDo.UploadImage:
                    Thread up = new Thread(new ThreadStart(uploadPictures));
                    up.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    up.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    up.Start();
                    break;
                case eDo.ExportChangeLog:
                    Thread export = new Thread(new ThreadStart(exportChangeLog));
                    export.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    export.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    // the export shows its save dialog, which needs a single-threaded apartment
                    export.SetApartmentState(ApartmentState.STA);
                    export.Start();
                    this.setLabelText(Globals.RessourceHandler.GetMessage("exportingChangeLog"));
                    break;

            }
        }

        /// <summary>
        /// Turns a list such as "*.jpg, *.png" into "^.+\.(jpg|png)$". Asterisks, spaces and dots
        /// are removed from each token. The result is used case-insensitively by the caller.
        /// </summary>
        public static string convertImageTypes2Regex(string imgTypes)
        {
            // Example: "*.jpg, *.PNG" loses its asterisks and splits into ".jpg" and " .PNG". Each
            // token is trimmed and stripped of dots, giving ^.+\.(jpg|PNG)$. Other regex
            // characters in a token are not escaped, and a trailing comma leaves an empty
            // alternative, which also matches names that end in a dot.
            string rs = "^.+\\.(";
            imgTypes = imgTypes.Replace("*", string.Empty);
            string[] token = imgTypes.Split(',');
            for (int i = 0; i < token.Length; i++)
            {
                if (i > 0)
                    rs += "|";
                rs += token[i].TrimStart(' ').TrimEnd(' ').Replace(".", String.Empty);
            }
            return rs + ")$";

        }

        private List<string> getAllFilesOfDirectory(string path, List<string> fileList)
        {
            // Walks the folder tree depth first: the files of every subfolder are collected before
            // the files of this folder. A path that does not exist returns the list unchanged, or
            // an empty list when fileList is null.
            List<string> li = fileList == null ? new List<string>() : fileList;

            if (Directory.Exists(path))
            {
                string[] dirs = Directory.GetDirectories(path);
                if (dirs.Length > 0)
                {
                    for (int i = 0; i < dirs.Length; ++i)
                    {
                        // The recursion receives the same fileList object. When it is non-null,
                        // files are added to li and then added again through AddRange, so they
                        // appear twice.
                        li.AddRange(getAllFilesOfDirectory(dirs[i], fileList));
                    }
                }

                // With an image type setting, only matching files are taken. With an empty
                // setting, every file in the folder is taken.
                if (m_settings.m_imageTypes.Length > 0)
                {
                    string[] files = Directory.GetFiles(path);

                    foreach (var file in files)
                    {

                        // A type list that starts with '*' is treated as a wildcard list and
                        // converted. Anything else is used directly as a regular expression.
                        string typesRegex = m_settings.m_imageTypes.StartsWith("*") ? convertImageTypes2Regex(m_settings.m_imageTypes) : m_settings.m_imageTypes;
                        // The pattern depends only on m_settings.m_imageTypes, so every file in
                        // the folder is tested against the same pattern, and it is matched against
                        // the full path.
                        Regex r = new Regex(typesRegex, RegexOptions.IgnoreCase);
                        if (r.Match(file).Success)
                        {
                            li.Add(file);
                        }
                    }
                }
                else
                {
                    string[] dirFiles = Directory.GetFiles(path);
                    for (int i = 0; i < dirFiles.Length; ++i)
                    {
                        li.Add(dirFiles[i]);
                    }
                }
            }

            return li;
        }

        private void exportChangeLog()
        {
            // The save dialog runs on this worker thread, which doThis started as STA. Cancelling
            // returns before the try block, so the Close in its finally is not reached on that
            // path.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel-Datein (*.xls)|*.xls";
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;
            string path = saveFileDialog.FileName;

            FileStream input = null;
            StreamReader logReader = null;
            OleDbConnection myOleDbConnection = null;
            // The dialog is disposed once its file name is read. The streams and the connection
            // below are cleaned up in the finally.
            saveFileDialog.Dispose();
            try
            {
                //Progressbar settings
                setDivideValue(m_settings.m_changeRowCount);
                // The bar maximum is the raw row count, not divided by m_divide, and setValue
                // clamps any larger value to it.
                this.setMinMaxValue(0, (int)m_settings.m_changeRowCount);


                //File settings
                if (File.Exists(path))
                {
                    // An existing workbook is removed so the export starts from a new file that
                    // holds only the tables created below.
                    File.Delete(path);
                }

                //Tablenames für neue Artikel, geänderte Artikel und gelöschte Artikel in der Excel-Datei
                int new_count = 1;
                int update_count = 1;
                int delete_count = 1;

                string tablenameNew = "new" + new_count.ToString();
                string tablenameUpdate = "update" + update_count.ToString();
                string tablenameDelete = "delete" + delete_count.ToString();

                // HDR=Yes makes the first row of each sheet hold the column names from CREATE
                // TABLE. Excel 8.0 is the .xls format, whose sheets hold at most 65536 rows, and
                // the 65000-row split below stays under that.
                myOleDbConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=Yes'");
                myOleDbConnection.Open();

                // Each sheet has 17 columns: date, mode, an article id, a description, nine
                // columns named 1 to 9 and four price columns. A log line of 18 fields fills them,
                // because one of fields 3 and 4 is dropped depending on the user role.
                OleDbCommand myOleDbCommand = new OleDbCommand("CREATE TABLE " + tablenameNew + " (Datum string, Modus string, AID string, Beschreibung string, 1 string, 2 string, 3 string, 4 string, 5 string, 6 string, 7 string, 8 string, 9 string, PNeu number, PAlt number, PDiff number, PProzent number)", myOleDbConnection);
                myOleDbCommand.ExecuteNonQuery();
                myOleDbCommand = new OleDbCommand("CREATE TABLE " + tablenameUpdate + " (Datum string, Modus string, AID string, Beschreibung string, 1 string, 2 string, 3 string, 4 string, 5 string, 6 string, 7 string, 8 string, 9 string, PNeu number, PAlt number, PDiff number, PProzent number)", myOleDbConnection);
                myOleDbCommand.ExecuteNonQuery();
                myOleDbCommand = new OleDbCommand("CREATE TABLE " + tablenameDelete + " (Datum string, Modus string, AID string, Beschreibung string, 1 string, 2 string, 3 string, 4 string, 5 string, 6 string, 7 string, 8 string, 9 string, PNeu number, PAlt number, PDiff number, PProzent number)", myOleDbConnection);
                myOleDbCommand.ExecuteNonQuery();

                // The change-log text is opened read-only. zeile counts every line read and also
                // serves as the progress value.
                input = File.Open(m_logPath, FileMode.Open, FileAccess.Read);
                logReader = new StreamReader(input);
                int new_row_Count = 0;
                int update_row_Count = 0;
                int delete_row_Count = 0;
                int zeile = 0;
                while (!logReader.EndOfStream)
                {
                    //Progressbar Stand setzen
                    setValue(zeile);
                    string s = logReader.ReadLine();
                    zeile++;
                    // The first line of the log is a header and is skipped. zeile still counts it,
                    // so error messages use 1-based file line numbers.
                    if (zeile == 1)
                        continue;
                    else
                    {
                        // Each mode gets its own sheet of up to 65000 rows. When a sheet is full,
                        // a new table new2, update2 and so on is created before the next insert.
                        // The check runs before every line, whatever its mode.
                        if (new_row_Count % 65000 == 0 && new_row_Count != 0)
                        {
                            new_count++;
                            tablenameNew = "new" + new_count.ToString();
                            myOleDbCommand = new OleDbCommand("CREATE TABLE " + tablenameNew + " (Datum string, Modus string, AID string, Beschreibung string, 1 string, 2 string, 3 string, 4 string, 5 string, 6 string, 7 string, 8 string, 9 string, PNeu number, PAlt number, PDiff number, PProzent number)", myOleDbConnection);
                            myOleDbCommand.ExecuteNonQuery();
                        }
                        if (update_row_Count % 65000 == 0 && update_row_Count != 0)
                        {
                            update_count++;
                            tablenameUpdate = "update" + update_count.ToString();
                            myOleDbCommand = new OleDbCommand("CREATE TABLE " + tablenameUpdate + " (Datum string, Modus string, AID string, Beschreibung string, 1 string, 2 string, 3 string, 4 string, 5 string, 6 string, 7 string, 8 string, 9 string, PNeu number, PAlt number, PDiff number, PProzent number)", myOleDbConnection);
                            myOleDbCommand.ExecuteNonQuery();
                        }
                        if (delete_row_Count % 65000 == 0 && delete_row_Count != 0)
                        {
                            delete_count++;
                            tablenameDelete = "delete" + delete_count.ToString();
                            myOleDbCommand = new OleDbCommand("CREATE TABLE " + tablenameDelete + " (Datum string, Modus string, AID string, Beschreibung string, 1 string, 2 string, 3 string, 4 string, 5 string, 6 string, 7 string, 8 string, 9 string, PNeu number, PAlt number, PDiff number, PProzent number)", myOleDbConnection);
                            myOleDbCommand.ExecuteNonQuery();
                        }
                        // Fields are split on tabs only. A line without a tab has no token[1], and
                        // the resulting exception ends the export through the catch below, just as
                        // an unknown mode does.
                        string[] token = s.Split(("\t").ToCharArray());
                        string query = "";
                        // Field 2 of each tab-separated line must be new, update or delete. Any
                        // other value stops the whole export through the exception below, and the
                        // rows written so far stay in the file.
                        if (token[1] == "new")
                        {
                            query = "INSERT INTO " + tablenameNew + " (Datum, Modus, AID, Beschreibung, 1, 2, 3, 4, 5, 6, 7, 8, 9, PNeu, PAlt, PDiff, PProzent) VALUES(";
                            new_row_Count++;
                        }
                        else if (token[1] == "update")
                        {
                            query = "INSERT INTO " + tablenameUpdate + " (Datum, Modus, AID, Beschreibung, 1, 2, 3, 4, 5, 6, 7, 8, 9, PNeu, PAlt, PDiff, PProzent) VALUES(";
                            update_row_Count++;
                        }
                        else if (token[1] == "delete")
                        {
                            query = "INSERT INTO " + tablenameDelete + " (Datum, Modus, AID, Beschreibung, 1, 2, 3, 4, 5, 6, 7, 8, 9, PNeu, PAlt, PDiff, PProzent) VALUES(";
                            delete_row_Count++;
                        }
                        else
                        {
                            throw new ApplicationException("unknown 'mode' in line " + zeile.ToString() + ".");
                        }

                        // counter gives the 1-based field position that the switch below maps to
                        // columns.
                        int counter = 0;

                        OleDbCommand schreibbefehl;
                        string supplier = "";
                        foreach (string currentToken in token)
                        {
                            counter++;
                            // Single quotes are doubled because values are concatenated straight
                            // into the SQL text.
                            string temp = currentToken.Replace("'", "''");
                            // The separator comes from the worker's culture, which doThis copied
                            // from the UI thread. Under a culture whose separator is a comma,
                            // "12.50" becomes "12,50".
                            string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                            switch (counter)
                            {
                                // The third field is written only for sellers, but it is always
                                // kept as supplier. For buyers, an empty fourth field falls back
                                // to it. So the column positions shift with the role.
                                case 3:
                                    if (m_settings.m_userRole == "seller")
                                    {
                                        query += "'" + temp + "', ";
                                    }
                                    supplier = temp;
                                    break;
                                // A role other than seller or buyer writes neither field 3 nor
                                // field 4, so an 18-field line then supplies only 16 values for
                                // the 17 columns.
                                case 4:
                                    if (m_settings.m_userRole == "buyer")
                                    {
                                        if (temp != "")
                                        {
                                            query += "'" + temp + "', ";
                                        }
                                        else
                                        {
                                            query += "'" + supplier + "', ";
                                        }
                                    }
                                    break;
                                // Fields 15 to 18 are the prices. The invariant '.' is swapped for
                                // the current culture's currency decimal separator so the Excel
                                // number columns parse correctly.
                                case 15:
                                    query += "'" + temp.Replace(".", decimalSeparator) + "', ";
                                    break;
                                case 16:
                                    query += "'" + temp.Replace(".", decimalSeparator) + "', ";
                                    break;
                                case 17:
                                    query += "'" + temp.Replace(".", decimalSeparator) + "', ";
                                    break;
                                case 18:
                                    query += "'" + temp.Replace(".", decimalSeparator) + "', ";
                                    break;
                                // Fields 1, 2 and 5 to 14 go in unchanged, giving the date, the
                                // mode, the description and the nine numbered columns.
                                default:
                                    query += "'" + temp + "', ";
                                    break;
                            }
                        }
                        // Removes the trailing ", " left after the last value.
                        query = query.Substring(0, query.Length - 2) + ")";
                        schreibbefehl = new OleDbCommand(query, myOleDbConnection);
                        // Each line is sent as its own INSERT on the single open connection, so a
                        // log of 50000 lines means 50000 separate commands through the provider.
                        schreibbefehl.ExecuteNonQuery();
                    }


                }

            }
            catch (Exception e)
            {
                // Any failure, including the unknown-mode exception, is only shown as its message.
                // The finally then releases everything and closes the form.
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            finally
            {
                if (logReader != null)
                    logReader.Close();
                if (input != null)
                    input.Close();
                if (myOleDbConnection != null)
                    myOleDbConnection.Close();
                // Closes the form on every path, whether the export succeeded, failed or wrote
                // nothing.
                Close();
            }
        }


        /// <summary>
        /// Uploads one file as a single encrypted request. Zip files are handed to uploadBigZip,
        /// files with an image extension are loaded, resized if too large and re-encoded in memory,
        /// and anything else is sent byte for byte. The extension checks are case-sensitive, so
        /// "PHOTO.JPG" takes the byte-for-byte branch and is sent unresized.
        /// </summary>
        private void uploadPicture(string path)
        {
            PartnerDefinition ptD = ((PartnerDefinition)m_settings.m_catalogPartner[m_catalogPartnerIndex]);
            byte[] fileByteArray = null;
            string uploadPath = path;
            if (path.EndsWith(".zip"))
            {
                uploadBigZip(path);
                return;
            }
            else if (path.EndsWith(".jpg") || path.EndsWith(".eps") || path.EndsWith(".png") || path.EndsWith(".gif") || path.EndsWith(".jpeg") || path.EndsWith(".bmp") || path.EndsWith(".tif"))
            {
                //Bug 8 + 9
                ImageFormat fmt = ImageResize.getFormatOfImage(path);
                ImageFormat saveFmt = fmt;

                // Any format other than JPEG or PNG is saved as PNG. Only a ".tif" extension is
                // renamed, so a bmp or gif keeps its name while holding PNG data.
                if (!fmt.Equals(ImageFormat.Jpeg) && !fmt.Equals(ImageFormat.Png))
                {
                    saveFmt = ImageFormat.Png;
                    uploadPath = uploadPath.Replace(".tif", ".png");
                }

                // Any failure while loading, resizing or encoding ends the method silently:
                // nothing is uploaded and the caller gets no exception.
                try
                {
                    Image img = Image.FromFile(path);
                    Image newImage = img;
                    // Only images with a side larger than m_maxImgSize are shrunk. The longer side
                    // is constrained so the aspect ratio is kept.
                    if (img.Height > ptD.m_maxImgSize || img.Width > ptD.m_maxImgSize)
                    {
                        newImage = ImageResize.ConstrainProportions(img, ptD.m_maxImgSize,
                            (img.Height > img.Width) ? ImageResize.Dimensions.Height : ImageResize.Dimensions.Width, ptD.m_imgCompressionLevel);
                    }
                    // The image is encoded in the chosen format into memory and copied out as the
                    // bytes to encrypt.
                    MemoryStream imgStream = new MemoryStream();
                    newImage.Save(imgStream, saveFmt);
                    imgStream.Seek(0, SeekOrigin.Begin);
                    fileByteArray = new byte[imgStream.Length];
                    int result = imgStream.Read(fileByteArray, 0, (int)imgStream.Length);
                    imgStream.Close();
                    img.Dispose();
                }
                catch (Exception)
                {
                    return;
                }
            }
            else
            {
                // Non-image files are read whole into a buffer of the file's length, in 4096-byte
                // steps. A 10000-byte file takes two full reads and a final read of 1808 bytes.
                FileStream fs = new FileStream(path, FileMode.Open);
                BinaryReader br = new BinaryReader(fs);
                fileByteArray = new byte[fs.Length];

                int byte_size = 4096;
                int counter = 0;
                while (fs.Position < fs.Length)
                {
                    if (fs.Position + byte_size > fs.Length)
                    {
                        br.Read(fileByteArray, counter, (int)(fs.Length - fs.Position));
                        counter += (int)(fs.Length - fs.Position);
                    }
                    else
                    {
                        br.Read(fileByteArray, counter, byte_size);
                        counter += byte_size;
                    }
                }
                fs.Position = 0;
                fs.Close();
            }

            //file names
            int lastFileSeperator = path.LastIndexOf('\\');
            if (lastFileSeperator < 0) lastFileSeperator = 0;
            //File Encrytption
            byte[] encryptedFiles = Globals.encryptData(fileByteArray, 0, fileByteArray.Length, m_settings.m_cryptKey, m_settings.m_cryptIV);
            //Parameters
            Hashtable parameters = new Hashtable();
            parameters["user"] = m_settings.m_userName;
            parameters["magic"] = m_settings.m_cryptMagic;
            // cryptlen is the length before encryption, so the server can strip any padding the
            // cipher adds.
            parameters["cryptlen"] = Convert.ToString(fileByteArray.Length);
            parameters["mode"] = "uploadimage";
            parameters["artchngprofileid"] = ptD.m_articleChangeProfile;
            // The name sent is taken from uploadPath, so a .tif arrives named .png, which matches
            // the PNG data.
            parameters["filename"] = uploadPath.Substring(lastFileSeperator + 1);
            // Retry is turned on only around this single-image request. The zip upload below
            // explicitly turns it off.
            m_settings.m_retry = true;
            HttpReply ans = Globals.sendHttpRequest(m_settings, m_settings.m_uploadURL, parameters, encryptedFiles);
            m_settings.m_retry = false;
            if (!ans.success)
                throw new Exception(ans.errMsg);

        }

        /// <summary>
        /// Packs the prepared files into one or more zip archives in the temp folder under the work
        /// folder, then uploads them through uploadZipFiles. The bar first counts files added and
        /// then archives uploaded.
        /// </summary>
        private void uploadZippedPictures(List<string> files)
        {
            System.Console.WriteLine("call uploadZippedPictures list size " + files.Count.ToString());
            setLabelText(Globals.RessourceHandler.GetMessage("compressingFilesAndCreatingPack"));
            // For 40000 files setDivideValue gives 2 and the maximum becomes 20000. setValue gets
            // the undivided progress, so values past 20000 are clamped to the maximum.
            setDivideValue(files.Count);
            setMinMaxValue(0, files.Count / m_divide);
            int zipCount = 1;
            long nowSize = 0;
            List<string> zips = new List<string>();
            int progress = 0;
            PartnerDefinition ptD = ((PartnerDefinition)m_settings.m_catalogPartner[m_catalogPartnerIndex]);
            // The temp folder is created on demand. Every archive of a run is written into it, and
            // the resized-image file goes into the work folder itself.
            if (!Directory.Exists(Path.Combine(m_settings.m_workFolder, "temp"))) Directory.CreateDirectory(Path.Combine(m_settings.m_workFolder, "temp"));
            // Archive names use the article change profile id, so a later run for the same profile
            // deletes and replaces the earlier archive.
            string zipFile = Path.Combine(Path.Combine(m_settings.m_workFolder, "temp"), ptD.m_articleChangeProfile.ToString() + ".zip");

            if (File.Exists(zipFile))
                File.Delete(zipFile);

            System.Console.WriteLine("create ZIP " + zipFile);
            System.IO.Compression.ZipArchive zipArchive = System.IO.Compression.ZipFile.Open(zipFile, ZipArchiveMode.Create);

            foreach (string img in files)
            {
                // The entry name is the bare file name, so files with the same name from different
                // folders become separate entries with that same name in one archive.
                string img_name = new System.IO.FileInfo(img).Name;
                // The zip is rolled over before adding the next file once it exceeds maxZipSize
                // (10 MiB). A part can therefore go over the limit by one file.
                if (nowSize > maxZipSize)
                {
                    try
                    {
                        System.Console.WriteLine("close ZIP " + zipFile);
                        zipArchive.Dispose();
                        zips.Add(zipFile);
                        // The first archive is "<profile>.zip" and later ones
                        // "<profile>.part1.zip", "<profile>.part2.zip" and so on. Each is deleted
                        // first because ZipArchiveMode.Create does not overwrite.
                        zipFile = Path.Combine(Path.Combine(m_settings.m_workFolder, "temp"), ptD.m_articleChangeProfile.ToString() + ".part" + zipCount.ToString() + ".zip");
                        if (File.Exists(zipFile))
                            File.Delete(zipFile);

                        System.Console.WriteLine("create ZIP " + zipFile);
                        zipArchive = System.IO.Compression.ZipFile.Open(zipFile, ZipArchiveMode.Create);
                        zipCount++;
                        nowSize = 0;
                    }
                    catch (Exception)
                    {
                        // uploadPictures shows the error; the pictures left are not uploaded
                        throw;
                    }
                }

                // The length is taken from the original file, and the size estimate below uses it.
                FileInfo tempInfo = new FileInfo(img);
                // This extension check is case-sensitive, so a file with an upper-case extension
                // skips the resize and is zipped as it is.
                if (img.EndsWith(".jpg") || img.EndsWith(".eps") || img.EndsWith(".png") || img.EndsWith(".gif") || img.EndsWith(".jpeg") || img.EndsWith(".bmp") || img.EndsWith(".tif"))
                {
                    try
                    {
                        System.Console.WriteLine("compress image " + img);
                        //Bug 8 + 9
                        ImageFormat fmt = ImageResize.getFormatOfImage(img);
                        ImageFormat saveFmt = fmt;

                        if (!fmt.Equals(ImageFormat.Jpeg) && !fmt.Equals(ImageFormat.Png))
                        {
                            saveFmt = ImageFormat.Png;
                            // Only the entry name is changed; the source file on disk keeps its
                            // own name.
                            img_name = img_name.Replace(".tif", ".png");
                        }

                        Image img_uploadimage = Image.FromFile(img);
                        Image newImage = img_uploadimage;
                        // Every resized image goes through the same temporary file, which is
                        // re-created for each image before being copied into the zip.
                        string path = m_settings.m_workFolder + "/tmppic.dat";
                        if (img_uploadimage.Height > ptD.m_maxImgSize || img_uploadimage.Width > ptD.m_maxImgSize)
                        {
                            newImage = ImageResize.ConstrainProportions(img_uploadimage, ptD.m_maxImgSize,
                                (img_uploadimage.Height > img_uploadimage.Width) ? ImageResize.Dimensions.Height : ImageResize.Dimensions.Width, ptD.m_imgCompressionLevel);
                        }
                        // The temp file is recreated for each image, written, and closed before
                        // CreateEntryFromFile reads it. Both images are disposed before that, so
                        // the source file is released.
                        if (File.Exists(path)) File.Delete(path);
                        FileStream fs = new FileStream(path, FileMode.CreateNew);
                        newImage.Save(fs, saveFmt);
                        img_uploadimage.Dispose();
                        newImage.Dispose();
                        fs.Close();
                        System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zipArchive, path, img_name, CompressionLevel.Fastest);
                        // The size counts the original file length, not the resized data, so the
                        // split point is an estimate.
                        nowSize += tempInfo.Length;
                    }
                    catch (Exception ex)
                    {
                        // A failed image is reported and left out. Progress still advances, so the
                        // bar reaches its end either way.
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    // Non-image files are zipped straight from their own path at the fastest
                    // compression level.
                    System.Console.WriteLine("add image " + img);
                    nowSize += tempInfo.Length;
                    System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zipArchive, tempInfo.FullName, tempInfo.Name, System.IO.Compression.CompressionLevel.Fastest);
                }
                progress++;
                setValue(progress);
            }

            System.Console.WriteLine("close ZIP " + zipFile);
            // The last archive is closed and queued whatever it holds. An empty file list still
            // produces one empty archive, and that archive gets uploaded.
            zipArchive.Dispose();
            zips.Add(zipFile);
            setLabelText(Globals.RessourceHandler.GetMessage("uploadingFiles"));

            setDivideValue(zips.Count);
            // The bar now counts zip archives.
            setMinMaxValue(0, zips.Count / m_divide);
            progress = 0;
            setValue(progress);

            // The archives stay in the temp folder after upload; this method removes none of them.
            uploadZipFiles(zips, true);
        }

        /// <summary>
        /// Uploads each archive in list order as one encrypted request with mode uploadzippedimages
        /// and the partner's server id. The first failed request throws, and the remaining archives
        /// are not sent. setProgress lets uploadBigZip upload single parts without moving the bar.
        /// </summary>
        private void uploadZipFiles(List<string> zipFiles, bool setProgress)
        {
            int progress = 0;
            PartnerDefinition ptD = ((PartnerDefinition)m_settings.m_catalogPartner[m_catalogPartnerIndex]);

            foreach (string file in zipFiles)
            {
                FileInfo fi = new FileInfo(file);
                // A zip is read fully into memory and encrypted as a whole, so each upload holds
                // the whole archive in memory. The 10 MiB split keeps this bounded.
                FileStream fs = new FileStream(file, FileMode.Open);
                BinaryReader br = new BinaryReader(fs);
                // The buffer is the archive's full length, read in 4096-byte steps as in
                // uploadPicture.
                byte[] fileByteArray = new byte[fs.Length];

                int byte_size = 4096;
                int counter = 0;
                while (fs.Position < fs.Length)
                {
                    if (fs.Position + byte_size > fs.Length)
                    {
                        br.Read(fileByteArray, counter, (int)(fs.Length - fs.Position));
                        counter += (int)(fs.Length - fs.Position);
                    }
                    else
                    {
                        br.Read(fileByteArray, counter, byte_size);
                        counter += byte_size;
                    }
                }

                // The file is closed before the upload, so the caller can delete it as soon as
                // this method returns.
                br.Close();
                fs.Close();

                //File Encrytption
                byte[] encryptedFiles = Globals.encryptData(fileByteArray, 0, fileByteArray.Length, m_settings.m_cryptKey, m_settings.m_cryptIV);
                //Parameters
                Hashtable parameters = new Hashtable();
                parameters["user"] = m_settings.m_userName;
                parameters["magic"] = m_settings.m_cryptMagic;
                // cryptlen is the length of the archive before encryption.
                parameters["cryptlen"] = Convert.ToString(fileByteArray.Length);
                parameters["mode"] = "uploadzippedimages";
                parameters["artchngprofileid"] = ptD.m_articleChangeProfile;
                parameters["serverid"] = ptD.m_serverId;
                // Only the archive's file name is sent, such as "<profile>.part1.zip", not its
                // temp path.
                parameters["filename"] = fi.Name;
                // Retry is off for zip uploads, so a failed request throws and stops the remaining
                // archives.
                m_settings.m_retry = false;
                HttpReply ans = Globals.sendHttpRequest(m_settings, m_settings.m_uploadURL, parameters, encryptedFiles);
                if (!ans.success)
                    throw new Exception(ans.errMsg);

                if (setProgress)
                {
                    progress++;
                    setValue(progress);
                }
            }
        }

        /// <summary>
        /// Repacks an uploaded zip entry by entry. Each entry is extracted to temp, resized if
        /// needed, and added to a new archive. Every 10 MiB part is uploaded and deleted at once,
        /// so disk use stays near one part.
        /// </summary>
        private void uploadBigZip(string upZipFile)
        {
            PartnerDefinition ptD = ((PartnerDefinition)m_settings.m_catalogPartner[m_catalogPartnerIndex]);

            // The input archive stays open for reading until the end. Each entry is extracted on
            // its own, so the archive is never unpacked as a whole.
            System.IO.Compression.ZipArchive inputZip = System.IO.Compression.ZipFile.OpenRead(upZipFile);
            int progress = 0;
            // Directory entries are counted here but skipped below without advancing progress, so
            // an archive that holds folders leaves the bar short of full.
            int entryCount = inputZip.Entries.Count;
            long nowSize = 0;
            int zipCount = 0;
            List<string> zips = new List<string>();
            List<string> files = new List<string>();
            setLabelText(Globals.RessourceHandler.GetMessage("compressingFilesAndCreatingPack"));

            setDivideValue(entryCount);
            this.setMinMaxValue(0, entryCount);

            if (!Directory.Exists(Path.Combine(m_settings.m_workFolder, "temp"))) Directory.CreateDirectory(Path.Combine(m_settings.m_workFolder, "temp"));
            string zipFile = Path.Combine(Path.Combine(m_settings.m_workFolder, "temp"), ptD.m_articleChangeProfile.ToString() + ".zip");

            if (File.Exists(zipFile))
                File.Delete(zipFile);

            System.Console.WriteLine("create ZIP " + zipFile);
            System.IO.Compression.ZipArchive zipArchive = System.IO.Compression.ZipFile.Open(zipFile, ZipArchiveMode.Create);
            foreach (System.IO.Compression.ZipArchiveEntry entry in inputZip.Entries)
            {
                System.Console.WriteLine("uploadBigZip entry " + progress.ToString() + " : " + entry.FullName);
                // Only the entry's name, without its folders, is used. Entries of the same name in
                // different folders therefore extract to the same temp path, each one overwriting
                // the last before it is packed.
                string filename = entry.Name;
                // Entries with an empty name are directory entries and are skipped.
                if (filename.Trim().Length == 0)
                    continue;
                string uploadPath = Path.Combine(Path.Combine(m_settings.m_workFolder, "temp"), filename);

                System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, uploadPath, true);
                System.Console.WriteLine("uploadBigZip extract entry " + uploadPath);

                // The size check runs after extraction and before packing, so the entry just
                // extracted goes into the new part.
                if (nowSize > maxZipSize)
                {
                    try
                    {
                        System.Console.WriteLine("close ZIP " + zipFile);
                        zipArchive.Dispose();
                        // zips is cleared so that uploadZipFiles sends only the part that was just
                        // closed. Progress is off, so the bar keeps counting input entries.
                        zips.Clear();
                        zips.Add(zipFile);
                        this.setLabelText(Globals.RessourceHandler.GetMessage("uploadingFiles"));
                        this.uploadZipFiles(zips, false);
                        this.setLabelText(Globals.RessourceHandler.GetMessage("compressingFilesAndCreatingPack"));
                        // The uploaded part is deleted at once, so at most one finished part is on
                        // disk.
                        File.Delete(zipFile);

                        // zipCount starts at 0 here, so the first rolled part is ".part0.zip",
                        // unlike uploadZippedPictures.
                        zipFile = Path.Combine(Path.Combine(m_settings.m_workFolder, "temp"), ptD.m_articleChangeProfile.ToString() + ".part" + zipCount.ToString() + ".zip");
                        if (File.Exists(zipFile))
                            File.Delete(zipFile);

                        System.Console.WriteLine("create ZIP " + zipFile);
                        zipArchive = System.IO.Compression.ZipFile.Open(zipFile, ZipArchiveMode.Create);
                        zipCount++;
                        nowSize = 0;
                    }
                    catch (Exception)
                    {
                        // A failed upload or roll queues the extracted file for deletion and ends
                        // the upload; uploadPictures shows the error, as for a failed last part.
                        files.Add(uploadPath);
                        throw;
                    }
                }
                // Unlike the other two methods, this check compares the extension in lower case,
                // so "PHOTO.JPG" is treated as an image here.
                string lowerName = filename.ToLower();
                if (lowerName.EndsWith(".jpg") || lowerName.EndsWith(".eps") || lowerName.EndsWith(".png") || lowerName.EndsWith(".gif") ||
                    lowerName.EndsWith(".jpeg") || lowerName.EndsWith(".bmp") || lowerName.EndsWith(".tif"))
                {
                    try
                    {
                        System.Console.WriteLine("compress image " + uploadPath);
                        string img_name = new System.IO.FileInfo(uploadPath).Name;

                        //Bug 8 + 9
                        ImageFormat fmt = ImageResize.getFormatOfImage(uploadPath);
                        ImageFormat saveFmt = fmt;

                        if (!fmt.Equals(ImageFormat.Jpeg) && !fmt.Equals(ImageFormat.Png))
                        {
                            saveFmt = ImageFormat.Png;
                            img_name = img_name.Replace(".tif", ".png");
                        }

                        Image img_uploadimage = Image.FromFile(uploadPath);
                        if (img_uploadimage.Height > ptD.m_maxImgSize || img_uploadimage.Width > ptD.m_maxImgSize)
                        {
                            Image newImage = ImageResize.ConstrainProportions(img_uploadimage, ptD.m_maxImgSize,
                        (img_uploadimage.Height > img_uploadimage.Width) ? ImageResize.Dimensions.Height : ImageResize.Dimensions.Width, ptD.m_imgCompressionLevel);
                            // A resized image is written straight into a new entry, without a temp
                            // file. The entry stream is closed before the next entry is created,
                            // which Create mode requires.
                            System.IO.Compression.ZipArchiveEntry compEntry = zipArchive.CreateEntry(img_name, CompressionLevel.Fastest);
                            var stream = compEntry.Open();
                            newImage.Save(stream, saveFmt);
                            // Counts the bytes written to the entry stream, which is the
                            // uncompressed image size after resizing.
                            nowSize += stream.Position;
                            stream.Close();
                            stream.Dispose();
                            newImage.Dispose();
                        }
                        else
                        {
                            // An image within the size limit is copied into the archive from its
                            // extracted file, with its format unchanged.
                            FileInfo tempInfo = new FileInfo(uploadPath);
                            System.Console.WriteLine("add file " + uploadPath);
                            nowSize += tempInfo.Length;
                            System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zipArchive, tempInfo.FullName, tempInfo.Name, System.IO.Compression.CompressionLevel.Fastest);
                        }
                        img_uploadimage.Dispose();
                    }
                    catch (Exception)
                    {
                        // If loading or resizing throws, the path is queued for deletion and the
                        // loop goes on. No error is shown for that entry.
                        files.Add(uploadPath);
                    }
                }
                else
                {
                    // Non-image entries are repacked unchanged from their extracted file.
                    FileInfo tempInfo = new FileInfo(uploadPath);
                    System.Console.WriteLine("add file " + uploadPath);
                    nowSize += tempInfo.Length;
                    System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zipArchive, tempInfo.FullName, tempInfo.Name, System.IO.Compression.CompressionLevel.Fastest);
                }
                // Extracted files are deleted after each entry. Files that are still locked are
                // kept in the list and retried after the next entry.
                files.Add(uploadPath);
                List<string> filesNotDeleted = new List<string>();
                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        filesNotDeleted.Add(file);
                    }
                }
                files = filesNotDeleted;
                progress++;
                setValue(progress);
            }
            // The last part is uploaded and deleted, and only then is the input archive released.
            System.Console.WriteLine("close ZIP " + zipFile);
            zipArchive.Dispose();
            zips.Clear();
            zips.Add(zipFile);
            setLabelText(Globals.RessourceHandler.GetMessage("uploadingFiles"));
            uploadZipFiles(zips, false);
            File.Delete(zipFile);
            inputZip.Dispose();

        }

        /// <summary>
        /// Upload worker. It expands the chosen paths into one work list, sends each zip through
        /// uploadBigZip, shrinks oversized images on disk and passes the remaining paths to
        /// uploadZippedPictures. Success is reported once on the UI thread and closes the form. Any
        /// exception is shown and ends the thread, with the form still open.
        /// </summary>
        private void uploadPictures()
        {
            try
            {
                int progress = 0;
                List<string> imgLists = new List<string>();
                PartnerDefinition ptD = ((PartnerDefinition)m_settings.m_catalogPartner[m_catalogPartnerIndex]);

                //gathering file infos
                setLabelText(Globals.RessourceHandler.GetMessage("gatheringUploadFileInfos"));

                List<string> uploadPathWorkList = new List<string>();
                // Directories are expanded only one level, without subfolders. Anything else is
                // taken as a file path.
                foreach (string curPath in m_pathList)
                {
                    if (Directory.Exists(curPath))
                    {
                        // Only the files directly inside the folder are added; subfolders are not
                        // searched here.
                        string[] dirFiles = Directory.GetFiles(curPath);
                        foreach (string file in dirFiles)
                        {
                            uploadPathWorkList.Add(file);
                        }
                    }
                    else
                    {
                        uploadPathWorkList.Add(curPath);
                    }

                }
                setLabelText(Globals.RessourceHandler.GetMessage("compressingFilesAndCreatingPack"));
                // The bar counts work-list entries. For 12 files the divisor is 1 and the maximum
                // is 12.
                setDivideValue(uploadPathWorkList.Count);
                setMinMaxValue(0, (uploadPathWorkList.Count / m_divide));
                System.Console.WriteLine("file list size " + uploadPathWorkList.Count.ToString());

                foreach (string filepath in uploadPathWorkList)
                {
                    // Bug 8 + 9
                    string tmpPath = filepath;

                    // Zip files bypass the list and are uploaded directly by uploadBigZip, which
                    // resets the bar. The range is set again afterwards.
                    if (filepath.ToLower().EndsWith(".zip"))
                    {
                        System.Console.WriteLine("uploadPictures add ZIP " + filepath);
                        uploadBigZip(filepath);
                        // uploadBigZip replaced the range with its own entry count, so the
                        // work-list range is set again before progress goes on.
                        setDivideValue(uploadPathWorkList.Count);
                        this.setMinMaxValue(0, uploadPathWorkList.Count / m_divide);
                        progress++;
                        setValue(progress);
                        continue;
                    }

                    // ImageResize.isImage decides this branch, not the extension lists used in the
                    // zip methods.
                    if (ImageResize.isImage(filepath))
                    {
                        Image uploadImage = null;
                        Image newImage = null;
                        FileStream fs = null;
                        try
                        {
                            // The source is loaded first, and its format decides whether the
                            // upload is re-encoded as PNG.
                            uploadImage = Image.FromFile(filepath);
                            ImageFormat fmt = ImageResize.getFormatOfImage(filepath);
                            ImageFormat saveFmt = fmt;

                            if (!fmt.Equals(ImageFormat.Jpeg) && !fmt.Equals(ImageFormat.Png))
                            {
                                saveFmt = ImageFormat.Png;
                                tmpPath = filepath.Replace(".tif", ".png");
                            }

                            // An oversized image is resized and saved over the source path, or
                            // next to it as .png for a .tif. This changes the user's files on
                            // disk.
                            if (uploadImage.Width > ptD.m_maxImgSize || uploadImage.Height > ptD.m_maxImgSize)
                            {
                                newImage = ImageResize.ConstrainProportions(uploadImage, ptD.m_maxImgSize,
                            (uploadImage.Height > uploadImage.Width) ? ImageResize.Dimensions.Height : ImageResize.Dimensions.Width, ptD.m_imgCompressionLevel);
                                // the source file is free again before it is written over
                                uploadImage.Dispose();
                                newImage.Save(tmpPath, saveFmt);
                            }
                            else
                            {
                                uploadImage.Dispose();
                                // a picture that is small enough is zipped from its own file
                                tmpPath = filepath;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A resize failure leaves the file out of the upload and continues
                            // with the others.
                            MessageBox.Show(filepath + " -> " + ex.Message, "Sucess", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            System.Console.WriteLine("error at resizing");
                            continue;
                        }
                        finally
                        {
                            if (newImage != null)
                            {
                                newImage.Dispose();
                            }
                            if (uploadImage != null)
                            {
                                uploadImage.Dispose();
                            }
                            if (fs != null)
                            {
                                fs.Close();
                                fs.Dispose();
                            }

                        }
                    }
                    else
                    {
                        // Non-images are only logged here; they join the upload list unchanged.
                        System.Console.WriteLine("is NO image " + filepath);
                    }

                    // Non-images and images that are small enough are added with their original
                    // path.
                    imgLists.Add(tmpPath);
                    progress++;
                    setValue(progress);
                }

                // The list keeps the work-list order, without the zips and without images whose
                // resize failed. uploadZippedPictures compresses and uploads it.
                uploadZippedPictures(imgLists);
                // Shown on the form's own thread: under Mono a message box opened by this worker
                // thread can hang the display.
                this.Invoke(new MethodInvoker(delegate
                {
                    MessageBox.Show("The upload was successful.", "Sucess", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                }));

            }
            catch (Exception ex)
            {

                // ex.Message is tried as a resource key first. When a localized text is found it
                // becomes the caption, and the box body still shows ex.Message. Otherwise both
                // show the message.
                string msg = Globals.RessourceHandler.GetString(ex.Message);
                if (msg == null || msg.Length == 0)
                    msg = ex.Message;
                MessageBox.Show(ex.Message, msg, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Aborting the worker after the message stops it without closing the form.
                System.Threading.Thread.CurrentThread.Abort();
            }
        }

        /// <summary>
        /// Download worker. It fetches the log files, builds the .mdb from the change log, opens
        /// the folder in Explorer and closes the form, in that order. getLogGzs shows its own
        /// errors and does not throw, so the later steps still run after a failed download and work
        /// on whatever file is at m_changeLogDestPath. An error in those steps is shown here, and
        /// the form stays open.
        /// </summary>
        private void downloadFileCreateDB()
        {
            try
            {
                getLogGzs();
                createMdbFileFromChangeLogFile();
                showChangeLogPathInfo();
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message,
                    Globals.RessourceHandler.GetString("lError"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


        }
        /// <summary>
        /// Can be called from worker threads. It re-invokes itself on the UI thread through the
        /// progress bar's handle.
        /// </summary>
        public void setMinMaxValue(int min, int max)
        {
            // Invoke through progressBar1 blocks the worker until the UI thread has applied the
            // range.
            if (this.progressBar1.InvokeRequired)
                this.progressBar1.Invoke(new setMinMaxValueDelegate(setMinMaxValue), new object[] { min, max });
            else
            {
                // The maximum is set before the minimum, so a minimum greater than the old maximum
                // does not throw.
                this.progressBar1.Maximum = max;
                this.progressBar1.Minimum = min;
            }
        }

        ///<summary>
        ///Setzt den Wert des Ladebalkens
        ///</summary>
        ///<param name="value">Neuer Wert</param>
        public void setValue(int value)
        {
            // Example: with a maximum of 25000, setValue(30000) shows 25000.
            if (this.progressBar1.InvokeRequired)
                this.progressBar1.Invoke(new setValueDelegate(setValue), new object[] { value });
            else
            {
                // Values above the maximum are clamped. Negative values are not clamped.
                if (value > progressBar1.Maximum)
                    value = progressBar1.Maximum;
                this.progressBar1.Value = value;
            }
        }

        public void setLabelText(String text)
        {
            // Like the other setters it uses Invoke, which waits until the UI thread has set the
            // text, so a worker thread blocks briefly on each call.
            if (this.lbMessage.InvokeRequired)
                this.lbMessage.Invoke(new setLabelTextDelegate(setLabelText), new object[] { text });
            else
            {
                lbMessage.Text = text;
            }
        }

        private void pbAbort_Click(object sender, EventArgs e)
        {
            m_exit = true;
            // The Abort button only sets m_exit for wasCanceled. It closes the form only when its
            // caption contains "Ok".
            if (this.pbAbort.Text.Contains("Ok"))
                this.Close();
        }

        /// <summary>
        /// Picks the progress-bar divisor so that value / m_divide stays small enough for the bar.
        /// Below Int16.MaxValue (32767) the divisor is 1. Otherwise i and j both step by 2 until j
        /// * 32767 passes value, so i ends as the first even number with i * 32767 &gt; value. For
        /// example, 100000 gives 4, because 4 * 32767 = 131068 &gt; 100000, and the bar maximum
        /// becomes 25000.
        /// </summary>
        private void setDivideValue(Int64 value)
        {
            m_divide = 0;
            if (value >= Int16.MaxValue)
            {
                Int64 j = 0;
                int i = 0;
                // The loop condition is value >= j * 32767, so the loop stops as soon as j times
                // 32767 passes value.
                for (; value >= (j * (Int16.MaxValue)); i = i + 2)
                {
                    j = j + 2;
                }
                // Two more traces. 32767 gives 2, because the first pass sets j to 2 and 32767 is
                // below 65534. 200000 gives 8, because j has to reach 8 before 8 × 32767 = 262136
                // passes it, and the bar maximum becomes 25000.
                m_divide = i;
            }
            // Any value below 32767, including zero or a negative size, leaves the divisor at 1,
            // so later divisions by m_divide never divide by zero.
            if (m_divide == 0)
                m_divide = 1;
        }

        /// <summary>
        /// Lets the caller ask, after the dialog has closed, whether Abort was pressed.
        /// </summary>
        public bool wasCanceled()
        {
            return m_exit;
        }

        private void showChangeLogPathInfo()
        {
            //Get changeLogPath and Show Path + select 
            string logDestPath = this.m_changeLogDestPath;
            // The folder is taken from the change-log destination path; the file itself is not
            // selected in Explorer.
            FileInfo f = new FileInfo(logDestPath);
            // Opens Explorer on the folder of the downloaded change log.
            Process.Start("explorer.exe", f.DirectoryName);
        }

        /// <summary>
        /// Builds a .mdb beside the downloaded change log with one table, ArticleChangeLog, and
        /// inserts one row for each log line after the header. ADOX creates the file and the table,
        /// and a separate OleDb connection does the inserts. Errors go back to
        /// downloadFileCreateDB.
        /// </summary>
        private void createMdbFileFromChangeLogFile()
        {
            StreamReader logReader = null;
            Catalog cat = null;
            try
            {
                // Any existing .mdb of the same name is replaced. The database path is the
                // change-log path with ".chglog" replaced.
                FileInfo changeLogFile = new FileInfo(m_changeLogDestPath.Replace(".chglog", ".mdb"));
                if ((changeLogFile).Exists)
                {
                    File.Delete(m_changeLogDestPath.Replace(".chglog", ".mdb"));
                }
                logReader = new StreamReader(m_changeLogDestPath);
                cat = new Catalog();
                // Engine Type=5 asks Jet for its 4.0 database format.
                cat.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + m_changeLogDestPath.Replace(".chglog", ".mdb") + ";Jet OLEDB:Engine Type=5");
                Table tbl = new Table();
                tbl.Name = "ArticleChangeLog";
                tbl.ParentCatalog = cat;
                // The 23 columns follow the order of the log's fields: text columns for the date,
                // mode, ids, description and markers, then four prices and five lower bounds as
                // doubles. Every insert below lists them in this order.
                tbl.Columns.Append("a_request_date", DataTypeEnum.adVarWChar, 50);
                tbl.Columns.Append("a_mode", DataTypeEnum.adVarWChar, 10);
                tbl.Columns.Append("a_supplier_aid", DataTypeEnum.adVarWChar, 255);
                tbl.Columns.Append("a_buyer_aid", DataTypeEnum.adVarWChar, 255);
                tbl.Columns.Append("a_description_short", DataTypeEnum.adVarWChar, 255);
                tbl.Columns.Append("a_mark_keywords", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_mark_description_short", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_mark_description_long", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_mark_delivery_time", DataTypeEnum.adVarWChar, 100);
                tbl.Columns.Append("a_mark_remarks", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_mark_order_unit", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_mark_no_cu_per_ou", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_mark_special_treatment_class", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_mark_special_treatment_class_type", DataTypeEnum.adVarWChar, 5);
                tbl.Columns.Append("a_new_price", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_old_price", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_changed_price_amount", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_changed_price_percent", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_lowerbound_1", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_lowerbound_2", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_lowerbound_3", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_lowerbound_4", DataTypeEnum.adDouble, 8);
                tbl.Columns.Append("a_lowerbound_5", DataTypeEnum.adDouble, 8);
                cat.Tables.Append(tbl);
                // The inserts use their own connection. The catalog's connection stays open until
                // the finally releases it.
                using (OleDbConnection accessConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + m_changeLogDestPath.Replace(".chglog", ".mdb") + ";"))
                {
                    try
                    {
                        OleDbCommand command = new OleDbCommand();
                        command.CommandType = CommandType.Text;
                        command.CommandText = "";
                        command.Connection = accessConnection;
                        command.Connection.Open();

                        bool finished = false;
                        FileInfo changeLogDestFile = new FileInfo(m_changeLogDestPath);
                        // Progress is measured against the change log's file length in bytes.
                        long maxValueProgressBar = changeLogDestFile.Length;
                        long summvalue = 0;
                        //progressBar setzen
                        this.setDivideValue(maxValueProgressBar);
                        bool firstRow = true;
                        this.setLabelText(Globals.RessourceHandler.GetMessage("creatingDBFromChangeLog"));
                        // For a 90000-byte log the divisor is 4 and the maximum is 22500.
                        this.setMinMaxValue(0, (int)maxValueProgressBar / m_divide);
                        while (!finished)
                        {
                            string line = logReader.ReadLine();
                            // The first line is a header. An empty or null line ends the import,
                            // so a blank line in the middle drops everything after it.
                            if (firstRow)
                            {
                                firstRow = false;
                                continue;
                            }
                            else if (line != null && line != "")
                            {
                                // Fields are split on tabs and quoted one at a time through quote,
                                // so single quotes inside a field are doubled.
                                object[] splitLine = line.Split("\t".ToCharArray());
                                command.CommandText = "INSERT INTO ArticleChangeLog (a_request_date, a_mode, a_supplier_aid, a_buyer_aid, a_description_short, a_mark_keywords, a_mark_description_short, a_mark_description_long, a_mark_delivery_time,";
                                command.CommandText += "a_mark_remarks, a_mark_order_unit, a_mark_no_cu_per_ou, a_mark_special_treatment_class, a_mark_special_treatment_class_type, a_new_price, a_old_price, a_changed_price_amount, ";
                                command.CommandText += "a_changed_price_percent, a_lowerbound_1, a_lowerbound_2, a_lowerbound_3, a_lowerbound_4, a_lowerbound_5) VALUES(";
                                command.Parameters.Clear();

                                int counter = 0;

                                foreach (object curLine in splitLine)
                                {
                                    counter++;
                                    switch (counter)
                                    {
                                        case 15:
                                            // The decimal '.' becomes ',' regardless of culture
                                            // here, unlike the Excel export, which uses the
                                            // current culture's separator.
                                            command.CommandText += quote((curLine).ToString().Replace(".", ",")) + ", ";
                                            break;
                                        case 16:
                                            command.CommandText += quote((curLine).ToString().Replace(".", ",")) + ", ";
                                            break;
                                        case 17:
                                            command.CommandText += quote((curLine).ToString().Replace(".", ",")) + ", ";
                                            break;
                                        case 18:
                                            command.CommandText += quote((curLine).ToString().Replace(".", ",")) + ", ";
                                            break;
                                        default:
                                            // Fields other than the four prices are quoted as they
                                            // stand, so the lower bounds in fields 19 to 23 keep a
                                            // '.' as separator.
                                            command.CommandText += quote((curLine).ToString()) + ", ";
                                            break;
                                    }
                                }
                                // Pads the insert to 23 columns with '0,0' when a line has fewer
                                // fields. A line with more than 23 fields makes the insert fail.
                                for (int i = counter; i < 23; i++)
                                {
                                    // Every default value is preceded by a comma, except at i ==
                                    // counter, because the loop above already ended the text with
                                    // ", ".
                                    if (i == counter)
                                        command.CommandText += "'0,0'";
                                    else
                                        command.CommandText += ",'0,0'";
                                }
                                // A line of all 23 fields needs no default, and its last ", " goes.
                                command.CommandText = command.CommandText.TrimEnd(' ', ',') + ");";
                                command.ExecuteNonQuery();

                                // Progress adds up characters per line, not bytes, and leaves out
                                // line breaks, so it stays below the file length. The final
                                // setValue below fills the bar.
                                summvalue += line.Length;
                                // The cast applies to summvalue before the division, so the
                                // running total is divided by the same divisor as the maximum.
                                this.setValue((int)summvalue / m_divide);

                            }
                            else
                            {
                                finished = true;
                            }
                        }



                        command.Connection.Close();
                        // The bar is filled and the done label set after the last line.
                        this.setValue((int)maxValueProgressBar / m_divide);
                        this.setLabelText(Globals.RessourceHandler.GetMessage("downloadLogsDone"));
                        accessConnection.Close();

                    }
                    catch (Exception eSQL)
                    {
                        throw eSQL;
                    }
                    finally
                    {
                        if (accessConnection != null)
                            accessConnection.Close();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The ADOX catalog keeps an ADODB connection open to the .mdb. It is closed and
                // the COM object released so the file is not left locked.
                if (cat != null)
                {
                    ADODB.Connection connection = cat.ActiveConnection as ADODB.Connection;
                    if (connection != null)
                    {
                        connection.Close();
                    }
                    cat.ActiveConnection = null;
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cat);
                    cat = null;
                }

                if (logReader != null)
                {
                    logReader.Close();
                }
            }
        }


        /// <summary>
        /// Asks the server to pack the logs with mode packlogs, then walks the XML reply. Each
        /// *_SIZE element resets the range and the part count. Each *_PART element checks the next
        /// part number. Each *_FILE_PART element names a gzip file that is downloaded, unpacked and
        /// appended to its target. All streams are flushed and closed when LOG_DOWNLOAD ends.
        /// </summary>
        private void getLogGzs()
        {
            string error = "";
            Hashtable parameters = new Hashtable();
            parameters["user"] = m_settings.m_userName;
            parameters["magic"] = m_settings.m_cryptMagic;
            parameters["mode"] = "packlogs";
            // The prefix is everything before the first '.' of the log path. A path without a '.'
            // makes IndexOf return -1, and Substring then throws.
            string logPrefix = m_logPath.Substring(0, m_logPath.IndexOf("."));            
            // For a log path of "job42.log" the prefix sent is "job42".
            parameters["log_prefix"] = logPrefix;
            string xmlTag = "";
            // No body is sent; the parameters alone select the logs.
            HttpReply ans = Globals.sendHttpRequest( m_settings, m_settings.m_uploadURL, parameters, null );
            if ( !ans.success )
            {
                error = ans.errMsg;
                System.Windows.Forms.MessageBox.Show( Globals.RessourceHandler.GetError( "httpError",new object[]{ error } ),
                    Globals.RessourceHandler.GetString( "lError" ),
                    MessageBoxButtons.OK, MessageBoxIcon.Error );
                // An HTTP failure is shown, and the method returns without touching any file and
                // without throwing to its caller.
                return;
            }

            byte[] xmlReply = ans.reply;

            // The reply bytes are turned into a string by Globals.ba2s and read as XML from
            // memory.
            string replyString = Globals.ba2s( xmlReply );

            StringReader strReader = new StringReader( replyString );

            XmlTextReader xmlReader = null;

            FileStream logFileStream = null;
            FileStream changeLogFileStream = null;
            FileStream archiveLogStream = null;
            FileStream XLSLogStream = null;
            try
            {
                // The temp folder is created here, though the streams below write to the
                // destination paths given to the constructor.
                string _workFolder = m_settings.m_workFolder + "\\temp\\";

                if (!System.IO.Directory.Exists(_workFolder))
                    System.IO.Directory.CreateDirectory(_workFolder);

                xmlReader = new XmlTextReader( strReader );
                // With no resolver, the reader does not fetch external DTDs or entities that the
                // reply refers to.
                xmlReader.XmlResolver = null;
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                int currentPartID = 0;
                // expectedPartID counts the parts of the log being read. It resets to 1 at each
                // size element and goes up by one after each file part.
                int expectedPartID = 0;
                // bytes_written is shared by all four logs and reset at each size element, so a
                // size element has to come before its log's parts for progress to start from zero.
                long bytes_written = 0;

                while ( xmlReader.Read() )
                {

                    // XML Parser start node
                    if ( xmlReader.NodeType == XmlNodeType.Element )
                    {
                        // xmlTag holds the current element path joined with '#', for example
                        // "LOG_DOWNLOAD#LOG#LOG_FILE_PART". It is trimmed again on each end
                        // element further below.
                        xmlTag = xmlTag + ( ( xmlTag.Length > 0 ) ? "#" : "" ) + xmlReader.Name;

                        System.Console.WriteLine("packlogs XML "+xmlTag);

                        if ( xmlTag == "LOG_DOWNLOAD#LOG#LOG_FILE_PART" )
                        {
                            if ( logFileStream == null )
                            {
                                // Create empties a file left by an earlier download.
                                logFileStream = new FileStream( m_logDestPath, FileMode.Create );
                            }
                            // The running byte count comes back from getLogFilePart and is passed
                            // into the next part.
                            bytes_written = getLogFilePart( xmlReader, bytes_written, logFileStream, m_sizeLog );
                            expectedPartID++;
                        }
                        else if ( xmlTag == "LOG_DOWNLOAD#CHANGE_LOG#CHANGE_LOG_FILE_PART" )
                        {
                            if ( changeLogFileStream == null )
                            {
                                changeLogFileStream = new FileStream( m_changeLogDestPath, FileMode.Create );
                            }
                            bytes_written = getLogFilePart( xmlReader, bytes_written, changeLogFileStream, m_sizeChangeLog );
                            expectedPartID++;
                        }
                        else if (xmlTag == "LOG_DOWNLOAD#ARCHIVE_ZIP_LOG#ARCHIVE_ZIP_LOG_FILE_PART")
                        {
                            // The archive and XLS targets are created only if the reply carries
                            // parts for them.
                            if (archiveLogStream == null)
                            {                                
                                archiveLogStream = new FileStream(m_logDestPath.Replace(".log", ".archive.zip"), FileMode.Create);
                            }
                            // The archive part is reported against the change-log size, not
                            // m_sizeArchiveLog. That size only fixes the initial buffer length,
                            // which getLogFilePart replaces anyway.
                            bytes_written = getLogFilePart(xmlReader, bytes_written, archiveLogStream, m_sizeChangeLog);
                            expectedPartID++;
                        }
                        else if (xmlTag == "LOG_DOWNLOAD#XLS_LOG#XLS_LOG_FILE_PART")
                        {
                            if (XLSLogStream == null)
                            {
                                XLSLogStream = new FileStream(m_logDestPath.Replace(".log", ".xls"), FileMode.Create);
                            }
                            bytes_written = getLogFilePart(xmlReader, bytes_written, XLSLogStream, m_sizeXLSLog);
                            expectedPartID++;
                        }
                        else if ( xmlTag == "LOG_DOWNLOAD#LOG_SIZE" )
                        {
                            // Each size element sets the range and the label for the log that
                            // follows. The error log gets "loadingErrorLog", and the other three
                            // share "loadChangeLog".
                            m_sizeLog = Convert.ToInt64(xmlReader.ReadString());
                            expectedPartID = 1;
                            bytes_written = 0;
                            setDivideValue(m_sizeLog);
                            this.setMinMaxValue(0, (int)m_sizeLog / m_divide);
                            setLabelText(Globals.RessourceHandler.GetMessage("loadingErrorLog"));
                        }
                        else if ( xmlTag == "LOG_DOWNLOAD#CHANGE_LOG_SIZE" )
                        {
                            m_sizeChangeLog = Convert.ToInt64(xmlReader.ReadString());
                            expectedPartID = 1;
                            bytes_written = 0;
                            setDivideValue(m_sizeChangeLog);
                            this.setMinMaxValue(0, (int)m_sizeChangeLog / m_divide);
                            setLabelText(Globals.RessourceHandler.GetMessage("loadChangeLog"));
                        }
                        else if (xmlTag == "LOG_DOWNLOAD#ARCHIVE_ZIP_LOG_SIZE")
                        {
                            m_sizeArchiveLog = Convert.ToInt64(xmlReader.ReadString());
                            expectedPartID = 1;
                            bytes_written = 0;
                            setDivideValue(m_sizeArchiveLog);
                            this.setMinMaxValue(0, (int)m_sizeArchiveLog / m_divide);
                            setLabelText(Globals.RessourceHandler.GetMessage("loadChangeLog"));
                        }
                        else if (xmlTag == "LOG_DOWNLOAD#XLS_LOG_SIZE")
                        {
                            m_sizeXLSLog = Convert.ToInt64(xmlReader.ReadString());
                            expectedPartID = 1;
                            bytes_written = 0;
                            setDivideValue(m_sizeXLSLog);
                            this.setMinMaxValue(0, (int)m_sizeXLSLog / m_divide);
                            setLabelText(Globals.RessourceHandler.GetMessage("loadChangeLog"));
                        }
                        else if ( xmlTag == "LOG_DOWNLOAD#LOG#LOG_PART"
                            || xmlTag == "LOG_DOWNLOAD#CHANGE_LOG#CHANGE_LOG_PART"
                            || xmlTag == "LOG_DOWNLOAD#ARCHIVE_ZIP_LOG#ARCHIVE_ZIP_LOG_PART"
                            || xmlTag == "LOG_DOWNLOAD#XLS_LOG#XLS_LOG_PART")
                        {
                            // Parts must arrive numbered 1, 2, 3... after their size element. Each
                            // *_FILE_PART increments expectedPartID, so a part number that skips
                            // or repeats aborts the whole download.
                            currentPartID = Convert.ToInt16( xmlReader.ReadString() );
                            // Example: LOG_SIZE sets the expected number to 1, LOG_PART 1 passes,
                            // its LOG_FILE_PART raises the expected number to 2, and the next
                            // LOG_PART must read 2.
                            if ( expectedPartID != currentPartID )
                            {
                                throw new Exception( Globals.RessourceHandler.GetError( "filePartsOrderError") );
                            }
                        }
                    }
                    // This is a separate check, not an else branch. After ReadString in a branch
                    // above, the reader can already sit on that element's end tag, and the name
                    // has to be popped in the same pass.
                    if ( xmlReader.NodeType == XmlNodeType.EndElement )
                    {
                        if ( xmlTag == "LOG_DOWNLOAD" )
                        {
                            if ( changeLogFileStream != null )
                            {
                                // Flushing and closing here end each file as soon as the reply's
                                // root element closes.
                                changeLogFileStream.Flush();
                                changeLogFileStream.Close();
                            }
                            if ( logFileStream != null )
                            {
                                logFileStream.Flush();
                                logFileStream.Close();
                            }
                            if (archiveLogStream != null)
                            {
                                archiveLogStream.Flush();
                                archiveLogStream.Close();
                            }
                            if (XLSLogStream != null)
                            {
                                XLSLogStream.Flush();
                                XLSLogStream.Close();
                            }
                            setLabelText(Globals.RessourceHandler.GetMessage("downloadLogsDone"));
                            // The worker then pauses 500 ms with the done message shown, before
                            // returning to downloadFileCreateDB.
                            System.Threading.Thread.Sleep( 500 );
                        }

                        // Removes the closing element's name and its '#' from the end of the path,
                        // so the next sibling builds on the parent path.
                        if ( xmlTag.EndsWith( xmlReader.Name ) )
                        {
                            xmlTag = xmlTag.Substring( 0, xmlTag.Length - xmlReader.Name.Length );
                            if ( xmlTag.EndsWith( "#" ) )
                                xmlTag = xmlTag.Substring( 0, xmlTag.Length - 1 );

                        }
                    }

                }
            }
            catch ( Exception e )
            {
                // The error is shown here and not rethrown, so downloadFileCreateDB goes on with
                // its next steps.
                System.Windows.Forms.MessageBox.Show( e.Message, Globals.RessourceHandler.GetString( "lError" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
                // On failure the partial log and change log are deleted. Each stream is closed
                // first because Windows cannot delete a file that is still open. The archive and
                // XLS files are not removed here.
                if ( File.Exists( m_changeLogDestPath ) )
                {
                    if(changeLogFileStream != null)
                    {
                        changeLogFileStream.Close();
                    }
                    File.Delete( m_changeLogDestPath );
                }
                if ( File.Exists( m_logDestPath ) )
                {
                    if(logFileStream != null)
                    {
                        logFileStream.Close();
                    }
                    File.Delete( m_logDestPath );
                }
            }
            finally
            {
                // The finally closes every stream again. Closing a FileStream twice does no harm,
                // so streams already closed above pass through.
                if ( xmlReader != null )
                    xmlReader.Close();
                if (changeLogFileStream != null)
                    changeLogFileStream.Close();
                if (logFileStream != null)
                    logFileStream.Close();
                if (archiveLogStream != null)
                    archiveLogStream.Close();
                if (XLSLogStream != null)
                    XLSLogStream.Close();
            }
        }

        ///<summary>
        ///Downloads and decompresses a part of the logfile
        ///</summary>
        ///<param name="xmlReader"> The XML reader, which holds the name of the file part</param>
        ///<param name="bytesWritten"> A counter of all already downloded Bytes</param>
        ///<param name="fileStream"> The downloadfile OR The changelog</param>
        ///<param name="byte_size_log"> The size of the DownloadFile OR the changelog</param>
        private long getLogFilePart( XmlTextReader xmlReader, long bytesWritten, FileStream fileStream, long byte_size_log )
        {

            byte[] buffer = new byte[byte_size_log];

            int intOffset = 0;

            // ReadString returns the element's text, which is the file name passed to
            // downloadFileParts, and moves the reader past that text.
            string fileName = xmlReader.ReadString();

            // The buffer sized from byte_size_log above is replaced here by the downloaded bytes,
            // so its initial size has no effect on the result.
            buffer = downloadFileParts( fileName );

            //Uncompress
            MemoryStream mSL = new MemoryStream(buffer);
            // The part is decompressed as gzip from memory.
            GZipStream gzis = new GZipStream(mSL, CompressionMode.Decompress);          

            while (true)
            {
                // The compressed buffer is reused as the output buffer. Each read takes at most
                // 512 bytes, or the compressed length if that is smaller. A compressed part of 0
                // bytes makes the read length 0, which ends the loop at once.
                intOffset = gzis.Read(buffer, 0, (int)(mSL.Length <= 512 ? mSL.Length : 512));

                // Example: a 2000-byte part that unpacks to 1300 bytes can be read as 512, 512 and
                // 276 bytes, and the fourth read returns 0 and ends the loop.
                if (intOffset == 0)
                {
                    break;
                }

                fileStream.Write(buffer, 0, intOffset);
                // bytesWritten carries over between calls, so progress builds up across all parts
                // of one log. The *_SIZE elements reset it to 0.
                bytesWritten = intOffset + bytesWritten;
                // Progress uses the divisor from the last size element. With a divisor of 2, 65534
                // bytes written show as 32767.
                setValue( (int)bytesWritten/m_divide);
            }

            gzis.Close();
            mSL.Close();
            return bytesWritten;
        }

        /// <summary>
        /// Fetches one part by name with mode downloadfile and returns the raw reply bytes. No
        /// encryption or length parameter is involved on this path.
        /// </summary>
        private byte[] downloadFileParts(string filename)
        {
            System.Console.WriteLine("downloadFileParts " + filename);
            string error = "";
            Hashtable parameters = new Hashtable();
            parameters["user"] = m_settings.m_userName;
            parameters["magic"] = m_settings.m_cryptMagic;
            parameters["mode"] = "downloadfile";
            parameters["file"] = filename;
            HttpReply ans = Globals.sendHttpRequest( m_settings, m_settings.m_uploadURL, parameters, null );
            if ( !ans.success )
            {
                error = ans.errMsg;
                System.Windows.Forms.MessageBox.Show( Globals.RessourceHandler.GetError( "httpError", new object[] { error } ),
                    Globals.RessourceHandler.GetString( "lError" ),
                    MessageBoxButtons.OK, MessageBoxIcon.Error );
                // On failure the message is shown and the reply is still returned. The caller then
                // tries to decompress it.
                return (Byte[])ans.reply;
            }

            return (Byte[])ans.reply;
        }

        /// <summary>
        /// Job-list worker. It fetches the job data, parses it into Job objects, fills the menu's
        /// list with the rows that pass the current filters and refills the status and partner
        /// filter boxes. The menu's current filter texts are read before parsing, and the status
        /// filter is selected again afterwards, so the user's choice survives the reload.
        /// </summary>
        private void loadJobs()
        {
            string error = "";
            Hashtable parameters = new Hashtable();
            parameters["user"] = m_settings.m_userName;
            parameters["magic"] = m_settings.m_cryptMagic;
            parameters["mode"] = "jobdata";
            HttpReply ans = Globals.sendHttpRequest( m_settings, m_settings.m_uploadURL, parameters, null );
            if ( !ans.success )
            {
                error = ans.errMsg;
                System.Windows.Forms.MessageBox.Show( Globals.RessourceHandler.GetError( "httpError", new object[] { error } ),
                    Globals.RessourceHandler.GetString( "lError" ),
                    MessageBoxButtons.OK, MessageBoxIcon.Error );
                // An HTTP failure shows the error and aborts this worker. The menu and the form
                // are left as they are.
                Thread.CurrentThread.Abort();
            }
            else
            {
                // Runs on a worker thread but calls the menu directly. The menu's methods must
                // handle cross-thread calls themselves.
                m_dlgMenu.setNoRowsLabel(false);
                string replyString = Globals.ba2s(ans.reply);
                StringReader strReader = new StringReader(replyString);
                XmlTextReader xmlReader = null;
                string xmlTag = "";
                // The flag is cleared first and set again only if a job with an open status is
                // parsed.
                m_settings.m_openJobExistent = false;

                List<string> partnerList = new List<string>();
                List<string> statuslist = new List<string>();
                List<string> todoJobstatuslistFinishedJobs = new List<string>();
                // Current filter values from the menu: a status text, a partner name and the open,
                // finished or all category.
                string _searchbox = m_dlgMenu.getCurrentTextOfCbStatus();
                string _cbSellerBuyer = m_dlgMenu.getCurrentTextOfCbSellerBuyer();

                JobStatusEnum _cbJob = m_dlgMenu.getCurrentTextOfCbJob();
                List<string> sellerBuyerFilterList = new List<string>();
                List<string> statusFilterList = new List<string>();
                SortedList<string, string> tempStatusList = new SortedList<string, string>();
                List<Dictionary<string, string>> history = new List<Dictionary<string, string>>();

                // Open and finished jobs are filtered by their localized status texts. These must
                // match what getCustomizedState returns for the job's raw status.
                if (_cbJob == JobStatusEnum.OpenJobs)
                {
                    // Open jobs cover the queued, running, error and commit-waiting states. A
                    // category other than open or finished leaves the list empty, which means no
                    // category filter.
                    todoJobstatuslistFinishedJobs = new List<string>(){getCustomizedState("waiting-for-buyer-commit"),
                    getCustomizedState("notify-buyer-queued"),
                    getCustomizedState("bmecat-parser-queued"),
                    getCustomizedState("bmecat-parser-running"),
                    getCustomizedState("bmecat-parser-error"),
                    getCustomizedState("bmecat-parser-error-notified"),
                    getCustomizedState("buyer-commited"),
                    getCustomizedState("waiting-for-commit"),
                    getCustomizedState("notify-buyer-rejected"),
                    getCustomizedState("notify-seller-queued"),
                    getCustomizedState("waiting-for-seller-commit"),
                    getCustomizedState("article-commit-running"),
                    getCustomizedState("article-commit-error"),
                    getCustomizedState("article-commit-error-notified")};
                }
                else if (_cbJob == JobStatusEnum.FinishedJobs)
                {
                    todoJobstatuslistFinishedJobs = new List<string>(){
                                                    getCustomizedState("finished"),
                                                    getCustomizedState("seller-rejected"),
                                                    getCustomizedState("buyer-rejected"),
                                                    getCustomizedState("canceled-by-seller"),
                                                    getCustomizedState("canceled-by-dig"),
                                                    getCustomizedState("canceled-by-timeout")};
                }

                try
                {
                    xmlReader = new XmlTextReader(strReader);
                    xmlReader.XmlResolver = null;

                    xmlReader.WhitespaceHandling = WhitespaceHandling.None;

                    // The list is cleared and put into update mode before any row is added, and
                    // endUpdate in the finally ends that mode.
                    m_dlgMenu.clearListBox();
                    m_dlgMenu.beginUpdate();
                    // These values are not reset between jobs, so a job whose reply lacks an
                    // element keeps the previous job's value for it.
                    string id = "";
                    string log = "";
                    string chglog = "";
                    string artid = "";
                    string statusName = "";
                    string mode = "";
                    string buyer = "";
                    string seller = "";
                    string date = "";
                    string jobNew = "";
                    string jobDelete = "";
                    string jobUpdate = "";
                    string rawStatus = "";

                    string pId = "";
                    string pName = "";

                    //status block data
                    string st_status = "";
                    string st_description = "";

                    //history block data
                    string histStatus = "";
                    string histDate = "";
                    string histUser = "";

                    string serverId = "";

                    // progress rises by one for each job ID, against the range set by the COUNT
                    // element.
                    int jobcount = 0;
                    int progress = 0;

                    while (xmlReader.Read())
                    {
                        // XML Parser start node
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            xmlTag = xmlTag + ((xmlTag.Length > 0) ? "#" : "") + xmlReader.Name;

                            System.Console.WriteLine("jobdata  " + xmlTag);

                            // Partner and status blocks only feed the filter lists; job elements
                            // build the rows.
                            if (xmlTag == "JOBTABLE#PARTNER#ID")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    pId = xmlReader.ReadString();
                                }
                            }
                            if (xmlTag == "JOBTABLE#PARTNER#NAME")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    pName = xmlReader.ReadString();
                                }
                            }
                            if (xmlTag == "JOBTABLE#STATUS#ID")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    st_status = xmlReader.ReadString();
                                }
                            }
                            if (xmlTag == "JOBTABLE#STATUS#NAME")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    // Status names are stored localized. An unknown status gives
                                    // an empty text, which is dropped when its block ends.
                                    st_description = getCustomizedState(xmlReader.ReadString());
                                }
                            }
                            if (xmlTag == "JOBTABLE#COUNT")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    // Convert.ToInt16 limits the job count to 32767, and the bar
                                    // starts at 1 for this list.
                                    jobcount = Convert.ToInt16(xmlReader.ReadString());
                                    this.setMinMaxValue(1, jobcount);
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#ID")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    // Each job ID moves the bar one step. With a COUNT of 50, the
                                    // bar runs from 1 to 50.
                                    id = xmlReader.ReadString();
                                    ++progress;
                                    this.setValue(progress);
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#LOG")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    log = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#CHGLOG")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    chglog = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#ARTICLE_CHANGE_PROFILE_ID")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    artid = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#STATUS")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    statusName = xmlReader.ReadString();
                                    rawStatus = statusName;
                                    // One job with a status in IsJobOpen sets
                                    // m_openJobExistent for the whole list.
                                    if (IsJobOpen(rawStatus))
                                    {
                                        m_settings.m_openJobExistent = true;
                                    }
                                    statusName = getCustomizedState(rawStatus);
                                    // An empty filter list, meaning all jobs, collects every
                                    // status. The null check comes after Count, so it cannot
                                    // prevent the exception.
                                    if (todoJobstatuslistFinishedJobs.Contains(statusName) || todoJobstatuslistFinishedJobs.Count == 0 || todoJobstatuslistFinishedJobs == null)
                                    {
                                        if (!statuslist.Contains(statusName))
                                            statuslist.Add(statusName);
                                    }
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#MODE")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    mode = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#NEW")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    jobNew = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#UPDATE")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    jobUpdate = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#DELETE")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    jobDelete = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#BUYER")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    // Which partner name is collected depends on the role: sellers
                                    // collect buyers, and buyers collect sellers.
                                    buyer = xmlReader.ReadString();
                                    if (m_settings.m_userRole == "seller")
                                    {
                                        if (!partnerList.Contains(buyer))
                                            partnerList.Add(buyer);
                                    }
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#SELLER")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    seller = xmlReader.ReadString();
                                    if (m_settings.m_userRole == "buyer")
                                    {
                                        if (!partnerList.Contains(seller))
                                            partnerList.Add(seller);
                                    }
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#DATE")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    date = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#HISTORY#STATUS")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    histStatus = xmlReader.ReadString();
                                    histStatus = getCustomizedState(histStatus);
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#HISTORY#DATETIME")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    histDate = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#HISTORY#USER")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    histUser = xmlReader.ReadString();
                                }
                            }
                            else if (xmlTag == "JOBTABLE#JOB#SERVER_ID")
                            {
                                if (xmlReader.MoveToContent() != XmlNodeType.None)
                                {
                                    serverId = xmlReader.ReadString();
                                }
                            }
                        }

                        if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            if (xmlTag == "JOBTABLE#JOB")
                            {
                                bool add = false;

                                // Backslashes in the log and change-log paths are doubled before
                                // the paths go into the Job.
                                Job j1 = new Job(date, seller, buyer, mode, statusName, id, log.Replace("\\", "\\\\"), chglog.Replace("\\", "\\\\"), artid,
                                    jobNew, jobUpdate, jobDelete, rawStatus, serverId);
                                // The history gathered since the previous job belongs to this job,
                                // and the list is then started afresh for the next one.
                                j1.m_jobHistory = new List<Dictionary<string, string>>(history);
                                history = new List<Dictionary<string, string>>();
                                string partner;

                                if (m_settings.m_userRole == "seller")
                                {
                                    partner = buyer;
                                }
                                else
                                {
                                    partner = seller;
                                }


                                // Each row has the columns date, partner, mode, status and id. The
                                // partner is the buyer for sellers and the seller for buyers.
                                string[] row = new string[] { date, partner, mode, statusName, id };
                                // The status text and partner filters match by substring. The
                                // open/finished list can only narrow the result, except where it
                                // re-adds a job when no other filter is set.
                                if (_searchbox != null && _searchbox != "")
                                {
                                    if (statusName.Contains(_searchbox) == true)
                                    {
                                        add = true;
                                    }
                                    else
                                    {
                                        add = false;
                                    }
                                }
                                else
                                {
                                    add = true;
                                }
                                // Traced case by case, the three checks give add = true only when
                                // the status text contains the search text or no search is set,
                                // the partner contains the partner filter or none is set, and the
                                // category list holds the status or is empty. Example: a matching
                                // status with a partner name that lacks the filter text gives
                                // false. The category check cannot raise it again, because that
                                // needs both text filters to be empty.
                                if (_cbSellerBuyer != null && _cbSellerBuyer != "")
                                {
                                    string _cl = (m_settings.m_userRole == "seller") ? buyer : seller;
                                    if (_cl.Contains(_cbSellerBuyer) == true)
                                    {
                                        if (add == false && (_searchbox == null || _searchbox == ""))
                                        {
                                            add = true;
                                        }
                                    }
                                    else
                                    {
                                        add = false;
                                    }
                                }
                                else
                                {
                                    if (add == false && (_searchbox == null || _searchbox == ""))
                                    {
                                        add = true;
                                    }
                                }
                                if (todoJobstatuslistFinishedJobs != null && todoJobstatuslistFinishedJobs.Count > 0)
                                {
                                    if (todoJobstatuslistFinishedJobs.Contains(statusName) == true)
                                    {
                                        if (add == false && (_searchbox == null || _searchbox == "") && (_cbSellerBuyer == null || _cbSellerBuyer == ""))
                                        {
                                            add = true;

                                        }
                                    }
                                    else
                                    {
                                        add = false;
                                    }
                                }
                                // Every job goes into the full job list. Only filtered jobs get a
                                // visible row.
                                m_dlgMenu.addJobList(j1);
                                if (add == true)
                                    m_dlgMenu.addJobRow(row, j1);
                            }
                            if (xmlTag == "JOBTABLE#PARTNER")
                            {
                                // Partner names keep the server's order, and repeats are skipped.
                                if(!sellerBuyerFilterList.Contains(pName))
                                {
                                    sellerBuyerFilterList.Add(pName);
                                }                                
                            }
                            if (xmlTag == "JOBTABLE#STATUS")
                            {
                                // Statuses without a localized text are left out. The sorted list
                                // keeps each text once, in the default string order.
                                if ((st_description.Length > 0) && !tempStatusList.ContainsKey(st_description))
                                {
                                    tempStatusList.Add(st_description, st_description);
                                }
                            }
                            if (xmlTag == "JOBTABLE#JOB#HISTORY")
                            {

                                Dictionary<string, string> item1 = new Dictionary<string, string>();
                                // Each history block becomes one entry with DATETIME, STATUS and
                                // USER. A block that lacks one of them reuses the value from the
                                // previous block.
                                item1.Add("DATETIME", histDate);
                                item1.Add("STATUS", histStatus);
                                item1.Add("USER", histUser);

                                history.Add(item1);

                            }

                            // As in getLogGzs, the closing element's name is taken off the end of
                            // the path.
                            if (xmlTag.EndsWith(xmlReader.Name))
                            {
                                xmlTag = xmlTag.Substring(0, xmlTag.Length - xmlReader.Name.Length);

                                if (xmlTag.EndsWith("#"))
                                    xmlTag = xmlTag.Substring(0, xmlTag.Length - 1);

                            }
                        }

                    }
                    if (m_dlgMenu.getJobRowCount() == 0)
                    {
                        // The menu's no-rows label is shown when the filters left no visible row.
                        m_dlgMenu.setNoRowsLabel(true);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, Globals.RessourceHandler.GetString("lError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Thread.CurrentThread.Abort();
                }
                finally
                {
                    if (xmlReader != null)
                        xmlReader.Close();
                    // Even when the catch aborts the thread, this finally still runs, so the menu
                    // leaves update mode, the filter lists are refilled and the form closes.
                    m_dlgMenu.endUpdate();
                    // Both filter lists start with a localized "[no selection]" entry. Statuses
                    // come sorted through the SortedList.
                    statusFilterList.Insert(0, "[" + Globals.RessourceHandler.GetString("iNoSelection") + "]");
                    statusFilterList.AddRange(tempStatusList.Values);
                    m_dlgMenu.fillStatusFilter(statusFilterList.ToArray());
                    sellerBuyerFilterList.Insert(0, "[" + Globals.RessourceHandler.GetString("iNoSelection") + "]");
                    m_dlgMenu.fillSellerBuyerFilter(sellerBuyerFilterList.ToArray());
                    // The status filter chosen before the reload is selected again after the list
                    // is refilled.
                    m_dlgMenu.SelectItemInStatusFilter(_searchbox);
                    // m_initComplete is set last, after both filters are filled.
                    m_dlgMenu.m_initComplete = true;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Maps a raw server status to its localized message. Unknown statuses give an empty
        /// string, and several raw states share one text.
        /// </summary>
        public string getCustomizedState(string status)
        {
            // Example: both "article-commit-error" and "article-commit-error-notified" give the
            // jobCommitError text. Matching is exact and case-sensitive, and a null status throws
            // at the first Equals.
            string tmpStatus = "";
            if (status.Equals("bmecat-parser-queued")) tmpStatus = Globals.RessourceHandler.GetMessage("bmecatParserQueued");
            else if (status.Equals("bmecat-parser-running")) tmpStatus = Globals.RessourceHandler.GetMessage("bmecatParserRunning");
            else if (status.Equals("bmecat-parser-error")) tmpStatus = Globals.RessourceHandler.GetMessage("bmecatParserError");
            else if (status.Equals("bmecat-parser-error-notified")) tmpStatus = Globals.RessourceHandler.GetMessage("bmecatParserError");
            else if (status.Equals("notify-seller-queued")) tmpStatus = Globals.RessourceHandler.GetMessage("notifySellerQueued");
            else if (status.Equals("waiting-for-seller-commit")) tmpStatus = Globals.RessourceHandler.GetMessage("waitingForSellerCommit");
            else if (status.Equals("notify-buyer-queued")) tmpStatus = Globals.RessourceHandler.GetMessage("notifyBuyerQueued");
            else if (status.Equals("waiting-for-buyer-commit")) tmpStatus = Globals.RessourceHandler.GetMessage("waitingForBuyerCommit");
            else if (status.Equals("buyer-commited")) tmpStatus = Globals.RessourceHandler.GetMessage("buyerCommited");
            else if (status.Equals("waiting-for-commit")) tmpStatus = Globals.RessourceHandler.GetMessage("waitingForCommit");
            else if (status.Equals("seller-rejected")) tmpStatus = Globals.RessourceHandler.GetMessage("sellerRejected");
            else if (status.Equals("buyer-rejected")) tmpStatus = Globals.RessourceHandler.GetMessage("buyerRejected");
            else if (status.Equals("notify-buyer-rejected")) tmpStatus = Globals.RessourceHandler.GetMessage("notifyBuyerRejected");
            else if (status.Equals("canceled-by-seller")) tmpStatus = Globals.RessourceHandler.GetMessage("sellerCanceled");
            else if (status.Equals("finished")) tmpStatus = Globals.RessourceHandler.GetMessage("jobFinished");
            else if (status.Equals("article-commit-running")) tmpStatus = Globals.RessourceHandler.GetMessage("jobCommitRunning");
            else if (status.Equals("article-commit-error")) tmpStatus = Globals.RessourceHandler.GetMessage("jobCommitError");
            else if (status.Equals("article-commit-error-notified")) tmpStatus = Globals.RessourceHandler.GetMessage("jobCommitError");
            else if (status.Equals("canceled-by-timeout")) tmpStatus = Globals.RessourceHandler.GetMessage("jobTimeoutError");
            else if (status.Equals("canceled-by-dig")) tmpStatus = Globals.RessourceHandler.GetMessage("digCanceled");
            else if (status.Equals("sellerFeedback")) tmpStatus = Globals.RessourceHandler.GetMessage("sellerFeedback");
            else if (status.Equals("buyerFeedback")) tmpStatus = Globals.RessourceHandler.GetMessage("buyerFeedback");
            else if (status.Equals("catalogUploaded")) tmpStatus = Globals.RessourceHandler.GetMessage("catalogUploaded");
            else if (status.Equals("parserStarted")) tmpStatus = Globals.RessourceHandler.GetMessage("parserStarted");
            return tmpStatus;
        }

        /// <summary>
        /// Open means any validation, bmecatmaker, parser or commit-waiting state.
        /// "bmecat-parser-error-notified" and the article-commit states do not count as open,
        /// unlike in the open-jobs filter above.
        /// </summary>
        public bool IsJobOpen(string status)
        {
            bool ret = false;
            // States that count as open but have no text in getCustomizedState, such as the
            // validation and bmecatmaker states, show an empty status in the job list while still
            // setting m_openJobExistent.
            if (status.Equals("validation-queued") ||
                    status.Equals("validation-running") ||
                    status.Equals("validation-error") ||
                    status.Equals("validation-error-notified") ||
                    status.Equals("bmecatmaker-queued") ||
                    status.Equals("bmecatmaker-running") ||
                    status.Equals("bmecatmaker-error") ||
                    status.Equals("bmecatmaker-error-notified") ||
                    status.Equals("bmecat-parser-queued") ||
                    status.Equals("bmecat-parser-running") ||
                    status.Equals("bmecat-parser-error") ||
                    status.Equals("notify-seller-queued") ||
                    status.Equals("waiting-for-seller-commit") ||
                    status.Equals("notify-buyer-queued") ||
                    status.Equals("waiting-for-buyer-commit") ||
                    status.Equals("buyer-commited"))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// Makes an SQL string literal: it doubles single quotes and wraps the text in quotes.
        /// </summary>
        public static string quote(String str)
        {
            // Example: it's becomes 'it''s'. A null argument throws at Replace.
            string ret = str;

            ret = ret.Replace("'", "''");
            ret = "'" + ret + "'";


            return ret;
        }
    }
    #endregion

}
