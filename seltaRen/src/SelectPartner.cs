/*
 * A wizard step that lists catalogue partners from the shared settings, stores the chosen one in
 * settings.m_selectedPartner and then opens SelectCatalog as a modal dialog. The constructor takes
 * over the previous form's screen position and hides that form. Back hides this form and shows the
 * previous one again through Globals.showPageAgain. On load, control texts come from resources,
 * and a Profile command-line parameter can pick a partner by name and move on without user input.
 * PartnerDefinition holds one partner's settings plus name-keyed tables of user-defined fields,
 * charge ids and WebEDI suppliers, which are filled through its Add methods and queried by name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

namespace seltaRen
{



    /// <summary>
    /// Zusammenfassung für SelectPartner.
    /// </summary>
	public class SelectPartner : System.Windows.Forms.Form
    {
        /// <summary>
        /// The form that opened this step. Back returns to it, and when it is null Back stays
        /// disabled.
        /// </summary>
        private System.Windows.Forms.Form prevForm;
        /// <summary>
        /// Handed on to every SelectCatalog this form opens. It stays null when prevForm is not a
        /// Menu and no menu argument was given.
        /// </summary>
        private Menu mainMenu = null;
        /// <summary>
        /// Shared with the other steps: this form reads m_catalogPartner and writes
        /// m_selectedPartner.
        /// </summary>
        private Settings settings;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bHelp;
        private System.Windows.Forms.Button bBack;
        private System.Windows.Forms.Button bForward;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbSelectPartner;
        /// <summary>
        /// Holds PartnerDefinition objects directly, so SelectedItem can be cast back and each row
        /// shows the object's ToString name.
        /// </summary>
        private System.Windows.Forms.ListBox lbPartner;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public SelectPartner(System.Windows.Forms.Form prevForm, Settings settings, Menu menu)
        {
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            InitializeComponent();
            this.settings = settings;
            this.prevForm = prevForm;
            // A Menu passed as prevForm takes precedence over the menu argument.
            if (prevForm is Menu) {
                mainMenu = prevForm as Menu;
            } else if(menu != null) {
                mainMenu = menu;
            }
            // Opens at the previous form's position. Back is disabled when there is no previous
            // form.
            if (prevForm != null)
            {
                this.Location = prevForm.Location;
                prevForm.Hide();
                this.bBack.Enabled = true;
            }
            else
                this.bBack.Enabled = false;
            
            // Items keep the order of m_catalogPartner, which is the order selectPartner scans
            // when matching a profile.
            this.lbPartner.Items.AddRange(settings.m_catalogPartner.ToArray());
            // Calling the handler directly sets the initial Forward state. Right after AddRange
            // nothing is selected, so Forward starts disabled.
            this.lbPartner_SelectedIndexChanged(null, null);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPartner));
            this.panel1 = new System.Windows.Forms.Panel();
            this.bHelp = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.bForward = new System.Windows.Forms.Button();
            this.bExit = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gbSelectPartner = new System.Windows.Forms.GroupBox();
            this.lbPartner = new System.Windows.Forms.ListBox();
            this.gbSelectPartner.SuspendLayout();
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
            this.panel1.TabIndex = 0;
            //
            // bHelp
            //
            this.bHelp.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bHelp.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.bHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bHelp.ForeColor = Color.Black;
            this.bHelp.Location = new System.Drawing.Point(13, 655);
            this.bHelp.Name = "bHelp";
            this.bHelp.Size = new System.Drawing.Size(120, 33);
            this.bHelp.TabIndex = 4;
            this.bHelp.Text = "&Hilfe";
            //
            // bBack
            //
            this.bBack.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bBack.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.bBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bBack.ForeColor = Color.Black;
            this.bBack.Location = new System.Drawing.Point(576, 655);
            this.bBack.Name = "bBack";
            this.bBack.Size = new System.Drawing.Size(120, 33);
            this.bBack.TabIndex = 3;
            this.bBack.Text = "<< &Zurück";
            this.bBack.Click += new System.EventHandler(this.bBack_Click);
            //
            // bForward
            //
            this.bForward.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bForward.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.bForward.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bForward.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bForward.ForeColor = Color.Black;
            this.bForward.Location = new System.Drawing.Point(704, 655);
            this.bForward.Name = "bForward";
            this.bForward.Size = new System.Drawing.Size(120, 33);
            this.bForward.TabIndex = 1;
            this.bForward.Text = "&Weiter >>";
            this.bForward.Click += new System.EventHandler(this.bForward_Click);
            //
            // bExit
            //
            this.bExit.BackgroundImage = global::seltaRen.Properties.Resources.button;
            this.bExit.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.bExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bExit.ForeColor = Color.Black;
            this.bExit.Location = new System.Drawing.Point(883, 655);
            this.bExit.Name = "bExit";
            this.bExit.Size = new System.Drawing.Size(120, 33);
            this.bExit.TabIndex = 2;
            this.bExit.Text = "&Beenden";
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            //
            // groupBox1
            //
            this.groupBox1.Location = new System.Drawing.Point(0, 643);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1024, 3);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // gbSelectPartner
            // 
            this.gbSelectPartner.Controls.Add(this.lbPartner);
            this.gbSelectPartner.ForeColor = Color.Gray;
            this.gbSelectPartner.Location = new System.Drawing.Point(19, 244);
            this.gbSelectPartner.Name = "gbSelectPartner";
            this.gbSelectPartner.Size = new System.Drawing.Size(960, 376);
            this.gbSelectPartner.TabIndex = 6;
            this.gbSelectPartner.TabStop = false;
            this.gbSelectPartner.Text = "Katalog-Partner auswählen";
            // 
            // lbPartner
            // 
            this.lbPartner.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbPartner.ForeColor = Color.Black;
            this.lbPartner.FormattingEnabled = true;
            this.lbPartner.ItemHeight = 20;
            this.lbPartner.Location = new System.Drawing.Point(10, 28);
            this.lbPartner.Name = "lbPartner";
            this.lbPartner.Size = new System.Drawing.Size(940, 322);
            this.lbPartner.TabIndex = 0;
            this.lbPartner.SelectedIndexChanged += new System.EventHandler(this.lbPartner_SelectedIndexChanged);
            this.lbPartner.DoubleClick += new System.EventHandler(lbPartner_doubleClick);
            // 
            // SelectPartner
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.BackColor = Color.White;
            this.ClientSize = new System.Drawing.Size(1026, 727);
            this.Controls.Add(this.gbSelectPartner);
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
            this.Name = "SelectPartner";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "selriTo Upload";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SelectPartner_Closing);
            this.Load += new System.EventHandler(this.SelectPartner_Load);
            this.gbSelectPartner.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The application ends only if the user confirms the exit question.
        /// </summary>
        private void bExit_Click(object sender, System.EventArgs e)
        {
            if(Globals.queryExit())
                Globals.exitApplication();
        }

        private void SelectPartner_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The exit question is asked only while the form is visible, so a hidden wizard step
            // closes without a prompt.
            if (Visible && !Globals.queryExit())
                e.Cancel = true;
        }

        /// <summary>
        /// Forward is enabled only while an item is selected, so the cast yields a
        /// PartnerDefinition. ShowDialog blocks here until SelectCatalog closes.
        /// </summary>
        private void bForward_Click(object sender, System.EventArgs e)
        {
            settings.m_selectedPartner = (PartnerDefinition)lbPartner.SelectedItem;
            SelectCatalog sc = new SelectCatalog(this, settings, mainMenu);
            sc.ShowDialog();
        }

        private void bBack_Click(object sender, System.EventArgs e)
        {
            if (prevForm != null)
            {
                // The form is hidden rather than closed so it can be shown again. A hidden form
                // also skips the exit question in SelectPartner_Closing.
                this.Hide();
                Globals.showPageAgain(prevForm);
            }
        }

        /// <summary>
        /// The handler ignores sender and e, which is why the constructor can call it with nulls.
        /// </summary>
        private void lbPartner_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bForward.Enabled = (lbPartner.SelectedIndex != -1);
        }

        /// <summary>
        /// Works like Forward, but it checks the selection itself because a disabled Forward button
        /// does not block double-clicks.
        /// </summary>
        private void lbPartner_doubleClick(object sender, System.EventArgs e)
        {
            if (lbPartner.SelectedIndex != -1)
            {
                settings.m_selectedPartner = (PartnerDefinition)lbPartner.SelectedItem;
                SelectCatalog sc = new SelectCatalog(this, settings, mainMenu);
                sc.ShowDialog();
            }
        }

        private void SelectPartner_Load(object sender, EventArgs e)
        {
            // Resources must be loaded before SetControlTexts uses them.
            Globals.LoadRessources(this.GetType(), "seltaRen.Resources");
            Globals.RessourceHandler.SetControlTexts(this);
            // The title text is a format string, and {0} becomes the assembly version. This must
            // run after SetControlTexts, which replaces Text.
            this.Text = String.Format(this.Text, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // Check arguments
            if (Settings.hasParam(Settings.CommandKeys.Profile)) {
                // A match sets the list selection, which raises SelectedIndexChanged and enables
                // Forward before the dialog opens.
                if (selectPartner(Settings.getParam(Settings.CommandKeys.Profile))) {
                    // Unlike the button and double-click paths, this passes prevForm instead of
                    // this form to SelectCatalog.
                    SelectCatalog sc = new SelectCatalog(prevForm, settings, mainMenu);
                    sc.ShowDialog();
                } else {           
			// When no profile matches, the failure is logged and mailed, and this form stays open
			// for a manual choice.
			Globals.WriteLogForEmail("No partner profile found : " +Settings.getParam(Settings.CommandKeys.Profile));
                    // The log is sent before the user has a chance to choose a partner by hand.
                    settings.sendEMailLog(false); 
                }
            }
        }

        /// <summary>
        /// Scans the list items in order and compares each name with the profile. For example, with
        /// items "A" and "B" and the profile "B", index 1 is selected and true is returned. When
        /// nothing matches, the selection and settings stay unchanged and false is returned.
        /// </summary>
        public bool selectPartner(string profile) {
            bool any = false;
            for (int i = 0; i < lbPartner.Items.Count; i++) {
                PartnerDefinition pd = (PartnerDefinition)lbPartner.Items[i];
                // Matching is exact and case-sensitive against the partner name. With duplicate
                // names, the first one wins.
                if (pd.ToString().Equals(profile)) {
                    // Profil abspeichern
                    this.lbPartner.SelectedIndex= i;
                    // The chosen partner is also written to settings, so the automatic path needs
                    // no Forward click to record it.
                    settings.m_selectedPartner = (PartnerDefinition)lbPartner.SelectedItem;
                    any = true;
                    break;
                }
            }
            return any;
        }
    }

    /// <summary>
    /// One catalogue partner profile. ToString gives the name shown in the list and matched against
    /// the command-line profile.
    /// </summary>
    public class PartnerDefinition
    {
        /// <summary>
        /// The strings start empty rather than null, so ToString returns "" for a partner with no
        /// name, and an empty profile would match such an entry.
        /// </summary>
        public string m_name = "",
            m_eclassFile = "",
            m_eclassHash = "",
            m_templateFile = "",
            m_templateHash = "",
            m_serverId = "",
            m_articleChangeProfile = "",
            m_overwriteBuyerAid = "",
			m_overwritePref = "",
            m_wantedPriceType = "",
            m_wantedTax = "";

        public bool m_checkWebEDISupplier = false,
                    m_eclassMandatory = false,
                    m_clusterPriceEnabled = false;

        public int m_imgCompressionLevel = 0,
                   m_maxImgSize = 0;

        public ulong m_id = 0;

        public Hashtable m_unitMap = new Hashtable();

        /// <summary>
        /// Keys carry the "ARTICLE#UD_FIELD#" prefix that AddAllowedUdField adds to the field name.
        /// </summary>
        Dictionary<string, UdField> m_allowedUdFields = new Dictionary<string, UdField>();
        /// <summary>
        /// Keys carry the "UD_FIELD_NG#" prefix that AddAllowedUdFieldNG adds.
        /// </summary>
        Dictionary<string, UdFieldNG> m_allowedUdFieldsNG = new Dictionary<string, UdFieldNG>();
        /// <summary>
        /// A plain list, so duplicate ids are kept and lookups compare each entry in turn.
        /// </summary>
        List<string> m_articleChargeCustomIds = new List<string>();
        /// <summary>
        /// Maps a supplier id to its name. IsWebEDISupplier consults only the keys.
        /// </summary>
        Dictionary<string, string> m_webEDIMultiSuppliers = new Dictionary<string, string>();

        public PartnerDefinition()
        {
        }

        public override string ToString()
        {
            return m_name;
        }

        /// <summary>
        /// Stores the field under a prefixed key. For example, the name "COLOR" becomes the key
        /// "ARTICLE#UD_FIELD#COLOR".
        /// </summary>
        public void AddAllowedUdField(int viewOrder, string name, string defaultValue, string mandatory)
        {
            // Dictionary.Add throws ArgumentException if the same field name is added twice.
            this.m_allowedUdFields.Add("ARTICLE#UD_FIELD#" + name, new UdField(viewOrder, name, defaultValue, mandatory));
        }

        public void AddAllowedUdFieldNG(string name)
        {
            // Dictionary.Add throws ArgumentException if the same field name is added twice.
            this.m_allowedUdFieldsNG.Add("UD_FIELD_NG#" + name, new UdFieldNG(name));
        }

        public void AddWebEDIMultiSupplier(string id, string name)
        {
            // A repeated id is ignored, and the first name for that id is kept.
            if(!m_webEDIMultiSuppliers.ContainsKey(id))
            {
                this.m_webEDIMultiSuppliers.Add(id, name);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the id. The stored name plays no part.
        /// </summary>
        public bool IsWebEDISupplier(string id)
        {
            return m_webEDIMultiSuppliers.ContainsKey(id);
        }

        /// <summary>
        /// Lookup tries the name as given, then with the "UD_FIELD#" prefix, then with
        /// "ARTICLE#UD_FIELD#". For example, "COLOR" is found under "ARTICLE#UD_FIELD#COLOR".
        /// Returns null when no key matches.
        /// </summary>
        public UdField GetUdField(string name)
        {
            string key = name;
            if (m_allowedUdFields.ContainsKey(key))
            {
                return m_allowedUdFields[key];
            }
            else
            {
                key = "UD_FIELD#" + name;
                if (m_allowedUdFields.ContainsKey(key))
                {
                    return m_allowedUdFields[key];
                }
                else
                {
                    key = "ARTICLE#UD_FIELD#" + name;
                    if (m_allowedUdFields.ContainsKey(key))
                    {
                        return m_allowedUdFields[key];
                    }
                    else
                        return null;
                }
            }
        }

        public UdFieldNG GetUdFieldNG(string name)
        {
            // The indexer throws KeyNotFoundException for an unknown key and adds no prefix, so
            // the key must already carry "UD_FIELD_NG#".
            return this.m_allowedUdFieldsNG[name];
        }

        /// <summary>
        /// Checks the same three key forms as GetUdField, in a different order. Because any single
        /// match returns true, the order does not change the result. For example, "COLOR" and
        /// "ARTICLE#UD_FIELD#COLOR" both find a field added as "COLOR".
        /// </summary>
        public bool IsAllowedUdField(string name)
        {
            return
                this.m_allowedUdFields.ContainsKey("ARTICLE#UD_FIELD#" + name) || this.m_allowedUdFields.ContainsKey("UD_FIELD#" + name) || this.m_allowedUdFields.ContainsKey(name);
        }

        /// <summary>
        /// For example, "SIZE" and "UD_FIELD_NG#SIZE" both look up the key "UD_FIELD_NG#SIZE". A
        /// null name throws at StartsWith.
        /// </summary>
        public bool IsAllowedUdFieldNG(string name)
        {
            var key = "";
            // Both bare and already-prefixed names map to the same stored key.
            if (name.StartsWith("UD_FIELD_NG#")) {
                key = name;
            } else {
                key = "UD_FIELD_NG#" + name;
            }
            return
                this.m_allowedUdFieldsNG.ContainsKey(key);
        }


        /// <summary>
        /// Adding the same id twice stores it twice. The membership test still returns true either
        /// way.
        /// </summary>
        public void AddArticleChargeCustomId(string id)
        {
            this.m_articleChargeCustomIds.Add(id);
        }

        /// <summary>
        /// The match is exact and case-sensitive, and the check returns false while no ids have
        /// been added.
        /// </summary>
        public bool IsAllowedArticleChargeCustomId(string id)
        {
            return
                this.m_articleChargeCustomIds.Contains(id);
        }
    }
}
