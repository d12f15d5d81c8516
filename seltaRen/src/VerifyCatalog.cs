/*
 * Checks a catalog file on a worker thread started by the constructor and decides whether the
 * Forward step to the upload is allowed. verifyCatalog loads the partner template into
 * CatalogDefinition objects, checks mandatory and requires rules, loads eClass codes and branches
 * by file type. BMEcat XML is read twice: to count products and find the product and group paths,
 * then to check each product and copy passing ones into a _clean.xml file. Excel rows are read
 * through COM interop in blocks; passing rows go to BmeCatXml. Logged errors, warnings and article
 * counters set the outcome, the stored catalog path and the paged log view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Excel = Microsoft.Office.Interop.Excel;

namespace seltaRen
{
	/// <summary>
	/// Zusammenfassung für VerifyCatalog.
	/// </summary>
	public partial class VerifyCatalog : System.Windows.Forms.Form
	{
		/// <summary>
		/// First data row of the Excel sheet. Only findCatalogDef assigns it, to 2 when the header
		/// sits in row 1 and to 3 when it needs row 2 as well. verifyCatalog treats any value above
		/// zero as the sign that the Excel path ran, and then takes the catalog path from
		/// m_bmeCatalogXml instead of the _clean.xml name.
		/// </summary>
		private int m_xlsStartRow = 0;

		/// <summary>
		/// Formular, das vor diesem angezeigt wird.
		/// </summary>
		private Form prevForm;

		/// <summary>
		/// Taken from prevForm when that form is a Menu, otherwise from the menu argument; passed
		/// on unchanged to UploadCatalog.
		/// </summary>
		private Menu mainMenu;

		/// <summary>
		/// Zentrale Applikationseinstellungen.
		/// </summary>
		private Settings m_settings;

		/// <summary>
		/// Thread für die Verifikationsroutine.
		/// </summary>
		private Thread m_tVerify;

		/// <summary>
		/// Receives each error-free Excel row through fillData and writeArticleIntoXml.
		/// xlVerifyCatalog sets its m_catalogPath to the workbook path, and verifyCatalog copies
		/// m_catalogPath back into the settings after an Excel run.
		/// </summary>
		private BmeCatXml m_bmeCatalogXml;
		/// <summary>
		/// Which of the two log lists the paging buttons page through; set by btnShowErrors_Click
		/// and btnShowWarnings_Click.
		/// </summary>
		private LogType m_currentLogType;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button bHelp;
		private System.Windows.Forms.Button bBack;
		private System.Windows.Forms.Button bForward;
		private System.Windows.Forms.Button bExit;
		private System.Windows.Forms.GroupBox gbVerify;
		private System.Windows.Forms.Label lAction;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lState;
		private System.Windows.Forms.Button bAbort;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ListView lvProtokoll;
		private System.Windows.Forms.ColumnHeader chRow;
		private System.Windows.Forms.ColumnHeader chError;
		private System.Windows.Forms.ColumnHeader chDescr;
		private System.Windows.Forms.ColumnHeader chElement;
		private System.Windows.Forms.Button pbExportLog;
		private System.Windows.Forms.Button btnShowErrors;
		private System.Windows.Forms.Button btnShowWarnings;
		private System.Windows.Forms.Label lbLogMax;
		private System.Windows.Forms.Label lbLogText;
		private System.Windows.Forms.Label lbLogFromTo;
		private System.Windows.Forms.Button btnLogLast;
		private System.Windows.Forms.Button btnLogNext;
		private System.Windows.Forms.Button btnLogPrev;
		private System.Windows.Forms.Button btnLogFirst;
		private System.Windows.Forms.Label lbWarningCount;
		private System.Windows.Forms.Label lbErrorCount;
		private System.Windows.Forms.ColumnHeader chSupplierAid;

		/// <summary>
		/// Per-article results, counted once for each product (BMEcat) or non-empty row (Excel).
		/// verifyCatalog reads them after the run to choose the label text, the Forward state and
		/// the catalog path.
		/// </summary>
		private int m_correctArticles = 0;
		private int m_incorrectArticles = 0;
		private int m_articleCount = 0;

		/// <summary>
		/// Paging state of the log view: m_currentLogPos is the index of the first entry shown,
		/// m_maxLogPos the entry count of the selected list, and m_logStep the page size.
		/// </summary>
		private int m_currentLogPos = 0;
		private int m_maxLogPos = 0;
		private int m_logStep = 500;
		/// <summary>
		/// Counted in AddLogEntry, one per log entry, so a single article with three problems adds
		/// three; verifyCatalog compares m_errorCount, not the article counters, when it picks the
		/// with-errors outcome.
		/// </summary>
		private int m_errorCount = 0;
		private int m_warningCount = 0;

		/// <summary>
		/// Set by parseCatalogTemplate from the HEADERCHECKTYPE element; findCatalogDef uses it to
		/// decide whether the Excel header must match both the display name and the technical name,
		/// or the technical name alone.
		/// </summary>
		private eHeaderCheckType m_headerCheckType = eHeaderCheckType.Both;

		/// <summary>
		/// Holds every error and warning entry, keyed by type. Both keys are added in the
		/// constructor; ShowLog pages through these lists after the run.
		/// </summary>
		private Dictionary<LogType, List<LogEntry>> log = new Dictionary<LogType, List<LogEntry>>();

		// Set before the verification thread starts, which reads it when it ends; the
		// unattended upload is the command-line mode.
		private bool commandLineMode = Settings.isUnattendedUpload();

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Diese Klasse prüft den im Settings-Objekt vorliegenden Pfad der Quelldatei.
		/// Bestätigt der Benutzer den Start des Verifiziervorgangs, wird ein Background-Thread auf den
		/// Import der Produktdaten in das UploadCatalog-Objekt angesetzt, 
		/// der die Übergabe des Objekts an die Klasse UploadCatalog vorbereitet.
		/// </summary>
		/// <param name="prevForm">Formular, das vor diesem angezeigt wird.</param>
		/// <param name="settings">Zentrale Einstellungsdaten der Applikation.</param>
		/// <param name="menu">Hauptmenü, falls das vorherige Formular nicht das Menü ist.</param>
		public VerifyCatalog(Form prevForm, Settings settings, Menu menu)
		{
			// Must run first: every control touched below is created in InitializeComponent.
			InitializeComponent();

			m_settings = settings;

			this.prevForm = prevForm;

			// Both keys are created up front because AddLogEntry, ShowLog and the show buttons
			// index the dictionary directly, which throws KeyNotFoundException for a missing key.
			log.Add(LogType.Error, new List<LogEntry>());
			log.Add(LogType.Warning, new List<LogEntry>());

			// A Menu as previous form wins over the menu argument; if neither applies, mainMenu
			// stays null and is passed on as null.
			if(prevForm is Menu)
			{
				mainMenu=prevForm as Menu;
			}
			else if(menu!=null)
			{
				mainMenu=menu;
			}

			// The new page takes the previous form's position and replaces it on screen; Back is
			// only usable when there is a form to return to.
			if (prevForm!=null)
			{
				Location = prevForm.Location;
				prevForm.Hide();
				bBack.Enabled=true;
			}
			else
				bBack.Enabled=false;
			
			// Forward stays off until verifyCatalog reaches an outcome that allows going on.
			bForward.Enabled=false;
			lAction.Text="";
			// Placeholder range until the article or row count is known; the verification paths
			// set the real maximum.
			progressBar.Minimum=0;
			progressBar.Maximum=1;
			progressBar.Value=0;

			m_bmeCatalogXml=new BmeCatXml();
			
			//Den Verifikationsthread verifyCatalog() alle arbeiten lassen :-)

			m_tVerify=new Thread(new ThreadStart(verifyCatalog));
			// The worker takes over the UI thread's cultures, so double.Parse, date formatting and
			// resource texts on the worker behave as on the UI thread.
			m_tVerify.CurrentCulture=Thread.CurrentThread.CurrentCulture;
			m_tVerify.CurrentUICulture=Thread.CurrentThread.CurrentUICulture;
			Globals.CreateHandles(this);
			bAbort.Visible=true;
			// Export stays off until the verification has put entries into the list view.
			pbExportLog.Enabled = false;
			// Verification runs as soon as the form is constructed, before it is shown; every
			// button handler below has to allow for a thread that is still alive.
			m_tVerify.Start();

		}

		/// <summary>
		/// Bereinigung nach Beenden der Anwendung.
		/// </summary>
		/// <param name="disposing">true, wenn verwaltet, sonst false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerifyCatalog));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.bHelp = new System.Windows.Forms.Button();
			this.bBack = new System.Windows.Forms.Button();
			this.bForward = new System.Windows.Forms.Button();
			this.bExit = new System.Windows.Forms.Button();
			this.gbVerify = new System.Windows.Forms.GroupBox();
			this.lbWarningCount = new System.Windows.Forms.Label();
			this.lbErrorCount = new System.Windows.Forms.Label();
			this.btnLogLast = new System.Windows.Forms.Button();
			this.btnLogNext = new System.Windows.Forms.Button();
			this.btnLogPrev = new System.Windows.Forms.Button();
			this.btnLogFirst = new System.Windows.Forms.Button();
			this.lbLogMax = new System.Windows.Forms.Label();
			this.lbLogText = new System.Windows.Forms.Label();
			this.lbLogFromTo = new System.Windows.Forms.Label();
			this.btnShowErrors = new System.Windows.Forms.Button();
			this.btnShowWarnings = new System.Windows.Forms.Button();
			this.lvProtokoll = new System.Windows.Forms.ListView();
			this.chRow = new System.Windows.Forms.ColumnHeader();
			this.chSupplierAid = new System.Windows.Forms.ColumnHeader();
			this.chElement = new System.Windows.Forms.ColumnHeader();
			this.chError = new System.Windows.Forms.ColumnHeader();
			this.chDescr = new System.Windows.Forms.ColumnHeader();
			this.lState = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lAction = new System.Windows.Forms.Label();
			this.bAbort = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pbExportLog = new System.Windows.Forms.Button();
			this.gbVerify.SuspendLayout();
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
			this.bBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bBack.ForeColor = System.Drawing.Color.Black;
			this.bBack.Location = new System.Drawing.Point(390, 448);
			this.bBack.Name = "bBack";
			this.bBack.Size = new System.Drawing.Size(75, 23);
			this.bBack.TabIndex = 6;
			this.bBack.Text = "<< &Zurück";
			this.bBack.Click += new System.EventHandler(this.bBack_Click);
			// 
			// bForward
			// 
			this.bForward.BackgroundImage = global::seltaRen.Properties.Resources.button;
			this.bForward.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.bForward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bForward.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bForward.ForeColor = System.Drawing.Color.Black;
			this.bForward.Location = new System.Drawing.Point(471, 448);
			this.bForward.Name = "bForward";
			this.bForward.Size = new System.Drawing.Size(75, 23);
			this.bForward.TabIndex = 7;
			this.bForward.Text = "&Weiter >>";
			this.bForward.Click += new System.EventHandler(this.bForward_Click);
			// 
			// bExit
			// 
			this.bExit.BackgroundImage = global::seltaRen.Properties.Resources.button;
			this.bExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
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
			// gbVerify
			// 
			this.gbVerify.Controls.Add(this.lbWarningCount);
			this.gbVerify.Controls.Add(this.lbErrorCount);
			this.gbVerify.Controls.Add(this.btnLogLast);
			this.gbVerify.Controls.Add(this.btnLogNext);
			this.gbVerify.Controls.Add(this.btnLogPrev);
			this.gbVerify.Controls.Add(this.btnLogFirst);
			this.gbVerify.Controls.Add(this.lbLogMax);
			this.gbVerify.Controls.Add(this.lbLogText);
			this.gbVerify.Controls.Add(this.lbLogFromTo);
			this.gbVerify.Controls.Add(this.btnShowErrors);
			this.gbVerify.Controls.Add(this.btnShowWarnings);
			this.gbVerify.Controls.Add(this.lvProtokoll);
			this.gbVerify.Controls.Add(this.lState);
			this.gbVerify.Controls.Add(this.progressBar);
			this.gbVerify.Controls.Add(this.lAction);
			this.gbVerify.ForeColor = System.Drawing.Color.Gray;
			this.gbVerify.Location = new System.Drawing.Point(16, 156);
			this.gbVerify.Name = "gbVerify";
			this.gbVerify.Size = new System.Drawing.Size(600, 278);
			this.gbVerify.TabIndex = 9;
			this.gbVerify.TabStop = false;
			this.gbVerify.Text = "Verifizierung";
			// 
			// lbWarningCount
			// 
			this.lbWarningCount.AutoSize = true;
			this.lbWarningCount.Location = new System.Drawing.Point(191, 94);
			this.lbWarningCount.Name = "lbWarningCount";
			this.lbWarningCount.Size = new System.Drawing.Size(72, 13);
			this.lbWarningCount.TabIndex = 16;
			this.lbWarningCount.Text = "0 Warnungen";
			// 
			// lbErrorCount
			// 
			this.lbErrorCount.AutoSize = true;
			this.lbErrorCount.Location = new System.Drawing.Point(110, 94);
			this.lbErrorCount.Name = "lbErrorCount";
			this.lbErrorCount.Size = new System.Drawing.Size(45, 13);
			this.lbErrorCount.TabIndex = 15;
			this.lbErrorCount.Text = "0 Fehler";
			// 
			// btnLogLast
			// 
			this.btnLogLast.Location = new System.Drawing.Point(378, 87);
			this.btnLogLast.Name = "btnLogLast";
			this.btnLogLast.Size = new System.Drawing.Size(27, 23);
			this.btnLogLast.TabIndex = 14;
			this.btnLogLast.Text = ">>";
			this.btnLogLast.UseVisualStyleBackColor = true;
			this.btnLogLast.Visible = false;
			this.btnLogLast.Click += new System.EventHandler(this.btnLogLast_Click);
			// 
			// btnLogNext
			// 
			this.btnLogNext.Location = new System.Drawing.Point(345, 87);
			this.btnLogNext.Name = "btnLogNext";
			this.btnLogNext.Size = new System.Drawing.Size(27, 23);
			this.btnLogNext.TabIndex = 13;
			this.btnLogNext.Text = ">";
			this.btnLogNext.UseVisualStyleBackColor = true;
			this.btnLogNext.Visible = false;
			this.btnLogNext.Click += new System.EventHandler(this.btnLogNext_Click);
			// 
			// btnLogPrev
			// 
			this.btnLogPrev.Location = new System.Drawing.Point(312, 87);
			this.btnLogPrev.Name = "btnLogPrev";
			this.btnLogPrev.Size = new System.Drawing.Size(27, 23);
			this.btnLogPrev.TabIndex = 12;
			this.btnLogPrev.Text = "<";
			this.btnLogPrev.UseVisualStyleBackColor = true;
			this.btnLogPrev.Visible = false;
			this.btnLogPrev.Click += new System.EventHandler(this.btnLogPrev_Click);
			// 
			// btnLogFirst
			// 
			this.btnLogFirst.Location = new System.Drawing.Point(279, 87);
			this.btnLogFirst.Name = "btnLogFirst";
			this.btnLogFirst.Size = new System.Drawing.Size(27, 23);
			this.btnLogFirst.TabIndex = 11;
			this.btnLogFirst.Text = "<<";
			this.btnLogFirst.UseVisualStyleBackColor = true;
			this.btnLogFirst.Visible = false;
			this.btnLogFirst.Click += new System.EventHandler(this.btnLogFirst_Click);
			// 
			// lbLogMax
			// 
			this.lbLogMax.AutoSize = true;
			this.lbLogMax.Location = new System.Drawing.Point(211, 94);
			this.lbLogMax.Name = "lbLogMax";
			this.lbLogMax.Size = new System.Drawing.Size(43, 13);
			this.lbLogMax.TabIndex = 10;
			this.lbLogMax.Text = "150000";
			this.lbLogMax.Visible = false;
			// 
			// lbLogText
			// 
			this.lbLogText.AutoSize = true;
			this.lbLogText.Location = new System.Drawing.Point(180, 94);
			this.lbLogText.Name = "lbLogText";
			this.lbLogText.Size = new System.Drawing.Size(25, 13);
			this.lbLogText.TabIndex = 9;
			this.lbLogText.Text = "von";
			this.lbLogText.Visible = false;
			// 
			// lbLogFromTo
			// 
			this.lbLogFromTo.AutoSize = true;
			this.lbLogFromTo.Location = new System.Drawing.Point(110, 94);
			this.lbLogFromTo.Name = "lbLogFromTo";
			this.lbLogFromTo.Size = new System.Drawing.Size(64, 13);
			this.lbLogFromTo.TabIndex = 8;
			this.lbLogFromTo.Text = "1000 - 1000";
			this.lbLogFromTo.Visible = false;
			// 
			// btnShowErrors
			// 
			this.btnShowErrors.BackgroundImage = global::seltaRen.Properties.Resources.button;
			this.btnShowErrors.Enabled = false;
			this.btnShowErrors.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.btnShowErrors.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnShowErrors.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnShowErrors.ForeColor = System.Drawing.Color.Black;
			this.btnShowErrors.Location = new System.Drawing.Point(411, 87);
			this.btnShowErrors.Name = "btnShowErrors";
			this.btnShowErrors.Size = new System.Drawing.Size(82, 23);
			this.btnShowErrors.TabIndex = 7;
			this.btnShowErrors.Text = "Fehler";
			this.btnShowErrors.UseVisualStyleBackColor = true;
			this.btnShowErrors.Click += new System.EventHandler(this.btnShowErrors_Click);
			// 
			// btnShowWarnings
			// 
			this.btnShowWarnings.BackgroundImage = global::seltaRen.Properties.Resources.button;
			this.btnShowWarnings.Enabled = false;
			this.btnShowWarnings.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.btnShowWarnings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnShowWarnings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnShowWarnings.ForeColor = System.Drawing.Color.Black;
			this.btnShowWarnings.Location = new System.Drawing.Point(499, 87);
			this.btnShowWarnings.Name = "btnShowWarnings";
			this.btnShowWarnings.Size = new System.Drawing.Size(82, 23);
			this.btnShowWarnings.TabIndex = 6;
			this.btnShowWarnings.Text = "Warnungen";
			this.btnShowWarnings.UseVisualStyleBackColor = true;
			this.btnShowWarnings.Click += new System.EventHandler(this.btnShowWarnings_Click);
			// 
			// lvProtokoll
			// 
			this.lvProtokoll.AllowColumnReorder = true;
			this.lvProtokoll.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chRow,
            this.chSupplierAid,
            this.chElement,
            this.chError,
            this.chDescr});
			this.lvProtokoll.Location = new System.Drawing.Point(16, 113);
			this.lvProtokoll.MultiSelect = false;
			this.lvProtokoll.Name = "lvProtokoll";
			this.lvProtokoll.Size = new System.Drawing.Size(565, 159);
			this.lvProtokoll.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvProtokoll.TabIndex = 5;
			this.lvProtokoll.UseCompatibleStateImageBehavior = false;
			this.lvProtokoll.View = System.Windows.Forms.View.Details;
			this.lvProtokoll.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvProtokoll_ColumnClick);
			// 
			// chRow
			// 
			this.chRow.Name = "chRow";
			this.chRow.Text = "Zeile";
			// 
			// chSupplierAid
			// 
			this.chSupplierAid.Name = "chSupplierAid";
			this.chSupplierAid.Text = "Artikel ID";
			// 
			// chElement
			// 
			this.chElement.Name = "chElement";
			this.chElement.Text = "Element";
			this.chElement.Width = 250;
			// 
			// chError
			// 
			this.chError.Name = "chError";
			this.chError.Text = "Error";
			this.chError.Width = 200;
			// 
			// chDescr
			// 
			this.chDescr.Name = "chDescr";
			this.chDescr.Text = "Beschreibung";
			this.chDescr.Width = 500;
			// 
			// lState
			// 
			this.lState.ForeColor = System.Drawing.Color.Black;
			this.lState.Location = new System.Drawing.Point(13, 94);
			this.lState.Name = "lState";
			this.lState.Size = new System.Drawing.Size(100, 16);
			this.lState.TabIndex = 4;
			this.lState.Text = "Statusmeldungen";
			// 
			// progressBar
			// 
			this.progressBar.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.progressBar.Location = new System.Drawing.Point(16, 58);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(565, 23);
			this.progressBar.TabIndex = 1;
			// 
			// lAction
			// 
			this.lAction.ForeColor = System.Drawing.Color.Black;
			this.lAction.Location = new System.Drawing.Point(13, 16);
			this.lAction.Name = "lAction";
			this.lAction.Size = new System.Drawing.Size(568, 39);
			this.lAction.TabIndex = 0;
			this.lAction.Text = "Aktion";
			// 
			// bAbort
			// 
			this.bAbort.BackgroundImage = global::seltaRen.Properties.Resources.button;
			this.bAbort.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.bAbort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bAbort.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bAbort.ForeColor = System.Drawing.Color.Black;
			this.bAbort.Location = new System.Drawing.Point(88, 448);
			this.bAbort.Name = "bAbort";
			this.bAbort.Size = new System.Drawing.Size(161, 23);
			this.bAbort.TabIndex = 10;
			this.bAbort.Text = "Verifizierung &abbrechen";
			this.bAbort.Visible = false;
			this.bAbort.VisibleChanged += new System.EventHandler(this.bAbort_VisibilityChanged);
			this.bAbort.Click += new System.EventHandler(this.bAbort_Click);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.BackgroundImage = global::seltaRen.Properties.Resources.catman_logo_new;
			this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.panel2.Location = new System.Drawing.Point(14, 2);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(630, 150);
			this.panel2.TabIndex = 3;
			// 
			// pbExportLog
			// 
			this.pbExportLog.BackgroundImage = global::seltaRen.Properties.Resources.button;
			this.pbExportLog.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			this.pbExportLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.pbExportLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.pbExportLog.ForeColor = System.Drawing.Color.Black;
			this.pbExportLog.Location = new System.Drawing.Point(255, 448);
			this.pbExportLog.Name = "pbExportLog";
			this.pbExportLog.Size = new System.Drawing.Size(129, 23);
			this.pbExportLog.TabIndex = 11;
			this.pbExportLog.Text = "Export Protokoll";
			this.pbExportLog.UseVisualStyleBackColor = true;
			this.pbExportLog.Click += new System.EventHandler(this.pbExportLog_Click);
			// 
			// VerifyCatalog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(634, 478);
			this.Controls.Add(this.pbExportLog);
			this.Controls.Add(this.bAbort);
			this.Controls.Add(this.gbVerify);
			this.Controls.Add(this.bExit);
			this.Controls.Add(this.bForward);
			this.Controls.Add(this.bBack);
			this.Controls.Add(this.bHelp);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.panel2);
			this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "VerifyCatalog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "selriTo Upload";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.VerifyCatalog_Closing);
			this.Load += new System.EventHandler(this.VerifyCatalog_Load);
			this.gbVerify.ResumeLayout(false);
			this.gbVerify.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Beenden auslösen.
		/// Eventhandler zum Schließen des Dialogs.
		/// </summary>
		/// <param name="sender">Button-Click-Auslöser.</param>
		/// <param name="e">Event-Argumente.</param>
		private void bExit_Click(object sender, EventArgs e)
		{
			// The worker is stopped before the application exits, so it does not keep writing
			// files or using Excel after the UI is gone.
			if(Globals.queryExit())
			{
				stopVerify();
				Globals.exitApplication();
			}
		}

		/// <summary>
		/// Zurück auslösen.
		/// </summary>
		/// <param name="sender">Button-Click-Auslöser.</param>
		/// <param name="e">Event-Argumente.</param>
		private void bBack_Click(object sender, EventArgs e)
		{
			// While the worker runs, Back needs the user's confirmation; once it is stopped, or if
			// it had already ended, this page hides and the previous page is shown again.
			if(!m_tVerify.IsAlive || queryStopVerify())
			{
				if(prevForm!=null)
				{
					this.Hide();
					Globals.showPageAgain(prevForm);
				}
			}
		}

		/// <summary>
		/// Verifikation abbrechen.
		/// </summary>
		/// <param name="sender">Button-Click-Auslöser.</param>
		/// <param name="e">Event-Argumente.</param>
		private void bAbort_Click(object sender, EventArgs e)
		{
			// Only acts on a running verification; whether the user confirmed is not needed here,
			// because queryStopVerify already stops the thread and updates the label.
			if(m_tVerify.IsAlive)
				queryStopVerify();
		}

		/// <summary>
		/// Vorwärts auslösen.
		/// </summary>
		/// <param name="sender">Button-Click-Auslöser.</param>
		/// <param name="e">Event-Argumente.</param>
		private void bForward_Click(object sender, EventArgs e)
		{
			// The upload page is opened modally with this form as its previous page and
			// command-line mode off; it relies on m_settings.m_pathCatalog as verifyCatalog left
			// it.
			UploadCatalog ucf=new UploadCatalog(this,m_settings,mainMenu, false);
			ucf.ShowDialog();
		}

		/// <summary>
		/// Delegate used to marshal setProgressMinMax onto the UI thread.
		/// </summary>
		private delegate void setProgressMinMaxDelegate(int min, int max);

		internal void setProgressMinMax(int min, int max)
		{
			// Called from the worker thread, the method re-invokes itself through Invoke on the
			// progress bar's thread and waits there; on the UI thread it sets the range directly.
			// setProgress and setActionLabel below follow the same pattern.
			if(progressBar.InvokeRequired)
				progressBar.Invoke(new setProgressMinMaxDelegate(setProgressMinMax),new object[]{min, max});
			else
			{
				progressBar.Minimum=min;
				progressBar.Maximum=max;
			}
		}

		private delegate void setProgressDelegate(int value);

		internal void setProgress(int value)
		{
			if (progressBar.InvokeRequired)
				progressBar.Invoke(new setProgressDelegate(setProgress), new object[] {value});
			else
			{
				progressBar.Value=value;
			}
		}

		private delegate void setActionLabelDelegate(string text);

		internal void setActionLabel(string text)
		{
			if (lAction.InvokeRequired)
				lAction.Invoke(new setActionLabelDelegate(setActionLabel), new object[] {text});
			else
			{
				lAction.Text=text;
			}
		}

		/// <summary>
		/// Stoppt den Background-Thread verifyCatalog, 
		/// welcher alle zur Verifizierung erforderlichen Aktionen wahrnimmt.
		/// </summary>
		/// <returns>true wenn der Background-Thread lief und beendet wurde, 
		/// sonst false.</returns>
		private bool stopVerify()
		{
			// Returns true whenever the thread was alive at the start, even if aborting or waiting
			// threw, because the catch below swallows every exception.
			if (m_tVerify.IsAlive)
			{
				try 
				{
					//Den Background-Thread stoppen und den Benutzer warten lassen.

					m_tVerify.Abort();
					// Abort is only requested here; the thread ends later, once the
					// ThreadAbortException has unwound it.
					bAbort.Visible=false;
					PleaseWait pf=new PleaseWait(this);
					pf.Show();
					// Application.DoEvents in this wait loop keeps the PleaseWait form painted and
					// lets this UI thread process messages, including any Invoke the worker is
					// blocked on, so the worker can reach its end.
					Application.DoEvents();

					while (m_tVerify.IsAlive)
					{
						Thread.Sleep(100);
						Application.DoEvents();
					}
					pf.Hide();
					pf.Close();
				}
				catch (Exception) {}
				// The true result tells queryStopVerify to show the aborted message in the action
				// label.
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Verifikation im Fenster-Schließfall abbrechen.
		/// </summary>
		/// <param name="sender">Auslöser.</param>
		/// <param name="e">Event-Argumente.</param>
		private void VerifyCatalog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// nur wenn dies das Main-Window ist
			// sonst wird auch die eigentliche Applikation beendet
			if (this.Visible && !Globals.queryExit())
				e.Cancel = true;
			else
				stopVerify() ;
		}

		/// <summary>
		/// Nachfragen bei Verifikationsabbruch
		/// </summary>
		/// <returns>true, wenn der Benutzer den Abbruch bestätigt hat.</returns>
		private bool queryStopVerify()
		{
			// On Yes the worker is stopped and true is returned even if the thread had already
			// finished; the label changes only when a running thread was actually stopped.
			if(MessageBox.Show(Globals.RessourceHandler.GetMessage("abortVerify"), Globals.RessourceHandler.GetString("MessageBox_Abort"),MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
			{
				if(stopVerify())
					lAction.Text=Globals.RessourceHandler.GetMessage("abortVerify");
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Logeintrag zum Protokoll hinzufügen
		/// </summary>
		private void AddLogEntry(LogType type, int row, string supplieraid, string element, string inError, string description)
		{
			// Besides the log entry, each message is written in one line to the e-mail log, for
			// example verify: row 12 / elem PRICE / supplier AID 4711 : description.
			AddLogEntry(new LogEntry(type, row, supplieraid, element, inError, description));

			Globals.WriteLogForEmail("verify: row " + row.ToString() + " / elem " + element
				+ " / supplier AID " + supplieraid + " : " + description);
		}

		private void AddLogEntry(LogEntry entry)
		{
			// Errors are counted, stored and shown in the list view at once, so the view fills
			// while verifying; warnings are only counted and stored and appear after the Warnings
			// button is clicked. Entries of any other LogType are dropped.
			if (entry.Type == LogType.Error)
			{
				m_errorCount++;
				lbErrorCount.Text = string.Format(Globals.RessourceHandler.GetMessage("errorCount"), m_errorCount);
				log[LogType.Error].Add(entry);
				InsertEntry(entry);
			}
			else if (entry.Type == LogType.Warning)
			{
				m_warningCount++;
				lbWarningCount.Text = string.Format(Globals.RessourceHandler.GetMessage("warningCount"), m_warningCount);
				log[LogType.Warning].Add(entry);
			}
		}

		/// <summary>
		/// XML-Kodierung.
		/// </summary>
		/// <param name="value">Zeichenkette, die zu kodieren ist.</param>
		/// <returns>Kodierte Zeichenkette.</returns>
		private static string XmlEncode(string value)
		{
			// The ampersand is replaced first so the entities added by the later replacements are
			// not escaped again: a<b becomes a&lt;b, whereas doing & last would give a&amp;lt;b.
			// Single quotes are left as they are, and a null value throws NullReferenceException.
			return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("\"", "&quot;").Replace("›", "&#8250;").Replace("‹", "&#8249;");
		}

		/// <summary>
		/// Hauptmethode des Verifikationsvorgangs.
		/// Liest die übergebene Artikelstammdatei (BMEcat- oder XLS-Format) und vergleicht die
		/// Spaltenüberschriften (erste beiden Zeilen bzw. Zeilen 1 und 2 im XLS-Format) mit den 
		/// Datenelementen der zum ausgewählten Partner gehörigen XML-Konfigurationsdatei.
		/// Bei Der Verifikation der §XLS-Datei werden benötigte Zusatzdaten zur Gruppenbildung
		/// der Artikel im Katalog zusammengetragen.
		/// Aufgrund des generierten Controllogs erfolgt eine weitere Erlaubnis zur Erzeugung 
		/// und Weiterbearbeitung des Artikelstamms.
		/// </summary>
		private void verifyCatalog()
		{
			try
			{
				// Redrawing of the list view is suspended for the run; the early returns below
				// call EndUpdate before leaving.
				lvProtokoll.BeginUpdate();
				// catDefs receives the CatalogDefinition list, eclassDefs the eClass codes as
				// keys, mandatoryFields one present/absent flag per mandatory technical name.
				ArrayList catDefs=new ArrayList();
				SortedList eclassDefs=new SortedList();
				Dictionary<string, bool> mandatoryFields = new Dictionary<string, bool>();
				string errStr=null;

				// Clears entries left from any earlier run, since error entries are inserted while
				// verifying.
				lvProtokoll.Items.Clear();				
				
				lAction.Text=Globals.RessourceHandler.GetMessage("parsingCatalogTemplate");

				// The template is looked up as startDir, then the catalog data folder, then the
				// partner's template file name.
				string path_tpl = Path.Combine(Path.Combine(m_settings.m_startDir,Globals.catalogDataDir),m_settings.m_selectedPartner.m_templateFile);

				// Each preparation step returns null on success or an error text; on error the
				// text is shown in the action label and the run ends with Forward still disabled
				// and no outcome evaluation.
				if((errStr=parseCatalogTemplate(catDefs,path_tpl))!=null)
				{
					lAction.Text=errStr;
					bAbort.Visible=false;
					lvProtokoll.EndUpdate();
					return;
				}

				// Needs the full definition list, since a requires target may be declared after
				// the definition that names it.
				if((errStr=checkCatalogDefs(catDefs, mandatoryFields))!=null) 
				{
					lAction.Text=errStr;
					bAbort.Visible=false;
					lvProtokoll.EndUpdate();
					return;
				}

				// The eClass code list sits in the same folder as the template, under the
				// partner's eClass file name.
				string eclass_path = Path.Combine(Path.Combine(m_settings.m_startDir,Globals.catalogDataDir),m_settings.m_selectedPartner.m_eclassFile);

				lAction.Text=Globals.RessourceHandler.GetMessage("parsingEclassDef");

				if((errStr=parseEclassDefs(eclassDefs, eclass_path))!=null)
				{
					lAction.Text=errStr;
					bAbort.Visible=false;
					lvProtokoll.EndUpdate();
					return;
				}
				
				//Nach Standard XLS-Format unterscheiden:
				if(Globals.isExcelFile(m_settings.m_pathCatalog))
				{
					// Excel input: the checked rows are written through m_bmeCatalogXml, and the
					// returned text is non-null when any row error was counted.
					lAction.Text=Globals.RessourceHandler.GetMessage("checkExcel");
					BmeCatXml.WriteTraceLog(m_settings.m_pathCatalog, "Start XLS Verify");
					errStr=xlVerifyCatalog(catDefs, eclassDefs, m_settings.m_selectedPartner.m_unitMap, m_settings.m_pathCatalog, mandatoryFields);
				}
				else
				{
					// BMEcat input: the returned text is non-null only when reading the XML
					// failed; per-product problems are recorded only in the log and the counters.
					lAction.Text=Globals.RessourceHandler.GetMessage("checkBmeCat");
					errStr=bmeVerifyCatalog(catDefs, eclassDefs, m_settings.m_selectedPartner.m_unitMap, m_settings.m_pathCatalog, mandatoryFields);
				}

				// A first verdict from the returned text; the outcome branches below can still
				// change both the label and Forward.
				if(errStr!=null)
				{
					lAction.Text=errStr;
				}
				else
				{
					lAction.Text=Globals.RessourceHandler.GetMessage("verifyNoErrors");
					bForward.Enabled=true;
				}

				// Only error entries are in the list view at this point, so a run with warnings
				// alone leaves export disabled.
				if (lvProtokoll.Items.Count > 0)
				{
					pbExportLog.Enabled = true;
				}

				bAbort.Visible=false;


				// When every article passed, an Excel run stores the path held by m_bmeCatalogXml
				// as the catalog to upload.
				if (m_correctArticles > 0 && m_incorrectArticles == 0) //behebt den Fehler im Schritt4 bei manchen Katalogen
				{
					if (m_xlsStartRow > 0)
						m_settings.m_pathCatalog = m_bmeCatalogXml.m_catalogPath;
				}
				// When every article failed, a BMEcat run still switches to the clean file name,
				// which then holds no products.
				if (m_correctArticles == 0 && m_incorrectArticles > 0)
				{
					if (!(m_xlsStartRow > 0))
					{
						// The whole path is lower-cased before the replacement, matching the name
						// bmeVerifyCatalog wrote: C:\Cat\Data.XML becomes c:\cat\data_clean.xml.
						m_settings.m_pathCatalog = m_settings.m_pathCatalog.ToLower().Replace(".xml", "_clean.xml");
					}
				}

				// The Errors button is enabled only when at least one article failed, the Warnings
				// button when any warning was logged.
				if (m_incorrectArticles > 0)
				{
					btnShowErrors.Enabled = true;
				}
				if (m_warningCount > 0)
				{
					btnShowWarnings.Enabled = true;
				}

				// Outcomes are tested in this order: some passed with errors (Forward on); some
				// passed with warnings only (Forward on); nothing counted and no error text (no
				// data, Forward off); all failed (Forward off); otherwise, for example all passed
				// cleanly, only the path is set. Example: 10 articles, 3 failed gives
				// verifyWithErrors with 3 and 10.
				if (m_correctArticles > 0 && m_errorCount > 0)
				{
					lAction.Text = string.Format(Globals.RessourceHandler.GetMessage("verifyWithErrors")
						, m_incorrectArticles, m_articleCount);
					if (!(m_xlsStartRow > 0))
					{
						m_settings.m_pathCatalog = m_settings.m_pathCatalog.ToLower().Replace(".xml", "_clean.xml");

					}
					else 
						m_settings.m_pathCatalog = m_bmeCatalogXml.m_catalogPath;
					bForward.Enabled=true;
				}
				else if (m_correctArticles > 0 && m_warningCount > 0)
				{
					lAction.Text = string.Format(Globals.RessourceHandler.GetMessage("verifyWithWarnings")
						, m_warningCount);
					if (m_xlsStartRow > 0)
					{
						m_settings.m_pathCatalog = m_bmeCatalogXml.m_catalogPath;
					}
					bForward.Enabled=true;
				}
				else if (m_correctArticles == 0 && m_incorrectArticles == 0 
					&& errStr == null)
				{
					lAction.Text = Globals.RessourceHandler.GetError("excelNoData");
					if (m_xlsStartRow > 0)
					{
						m_settings.m_pathCatalog = m_bmeCatalogXml.m_catalogPath;
					}
					bForward.Enabled=false;
				}
				else if (m_correctArticles == 0 && m_incorrectArticles > 0)
				{
					lAction.Text = string.Format(Globals.RessourceHandler.GetMessage("verifyWithErrors")
							, m_incorrectArticles, m_articleCount);
					bForward.Enabled=false;
				}
				else
				{
					if (!(m_xlsStartRow > 0))
					{
						m_settings.m_pathCatalog = m_settings.m_pathCatalog.ToLower().Replace(".xml", "_clean.xml");
					}
				}

				// Reached only when the steps above did not throw; in interactive mode it does
				// nothing.
				proceedCommandLine();
			}
			catch (Exception ex)
			{

                // Any exception from the steps above ends the run here with Forward as it was; in
                // unattended mode the message and stack trace go into the e-mail log before it is
                // sent.
                if (Settings.isUnattendedUpload())
                {
                    Globals.WriteLogForEmail("file error : " + ex.Message);
                    Globals.WriteLogForEmail(ex.StackTrace);
                    m_settings.sendEMailLog(false);
                    // Ends the process: under Mono, Application.Exit on this worker thread leaves the
                    // modal pages of the UI thread open.
                    Environment.Exit(0);
                }
                else
                {
                    MessageBox.Show(ex.Message);
                }
			}

		}

		/// <summary>
		/// Uses bForward.Enabled as the verdict of the run. In command-line mode a passing run
		/// continues straight into UploadCatalog on this worker thread with command-line mode on; a
		/// failing run mails the log and ends the process.
		/// </summary>
		private void proceedCommandLine()
		{
			if (commandLineMode)
			{
				if (bForward.Enabled)
				{
					Globals.WriteLogForEmail("verify succeeded - no errors");
					UploadCatalog ucf = new UploadCatalog(this, m_settings, mainMenu, commandLineMode);
					ucf.ShowDialog();
				}
				else
				{
					Globals.WriteLogForEmail("verify failed");
					m_settings.sendEMailLog(false);
					// Ends the process: under Mono, Application.Exit on this worker thread leaves the
					// modal pages of the UI thread open.
					Environment.Exit(0);
				}
			}
		}

		
		/// <summary>
		/// defs besitzt anschliessend nur K-14-Strings der Eclass-Klassifikationen des 
		/// zum Partner gehörigen Standard-Versorgt.
		/// defs muss vor dem Methodenaufruf als SortedList instanziiert werden.
		/// </summary>
		/// <param name="defs">SortedList, welche die auszulesenden eClass-Definitionen aufnehmen soll.</param>
		/// <param name="pathEclassDefs">Pfad zur eClass-Partnerdefinitionsdatei.</param>
		/// <returns>null bei Fehlerfreiheit oder Fehlerstring.</returns>
		private string parseEclassDefs(SortedList defs, string pathEclassDefs)
		{

			// Reads the file twice: the first pass only counts lines so the list can be sized
			// once, the second adds each line, unchanged and untrimmed, as a key with a null
			// value. An empty file leaves an empty list, so every eClass lookup then fails.
			StreamReader sr=null;
			try 
			{
				string data;
				int cnt=0;
				
				sr=new StreamReader(pathEclassDefs);
				
				while((data=sr.ReadLine())!=null)
					cnt++;

				sr.Close();
				// Clear comes first because SortedList.Capacity may not be set below the current
				// Count.
				defs.Clear();
				defs.Capacity=cnt;

				sr=new StreamReader(pathEclassDefs);

                // SortedList.Add throws on a duplicate line; that exception lands in the catch
                // below and becomes the returned error text.
                while ((data = sr.ReadLine()) != null)
                    defs.Add(data, null);
				
				sr.Close();
			}
			catch (Exception ex)
			{
				if (sr!=null)
					sr.Close();
				// Both exits call EndUpdate on the list view, matching the BeginUpdate at the
				// start of verifyCatalog.
				lvProtokoll.EndUpdate();
				return ex.Message +" / "+ ex.StackTrace;
			}

			lvProtokoll.EndUpdate();
			return null;
		}

		/// <summary>
		/// Führt eine Gesamtverifikation der Katalogdefinitionen durch.
		/// </summary>
		/// <param name="defs">Katalogdefinitionen.</param>
		/// <param name="mandatoryFields">Nimmt die Pflichtfelder auf.</param>
		/// <returns>null bei Fehlerfreiheit oder Fehlerstring.</returns>
		private string checkCatalogDefs(ArrayList defs, Dictionary<string, bool> mandatoryFields)
		{
			// Every mandatory definition gets a false entry, which bmeVerifyCatalog sets per
			// product when a value is found. Dictionary.Add throws if the template lists the same
			// technical name twice, or a name and its PRODUCT spelling both as mandatory; the
			// exception reaches verifyCatalog's catch.
			foreach(CatalogDefinition cd in defs)
			{
				if((cd.flags & CatalogDefinition.flagMandatory)>0)
				{
					mandatoryFields.Add(cd.orgName, false);

					// hotfix, da bmecat.xslt nur mit "ARTICLE" und nicht
					// mit "PRODUCT" funktioniert, für BmeCat 2005
					if (cd.orgName.Contains("ARTICLE"))
					{
						// For example ARTICLE_DETAILS#DESCRIPTION_SHORT also gets
						// PRODUCT_DETAILS#DESCRIPTION_SHORT, so either spelling in the file marks
						// the field as present.
						mandatoryFields.Add(replace_for_bmecat_2005(cd.orgName), false);
					}
				}

				// A definition's requires text must equal the technical name of some definition;
				// the first one that does not aborts with catDevNotFound naming both.
				if(cd.requires!=null)
				{
					if(findCatalogDef_ORG(defs,cd.requires)==null)
					{
						return String.Format(Globals.RessourceHandler.GetError("catDevNotFound"), cd.orgName, cd.requires);
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// Parst das zum Partner dazugehörige Artikelstamm-Verlodungsschema-XML.
		/// definitions muss eine leere ArrayList sein.
		/// </summary>
		/// <param name="definitions">Leere ArrayList, welche die Definitionen aufnimmt.</param>
		/// <param name="pathTemplate">Pfad zur partnerbezogenen Katalogschema-XML.</param>
		/// <returns>null bei Fehlerfreiheit oder Fehlerstring.</returns>
		private string parseCatalogTemplate(ArrayList definitions, string pathTemplate)
		{
			// Streams through the template: an ATTRIBUTE start tag opens a new CatalogDefinition,
			// the known child elements fill its fields, and the ATTRIBUTE end tag finishes it. Tag
			// names are compared upper-cased, so their case in the file does not matter.
			XmlTextReader xtr=null;

			try 
			{
				xtr=new XmlTextReader(pathTemplate);
				// Without a resolver the reader does not fetch external resources such as a
				// referenced DTD.
				xtr.XmlResolver=null;
				xtr.WhitespaceHandling=WhitespaceHandling.None; //Alle Begrenzer ignorieren, auch Leerzeichentokens

				CatalogDefinition cd=null;
				string flag = null;

				while(xtr.Read())
				{
					// HEADERCHECKTYPE may stand anywhere in the template; the value ORG_NAME
					// selects the technical-name-only header check, and any other value selects
					// the check on both header rows.
					if (xtr.Name.ToUpper() == "HEADERCHECKTYPE")
					{
						if (xtr.NodeType==XmlNodeType.Element)
						{
							string value = xtr.ReadString();
							if (value == "ORG_NAME")
							{
								m_headerCheckType = eHeaderCheckType.OrgName;
							}
							else
							{
								m_headerCheckType = eHeaderCheckType.Both;
							}
						}
					}
					if(xtr.Name.ToUpper()=="ATTRIBUTE")
					{
						if(xtr.NodeType==XmlNodeType.Element)
						{
							cd=new CatalogDefinition();
						}
						else if(xtr.NodeType==XmlNodeType.EndElement)
						{
							// cleanup runs on the definition before orgName is tested, so that
							// test sees its result.
							cd.cleanup();
							if (cd.orgName==null)
							{
								// A definition without ORG_NAME aborts the whole parse: an error
								// entry for row 0 is logged and the same text is returned, while
								// definitions read before it stay in the list.
								AddLogEntry(LogType.Error, 0, "", "", "catTemplate", Globals.RessourceHandler.GetError("catTemplate0001"));
								return Globals.RessourceHandler.GetError("catTemplate0001");

                            }
							// Definitions keep template order; defIndex in xl9VerifyCatalogData
							// walks this list in step with the sheet's columns.
							definitions.Add(cd);
							cd=null;
						}
					}
					else if(cd!=null && xtr.NodeType==XmlNodeType.Element)
					{
						if(xtr.Name.ToUpper()=="DE_NAME")
						{
							// ReadString returns the element's text up to the next markup; fields
							// not present in the template stay null.
							if(xtr.MoveToContent()!=XmlNodeType.None)
								cd.deName=xtr.ReadString();
						}
						else if(xtr.Name.ToUpper()=="ORG_NAME")
						{
							if(xtr.MoveToContent()!=XmlNodeType.None)
								cd.orgName=xtr.ReadString();
						}
						else if(xtr.Name.ToUpper()=="FORMAT")
						{
							if(xtr.MoveToContent()!=XmlNodeType.None)
								cd.format=xtr.ReadString();
						}
						else if(xtr.Name.ToUpper()=="ERROR")
						{
							if(xtr.MoveToContent()!=XmlNodeType.None)				
								cd.error=xtr.ReadString();
						}
						else if(xtr.Name.ToUpper() == "WARNING_FORMAT")
						{
							if(xtr.MoveToContent()!=XmlNodeType.None)
								cd.warning_format=xtr.ReadString();
						}
						else if(xtr.Name.ToUpper() == "WARNING_TEXT")
						{
							if(xtr.MoveToContent()!=XmlNodeType.None)				
								cd.warning_text=xtr.ReadString();
						}
						else if(xtr.Name.ToUpper()=="MANDATORY")
						{
							// The MANDATORY element only needs to be present; its content is not
							// read.
							cd.flags|=CatalogDefinition.flagMandatory;
						}
						else if(xtr.Name.ToUpper()=="FLAG")
						{
							if(xtr.MoveToContent()!=XmlNodeType.None)
							{
								// Flag names are lower-cased, so EClass and eclass both set
								// flagEclass; unknown flag names are ignored, and several FLAG
								// elements combine their bits.
								flag=xtr.ReadString().ToLower();
								if(flag=="eclass")				
									cd.flags|=CatalogDefinition.flagEclass;
								else if(flag=="unit")
									cd.flags|=CatalogDefinition.flagUnit;
								else if(flag=="unit_empty")
									cd.flags|=CatalogDefinition.flagUnitEmpty;
								else if (flag == "unique")
									cd.flags |= CatalogDefinition.flagUnique;
								else if(flag=="pricetype")
									cd.flags|=CatalogDefinition.flagPriceType;
								else if(flag=="translation")
									cd.flags|=CatalogDefinition.flagTranslation;
								else if(flag=="oadate")
									cd.flags|=CatalogDefinition.flagOADate;
								else if(flag=="articlechargecustom")
									cd.flags|=CatalogDefinition.flagArticleChargeCustom;
							}
						}
						else if(xtr.Name.ToUpper()=="REQUIRES")
						{
							if(xtr.MoveToContent()!=XmlNodeType.None)
								cd.requires=xtr.ReadString();
						}
					}
				}
				// The end of the template was reached without error.
				return null;
			}
			catch (Exception e)
			{	
				// Any reader exception becomes the returned error text; the finally closes the
				// reader on every path.
				return e.Message +" / "+ e.StackTrace;
			}
			finally
			{
				if(xtr!=null)
					xtr.Close();
			}
		}
			
		/// <summary>
		/// Verifikationsroutine für BMEcat-Stammdatendateien.
		/// </summary>
		/// <param name="catDefs">Liste mit allen relevanten Verlodungsdaten für die Artikelstammdaten.</param>
		/// <param name="eclassDefs">Liste mit allen eClass-K14-Codes (ECl@ss)</param>
		/// <param name="unitMap">Gibt eine Mapping-Datei vor sofern deren Einlesen erfolgreich war.</param>
		/// <param name="pathCatalog">Pfad zur Stammdatei.</param>
		/// <param name="mandatoryFields">Pflichtfelder der Katalogdefinition.</param>
		/// <returns>Fehlerstring oder null.</returns>
		private string bmeVerifyCatalog(ArrayList catDefs, SortedList eclassDefs, 
			Hashtable unitMap,	string pathCatalog, Dictionary<string, bool> mandatoryFields)
		{
			// correctProducts counts every product element found in the first pass, that is the
			// total, not the passing ones. productAtts counts products reached in the second pass
			// and drives the progress bar. curAtt holds the position of ':' in a technical name.
			int correctProducts=0;
			int productAtts=0;
			int curAtt=0;
			// mimeCnt counts the MIME elements already closed in the current product; it numbers
			// later MIME_TYPE and MIME_SOURCE paths.
			int mimeCnt=0;
			int structureCnt=0;
			int errCnt=0;
			string errStr=null;
			string productString=null;
			string stringProductNode=null;
			string stringNode=null;
			string curTag="";
			string productSupplierAid="";
			string productValue=null;
			string productStructure = "";
			string groupId = "";
			// allTogether is true between a product's start and end tag; during that time output
			// is buffered in wholeProduct instead of being written to the clean file.
			bool allTogether=false;
			bool structureOk=false;
			bool isEmptyElement=false;
			bool productDataCorrect=false;
			bool priceTypeFlag=false;
			bool eClassFlag = false;
			// A copy of the keys is needed because the per-product reset changes mandatoryFields
			// values, and changing a Dictionary while enumerating its own Keys throws.
			List<string> mandatoryFieldKeys = new List<string>(mandatoryFields.Keys);
			CatalogDefinition cd;
			XmlTextReader xtr=null;

			try 
			{
				// Asks the UI thread, through Globals.cpt, for a Marquee progress bar while the
				// product count is still unknown; a failure is ignored.
				this.Invoke(Globals.cpt, progressBar, ProgressBarStyle.Marquee);
			}
			catch (Exception) { }

			try
			{
				// First pass: curTag tracks the path of open elements, upper-cased and joined by
				// #. The first ARTICLE or PRODUCT element fixes the product path, and every later
				// element with the same path counts as a product. Example:
				// BMECAT#T_NEW_CATALOG#ARTICLE gives productStructure BMECAT#T_NEW_CATALOG.
				TextReader reader=File.OpenText(pathCatalog);
				xtr=new XmlTextReader(reader);
				xtr.WhitespaceHandling=WhitespaceHandling.All;

				/* XmlResolver auf Null setzen für die Resolution-Methode von XmlTextReader hilfreich.
				 * Dieser stellt der Resolver bestimmte Resource, die von diesem XmlTextReader-Objekt geladen werden
				 * sollen, zur Verfügung 
				 * Bei bestimmte XML-Files muss dies auf Null gesetzt werden. Bei DTD-mäßigen wie dem BMECAT, 
				 * kann man das folgende bewirken (bei dem der XML-Parser die Zeichen wie &amp, &raquo, und &laquo,
				 * usw. nicht mehr auflöst z.B. hinter der Datei u.a.):
				 */
				xtr.XmlResolver = null;
				xtr.EntityHandling=EntityHandling.ExpandEntities;

				while(xtr.Read())
				{ 
					isEmptyElement = false;

					if(xtr.NodeType==XmlNodeType.Element)
					{
						curTag=curTag+(curTag.Length>0?"#":"")+xtr.Name.ToUpper();
						isEmptyElement=xtr.IsEmptyElement;

						if(stringNode==null)
						{
							// The first CATALOG_STRUCTURE element fixes the group path that the
							// second pass compares against.
							if (xtr.Name.ToUpper() == "CATALOG_STRUCTURE") //steht im BMEcat für die Groupierung verantwortlich
							{
								stringNode = curTag;
							}
						}

						if(stringProductNode != null)
						{
							if (curTag == stringProductNode) //jeder Knoten im Katalog - Produktknoten enthält alle Einzeldaten
							{
								correctProducts++;
								if ((correctProducts % 20) == 0)
									Application.DoEvents();
							}
						}
						else
						{
							// Produkt-Knoten ermitteln	
							if (xtr.Name.ToUpper() == "ARTICLE" || xtr.Name.ToUpper() == "PRODUCT")
							{
								stringProductNode = curTag;
								correctProducts++;
								// Removing the element name leaves the parent path with a trailing
								// #, which the next line drops.
								productStructure = curTag.Substring(0, curTag.Length - xtr.Name.Length);
								if (productStructure.EndsWith("#"))
									productStructure = productStructure.Substring(0, productStructure.Length - 1);
							}
						}

					}

					// An empty element opens and closes in one node, so its name is removed from
					// curTag at once; the EndsWith test keeps curTag unchanged when the end tag
					// does not match its last part.
					if(isEmptyElement || xtr.NodeType==XmlNodeType.EndElement)
					{
						if(curTag.EndsWith(xtr.Name.ToUpper()))
						{
							curTag=curTag.Substring(0, curTag.Length-xtr.Name.Length);
							
							if(curTag.EndsWith("#"))curTag=curTag.Substring(0,curTag.Length-1);
						}
					}
				}
			}
			catch (System.Xml.XmlException e)
			{
				// Malformed XML is reported with the bmeCatXmlStructure text, any other read
				// failure, such as a missing file, with xmlReadingError; both end the
				// verification.
				return String.Format(Globals.RessourceHandler.GetError("bmeCatXmlStructure"),
                                      "Message: " + e.Message + " Stacktrace: " + e.StackTrace);
			}
			catch (Exception e)
			{
				return String.Format(Globals.RessourceHandler.GetError("xmlReadingError"), e.Message);
			}
			finally
			{
				try
				{
					// Back to the normal bar, now that the count is known; a failure is again
					// ignored.
					this.Invoke(Globals.cpt, progressBar, ProgressBarStyle.Blocks);
				}
				catch
				{ }

				if(xtr!=null)
					xtr.Close();
			}

		
			// correctProducts, the total from the first pass, becomes the progress maximum for the
			// second pass.
			lAction.Text=String.Format(Globals.RessourceHandler.GetMessage("verifyArticleCount"), correctProducts);
			progressBar.Minimum=0;
			progressBar.Maximum=correctProducts;
			progressBar.Value=0;

			Application.DoEvents();

			allTogether=false;
			Hashtable htAttrSuche=new Hashtable();
			productDataCorrect=true;

			SortedList sl=new SortedList();

			// Each definition is keyed by its element path under the product parent; for attribute
			// definitions the part after ':' is dropped. Example: ARTICLE#SUPPLIER_AID becomes
			// BMECAT#T_NEW_CATALOG#ARTICLE#SUPPLIER_AID. Two definitions mapping to the same path
			// make SortedList.Add throw outside any local catch.
			foreach(CatalogDefinition cd0 in catDefs)
			{
				curAtt=cd0.orgName.IndexOf(':');
				if(curAtt==-1)productString=cd0.orgName;
				else productString=cd0.orgName.Substring(0,curAtt);

				sl.Add(productStructure+"#"+productString,cd0);

				// hotfix, da wir sonst die Namen von BmeCAT 1.2
				// mit BmeCat 2005 vergleichen, also OHNE die Ersetzung
				if (productString.Contains("ARTICLE") || productString.Contains("SUPPLIER_AID")
					|| productString.Contains("MANUFACTURER_AID") || productString.Contains("ARTICLE_DETAILS")
					|| productString.Contains("ARTICLE_ORDER_DETAILS") || productString.Contains("ARTICLE_PRICE")
					|| productString.Contains("ARTICLE_PRICE_DETAILS") || productString.Contains("ARTICLE_STATUS")
					|| productString.Contains("ARTICLE_FEATURES"))
				{
					// For example ARTICLE#SUPPLIER_AID is also registered as PRODUCT#SUPPLIER_PID,
					// so the same definition checks files in either BMEcat spelling.
					string value_bmecat_2005 = replace_for_bmecat_2005(productString);
					sl.Add(productStructure+"#"+value_bmecat_2005, cd0);
				}
			}

			StreamWriter sw=null;			

			try 
			{
				// Must match the name verifyCatalog derives: the whole path lower-cased, then .xml
				// replaced by _clean.xml.
				string pathCleanCatalog=pathCatalog.ToLower().Replace(".xml", "_clean.xml");
				TextReader reader=File.OpenText(pathCatalog);
				xtr=new XmlTextReader(reader);
				xtr.WhitespaceHandling=WhitespaceHandling.None;
				xtr.XmlResolver = null;
				
				// The first node is read before the writer is created, so xtr.Encoding reflects
				// the XML declaration and the do-while below handles that node first.
				xtr.Read();
				
				sw=new StreamWriter(pathCleanCatalog, false, xtr.Encoding);

				StringBuilder wholeProduct=new StringBuilder(3000);

				StringBuilder productNode=new StringBuilder(1000);

				// Only used in the eclassRequired message; an eClass file name not listed here
				// falls back to ECLASS-4.1.
				string eClassTemplate = "";
				if (m_settings.m_selectedPartner.m_eclassFile == "eclass_41.csv")
					eClassTemplate = "ECLASS-4.1";
				else if (m_settings.m_selectedPartner.m_eclassFile == "eclass_51.csv")
					eClassTemplate = "ECLASS-5.1";
				else if (m_settings.m_selectedPartner.m_eclassFile == "eclass_61.csv")
					eClassTemplate = "ECLASS-6.1";
				else if (m_settings.m_selectedPartner.m_eclassFile == "eclass_62.csv")
					eClassTemplate = "ECLASS-6.2";
				else if (m_settings.m_selectedPartner.m_eclassFile == "eclass_71.csv")
					eClassTemplate = "ECLASS-7.1";
				else if (m_settings.m_selectedPartner.m_eclassFile == "eclass_81.csv")
					eClassTemplate = "ECLASS-8.1";
				else if (m_settings.m_selectedPartner.m_eclassFile == "eclass_101.csv")
					eClassTemplate = "ECLASS-10.1";
				else
					eClassTemplate = "ECLASS-4.1";

				// Normalised eClass version taken from the last REFERENCE_FEATURE_SYSTEM_NAME
				// read; it is not reset per product, so a later product without that element
				// reuses the earlier value.
				string testECVers = "";

				do
				{
					// Every node is re-serialised into productNode: element names upper-cased,
					// attribute values and text passed through XmlEncode. Because whitespace nodes
					// are skipped, the clean file has no line breaks between elements except the
					// one added after each product.
					productNode=new StringBuilder(1000);
					isEmptyElement = false;

					if(xtr.NodeType==XmlNodeType.EndElement)
					{
						productNode.Append("</");
						productNode.Append(xtr.Name.ToUpper());
						productNode.Append(">");
					}
					else if(xtr.NodeType==XmlNodeType.Element)
					{
						if (xtr.Value != "")
						{
							productNode.Append("<");
							productNode.Append(xtr.Name.ToUpper());
							productNode.Append(" ");
							productNode.Append(xtr.Value);
							
						}
						else
						{
							productNode.Append("<");
							productNode.Append(xtr.Name.ToUpper());
							
						}
						
						// Attributes are written in file order; MoveToElement puts the reader back
						// on the element, so IsEmptyElement and the following Read refer to the
						// element again.
						if(xtr.HasAttributes)
						{
							xtr.MoveToFirstAttribute();
							do
							{
								productNode.Append(" ");
								productNode.Append(xtr.Name);
								productNode.Append("=\"");
								productNode.Append(XmlEncode(xtr.Value));
								productNode.Append("\"");
							}
							while(xtr.MoveToNextAttribute());
							// atts are written att current pos so we have to
							// reset it to the next element
							xtr.MoveToFirstAttribute();
							xtr.MoveToElement();
						}

						if(xtr.IsEmptyElement)
						{
							productNode.Append("/>");
						}
						else
						{
							productNode.Append(">");
						}
					}
					else if (xtr.NodeType == XmlNodeType.XmlDeclaration)
					{
						// Declaration, comment and DOCTYPE are rebuilt from their values; the
						// DOCTYPE value goes inside square brackets.
						productNode.Append("<?xml ");
						productNode.Append(xtr.Value);
						productNode.Append(" ?>");
					}
					else if (xtr.NodeType == XmlNodeType.Comment)
					{
						productNode.Append("<!--");
						productNode.Append(xtr.Value);
						productNode.Append("-->");
					}
					else if (xtr.NodeType == XmlNodeType.DocumentType)
					{
						productNode.Append("<!DOCTYPE ");
						productNode.Append(xtr.Name);
						productNode.Append(" [");
						productNode.Append(xtr.Value);
						productNode.Append("] >");
					}
					else
					{
						// Text and any other node types are written as their encoded value only,
						// so a CDATA section loses its wrapper.
						productNode.Append(XmlEncode(xtr.Value));
					}
					
					if(xtr.NodeType==XmlNodeType.Element)
					{

						// curTag is extended again because this pass starts with the path that the
						// first pass left behind.
						curTag = curTag + (curTag.Length > 0 ? "#" : "") + xtr.Name.ToUpper();
						isEmptyElement = xtr.IsEmptyElement;
						
						//Prüfen ob die aktuelle Position der Katalogstruktur (Gruppenbildung) entspricht
						if(curTag==stringNode)
						{
							structureOk=true;//Wenn die Struktur passt wird flag gesetzt
							// Reads one node further at once, so the first child of
							// CATALOG_STRUCTURE is written here and its name joins curTag;
							// GROUP_ID or GROUP_NAME then match the paths tested below.
							xtr.Read();
							curTag=curTag+(curTag.Length>0?"#":"")+xtr.Name.ToUpper();

							if(xtr.NodeType==XmlNodeType.EndElement)
							{
								productNode.Append("</");
								productNode.Append(xtr.Name.ToUpper());
								productNode.Append(">");
							}
							else if(xtr.NodeType==XmlNodeType.Element)
							{
								if(xtr.Value != "")
								{
									productNode.Append("<");
									productNode.Append(xtr.Name.ToUpper());
									productNode.Append(" ");
									productNode.Append(xtr.Value);
								}
								else
								{
									productNode.Append("<");
									productNode.Append(xtr.Name.ToUpper());
								}
								if(xtr.HasAttributes)
								{
									xtr.MoveToFirstAttribute();
									do
									{
										productNode.Append(" ");
										productNode.Append(xtr.Name);
										productNode.Append("=\"");
										productNode.Append(XmlEncode(xtr.Value));
										productNode.Append("\"");
									}
									while(xtr.MoveToNextAttribute());
									productNode.Append(">");
									// atts are written att current pos so we have to
									// reset it to the next element
									xtr.MoveToFirstAttribute();
									xtr.MoveToElement();
								}
								else
								{
									productNode.Append(">");
								}
							}
							else
							{
								productNode.Append(XmlEncode(xtr.Value));
							}
						}

						if(!allTogether)
						{
							//Beginn eines neuen Produktknotens
							if(curTag==stringProductNode)
							{
								// Start of a product: everything collected per product is reset,
								// and the progress bar moves to this product's number.
								htAttrSuche.Clear();
								allTogether=true;
								eClassFlag=false;
								productAtts++;
								progressBar.Value=productAtts;
								mimeCnt=0;
								productDataCorrect=true;
							}
						}

						if(structureOk)
						{
							// ReadString leaves the reader on the markup after the text, typically
							// the end tag, and the main loop will not see that node again, so it
							// is written here.
							if(xtr.MoveToContent()!=XmlNodeType.None && !(xtr.IsEmptyElement))
							{
								productValue=xtr.ReadString();
								productNode.Append(XmlEncode(productValue));
								if(xtr.NodeType==XmlNodeType.EndElement)
								{
									productNode.Append("</");
									productNode.Append(xtr.Name.ToUpper());
									productNode.Append(">");
								}
								else if(xtr.NodeType==XmlNodeType.Element)
								{
									if(xtr.Value != "")
									{
										productNode.Append("<");
										productNode.Append(xtr.Name.ToUpper());
										productNode.Append(" ");
										productNode.Append(xtr.Value);
									}
									else
									{
										productNode.Append("<");
										productNode.Append(xtr.Name.ToUpper());
									}
									if(xtr.HasAttributes)
									{
										xtr.MoveToFirstAttribute();
										do
										{
											productNode.Append(" ");
											productNode.Append(xtr.Name);
											productNode.Append("=\"");
											productNode.Append(XmlEncode(xtr.Value));
											productNode.Append("\"");
										}
										while(xtr.MoveToNextAttribute());
										productNode.Append(">");
										// atts are written att current pos so we have to
										// reset it to the next element
										xtr.MoveToFirstAttribute();
										xtr.MoveToElement();
									}
									else
									{
										productNode.Append(">");
									}
								}
								else
								{
									productNode.Append(XmlEncode(xtr.Value));
								}
							}

							// The group id is kept so a following empty GROUP_NAME can name its
							// group in the warning; an empty id is an error, an empty name only a
							// warning.
							if(curTag==stringNode+"#GROUP_ID")
							{
								groupId=productValue;
								if(productValue=="")
								{
									AddLogEntry(LogType.Error, xtr.LineNumber, "", xtr.Name.ToUpper(), "catalogData", 
										String.Format(Globals.RessourceHandler.GetError("bmeCatGroupId")));
								}
							}
							else if(curTag==stringNode+"#GROUP_NAME")
							{
								if(productValue=="")
								{
									AddLogEntry(LogType.Warning, xtr.LineNumber, "", xtr.Name.ToUpper(), "catalogData", 
										String.Format(Globals.RessourceHandler.GetError("bmeCatGroupName"), groupId));
								}
							}
						}

						if(allTogether)
						{
							// With mimeCnt at 1, the children of the second MIME element look up
							// keys ending in MIME_TYPE1 or MIME_SOURCE1, the third in 2, and so
							// on; the first MIME uses the plain key.
							if (mimeCnt > 0 && (curTag.EndsWith("MIME_TYPE") || curTag.EndsWith("MIME_SOURCE")))
							{
								curTag += mimeCnt.ToString();
							}
							// The SortedList indexer returns null for an unknown key, so elements
							// without a definition are copied without checks.
							if((cd=(CatalogDefinition)sl[curTag])!=null)
							{
								productValue=null;

								curAtt=cd.orgName.IndexOf(':');
								
								bool checkValueFlag = true;

								if(curAtt==-1)			//Wert steht im Element selbst
								{
									// ReadString consumes the element's text and leaves the reader
									// on the following node, usually the end tag; checkValueFlag
									// makes sure both are written further down.
									if(xtr.MoveToContent()!=XmlNodeType.None)
									{
										productValue=xtr.ReadString().TrimEnd(" ".ToCharArray());
									}

									if(productValue != null && productValue !="")
									{
										// The supplier id is remembered as the article id for all
										// later log entries of this product.
										if( curTag.EndsWith("SUPPLIER_AID") || curTag.EndsWith("SUPPLIER_PID"))
										{
											productSupplierAid = productValue;
										}
									}
								}
								else
								{
									// The element text is not consumed here, so the normal loop
									// writes it. Each attribute before the named one logs an
									// error; if the named attribute is missing, productValue stays
									// null and bmeCatValue is logged below. Example:
									// ARTICLE_PRICE:price_type looks for an attribute named
									// price_type.
									checkValueFlag = false;
									string namedAttr=cd.orgName.Substring(curAtt+1).ToLower();
									while(xtr.MoveToNextAttribute())
									{
										if(xtr.Name.ToLower().CompareTo(namedAttr)==0)
										{
											productValue=xtr.Value;
											break;
										}
										
										AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name,
											"catalogDefinition",
											String.Format(Globals.RessourceHandler.GetError("attributeNameDoesNotFitWithDef"), xtr.LineNumber, namedAttr, xtr.Name));

										errCnt++;
										productDataCorrect=false;
									}
								}
								
								if(productValue!=null)
								{
									// cd.values maps each value to the line where it first
									// appeared and is kept for the whole file, so a duplicate is
									// reported with that earlier line.
									if ((cd.flags & CatalogDefinition.flagUnique) != 0)
									{
										if (cd.values.ContainsKey(productValue))
										{
											AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name,
												"catalogData",
												String.Format(Globals.RessourceHandler.GetError("bmeCatUnique"), 
                                                cd.orgName, productValue, (int)cd.values[productValue]));

											productDataCorrect = false;
											errCnt++;
										}
										else
											cd.values.Add(productValue, xtr.LineNumber);
									}
											
									if(cd.orgName.EndsWith("REFERENCE_FEATURE_SYSTEM_NAME"))	
									{

										//Eclass-Version wird aus dem Wert entnommen, den der Lieferant zurückgibt:
										testECVers = productValue;
										// Bare versions gain the ECLASS- prefix, and two known
										// sub-versions are mapped to their base version before
										// normalising.
										if (testECVers=="4.1"||testECVers=="5.1"||testECVers=="7.1"||testECVers=="8.1"
											|| testECVers=="10.1")
										{
												testECVers= ("ECLASS-"+testECVers);
										}
										if (testECVers=="ECLASS-5.1.3")
											{
												testECVers="ECLASS-5.1";
											}
										if (testECVers=="ECLASS-6.0.1")
										{
											testECVers="ECLASS-6.1";
										}
										// Normalising removes dots, spaces, hyphens and
										// underscores, turns @ into a and lower-cases. Example:
										// eCl@ss 5.1.1 becomes eClass511, then eclass511, which
										// maps to eclass51.
										testECVers=testECVers.Replace(".", ""); 
										testECVers=testECVers.Replace("@", "a");   
										testECVers=testECVers.Replace(" ", "");
										testECVers=testECVers.Replace("-", "");
										testECVers=testECVers.Replace("_", "");
										testECVers=testECVers.ToLower();
										

										if(testECVers=="eclass511")
										{
											testECVers="eclass51";
										}
										if(testECVers=="eclass40")
										{
											testECVers="eclass41";
										}
										if(testECVers=="eclass50")
										{
											testECVers="eclass51";
										}
										if(testECVers=="eclass60")
										{
											testECVers="eclass61";
										}
										// Recognised versions are written back in the canonical
										// form ECLASS-x.y, so that form is what reaches the checks
										// and htAttrSuche.
										if (testECVers=="eclass41")
										{
											productValue = "ECLASS-4.1";
										}
										if (testECVers=="eclass51")
										{
											productValue = "ECLASS-5.1";
										}
										if (testECVers=="eclass61")
										{
											productValue = "ECLASS-6.1";
										}
										if (testECVers=="eclass62")
										{
											productValue = "ECLASS-6.2";
										}
										if (testECVers=="eclass71")
										{
											productValue = "ECLASS-7.1";
										}
										if (testECVers=="eclass81")
										{
											productValue = "ECLASS-8.1";
										}
										if (testECVers=="eclass101")
										{
											productValue = "ECLASS-10.1";
										}
									}
									
									

									if((cd.flags&CatalogDefinition.flagEclass)!=0)
									{
										// The partner file name is reduced the same way:
										// eclass_51.csv becomes eclass51, comparable with
										// testECVers.
										string eclass_file = m_settings.m_selectedPartner.m_eclassFile;
										eclass_file = eclass_file.Replace(".csv", "");
										eclass_file = eclass_file.Replace("_", "");

										// Codes are normalised before lookup: hyphens, spaces and
										// dots removed, x or X turned into 0, CR and LF trimmed;
										// for example 23-11-01-xx becomes 23110100.
										productValue=productValue.Replace("-", ""); 
										productValue=productValue.Replace(" ", ""); 
										productValue=productValue.Replace('x', '0');
										productValue=productValue.Replace('X', '0');
										productValue=productValue.Replace(".", "");
										productValue=productValue.Trim("\r\n".ToCharArray());
										//Überprüfung, ob die eClass-Version des Artikels mit der Vorlage identisch ist:
										//Wenn sie sich unterscheiden, wird das eclass-Feld vom Verifizierer ignoriert
										if (eclass_file == testECVers)
										{
											// A code of a different eClass version is ignored and
											// leaves eClassFlag false; a matching version sets the
											// flag even if the code then fails the lookup.
											eClassFlag=true;

											if(eclassDefs.IndexOfKey(productValue)==-1
												&& m_settings.m_selectedPartner.m_eclassMandatory)
											{
												AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name,
													"catalogData",
													String.Format(Globals.RessourceHandler.GetError("bmeCatEClass"), cd.deName, productValue));
												
												productDataCorrect=false;
												errCnt++;
											}
										}
									}
									else if((cd.flags&CatalogDefinition.flagUnit)!=0 || (cd.flags&CatalogDefinition.flagUnitEmpty)!=0
										)
									{
										
										if(unitMap!=null && unitMap.Count>0)
										{
										//Die Einheit darf je nach Flag leer sein, daher die zusätzliche Prüfung
										bool unitFlagIsEmpty=(cd.flags&CatalogDefinition.flagUnitEmpty)!=0; 
										
											// Codes are upper-cased and compared with both keys
											// and values of the unit map; an empty value passes
											// only on a definition that allows empty units.
											if(!unitMap.ContainsKey(productValue.ToUpper()) 
												&& !unitMap.ContainsValue(productValue.ToUpper())  && !(unitFlagIsEmpty && productValue.Length==0))
											{
												// The message lists each map key, followed by its
												// value when the two differ; for entries STK to C62
												// and PCE to PCE the text reads STK, C62,PCE in the
												// Hashtable's own order.
												string allUnits="";
											
												foreach(string arg in unitMap.Keys)
												{
													string str=(string)unitMap[arg];
													allUnits=allUnits+(allUnits.Length>0?",":"")+arg;
													if(arg.CompareTo(str)!=0)
														allUnits=allUnits+", "+str;
												}

												AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name, 
													"catalogData", 
													String.Format(Globals.RessourceHandler.GetError("bmeCatUnit"), cd.orgName, productValue, allUnits));
												productDataCorrect=false;
												errCnt++;
											}
										}

									}

									// Only a non-empty value marks the field as present for this
									// product, together with its PRODUCT spelling when the name
									// contains ARTICLE.
									if ((cd.flags & CatalogDefinition.flagMandatory) != 0)
									{
										if (productValue != "")
										{
											if (mandatoryFields.ContainsKey(cd.orgName))
											{
												mandatoryFields[cd.orgName] = true;

												if (cd.orgName.Contains("ARTICLE"))
												{
													mandatoryFields[replace_for_bmecat_2005(cd.orgName)] = true;
												}
											}
										}
									}
									if(cd.format!=null)
									{
										// CR and LF are removed and the value trimmed before
										// matching. The pattern is not anchored by the code, so a
										// match anywhere in the value counts unless the template's
										// pattern anchors it.
										Match m=Regex.Match(productValue.Trim().Replace("\r", "").Replace("\n", ""), cd.format,RegexOptions.IgnoreCase|RegexOptions.ExplicitCapture|RegexOptions.CultureInvariant);
										if(!m.Success)
										{
											AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name, 
												"format",
												String.Format(Globals.RessourceHandler.GetError("bmeCatFormat"),
												cd.deName, cd.error, productValue));

											productDataCorrect=false;
											errCnt++;
										}
									}
									else if(cd.warning_format!=null)
									{
										// The warning pattern works the other way round: a match
										// produces the warning; it is only tested when no error
										// format is defined.
										Match m=Regex.Match(productValue.Trim(), 
											cd.warning_format,RegexOptions.IgnoreCase|RegexOptions.ExplicitCapture|RegexOptions.CultureInvariant);
										if(m.Success)
										{
											AddLogEntry(LogType.Warning, xtr.LineNumber, productSupplierAid, xtr.Name, 
												"formatWarning",
												String.Format(Globals.RessourceHandler.GetError("bmeCatFormat"),
												cd.deName, cd.warning_text, productValue));
										}
									}

									// Values are gathered per technical name for the product-level
									// checks; repeated elements are joined with a space, for
									// example two price types net_list and net_customer give
									// net_list net_customer.
									BmeReqData dcd=(BmeReqData)htAttrSuche[cd.orgName];
									if(dcd==null)
									{
										dcd=new BmeReqData(cd,productValue, xtr.LineNumber);
										htAttrSuche.Add(cd.orgName,dcd);
									}
									else
									{
										//Mehrfach vorkommende Werte werden durch Leerzeichen getrennt angehängt
										if(dcd.value.Length>0)
											dcd.value=dcd.value+" "+productValue;
										else
											dcd.value=productValue;
									}
								}
								else
								{
									// No value at all, either an empty read or a missing
									// attribute, is an error for the definition.
									AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name, "catalogData", 
										String.Format(Globals.RessourceHandler.GetError("bmeCatValue"), cd.deName));
									productDataCorrect=false;
									errCnt++;
								}

								if(checkValueFlag)
								{
									// Writes the text consumed by ReadString and, if the reader
									// now stands on it, the end tag, so the buffered product stays
									// complete.
									productNode.Append(XmlEncode(productValue));
									if(xtr.NodeType==XmlNodeType.EndElement)
									{
										productNode.Append("</");
										productNode.Append(xtr.Name.ToUpper());
										productNode.Append(">");
									}
								}
							}
						}
					}

					// Nodes outside a product go straight to the clean file; nodes inside wait in
					// wholeProduct until the product's verdict is known.
					if(!allTogether)
						sw.Write(productNode);
					else
						wholeProduct.Append(productNode);
					
					//In Nachfolgender Bedingung werden die Artikeln verifiziert
					if(isEmptyElement || xtr.NodeType==XmlNodeType.EndElement)
					{
						// The attribute search can leave the reader on an attribute of an empty
						// element; moving back makes xtr.Name the element name for the path
						// handling below.
						if(isEmptyElement && xtr.NodeType==XmlNodeType.Attribute)
						{
							xtr.MoveToElement();
						}
						String curTagName=xtr.Name.ToUpper();

						if(curTag==stringNode)
						{
							structureCnt++;
							setActionLabel(String.Format(Globals.RessourceHandler.GetMessage("checkStructure"), structureCnt));
							// Leaving the group structure ends the GROUP_ID and GROUP_NAME checks.
							structureOk=false;
						}

						if(curTag==stringProductNode)
						{
							// End of a product: the product-level checks follow, then the buffered
							// text is written or dropped.
							allTogether=false;
							priceTypeFlag=false;
							mimeCnt=0;

							//Verifikation nach fehlenden Pflichtfeldern
							foreach(KeyValuePair<string, bool> pair in mandatoryFields)
							{
								if (pair.Value == false)
								{
									AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name,
										"catalogData",
										String.Format(Globals.RessourceHandler.GetError("elementMissing"),
										xtr.Name,  pair.Key));

									productDataCorrect = false;
									errCnt++;
								}
							}

							// Flags are cleared through the key copy so the next product starts
							// with every field missing.
							foreach (string key in mandatoryFieldKeys)
							{
								mandatoryFields[key] = false;
							}

							// Verifizierung nach requires
							foreach(string arg in htAttrSuche.Keys)
							{
								BmeReqData bcmrd=(BmeReqData)htAttrSuche[arg];

								// A filled field whose required field is absent or blank makes the
								// product fail; for names containing ARTICLE the PRODUCT spelling
								// is tried when the first lookup finds nothing.
								if(bcmrd.cd.requires!=null && bcmrd.value.Length>0)
								{
									BmeReqData req=(BmeReqData)htAttrSuche[bcmrd.cd.requires];

									if(bcmrd.cd.requires.Contains("ARTICLE")
										&& (req == null || req.value.Trim().Length == 0))
									{
										req = (BmeReqData)htAttrSuche[replace_for_bmecat_2005(bcmrd.cd.requires)];
									}


									if(req==null || req.value.Trim().Length==0)
									{
										AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name,
											"catalogData",
											String.Format(Globals.RessourceHandler.GetError("elementMissing"),
											xtr.Name,  bcmrd.cd.requires));

										productDataCorrect=false;
										errCnt++;
									}
								}
								// The product passes this test if any space-separated price type
								// equals the partner's wanted price type.
								if((bcmrd.cd.flags&CatalogDefinition.flagPriceType)!=0)
								{
									if(bcmrd.value!="")
									{
										string[] priceTypeStrings=bcmrd.value.Split(" ".ToCharArray());
										foreach(string priceType in priceTypeStrings)
										{
											if(priceType==m_settings.m_selectedPartner.m_wantedPriceType)
											{
												priceTypeFlag=true;
												break;
											}
										}
									}
								}
							}

							// Every product needs the partner's wanted price type; without it the
							// product fails.
							if (!priceTypeFlag)
							{
							AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name,
							"catalogData",
							String.Format(Globals.RessourceHandler.GetError("priceRequired"), m_settings.m_selectedPartner.m_wantedPriceType));

							productDataCorrect=false;
							errCnt++;
							}

							//Ist eClass für den Partner Pflicht, muss eine passende eClass-Angabe vorhanden sein
							if(!eClassFlag && m_settings.m_selectedPartner.m_eclassMandatory)
							{
								AddLogEntry(LogType.Error, xtr.LineNumber, productSupplierAid, xtr.Name,
												"catalogData",
												String.Format(Globals.RessourceHandler.GetError("eclassRequired"),
												eClassTemplate));

								productDataCorrect=false;
								errCnt++;
							}

							// A passing product is written with a line break and flushed at once,
							// so the clean file holds all passing products in file order.
							if(productDataCorrect)
							{
								//Fehlerfreier Artikel wird samt Zeilenende in die bereinigte Datei geschrieben
								m_correctArticles++;
								wholeProduct.Append("\r\n");
								sw.Write(wholeProduct);
								sw.Flush();
								wholeProduct=new StringBuilder(3000);
							}
							else
							{
								//Fehlerhafter Artikel wird verworfen
								m_incorrectArticles++;
								wholeProduct=new StringBuilder(3000);
							}

							m_articleCount++;
							setActionLabel(String.Format(Globals.RessourceHandler.GetMessage("verifyProduct"),
								productAtts, correctProducts));
						}

						if(allTogether)
						{
							// The end tag name gets the same MIME number as curTag, so the removal
							// below matches.
							if (mimeCnt > 0 && (curTagName.EndsWith("MIME_TYPE") || curTagName.EndsWith("MIME_SOURCE")))
							{
								curTagName += mimeCnt.ToString();
							}
						}

						//Aktuellen Knoten vom Tag-Pfad entfernen
						if (curTag.EndsWith(curTagName))
						{
							curTag = curTag.Substring(0, curTag.Length - curTagName.Length);

							if (curTag.EndsWith("#"))
								curTag = curTag.Substring(0, curTag.Length - 1);
						}

						// mimeCnt rises when a MIME element closes, so only the MIME elements
						// after the first get numbered paths; it is reset at the end of each
						// product.
						if (xtr.Name.ToUpper() == "MIME")
						{
							mimeCnt++;
						}
					}
				}
				while(xtr.Read());
			}
			catch (System.Exception e)
			{
				// Any failure in the second pass becomes the error text; the counters keep the
				// products handled so far, and the finally closes both reader and writer.
				return e.Message + " / " + e.StackTrace;
			}
			finally
			{
				if(xtr!=null)
					xtr.Close();
				if(sw!=null)
					sw.Close();
			}
			// errStr is never assigned after its declaration, so a completed second pass returns
			// null.
			return errStr;
		}

		private string replace_for_bmecat_2005(string value)
		{
			// The first replacement already turns every ARTICLE into PRODUCT; the identifier
			// replacements then follow, so ARTICLE#SUPPLIER_AID becomes PRODUCT#SUPPLIER_PID.
			string s = value.Replace("ARTICLE", "PRODUCT");
			s = s.Replace("SUPPLIER_AID", "SUPPLIER_PID");
			s = s.Replace("MANUFACTURER_AID", "MANUFACTURER_PID");
			s = s.Replace("ARTICLE_DETAILS", "PRODUCT_DETAILS");
			s = s.Replace("ARTICLE_ORDER_DETAILS", "PRODUCT_ORDER_DETAILS");
			s = s.Replace("ARTICLE_PRICE", "PRODUCT_PRICE");
			s = s.Replace("ARTICLE_PRICE_DETAILS", "PRODUCT_PRICE_DETAILS");
			s = s.Replace("ARTICLE_STATUS", "PRODUCT_STATUS");
			s = s.Replace("ARTICLE_FEATURES", "PRODUCT_FEATURES");
			return s;
		}

		/// <summary>
		/// Excel-Verifizierung
		/// </summary>
		/// <param name="catDefs">Katalogdefinitionen.</param>
		/// <param name="eclassDefs">eClass-Codes.</param>
		/// <param name="unitMap">Einheiten-Mapping.</param>
		/// <param name="pathCatalog">Pfad zur Excel-Datei.</param>
		/// <param name="mandatoryFields">Pflichtfelder der Katalogdefinition.</param>
		/// <returns>Fehlerstring oder null.</returns>
		private string xlVerifyCatalog(ArrayList catDefs, SortedList eclassDefs, 
			Hashtable unitMap,	string pathCatalog, Dictionary<string, bool> mandatoryFields)
		{
			string errStr=null;


			BmeCatXml.WriteTraceLog(pathCatalog, "Check Excel interop");
			
			#region Excel-Objekte
			BmeCatXml.WriteTraceLog(pathCatalog, "PathCatalog is " + pathCatalog);
			// Starts the COM server registered under this class id and casts it to
			// Excel.Application; screen updates, events and user interaction are switched off for
			// the automated run.
			Excel.Application xlApp=(Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            
			xlApp.ScreenUpdating=false;
			xlApp.EnableEvents=false;
			xlApp.Interactive=false;

			Excel.Workbook workBook=null;
			// Set before opening the workbook; verifyCatalog later stores m_catalogPath as the
			// catalog path after an Excel run.
			m_bmeCatalogXml.m_catalogPath= pathCatalog;
            #endregion

            if (xlApp == null)
			{
				// Excel not available returns an error text without opening anything.
				return Globals.RessourceHandler.GetError("excelNotInstalled");
			}
			// The workbook is closed and the hidden Excel quit on every path, also when opening or
			// checking the workbook throws.
			try
			{
				BmeCatXml.WriteTraceLog(pathCatalog, "Open XLS ");
				// The workbook is opened read-only, so the source file is not changed by the
				// check.
				workBook=xlApp.Workbooks.Open(pathCatalog, 0, true, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false,false, 0, true, System.Type.Missing, System.Type.Missing);

				BmeCatXml.WriteTraceLog(pathCatalog, "Open Worksheets ");
				//Worksheets Array
				Excel.Sheets xlWorksheets = workBook.Worksheets;
				Excel.Worksheet workSheet = null;

				// Cluster prices are only checked for partners that enable them.
				if (m_settings.m_selectedPartner.m_clusterPriceEnabled)
				{
					xl9VerifyClusterPriceData(xlWorksheets);
				}

				BmeCatXml.WriteTraceLog(pathCatalog, "find catalog worksheets");

				// Its result decides which worksheet is verified; a null result ends the check
				// with catalogDefinitionNotFound.
				Excel.Worksheet worksheet = xl9FindCatalogWorksheetAndSortDefs(xlWorksheets, catDefs, out workSheet);
				// If no worksheet matches the template, the error is returned; the finally below
				// closes the workbook without saving and quits Excel.
				if (worksheet == null)
				{
					return Globals.RessourceHandler.GetError("catalogDefinitionNotFound");
				}
				else
				{
					// The count of row errors becomes the error text; zero errors leave errStr
					// null.
					int cnt = xl9VerifyCatalogData(worksheet, catDefs, eclassDefs, unitMap);
					if (cnt > 0)
						errStr = string.Format(Globals.RessourceHandler.GetError("nErrorsFound"), cnt);
				}
			}
			finally
			{
				// Closed without saving, then Excel is told to quit.
				if(workBook != null)
					workBook.Close(false, pathCatalog, null);
				if(xlApp != null)
					xlApp.Quit();
			}

			return errStr;
		}

        private string CheckNumberNotZero(string checkThis, int commaCount)
        {
            // Round-trips the text through double.Parse with the thread's culture; under a German
            // culture 1,50 becomes 1,5. Text that is not a number throws FormatException.
            return double.Parse(checkThis).ToString();
		}

		/// <summary>
		/// Verifiziert die Artikelzeilen des Excel-Tabellenblatts gegen die Katalogdefinitionen
		/// und überträgt fehlerfreie Artikel in die BMEcat-Datei.
		/// </summary>
		/// <param name="ws">Tabellenblatt mit den Artikelstammdaten.</param>
		/// <returns>Anzahl gefundener Fehler.</returns>
		private int xl9VerifyCatalogData(Excel.Worksheet ws, ArrayList catDefs, 
			SortedList eclassDefs, Hashtable unitMap)
		{
			int errCnt=0;
			int row=0;
			string headStr="";
			Excel.Range firstCell, lastCell, curRange;
			string[] xlCells;
			// One COM call fetches 101 rows, from the block's first row through row+blockSize,
			// instead of one call per cell.
			int blockSize=100; //Anzahl der Zeilen, die auf einmal aus Excel gelesen werden

			BmeCatXml.WriteTraceLog("start xl9VerifyCatalogData");

			lAction.Text=Globals.RessourceHandler.GetMessage("verifyGetExcelData");

			try 
			{
				int xlRows = xl9GetWorksheetRowCount(ws);

                // A sheet with fewer than two rows logs a single error and counts as one error,
                // without any article being counted.
                if (xlRows<2)
				{
					AddLogEntry(LogType.Error, 0, "", "", "catalogDefinition", 
						Globals.RessourceHandler.GetMessage("verifyExcelNoData"));
					return 1;
				}

				//Setzungen in der Fortschrittsleiste
                progressBar.Minimum=0;
				progressBar.Maximum=xlRows;

				int xlCols = xl9GetWorksheetColumnCount(ws);

				System.Array xlValueArr=null;

				//Liest die Katalogstammdaten von der ersten Datenzeile bis zur letzten aus.
				for(row = m_xlsStartRow; row<=xlRows; row++)
				{
					bool rowIsCorrect=true;

					// blockRow is the offset inside the current block; at every 100th row from the
					// start row a new block is read. Example: start row 3, row 103 starts a new
					// block; row 50 uses array row 48 of the block read at row 3.
					int blockRow=(row-m_xlsStartRow)%blockSize;
					if(blockRow==0)
					{
						firstCell=(Excel.Range)ws.Cells[row, 1];
                        lastCell=(Excel.Range)ws.Cells[row+blockSize, xlCols];
                        curRange=ws.get_Range(firstCell, lastCell);
                        // Value2 yields a two-dimensional array that is 1-based in both
                        // dimensions, which is why blockRow+1 is passed below.
                        xlValueArr=(System.Array)curRange.Cells.Value2;
                    }
					xlCells = xlValueArrayToStringArray(blockRow+1, xlValueArr);
                    // A completely empty row is not counted as an article; the progress maximum
                    // shrinks by one instead.
                    if (xlCells==null)
					{
                        progressBar.Maximum--;
					}
					else
					{
						// Math.Min keeps the value valid after empty rows have lowered the
						// maximum.
						progressBar.Value=Math.Min(row, progressBar.Maximum);

                        CatalogDefinition cd; //Katalogdefinition
						string productValue;

						int longCnt=0;
						int shortCnt=0;
						int keywordCnt=0;
						int defIndex=0;

						// Column col is checked against catDefs[defIndex], so the definition list
						// must line up with the sheet's columns; a sheet with more columns than
						// definitions makes that index throw, and only FileNotFoundException is
						// caught in this method.
						for(int col=0; col<xlCols; col++)
						{
							string cell=xlCells[col];
							if(cell==null)
							{
								cell="";
							}

							//Mehrfach vorkommende Beschreibungs- und Schlagwortspalten teilen sich eine Definition
							if(cell.Contains("DESCRIPTION_SHORT_"))
							{
								if(shortCnt>=1)
									defIndex--;
								shortCnt++;
							}
							if(cell.Contains("DESCRIPTION_LONG_"))
							{
								if(longCnt>=1)
									defIndex--;
								longCnt++;
							}
							if(cell.Contains("KEYWORD_"))
							{
								if(keywordCnt>=1)
									defIndex--;
								keywordCnt++;
							}

							cd=(CatalogDefinition)catDefs[defIndex];

							if(xlCells[col] != null)
								productValue=xlCells[col].Trim();
							else
								productValue="";	

							// Volume and weight values go through BmeCatXml.convertValue when not
							// empty; the converted text is what the checks below see.
							if(cd.orgName.EndsWith("UDX.Volumen"))
							{
								productValue = productValue == string.Empty ? productValue : BmeCatXml.convertValue(productValue, true);
							}

							if(cd.orgName.EndsWith("UDX.Gewicht"))
							{
								productValue = productValue == string.Empty ? productValue : BmeCatXml.convertValue(productValue, true);
							}

							// The article id is kept in headStr and used as the id in the log
							// entries of this row from this column on.
							if(cd.orgName.EndsWith("SUPPLIER_AID") || cd.orgName.EndsWith("SUPPLIER_PID"))
							{
								headStr=productValue;
							}

							// Only checked for partners with the WebEDI supplier check: an empty
							// manufacturer and an unknown one each give their own error.
							if(cd.orgName.EndsWith("MANUFACTURER_NAME") && m_settings.m_selectedPartner.m_checkWebEDISupplier)
							{
								if((xlCells[col] == null) || (xlCells[col]==""))
								{
									AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData",
										String.Format(Globals.RessourceHandler.GetError("excelFormat"), cd.deName,  productValue,
										Globals.RessourceHandler.GetError("webediNoSupplier")));

									errCnt++;
									rowIsCorrect=false;
								}
								else if(m_settings.m_selectedPartner.IsWebEDISupplier(xlCells[col])==false)
								{
									AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData",
										String.Format(Globals.RessourceHandler.GetError("excelFormat"), cd.deName,  productValue,
										Globals.RessourceHandler.GetError("webediWrongSupplier")));

									errCnt++;
									rowIsCorrect=false;
								}
							}

							// Uniqueness spans the whole sheet: cd.values keeps the first row of
							// each value, and empty cells are values too, so two empty cells in a
							// unique column count as a duplicate.
							if((cd.flags & CatalogDefinition.flagUnique) != 0)
							{
								if (cd.values.ContainsKey(productValue))
								{
									int rowNr = (int)cd.values[productValue];
									AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogDefinition",
										String.Format(Globals.RessourceHandler.GetError("excelUnique"), cd.deName,
										productValue, rowNr));
              
									errCnt++;
									rowIsCorrect=false;
								}
								else
									cd.values.Add(productValue, row);
							}

							if((cd.flags & CatalogDefinition.flagArticleChargeCustom) != 0)
							{
								// Only a non-empty value is checked against the partner's allowed
								// ids.
								if(!m_settings.m_selectedPartner.IsAllowedArticleChargeCustomId(productValue) && productValue != "")
								{
									AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData",
										String.Format(Globals.RessourceHandler.GetError("articleChargeCustomIdNotAllowed"), productValue));

									errCnt++;
									rowIsCorrect=false;
								}
							}

							if((cd.flags & CatalogDefinition.flagEclass)!=0)
							{
								// Unlike the BMEcat path, dots are kept here, so a dotted code is
								// looked up with its dots.
								productValue=productValue.Replace("-", ""); 
								productValue=productValue.Replace(" ", ""); 
								productValue=productValue.Replace('x', '0');
								productValue=productValue.Replace('X', '0');		 
								productValue=productValue.Trim("\r\n".ToCharArray());

								if(eclassDefs.IndexOfKey(productValue)==-1
									&& m_settings.m_selectedPartner.m_eclassMandatory)
								{
									// When eClass is mandatory, an empty code fails the row and
									// counts as an error without a log entry; a non-empty unknown
									// code is also logged.
									if (productValue != "")
										AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData", 
											String.Format(Globals.RessourceHandler.GetError("excelEclass"), cd.deName,  productValue)); 
									errCnt++;
									rowIsCorrect=false;
								}
								// Records the partner's eClass file in m_bmeCatalogXml whenever an
								// eClass column is processed.
								m_bmeCatalogXml.m_eClass = m_settings.m_selectedPartner.m_eclassFile;
							}
							else if((cd.flags & CatalogDefinition.flagUnit)!=0 || (cd.flags & CatalogDefinition.flagUnitEmpty)!=0)
							{
								// Without a unit map the unit check is skipped; otherwise codes
								// are upper-cased and compared with both keys and values, and an
								// empty value passes only under the empty-allowed flag.
								if(unitMap!=null && unitMap.Count>0)
								{
									//Die Einheit darf je nach Flag leer sein, daher die zusätzliche Prüfung
									bool unitFlagIsEmpty=(cd.flags&CatalogDefinition.flagUnitEmpty)!=0;

									if(!unitMap.ContainsKey(productValue.ToUpper()) 
										&& !unitMap.ContainsValue(productValue.ToUpper()) && !(unitFlagIsEmpty && productValue.Length==0))
									{
										string allUnits="";
										
										foreach(string arg in unitMap.Keys)
										{
											string str=(string)unitMap[arg];
											allUnits=allUnits+(allUnits.Length>0?", ":"")+arg;
											if(arg.CompareTo(str)!=0)
												allUnits=allUnits+", "+str;
										}

										AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData",
											String.Format(Globals.RessourceHandler.GetError("excelUnit"), cd.deName, productValue, allUnits));
										errCnt++;
										rowIsCorrect=false;
									}
								}
							}

							// A cell holding an OLE date number, for example 45000, is turned into
							// dd.MM.yyyy text and stored back into xlCells, so fillData receives
							// the formatted date; text that is not a number logs excelDate.
							if((cd.flags& CatalogDefinition.flagOADate)!=0)
							{
								if(productValue!=null && productValue!="")
								{
									try
									{
										productValue=DateTime.FromOADate(double.Parse(productValue)).ToString("dd.MM.yyyy");
										xlCells[col]=productValue;
									}
									catch(Exception)
									{
										AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData", 
											String.Format(Globals.RessourceHandler.GetError("excelDate"), cd.deName, productValue));

                                        errCnt++;
										rowIsCorrect=false;
									}
								}
							}
							// Singleline lets . match line breaks, and unlike the BMEcat path the
							// value keeps its inner line breaks; an empty error text falls back to
							// a fixed German message.
							if(cd.format!=null)
							{
								Match m=Regex.Match( productValue,cd.format,RegexOptions.IgnoreCase|RegexOptions.ExplicitCapture|RegexOptions.Singleline|RegexOptions.CultureInvariant );
								if(!m.Success)
								{
									AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData", 
										String.Format(Globals.RessourceHandler.GetError("excelFormat"), cd.deName, productValue,
										cd.error==null || cd.error==""?"Fehler im Format":cd.error));

									errCnt++;
									rowIsCorrect=false;
								}
							}
							else if(cd.warning_format!=null)
							{
								Match m=Regex.Match( productValue, cd.warning_format,RegexOptions.IgnoreCase|RegexOptions.ExplicitCapture|RegexOptions.Singleline|RegexOptions.CultureInvariant);
								if(m.Success)
								{
									AddLogEntry(LogType.Warning, row, headStr, cd.deName,"catalogDataWarning", 
										String.Format(Globals.RessourceHandler.GetError("excelFormat"), cd.deName, productValue,
										cd.warning_text==null || cd.warning_text==""?"Warnung im Format":cd.warning_text));
								}
							}

							// The required definition is found by technical name and its order
							// gives the column to check; a definition that is missing or has a
							// negative order is itself an error.
							if(cd.requires!=null && productValue.Length>0)
							{
                                CatalogDefinition rq=findCatalogDef_ORG(catDefs, cd.requires);
                                if (rq==null || rq.order<0)
								{
									AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData", 
										String.Format(Globals.RessourceHandler.GetError("verifyRequireDetailed"), 
										cd.orgName, cd.requires));

									errCnt++;
									rowIsCorrect=false;
								}
								else
                                {
									// The required column must be non-blank in this same row.
									if(xlCells[rq.order]==null || xlCells[rq.order].Trim().Length==0)
									{
										AddLogEntry(LogType.Error, row, headStr, cd.deName, "catalogData", 
											String.Format(Globals.RessourceHandler.GetError("excelRequired"), cd.deName, rq.deName));
           
										errCnt++;
										rowIsCorrect=false;
									}
								} 
							}

							defIndex++;
						}

						// Only a row without any error is passed to m_bmeCatalogXml and written as
						// an article; the counters follow the same verdict.
						if(rowIsCorrect)
						{
							m_bmeCatalogXml.fillData(xlCells, m_settings.m_selectedPartner, m_settings.m_nullifyPrices);

							if(m_bmeCatalogXml != null)
							{
								m_bmeCatalogXml.writeArticleIntoXml(m_settings.m_nullifyPrices);
							}
							m_correctArticles++;
						}
						else
							m_incorrectArticles++;

						m_articleCount++;
						// Shows the current row number against the last row number of the sheet.
						setActionLabel(String.Format(Globals.RessourceHandler.GetMessage("verifyProduct"),
							row, xlRows));
					}
				}

				// After the last row the group map is written and the XML file is closed, so these
				// run once per sheet.
				lAction.Text=Globals.RessourceHandler.GetMessage("writeCatalogGroupMap");
				m_bmeCatalogXml.writeCatalogToGroupMapToXml();
				m_bmeCatalogXml.closeXmlFile();

				return errCnt;
			}
			catch (FileNotFoundException)
			{
				// A FileNotFoundException returns the errors counted so far without writing the
				// group map or closing the XML file.
				return errCnt;
			}
		}

		/// <summary>
		/// Fragt Werte der Zellen der ersten Excel-Zeile ab.
		/// </summary>
		/// <param name="valArr">Werte-Array eines Excel-Zellbereichs.</param>
		/// <returns>String-Array mit den ausgelesenen Zelleninhalten.</returns>
		private string[] xlValueArrayToStringArray(System.Array valArr)
		{
			// Reads the first row of a range's value array.
			return xlValueArrayToStringArray(1, valArr);
		}

		/// <summary>
		/// Liest die Inhalte der einzelnen Zellen einer Zeile aus
		/// </summary>
		/// <param name="rowIndex">Zeilenindex im Werte-Array (1-basiert).</param>
		/// <param name="valArr">Werte-Array eines Excel-Zellbereichs.</param>
		/// <returns>Zelleninhalte oder null, wenn die Zeile leer ist.</returns>
		private string[] xlValueArrayToStringArray(int rowIndex, System.Array valArr)
		{
			// Dimension 1 of the array holds the columns; the cells are read from index 1 upward
			// because Value2 arrays are 1-based.
			int cols = valArr.GetLength(1);
			int emptyCnt=0;
			string[] retArr=new string[cols];

			object objCell;

			for(int j=0; j<cols; j++)
			{
				objCell=valArr.GetValue(rowIndex, j+1);

				if(objCell!=null)
				{

					retArr[j]=objCell.ToString();
					// A cell whose text starts with #### logs a columnWidth error with the
					// zero-based column index j, and row 0.
					if (retArr[j].StartsWith("####"))
					{
						AddLogEntry(LogType.Error, 0, "", j.ToString(), "catalogData", 
							String.Format(Globals.RessourceHandler.GetError("columnWidth"), j));
					}
				}
				else
					emptyCnt++;
			}

			// Null marks an all-empty row; a cell holding an empty string counts as non-empty.
			if(emptyCnt==cols)
				return null;

			return retArr;
		}

		/// <summary>
		/// Liest die Katalogstruktur (Gruppen) zeilenweise aus dem Tabellenblatt
		/// und überträgt sie in die XML-Datei.
		/// </summary>
		/// <param name="workSheet">Tabellenblatt mit der Katalogstruktur.</param>
		/// <param name="startRow">Zeilenindex, ab dem gelesen wird.</param>
		/// <returns>Anzahl gefundener Fehler.</returns>
		private int getCatalogStructureDataFromXl9WorkSheet(Excel.Worksheet workSheet, int startRow)
		{
			int errCnt=0;

			Excel.Range firstCell = null;
			Excel.Range lastCell = null;
			Excel.Range curRange = null;

			// Every row from startRow to the sheet's last row is read as columns 1 to 4 and handed
			// to writeCatalogStructureInXmlFile; each LogEntry it returns is logged and counted as
			// one error.
			int xlczCols = xl9GetWorksheetColumnCount(workSheet);     	
 			int xlczRows = xl9GetWorksheetRowCount(workSheet);
			string [] xlCells = new string[xlczCols];

			// A start row beyond the sheet means there is no structure data, reported by throwing.
			if(startRow>xlczRows)
			{
				throw new Exception(Globals.RessourceHandler.GetError("excelCatStructFirstLineEmpty"));
			}

			// The thread-safe setters are used here, so progress can be reported from the worker
			// thread.
			setProgressMinMax(0, xlczRows);
			
			for(int currRow=startRow; currRow<=xlczRows; currRow++)
			{
				firstCell=(Excel.Range)workSheet.Cells[currRow,1];
				lastCell=(Excel.Range)workSheet.Cells[currRow,4];
				curRange=workSheet.get_Range(firstCell, lastCell);

				xlCells = xlValueArrayToStringArray((System.Array)curRange.Cells.Value2);

                LogEntry sw=m_bmeCatalogXml.writeCatalogStructureInXmlFile(currRow, xlCells);

				if(sw!=null)
				{
					AddLogEntry(sw);
					errCnt++;
				}

				setProgress(currRow); 

			}
			return errCnt;
		}

		/// <summary>
		/// Sucht die Katalogdefinition mit der angegebenen deutschen Bezeichnung.
		/// </summary>
		/// <param name="defs">Katalogdefinitionen.</param>
		/// <param name="deName">Deutsche Attributsbezeichnung.</param>
		/// <returns>Gefundene Katalogdefinition oder null.</returns>
		private CatalogDefinition findCatalogDef_DE(ArrayList defs, string deName)
		{
			foreach(CatalogDefinition def in defs)
			{
				// Linear search returning the first definition whose display name compares equal
				// with CompareTo, a culture-sensitive comparison; definitions without a display
				// name are skipped.
				if(def.deName!=null && def.deName.CompareTo(deName)==0)
					return def;
			}

			return null;
		}
		/// <summary>
		/// Sucht die Katalogdefinition mit der angegebenen technischen Bezeichnung.
		/// </summary>
		/// <param name="defs">Katalogdefinitionen.</param>
		/// <param name="orgName">Technische Attributsbezeichnung.</param>
		/// <returns>Gefundene Katalogdefinition oder null.</returns>
		private CatalogDefinition findCatalogDef_ORG(ArrayList defs, string orgName)
		{
			foreach(CatalogDefinition def in defs)
			{
				// Linear search returning the first definition whose technical name is equal with
				// ordinal Equals; no match gives null.
				if(def.orgName!=null && def.orgName.Equals(orgName))
					return def;
			}

			return null;
		}
		/// <summary>
		/// Sucht die Katalogdefinition, die zu den Spaltenüberschriften passt, und legt die
		/// erste Datenzeile fest. Erlaubte Zusatzfelder und Varianten werden als neue
		/// Definition angefügt.
		/// </summary>
		/// <param name="defs">Katalogdefinitionen.</param>
		/// <param name="dataRow1">Überschrift aus Zeile 1.</param>
		/// <param name="dataRow2">Überschrift aus Zeile 2.</param>
		/// <returns>Gefundene oder angelegte Katalogdefinition oder null.</returns>
		private CatalogDefinition findCatalogDef(ArrayList defs, string dataRow1, string dataRow2)
		{
			foreach(CatalogDefinition def in defs)
			{
				// In Both mode row 1 must equal the display name and row 2 the technical name,
				// with dots read as #; header ARTICLE.SUPPLIER_AID matches ARTICLE#SUPPLIER_AID,
				// and data then starts in row 3.
				if (m_headerCheckType == eHeaderCheckType.Both)
				{
					if(dataRow1!=null && dataRow2!=null)
					{
						if(def.orgName!=null && def.orgName.Equals(dataRow2.Replace(".", "#"))
							&& def.deName!=null && def.deName.Equals(dataRow1.Replace(".", "#")))
						{
							m_xlsStartRow=3;
							return def;
						}
						else if((def.flags & CatalogDefinition.flagTranslation)!=0)
						{
							// A translation definition's technical name is used as a regular
							// expression against row 2 instead of an exact comparison.
							Regex rgx=new Regex(def.orgName);
							if(dataRow2!=null && rgx.Match(dataRow2).Success)
							{
								m_xlsStartRow=3;
								return def;
							}
						}
					}
				}
				else if (m_headerCheckType == eHeaderCheckType.OrgName)
				{
					// In OrgName mode the tests run in order: row 1 exact, row 1 user-defined
					// extension, row 2 user-defined extension, row 2 exact, then the translation
					// pattern; whichever row matched sets the first data row to 2 or 3. IndexOf
					// above zero requires USER_DEFINED_EXTENSIONS after the first character.
					if(def.orgName!=null && dataRow1!=null && def.orgName.Equals(dataRow1.Replace(".", "#")))
					{
						m_xlsStartRow=2;
						return def;
					}
					else if(def.orgName!=null && dataRow1!=null && (dataRow1.IndexOf("USER_DEFINED_EXTENSIONS")>0 && def.orgName.Trim().Equals(dataRow1.Trim()))) 
					{
						m_xlsStartRow=2;
						return def;
					}
					else if(def.orgName!=null && dataRow2!=null && (dataRow2.IndexOf("USER_DEFINED_EXTENSIONS")>0 && def.orgName.Trim().Equals(dataRow2.Trim()))) 
					{
						m_xlsStartRow=3;
						return def;
					}
					else if(def.orgName!=null && dataRow2!=null && def.orgName.Equals(dataRow2.Replace(".", "#")))
					{
						m_xlsStartRow=3;
						return def;
					}
					else if((def.flags & CatalogDefinition.flagTranslation)!=0)
					{
						Regex rgx=new Regex(def.orgName);
						if(dataRow2!=null && rgx.Match(dataRow2).Success)
						{
							m_xlsStartRow=3;
							return def;
						}
						else if(dataRow1!=null && rgx.Match(dataRow1).Success)
						{
							m_xlsStartRow=2;
							return def;
						}
					}
				}
            }

            // No template definition matched. A header the partner allows as user field gets a new
            // UD_FIELD definition, with row 1 as its name when row 1 is allowed, else row 2; the
            // new definition is appended to defs.
            if (dataRow1 != null && m_settings.m_selectedPartner.IsAllowedUdField(dataRow1)
                || dataRow2 != null && m_settings.m_selectedPartner.IsAllowedUdField(dataRow2))
            {
                string orgName = "UD_FIELD";
                string deName = "";

                if (m_settings.m_selectedPartner.IsAllowedUdField(dataRow1))
                {
                    deName = dataRow1;
                }
                else deName = dataRow2;

                CatalogDefinition cd = new CatalogDefinition(deName, orgName, null, null, null, 0, -1);
                defs.Add(cd);
                return cd;


            }
            else if (dataRow1 != null && m_settings.m_selectedPartner.IsAllowedUdFieldNG(dataRow1)
                && dataRow2 != null && dataRow2.StartsWith("UD_FIELD_NG"))
            {
                string orgName = "UD_FIELD_NG";
                string deName = "";

                if (m_settings.m_selectedPartner.IsAllowedUdFieldNG(dataRow1))
                {
                    deName = dataRow1;
                }

                CatalogDefinition cd = new CatalogDefinition(deName, orgName, null, null, null, 0, -1);
                defs.Add(cd);
                return cd;
            }
            else if (dataRow1 != null && dataRow1.StartsWith("VARIANTS")
                || dataRow2 != null && dataRow2.StartsWith("VARIANTS"))
            {
                string orgName = "VARIANTS";
                string deName = dataRow1;

                CatalogDefinition cd = new CatalogDefinition(deName, orgName, null, null, null, 0, -1);
                defs.Add(cd);
                return cd;
            }

            // None of these fallbacks changes m_xlsStartRow; a header that matches nothing gives
            // null.
            return null;
		}

		/// <summary>
		/// Sortiert die Protokollansicht nach der angeklickten Spalte,
		/// abwechselnd aufsteigend und absteigend.
		/// </summary>
		/// <param name="sender">Auslöser.</param>
		/// <param name="e">Angeklickte Spalte.</param>
		private void lvProtokoll_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Each click flips the order and installs a comparer for the clicked column; since the
			// designer starts the view ascending, the first click sorts descending.
			if(lvProtokoll.Sorting == SortOrder.Ascending)
			{
				lvProtokoll.Sorting = SortOrder.Descending;
				lvProtokoll.ListViewItemSorter=new ListViewItemComparerProtokoll(e.Column, lvProtokoll.Sorting);	
			}
			else if(lvProtokoll.Sorting == SortOrder.Descending)
			{
				lvProtokoll.Sorting = SortOrder.Ascending;
				lvProtokoll.ListViewItemSorter=new ListViewItemComparerProtokoll(e.Column, lvProtokoll.Sorting);
			}
		}

		private void bAbort_VisibilityChanged(object sender, EventArgs e)
		{
		}

		private void pbExportLog_Click(object sender, EventArgs e)
		{
			// The export writes what the list view currently shows: the errors inserted during the
			// run, or the page last picked with the Errors or Warnings button.
			string fileName = "";
			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.FileName = "";
			fileDialog.RestoreDirectory = true;
			DialogResult dlgResult;
			// If the dialog throws, it is shown a second time with an empty file name.
			try
			{
				dlgResult = fileDialog.ShowDialog();
			}
			catch
			{
				fileDialog.FileName = "";
				dlgResult = fileDialog.ShowDialog();
			}
			if (dlgResult == DialogResult.OK)
			{
				fileName = fileDialog.FileName;
			}
			if (fileName != null && fileName != "")
			{
				FileStream fs;
				StreamWriter sw; 
				try
				{
					// An existing file is truncated, so the export always replaces the old
					// content.
					if (File.Exists(fileName))
					{
						fs = File.Open(fileName, FileMode.Truncate);
					}
					else
					{
						fs = File.Open(fileName, FileMode.OpenOrCreate);
					}
					sw = new StreamWriter(fs);
					sw.AutoFlush = true;
				} catch (IOException e2)
				{
					// A file that cannot be opened only puts a message into the action label.
					lAction.Text=String.Format(Globals.RessourceHandler.GetError("failedToOpenFile"), fileName, e2.Message);
					return;
				}
				try
				{
					// Semicolon-separated output: a header line of resource texts, then one line
					// per list item, each ending in a semicolon.
					sw.WriteLine(Globals.RessourceHandler.GetString("reportRow") + ";" + 
						Globals.RessourceHandler.GetString("reportArticleId") + ";" +
						Globals.RessourceHandler.GetString("reportElement") + ";" + 
						Globals.RessourceHandler.GetString("reportError") + ";" +
						Globals.RessourceHandler.GetString("reportDescription") + ";");
					for (int i = 0; i < lvProtokoll.Items.Count; i++)
					{
						ListViewItem lvi = lvProtokoll.Items[i];
						string row = lvi.SubItems[0].Text;
						string artid = lvi.SubItems[1].Text;
						string element = lvi.SubItems[2].Text;
						string error = lvi.SubItems[3].Text;
						string description = lvi.SubItems[4].Text;
						// Umlauts and sharp s are spelled out in element, error and description,
						// for example Größe becomes Groesse; row and article id are written
						// unchanged.
						element = element.Replace("ä", "ae").Replace("ü", "ue").Replace("ö", "oe").Replace("ß", "ss");
						error = error.Replace("ä", "ae").Replace("ü", "ue").Replace("ö", "oe").Replace("ß", "ss"); 
						description = description.Replace("ä", "ae").Replace("ü", "ue").Replace("ö", "oe").Replace("ß", "ss");
						sw.WriteLine(row  + ";" + artid + ";" + element + ";" + error + ";" + description + ";");
					}
				}
				catch (Exception ex)
				{
					// A write failure only puts the message into the action label; the writer and
					// stream are still closed below.
					lAction.Text = ex.Message + ex.StackTrace;
				}
				if (sw != null)
					sw.Close();
				if (fs != null)
					fs.Close();
			}
		}

		private void btnShowWarnings_Click(object sender, EventArgs e)
		{
			// Switches the view to warnings starting at the first entry.
			m_currentLogType = LogType.Warning;
			this.m_currentLogPos = 0;
			this.m_maxLogPos = log[m_currentLogType].Count;
			this.ShowLog(m_currentLogType);

		}
		private void btnShowErrors_Click(object sender, EventArgs e)
		{
			// Switches the view to errors starting at the first entry.
			m_currentLogType = LogType.Error;
			this.m_currentLogPos = 0;
			this.m_maxLogPos = log[m_currentLogType].Count;
			this.ShowLog(m_currentLogType);

		}

		private void ShowLog(LogType type)
		{
			if (type == LogType.Error)
			{
				// The state label names the list being shown.
				lState.Text = Globals.RessourceHandler.GetMessage("errorLabel");
			}
			else if (type == LogType.Warning) 
			{
				lState.Text = Globals.RessourceHandler.GetMessage("warningLabel");
			}

			lbLogFromTo.Visible = true;
			lbLogMax.Visible = true;
			lbLogText.Visible = true;
			// Paging buttons appear only when the list holds more than one page; the range text
			// first assumes a full page and is corrected in the loop if the list ends sooner.
			// Example: 1200 errors at position 1000 show 1000 - 1200.
			if (this.m_maxLogPos > m_logStep)
			{
				btnLogFirst.Visible = true;
				btnLogLast.Visible = true;
				btnLogPrev.Visible = true;
				btnLogNext.Visible = true;
				lbLogFromTo.Text = m_currentLogPos.ToString() + " - " + (m_currentLogPos + m_logStep).ToString();
			}
			else
			{
				btnLogFirst.Visible = false;
				btnLogLast.Visible = false;
				btnLogPrev.Visible = false;
				btnLogNext.Visible = false;
				lbLogFromTo.Text = m_currentLogPos.ToString() + " - " + m_maxLogPos.ToString();
			}
			// The running counters are hidden while a log page is shown.
			lbErrorCount.Visible = false;
			lbWarningCount.Visible = false; 
			lbLogMax.Text = log[type].Count.ToString();
			lvProtokoll.Items.Clear();
			lvProtokoll.BeginUpdate();
			// One page shows entries m_currentLogPos to m_currentLogPos+m_logStep exclusive, that
			// is up to 500 rows with a step of 500.
			for (int i = m_currentLogPos; i < (m_currentLogPos + m_logStep); i++)
			{
				if (i >= log[type].Count)
				{
					lbLogFromTo.Text = m_currentLogPos.ToString() + " - " + lbLogMax.Text;
					break;
				}
				else
				{
					InsertEntry(log[type][i]);
				}
			}
			lvProtokoll.EndUpdate();
			

		}

		private void InsertEntry(LogEntry entry)
		{
			// The error code is translated through the resources; the columns follow the list view
			// order of row, article id, element, error and description.
			string error = Globals.RessourceHandler.GetError(entry.ErrorCode);
			string[] result = {entry.LineNumber.ToString(), entry.SupplierAid, entry.Element, error, entry.Description };
			ListViewItem li = new ListViewItem(result);
			lvProtokoll.Items.Add(li);
		}

		private void btnLogFirst_Click(object sender, EventArgs e)
		{
			// Jumps back to the first page.
			m_currentLogPos = 0;
			this.ShowLog(m_currentLogType);
		}

		private void btnLogPrev_Click(object sender, EventArgs e)
		{
			// Moves one page back, stopping at the first entry.
			m_currentLogPos = m_currentLogPos - m_logStep;
			if (m_currentLogPos < 0)
			{
				m_currentLogPos = 0;
			}
			this.ShowLog(m_currentLogType);
		}

		private void btnLogNext_Click(object sender, EventArgs e)
		{
			// Moving past the end snaps to the last full page: with 1200 entries, from position
			// 1000 the next click gives 1500, which becomes 700, showing entries 700 to 1199.
			m_currentLogPos = m_currentLogPos + m_logStep;
			if (m_currentLogPos >= m_maxLogPos)
			{
				m_currentLogPos = m_maxLogPos - m_logStep;
				if (m_currentLogPos < 0)
				{
					m_currentLogPos = 0;
				}
			}
			this.ShowLog(m_currentLogType);
		}

		private void btnLogLast_Click(object sender, EventArgs e)
		{
			// The last page ends with the last entry, so with 1200 entries it starts at 700 rather
			// than a multiple of the page size.
			m_currentLogPos = m_maxLogPos - m_logStep;
			if (m_currentLogPos < 0)
			{
				m_currentLogPos = 0;
			}
			this.ShowLog(m_currentLogType);
		}

		private void VerifyCatalog_Load(object sender, EventArgs e)
		{
			// Control texts come from the resources when the form loads, and the title is then
			// used as a format string with the assembly version.
			Globals.LoadRessources(this.GetType(),"seltaRen.Resources");

			Globals.RessourceHandler.SetControlTexts(this);

			this.Text=String.Format(this.Text, 
				System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

			// Each column header is looked up by its column name, for example lvProtokoll_chRow
			// for the row column.
			for(int i=0; i<lvProtokoll.Columns.Count; i++)
			{
				lvProtokoll.Columns[i].Text=
					Globals.RessourceHandler.GetString("lvProtokoll_"+lvProtokoll.Columns[i].Name);
			}
		}

        internal void enableCommandLineMode()
        {
            // proceedCommandLine reads this flag only when verification ends, so a call made while
            // the worker is still running takes effect for this run.
            commandLineMode = true;

        }

		/// <summary>
		/// Header matching mode for findCatalogDef: Both compares display and technical names in
		/// two header rows, OrgName compares technical names alone.
		/// </summary>
		private enum eHeaderCheckType 
		{
			Both,
			OrgName
		}

	}
}
