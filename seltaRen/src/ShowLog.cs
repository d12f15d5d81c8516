/*
 * Displays either an article change log in a filterable grid or a plain-text error log in a
 * read-only text box, depending on the constructor flag. The change log is read through OleDb from
 * an Access database that sits beside the log file. When the form is shown, letsGo calls doSearch,
 * which starts a worker thread running showLog. That thread either starts a further thread for
 * loadChangeLog or calls loadErrorLog, and both hand their work back to the UI thread through
 * Invoke. loadChangeLog rebuilds m_query and m_queryParameters from the filter controls and passes
 * the query to fillDataGrid, which binds the shared parameter list in order. During each load a
 * progress dialog runs modally on its own thread until endProgressBar closes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Threading;

namespace seltaRen
{
    /// <summary>
    /// One form serves both log kinds. The unused branch hides its controls at load time instead of
    /// using a separate window.
    /// </summary>
    public class ShowLog : Form
    {
        /// <summary>
        /// These delegates let fillDataGrid and setLbPleaseWaitVisible re-invoke themselves, with
        /// their argument, on the thread that owns the control.
        /// </summary>
        private delegate void fillDataGridDelegate(string query);
        private delegate void setLbPleaseWaitVisibleDelegate(bool visible);

        /// <summary>
        /// Held only to be passed on to the export dialog.
        /// </summary>
        private Settings m_settings;

        private System.Windows.Forms.GroupBox gbLog;
        /// <summary>
        /// For the error log this file is read directly. For the change log, ".chglog" in the path
        /// is replaced by ".mdb" to find the database.
        /// </summary>
        private string m_logPath = "";
        /// <summary>
        /// The initial value is overwritten by buildQueryStringFromSearchMask before every
        /// change-log load. Its current text is also put into the error raised when a query fails.
        /// </summary>
        private string m_query = "SELECT * FROM ArticleChangeLog";
        /// <summary>
        /// Values for the "?" placeholders of m_query, in placeholder order. fillDataGrid reads
        /// this list directly, so it must always belong to the current m_query.
        /// </summary>
        private List<object> m_queryParameters = new List<object>();
        /// <summary>
        /// Set once in the constructor. It picks the branch in showLog and guards both
        /// loadChangeLog and loadErrorLog.
        /// </summary>
        private bool m_showChangeLogPath = true;
        private System.Windows.Forms.CheckBox cbUpdate;
        private System.Windows.Forms.CheckBox cbNew;
        private System.Windows.Forms.CheckBox cbDelete;
        private System.Windows.Forms.Button pbSearch;
        private System.Windows.Forms.TextBox tbErrorLog;
        private System.Windows.Forms.ComboBox ptFunction;
        private System.Windows.Forms.TextBox tbLimit;
        private Label lbPleaseWait;
        private DataGridView dataGridView;
        /// <summary>
        /// Container that owns designer components such as tableBindingSource; it is disposed in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private BindingSource tableBindingSource;
        private System.Windows.Forms.Button pbExport;
        /// <summary>
        /// The grid columns are bound to database fields through DataPropertyName in
        /// InitializeComponent; col1 to col9 show the a_mark_* fields. Their headers are replaced
        /// from resources on Load.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colMode;
        private DataGridViewTextBoxColumn colSupplierAid;
        private DataGridViewTextBoxColumn colDescription;
        private DataGridViewTextBoxColumn col1;
        private DataGridViewTextBoxColumn col2;
        private DataGridViewTextBoxColumn col3;
        private DataGridViewTextBoxColumn col4;
        private DataGridViewTextBoxColumn col5;
        private DataGridViewTextBoxColumn col6;
        private DataGridViewTextBoxColumn col7;
        private DataGridViewTextBoxColumn col8;
        private DataGridViewTextBoxColumn col9;
        private DataGridViewTextBoxColumn colNewPrice;
        private DataGridViewTextBoxColumn colOldPriceAmount;
        private DataGridViewTextBoxColumn colChangePriceAmount;
        private DataGridViewTextBoxColumn colChangedPricePercent;

        /// <summary>
        /// Takes the path of the log file; bShowChangeLog selects the change-log grid (true) or the
        /// plain-text error log (false).
        /// </summary>
        public ShowLog(string logPath, bool bShowChangeLog, Settings settings)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //
            // Make function list box readonly
            ptFunction.DropDownStyle = ComboBoxStyle.DropDownList;

            // Stored before any load starts, because every later load reads it.
            m_logPath = logPath;
            tbErrorLog.ReadOnly = true;

            m_showChangeLogPath = bShowChangeLog;

            m_settings = settings;

            // All three change types start checked, so the first load lists every mode.
            cbNew.Checked = true;
            cbDelete.Checked = true;
            cbUpdate.Checked = true;

            // The label stays hidden until a load actually begins.
            setLbPleaseWaitVisible(false);

            tbLimit.Text = "";
            // Enter in the limit box starts a search, the same as the search button.
            tbLimit.KeyPress += new KeyPressEventHandler(tbLimit_KeyPress);
            Globals.CreateHandles(this);
        }

        //===========================================================================================
        private void tbLimit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter runs a search only when there is a limit; with an empty box nothing happens.
            if (e.KeyChar == "\r".ToCharArray()[0] && tbLimit.Text.Length > 0)
            {
                // Passing false disables the button until showLog enables it again, so repeated
                // Enter presses do not pile up searches.
                doSearch(false);
            }
        }




        /// <summary>
        /// Runs on Shown, so the form is already visible while the first load runs; the button
        /// stays enabled for this first load.
        /// </summary>
        private void letsGo(object sender, EventArgs e)
        {
            // Passing true leaves the button enabled during this first load.
            doSearch(true);
        }

        /// <summary>
        /// Fills the text box from the error log file and hides every change-log control, which
        /// does not apply to a plain-text log. Off the UI thread it re-invokes itself on the
        /// form's thread.
        /// </summary>
        private void loadErrorLog()
        {
            // Once re-invoked through Invoke, the rest of this method, including reading the file,
            // runs on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(loadErrorLog));
                return;
            }
            setLbPleaseWaitVisible(true);
            // In change-log mode this method does nothing between showing and hiding the wait
            // label.
            if (!m_showChangeLogPath)
            {
                if (!tbErrorLog.Visible) tbErrorLog.Visible = true;
                if (dataGridView.Visible) dataGridView.Visible = false;
                cbDelete.Visible = false;
                cbNew.Visible = false;
                cbUpdate.Visible = false;
                pbSearch.Visible = false;
                tbLimit.Visible = false;
                ptFunction.Visible = false;
                pbExport.Visible = false;

                if (File.Exists(m_logPath))
                {
                    // ShowDialog blocks the thread it runs on, so the progress window gets its own
                    // thread while this one reads the file.
                    Thread run = new Thread(new ThreadStart(this.showProgressBar));
                    // Copies the caller's cultures so the progress window uses the same language
                    // as the form.
                    run.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    run.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    run.Start();

                    // The whole file is read into memory at once.
                    TextReader tr = new StreamReader(m_logPath);
                    String sLog = tr.ReadToEnd();
                    tr.Close();

                    // An empty file shows a fixed message instead of a blank box.
                    if (sLog == null || sLog == "")
                    {
                        sLog = "No Errors occured.";
                    }

                    tbErrorLog.Text = sLog;
                    // Closes the progress window and waits for its thread before going on.
                    endProgressBar(run);
                }
                else
                {
                    MessageBox.Show("There is no error log to show!");
                    // Re-enables search here because no progress thread was started.
                    pbSearch.Enabled = true;
                }
            }
            setLbPleaseWaitVisible(false);
        }


        /// <summary>
        /// Entry point of the worker thread started by doSearch. The change log is loaded on a
        /// further thread, so this thread returns without waiting for it.
        /// </summary>
        private void showLog()
        {

            if (m_showChangeLogPath)
            {
                // This local named dataGridView is a Thread; inside this block it hides the grid
                // field of the same name.
                Thread dataGridView = new
                   Thread(new ThreadStart(this.loadChangeLog));
                dataGridView.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                dataGridView.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                // Sets the new thread to MTA. The load itself is marshalled onto the UI thread by
                // loadChangeLog.
                dataGridView.SetApartmentState(ApartmentState.MTA);
                dataGridView.Start();
            }
            else
            {
                loadErrorLog();
            }
            // Runs after loadErrorLog has returned, or right after the change-log thread has
            // started. With the change log, the button can therefore be enabled again while the
            // load is still running.
            Globals.onFormThread(this, delegate { pbSearch.Enabled = true; });
        }

        /// <summary>
        /// Rebuilds the query from the current filter controls just before each load, so the grid
        /// always matches what is shown. Off the UI thread it re-invokes itself on the form's
        /// thread, so that two searches build and run their queries one after the other.
        /// </summary>
        private void loadChangeLog()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(loadChangeLog));
                return;
            }
            setLbPleaseWaitVisible(true);
            if (m_showChangeLogPath)
            {
                if (!dataGridView.Visible) dataGridView.Visible = true;
                if (tbErrorLog.Visible) tbErrorLog.Visible = false;
                // The query and its parameters must be rebuilt before fillDataGrid runs, because
                // fillDataGrid binds whatever m_queryParameters holds at that moment.
                buildQueryStringFromSearchMask();
                fillDataGrid(m_query);
            }
            else
            {
                MessageBox.Show("There is no error log to show!");
                // Unreachable through showLog, which only starts this method when the flag is
                // true.
                pbSearch.Enabled = true;
            }
            setLbPleaseWaitVisible(false);
        }

        private void dataGridView_Scroll(object sender, EventArgs e)
        {
            dataGridView.Refresh();
        }

        /// <summary>
        /// Invariant culture makes "2.5" parse as 2.5 whatever the user's locale. Text that does
        /// not parse, such as "2,5" or "abc", is passed on as a string.
        /// </summary>
        private static object toQueryValue(string text)
        {
            double number;
            // NumberStyles.Float also accepts exponents and surrounding spaces, so " 1e3 " becomes
            // 1000. If parsing fails, the untrimmed original text is returned.
            if (double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return text;
        }

        /// <summary>
        /// Rebuilds m_query and m_queryParameters together; both must come from the same call.
        /// OleDb binds "?" placeholders by position, so parameters are added in the same order as
        /// their placeholders.
        /// </summary>
        private void buildQueryStringFromSearchMask()
        {
            // Convert.ToString turns a null SelectedItem into an empty string. With no function
            // selected, none of the branches below match and the limit adds no condition.
            string function = Convert.ToString(ptFunction.SelectedItem);
            // The column list fixes which fields the grid receives; the columns keep these names
            // for DataPropertyName binding.
            m_query = "SELECT a_mode, a_supplier_aid, a_description_short, a_mark_keywords, a_mark_description_short, a_mark_description_long, a_mark_delivery_time, a_mark_remarks, a_mark_order_unit, a_mark_no_cu_per_ou, a_mark_special_treatment_class, a_mark_special_treatment_class_type, a_new_price, a_old_price, a_changed_price_amount, a_changed_price_percent FROM ArticleChangeLog";
            // Clears old values so parameters from an earlier search are not bound again.
            m_queryParameters.Clear();
            // Collects the whole condition without the WHERE keyword; it stays empty when no
            // filter applies.
            string where = "";
            // The checked modes are ORed inside one pair of brackets. Example: delete and update
            // checked gives " (`a_mode` = 'delete'  OR a_mode = 'update')". With none checked,
            // there is no mode clause.
            if (cbDelete.Checked)
            {
                where = " (`a_mode` = 'delete' ";
            }
            // Each later mode either opens the bracket, if it is the first checked mode, or
            // appends with OR.
            if (cbNew.Checked)
            {
                if (where != "")
                {
                    where += " OR ";
                }
                else
                {
                    where = " (";
                }
                where += "a_mode = 'new'";
            }
            if (cbUpdate.Checked)
            {
                if (where != "")
                {
                    where += " OR ";
                }
                else
                {
                    where = " (";
                }
                where += "a_mode = 'update'";
            }
            // The bracket is closed only if one was opened.
            if (where != "")
            {
                where += ")";
            }

            // An empty limit adds no condition, whatever function is selected.
            if (tbLimit.Text != "")
            {
                // The checks run in this order. "Preisänderung >=" contains only ">", and
                // "Preisänderung <=" contains only "<", so each item reaches exactly one branch.
                if (function.Contains("Suche"))
                {
                    // Wildcards on both sides give a substring match. The limit text is used as
                    // typed, without trimming.
                    string pattern = "%" + tbLimit.Text + "%";
                    where += (where != "") ? " AND (" : " (";
                    where += " a_mode LIKE ?";
                    where += " OR a_buyer_aid LIKE ?";
                    where += " OR a_supplier_aid LIKE ?";
                    where += " OR a_description_short LIKE ?";
                    where += " OR a_new_price LIKE ?)";
                    // One pattern for each of the five LIKE placeholders above. Example: "abc" is
                    // bound five times as "%abc%".
                    for (int i = 0; i < 5; i++)
                    {
                        // Must stay equal to the number of LIKE placeholders above; a different
                        // count would shift every later binding.
                        m_queryParameters.Add(pattern);
                    }
                }
                else if (function.Contains("<"))
                {
                    // A "%" in the limit compares against the percent change, otherwise against
                    // the old price. Example: "5%" becomes 5.0 against a_changed_price_percent;
                    // "12.50" becomes 12.5 against a_old_price.
                    if (tbLimit.Text.Contains("%"))
                    {
                        where += (where != "") ? " AND (" : " (";
                        where += " a_changed_price_percent <= ?)";
                        // The "%" is removed before parsing, so "5%" is bound as the number 5.0.
                        m_queryParameters.Add(toQueryValue(tbLimit.Text.Replace("%", "")));
                    }
                    else
                    {
                        where += (where != "") ? " AND (" : " (";
                        where += " a_old_price <= ?)";
                        // Text that does not parse, such as "12,50", is bound as a string.
                        m_queryParameters.Add(toQueryValue(tbLimit.Text));
                    }
                }
                else if (function.Contains(">"))
                {
                    if (tbLimit.Text.Contains("%"))
                    {
                        where += (where != "") ? " AND (" : " (";
                        where += " a_changed_price_percent >= ?)";
                        // Same handling as the "<" branch, with >= instead of <=.
                        m_queryParameters.Add(toQueryValue(tbLimit.Text.Replace("%", "")));
                    }
                    else
                    {
                        where += (where != "") ? " AND (" : " (";
                        where += " a_old_price >= ?)";
                        m_queryParameters.Add(toQueryValue(tbLimit.Text));
                    }
                }
            }
            if (where != "")
            {
                // Example: only new checked and a search for "abc" appends " WHERE  (a_mode =
                // 'new') AND ( a_mode LIKE ? OR ...)", with five bound patterns.
                m_query += " WHERE " + where;
            }
        }

        /// <summary>
        /// May be called from any thread. Off the UI thread it re-invokes itself on the grid's
        /// thread, because controls may only be touched from the thread that created them.
        /// </summary>
        internal void fillDataGrid(string query)
        {
            // When called off the UI thread, the same query string is passed through unchanged.
            if (dataGridView.InvokeRequired)
                dataGridView.Invoke(
                    new fillDataGridDelegate(this.fillDataGrid), new object[] { query });
            else
            {
                // Stays null until the progress thread starts, so the catch block can tell whether
                // there is a dialog to close.
                Thread run = null;
                try
                {
                    // A fresh DataSet for each load, so Tables[0] below is always the table this
                    // Fill creates.
                    DataSet objDataSet = new DataSet();
                    // The database sits next to the log under the same name. Example:
                    // "upload.chglog" opens "upload.mdb".
                    using (OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + m_logPath.Replace(".chglog", ".mdb") + ";"))
                    {
                        // The adapter and command are not in using blocks; only the connection is.
                        OleDbDataAdapter objAdapter1 = new OleDbDataAdapter();
                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = query;
                        // Parameters are bound in list order, matching the order of the "?"
                        // placeholders in the query.
                        foreach (object parameter in m_queryParameters)
                        {
                            // OleDb ignores the parameter name, so every value can use the same
                            // "?" name.
                            cmd.Parameters.AddWithValue("?", parameter);
                        }
                        cmd.Connection = conn;
                        // The connection is opened before the progress thread starts. If opening
                        // fails, run is still null and no dialog appears.
                        cmd.Connection.Open();
                        objAdapter1.SelectCommand = cmd;

                        // The progress dialog covers only the Fill call and the grid update.
                        run = new Thread(new ThreadStart(this.showProgressBar));
                        run.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                        run.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        run.Start();

                        // The table is named "ArticleChangeLog"; the grid binds it through
                        // Tables[0].
                        objAdapter1.Fill(objDataSet, "ArticleChangeLog");

                        // The grid is hidden while its data source is swapped and shown again
                        // afterwards.
                        dataGridView.Visible = false;
                        // The designer columns pick their fields from this table by
                        // DataPropertyName.
                        dataGridView.DataSource = objDataSet.Tables[0];
                        dataGridView.Visible = true;
                        dataGridView.BringToFront();
                        dataGridView.Refresh();
                        // Closed explicitly here as well as by the enclosing using block.
                        cmd.Connection.Close();

                        // The group box title shows how many rows were loaded.
                        gbLog.Text = Globals.RessourceHandler.GetMessage("changeLog") + " (" + objDataSet.Tables[0].Rows.Count.ToString() + " " + Globals.RessourceHandler.GetMessage("displayedEntries") + ")";
                        // Called inside the try, so a failure after this point does not wait for
                        // the dialog a second time.
                        endProgressBar(run);
                    }
                }
                catch (Exception ex)
                {
                    // Closes any progress dialog before the exception is rethrown.
                    if (run != null)
                        endProgressBar(run);
                    // Any failure is rethrown with the query text attached, so the failing query
                    // can be seen in the message.
                    throw new Exception(Globals.RessourceHandler.GetError("executeQueryFailed", m_query, ex.Message));
                }
            }
        }

        /// <summary>
        /// Shows the progress dialog modally on the calling thread, so each caller starts it on its
        /// own thread.
        /// </summary>
        private void showProgressBar()
        {
            // Uses the parameterless constructor, which is not the export setup used in
            // pbExport_Click.
            selriToProgressBar prog = new selriToProgressBar();
            // Published in a field so endProgressBar, running on another thread, can reach the
            // dialog. Only the most recent dialog is tracked.
            m_progressBar = prog;
            // Blocks this thread until the dialog closes; the thread then ends.
            prog.ShowDialog();
        }

        private selriToProgressBar m_progressBar;

        /// <summary>
        /// Closes the window of a showProgressBar thread and waits for the thread to end. Under
        /// Mono, aborting that thread while it draws its window leaves the display broken.
        /// </summary>
        private void endProgressBar(Thread run)
        {
            // Polls every 50 ms. Each time round, if the dialog exists and has a window handle,
            // Close is posted to the dialog's own thread. The loop repeats until the thread ends,
            // which also covers a dialog not yet created on the first pass.
            while (!run.Join(50))
            {
                selriToProgressBar prog = m_progressBar;
                if (prog != null && prog.IsHandleCreated)
                    prog.BeginInvoke(new MethodInvoker(prog.Close));
            }
            // Cleared so the next load does not find a dialog that is already closed.
            m_progressBar = null;
        }

        /// <summary>
        /// Safe to call from any thread; off the UI thread it marshals itself onto the label's
        /// thread.
        /// </summary>
        internal void setLbPleaseWaitVisible(bool visible)
        {
            // When called off the UI thread, the flag is passed through unchanged.
            if (lbPleaseWait.InvokeRequired)
                lbPleaseWait.Invoke(
                    new setLbPleaseWaitVisibleDelegate(this.setLbPleaseWaitVisible), new object[] { visible });
            else
            {
                // The text is reloaded from resources on every call, replacing the designer text.
                lbPleaseWait.Text = Globals.RessourceHandler.GetMessage("pleaseWaitChangeLog");
                lbPleaseWait.Visible = visible;
            }
        }

        private void pbSearch_Click(object sender, EventArgs e)
        {
            // Disables the button until the worker thread enables it again.
            doSearch(false);
        }

        /// <summary>
        /// Runs the load on a separate thread so the UI stays responsive. enableButton false keeps
        /// the search button disabled until showLog enables it again.
        /// </summary>
        protected void doSearch(bool enableButton)
        {
            // Set on the UI thread before the worker starts, so the button state is already
            // updated when the thread runs.
            pbSearch.Enabled = enableButton;

            // The worker thread copies the caller's cultures so number parsing and resource texts
            // stay the same as on the UI thread.
            Thread run = new Thread(new ThreadStart(showLog));
            run.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            run.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // The thread is not kept; nothing waits for it or reads its result.
            run.Start();
        }

        private void cbNew_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cbUpdate_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void ptFunction_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The export runs in a modal dialog and blocks this window until it closes.
        /// </summary>
        private void pbExport_Click(object sender, EventArgs e)
        {
            // The dialog receives the settings, this form, the export mode and the log path.
            selriToProgressBar frm = new selriToProgressBar(m_settings, this, selriToProgressBar.eDo.ExportChangeLog, this.m_logPath);
            frm.ShowDialog();
        }

        /// <summary>
        /// Runs before Shown, so texts and headers are set before letsGo starts the first load.
        /// </summary>
        private void ShowLog_Load(object sender, EventArgs e)
        {
            //
            // Ressources
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            // Resource texts are applied on Load and replace the designer texts.
            Globals.RessourceHandler.SetControlTexts(this);

            // The window title is a format string; {0} receives the assembly version.
            this.Text = string.Format(this.Text, (Assembly.GetExecutingAssembly().GetName().Version.ToString()));

            // Replaces the German designer headers, including the numbers used for col1 to col9.
            foreach (DataGridViewColumn dgvc in dataGridView.Columns)
            {
                // Each column header comes from the resource key "ShowLog_" plus the column name,
                // for example "ShowLog_colMode".
                dgvc.HeaderText = Globals.RessourceHandler.GetString("ShowLog_" + dgvc.Name);
            }


        }

        /// <summary>
        /// Disposes the designer components container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It binds each grid column to a database field, fills the function list
        /// with its three entries, and wires Load to ShowLog_Load and Shown to letsGo.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowLog));
            this.gbLog = new System.Windows.Forms.GroupBox();
            this.lbPleaseWait = new System.Windows.Forms.Label();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.colMode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSupplierAid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNewPrice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOldPriceAmount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colChangePriceAmount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colChangedPricePercent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tbErrorLog = new System.Windows.Forms.TextBox();
            this.cbDelete = new System.Windows.Forms.CheckBox();
            this.cbNew = new System.Windows.Forms.CheckBox();
            this.cbUpdate = new System.Windows.Forms.CheckBox();
            this.ptFunction = new System.Windows.Forms.ComboBox();
            this.tbLimit = new System.Windows.Forms.TextBox();
            this.pbSearch = new System.Windows.Forms.Button();
            this.tableBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.pbExport = new System.Windows.Forms.Button();
            this.gbLog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableBindingSource)).BeginInit();
            this.SuspendLayout();
            //
            // gbLog
            //
            this.gbLog.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbLog.Controls.Add(this.lbPleaseWait);
            this.gbLog.Controls.Add(this.dataGridView);
            this.gbLog.Controls.Add(this.tbErrorLog);
            this.gbLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbLog.Location = new System.Drawing.Point(3, 40);
            this.gbLog.Margin = new System.Windows.Forms.Padding(3, 3, 3, 50);
            this.gbLog.Name = "gbLog";
            this.gbLog.Padding = new System.Windows.Forms.Padding(5);
            this.gbLog.Size = new System.Drawing.Size(626, 433);
            this.gbLog.TabIndex = 0;
            this.gbLog.TabStop = false;
            this.gbLog.Text = "Log";
            //
            // lbPleaseWait
            //
            this.lbPleaseWait.AutoSize = true;
            this.lbPleaseWait.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.lbPleaseWait.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbPleaseWait.Location = new System.Drawing.Point(114, 196);
            this.lbPleaseWait.MinimumSize = new System.Drawing.Size(35, 13);
            this.lbPleaseWait.Name = "lbPleaseWait";
            this.lbPleaseWait.Size = new System.Drawing.Size(431, 20);
            this.lbPleaseWait.TabIndex = 10;
            this.lbPleaseWait.Text = "Bitte haben sie Geduld. Das Protokoll wird geladen...";
            this.lbPleaseWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // dataGridView
            //
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colMode,
            this.colSupplierAid,
            this.colDescription,
            this.col1,
            this.col2,
            this.col3,
            this.col4,
            this.col5,
            this.col6,
            this.col7,
            this.col8,
            this.col9,
            this.colNewPrice,
            this.colOldPriceAmount,
            this.colChangePriceAmount,
            this.colChangedPricePercent});
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(5, 18);
            this.dataGridView.Margin = new System.Windows.Forms.Padding(3, 3, 3, 30);
            this.dataGridView.MinimumSize = new System.Drawing.Size(616, 373);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(616, 410);
            this.dataGridView.TabIndex = 11;
            //
            // colMode
            //
            this.colMode.DataPropertyName = "a_mode";
            this.colMode.Frozen = true;
            this.colMode.HeaderText = "Modus";
            this.colMode.Name = "colMode";
            this.colMode.ReadOnly = true;
            this.colMode.Width = 64;
            //
            // colSupplierAid
            //
            this.colSupplierAid.DataPropertyName = "a_supplier_aid";
            this.colSupplierAid.Frozen = true;
            this.colSupplierAid.HeaderText = "Artikel ID";
            this.colSupplierAid.Name = "colSupplierAid";
            this.colSupplierAid.ReadOnly = true;
            this.colSupplierAid.Width = 75;
            //
            // colDescription
            //
            this.colDescription.DataPropertyName = "a_description_short";
            this.colDescription.HeaderText = "Beschreibung";
            this.colDescription.Name = "colDescription";
            this.colDescription.ReadOnly = true;
            this.colDescription.Width = 97;
            //
            // col1
            //
            this.col1.DataPropertyName = "a_mark_keywords";
            this.col1.HeaderText = "1";
            this.col1.Name = "col1";
            this.col1.ReadOnly = true;
            this.col1.Width = 38;
            //
            // col2
            //
            this.col2.DataPropertyName = "a_mark_description_short";
            this.col2.HeaderText = "2";
            this.col2.Name = "col2";
            this.col2.ReadOnly = true;
            this.col2.Width = 38;
            //
            // col3
            //
            this.col3.DataPropertyName = "a_mark_description_long";
            this.col3.HeaderText = "3";
            this.col3.Name = "col3";
            this.col3.ReadOnly = true;
            this.col3.Width = 38;
            //
            // col4
            //
            this.col4.DataPropertyName = "a_mark_delivery_time";
            this.col4.HeaderText = "4";
            this.col4.Name = "col4";
            this.col4.ReadOnly = true;
            this.col4.Width = 38;
            //
            // col5
            //
            this.col5.DataPropertyName = "a_mark_remarks";
            this.col5.HeaderText = "5";
            this.col5.Name = "col5";
            this.col5.ReadOnly = true;
            this.col5.Width = 38;
            //
            // col6
            //
            this.col6.DataPropertyName = "a_mark_order_unit";
            this.col6.HeaderText = "6";
            this.col6.Name = "col6";
            this.col6.ReadOnly = true;
            this.col6.Width = 38;
            //
            // col7
            //
            this.col7.DataPropertyName = "a_mark_no_cu_per_ou";
            this.col7.HeaderText = "7";
            this.col7.Name = "col7";
            this.col7.ReadOnly = true;
            this.col7.Width = 38;
            //
            // col8
            //
            this.col8.DataPropertyName = "a_mark_special_treatment_class";
            this.col8.HeaderText = "8";
            this.col8.Name = "col8";
            this.col8.ReadOnly = true;
            this.col8.Width = 38;
            //
            // col9
            //
            this.col9.DataPropertyName = "a_mark_special_treatment_class_type";
            this.col9.HeaderText = "9";
            this.col9.Name = "col9";
            this.col9.ReadOnly = true;
            this.col9.Width = 38;
            //
            // colNewPrice
            //
            this.colNewPrice.DataPropertyName = "a_new_price";
            this.colNewPrice.HeaderText = "Neuer Preis";
            this.colNewPrice.Name = "colNewPrice";
            this.colNewPrice.ReadOnly = true;
            this.colNewPrice.Width = 87;
            //
            // colOldPriceAmount
            //
            this.colOldPriceAmount.DataPropertyName = "a_old_price";
            this.colOldPriceAmount.HeaderText = "Alter Preis";
            this.colOldPriceAmount.Name = "colOldPriceAmount";
            this.colOldPriceAmount.ReadOnly = true;
            this.colOldPriceAmount.Width = 79;
            //
            // colChangePriceAmount
            //
            this.colChangePriceAmount.DataPropertyName = "a_changed_price_amount";
            this.colChangePriceAmount.HeaderText = "Preisänderung Betrag";
            this.colChangePriceAmount.Name = "colChangePriceAmount";
            this.colChangePriceAmount.ReadOnly = true;
            this.colChangePriceAmount.Width = 134;
            //
            // colChangedPricePercent
            //
            this.colChangedPricePercent.DataPropertyName = "a_changed_price_percent";
            this.colChangedPricePercent.HeaderText = "Preisänderung %";
            this.colChangedPricePercent.Name = "colChangedPricePercent";
            this.colChangedPricePercent.ReadOnly = true;
            this.colChangedPricePercent.Width = 111;
            //
            // tbErrorLog
            //
            this.tbErrorLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbErrorLog.Location = new System.Drawing.Point(5, 18);
            this.tbErrorLog.Multiline = true;
            this.tbErrorLog.Name = "tbErrorLog";
            this.tbErrorLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbErrorLog.Size = new System.Drawing.Size(616, 410);
            this.tbErrorLog.TabIndex = 7;
            //
            // cbDelete
            //
            this.cbDelete.AutoSize = true;
            this.cbDelete.Location = new System.Drawing.Point(8, 17);
            this.cbDelete.Name = "cbDelete";
            this.cbDelete.Size = new System.Drawing.Size(55, 17);
            this.cbDelete.TabIndex = 0;
            this.cbDelete.Text = "delete";
            this.cbDelete.UseVisualStyleBackColor = true;
            //
            // cbNew
            //
            this.cbNew.AutoSize = true;
            this.cbNew.Location = new System.Drawing.Point(69, 17);
            this.cbNew.Name = "cbNew";
            this.cbNew.Size = new System.Drawing.Size(46, 17);
            this.cbNew.TabIndex = 1;
            this.cbNew.Text = "new";
            this.cbNew.UseVisualStyleBackColor = true;
            this.cbNew.CheckedChanged += new System.EventHandler(this.cbNew_CheckedChanged);
            //
            // cbUpdate
            //
            this.cbUpdate.AutoSize = true;
            this.cbUpdate.Location = new System.Drawing.Point(121, 17);
            this.cbUpdate.Name = "cbUpdate";
            this.cbUpdate.Size = new System.Drawing.Size(59, 17);
            this.cbUpdate.TabIndex = 2;
            this.cbUpdate.Text = "update";
            this.cbUpdate.UseVisualStyleBackColor = true;
            this.cbUpdate.CheckedChanged += new System.EventHandler(this.cbUpdate_CheckedChanged);
            //
            // ptFunction
            //
            this.ptFunction.FormattingEnabled = true;
            this.ptFunction.Items.AddRange(new object[] {
            "Suche",
            "Preisänderung >=",
            "Preisänderung <="});
            this.ptFunction.Location = new System.Drawing.Point(186, 15);
            this.ptFunction.MaxDropDownItems = 3;
            this.ptFunction.Name = "ptFunction";
            this.ptFunction.Size = new System.Drawing.Size(104, 21);
            this.ptFunction.TabIndex = 8;
            this.ptFunction.SelectedIndexChanged += new System.EventHandler(this.ptFunction_SelectedIndexChanged);
            //
            // tbLimit
            //
            this.tbLimit.Location = new System.Drawing.Point(296, 15);
            this.tbLimit.Name = "tbLimit";
            this.tbLimit.Size = new System.Drawing.Size(207, 20);
            this.tbLimit.TabIndex = 9;
            //
            // pbSearch
            //
            this.pbSearch.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbSearch.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbSearch.Location = new System.Drawing.Point(509, 13);
            this.pbSearch.Name = "pbSearch";
            this.pbSearch.Size = new System.Drawing.Size(39, 23);
            this.pbSearch.TabIndex = 6;
            this.pbSearch.Text = "Los";
            this.pbSearch.UseVisualStyleBackColor = false;
            this.pbSearch.Click += new System.EventHandler(this.pbSearch_Click);
            //
            // tableBindingSource
            //
            this.tableBindingSource.DataSource = typeof(ADOX._Table);
            //
            // pbExport
            //
            this.pbExport.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.pbExport.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pbExport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pbExport.ForeColor = System.Drawing.Color.Black;
            this.pbExport.Location = new System.Drawing.Point(551, 13);
            this.pbExport.Name = "pbExport";
            this.pbExport.Size = new System.Drawing.Size(75, 23);
            this.pbExport.TabIndex = 10;
            this.pbExport.Text = "Export";
            this.pbExport.Click += new System.EventHandler(this.pbExport_Click);
            //
            // ShowLog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(632, 476);
            this.Controls.Add(this.pbExport);
            this.Controls.Add(this.pbSearch);
            this.Controls.Add(this.tbLimit);
            this.Controls.Add(this.ptFunction);
            this.Controls.Add(this.cbUpdate);
            this.Controls.Add(this.cbNew);
            this.Controls.Add(this.cbDelete);
            this.Controls.Add(this.gbLog);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ShowLog";
            this.Padding = new System.Windows.Forms.Padding(3, 40, 3, 3);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "selriTo Upload";
            this.Load += new System.EventHandler(this.ShowLog_Load);
            this.Shown += new System.EventHandler(this.letsGo);
            this.gbLog.ResumeLayout(false);
            this.gbLog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
