/*
 * Turns spreadsheet rows into a BMECAT XML file through one XmlWriter that opens on first use and
 * stays open until closeXmlFile. fillDefOrderArticle classifies the heading row once, which fixes
 * a column-to-field map and sizes the multi-valued arrays. For each article row, fillData spreads
 * the cells into those fields, and writeArticleIntoXml then emits one ARTICLE and clears the
 * per-article state. Catalog-structure rows, checked by isCatalogStructure, must be written before
 * any article, because the first article closes CATALOG_GROUP_SYSTEM and opens T_NEW_CATALOG.
 * closeXmlFile ends the elements still open, and other helpers read cluster-price columns,
 * normalise numbers and append trace lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Data;

namespace seltaRen
{
    /// <summary>
    /// Klasse, die aus den übergebenen Spalteninhalten den XML-Katalog erstellt
    /// </summary>
    internal class BmeCatXml
    {
        #region Variablendeklarationen

        /// <summary>
        /// Holds the current row's single-valued cells, one slot for each eArticleDefinitionIndex
        /// member from 0 up to max. fillData allocates it on first use and writeArticleIntoXml
        /// reads it by casting the enum. A slot that no column feeds stays null until the first
        /// clearArticleData turns every slot into "".
        /// </summary>
        private string[] m_data = null;
        /// <summary>
        /// Display names of the columns, in heading order. fillData takes feature names and
        /// ud-field keys from the same position as the cell, so this array must line up with the
        /// headings given to fillDefOrderArticle.
        /// </summary>
        private string[] m_names = null;
        /// <summary>
        /// Original headings of the columns, in the same order. fillData reads trailing digits,
        /// trailing two-character suffixes and '#'-separated parts from them.
        /// </summary>
        private string[] m_orgnames = null;
        /// <summary>
        /// Extra price cells of the row, packed from index 0 in column order with empty cells
        /// skipped. Its length counts every PRICE_AMOUNT heading, the main one included, so it has
        /// one slot more than there are extra price columns.
        /// </summary>
        private string[] m_priceAmount = null;
        /// <summary>
        /// Lower-bound cells packed the same way; writeArticleIntoXml pairs entry i with
        /// m_priceAmount[i].
        /// </summary>
        private string[] m_priceLowerBound = null;
        /// <summary>
        /// This and the next two dictionaries hold the current article's short, long and keyword
        /// translations. Each is keyed by the last two characters of the column heading and is
        /// rebuilt empty by clearArticleData after every write.
        /// </summary>
        private Dictionary<string, string> m_descrShortTranslation = new Dictionary<string, string>();
        private Dictionary<string, string> m_descrLongTranslation = new Dictionary<string, string>();
        private Dictionary<string, string> m_keywordsTranslation = new Dictionary<string, string>();
        /// <summary>
        /// User-defined fields selected in the current row, keyed by the column's display name, so
        /// two such columns with the same display name make fillData's Add throw.
        /// </summary>
        private Dictionary<string, UdField> m_udFields = new Dictionary<string, UdField>();
        /// <summary>
        /// The NG counterpart, filled only by cells reading "x" in any case.
        /// </summary>
        private Dictionary<string, UdFieldNG> m_udFieldsNG = new Dictionary<string, UdFieldNG>();

        /// <summary>
        /// Variant features keyed by the feature name taken from a "VARIANTS#name#order" heading.
        /// Each value maps supplier number supplements to variant values.
        /// </summary>
        private Dictionary<string, FeatureVariant> m_featureVariants = new Dictionary<string, FeatureVariant>();

        /// <summary>
        /// MIME type, source and description cells, each packed separately from index 0 with empty
        /// cells skipped; the writer pairs them by index.
        /// </summary>
        private string[] m_mimeType = null;
        private string[] m_mimeSource = null;
        private string[] m_mimeDescr = null;
        /// <summary>
        /// Custom character and numeric fields, keyed by the last digit of their heading; the
        /// writer uses that key in the element name.
        /// </summary>
        private Dictionary<int, string> m_customFieldChar = new Dictionary<int, string>();
        private Dictionary<int, string> m_customFieldNum = new Dictionary<int, string>();
        /// <summary>
        /// Reference targets and their types, packed separately and paired by index when written.
        /// </summary>
        private string[] m_articleRefIdTo = null;
        private string[] m_articleRefType = null;
        /// <summary>
        /// Display names of the feature columns whose cell is non-empty, packed from index 0. The
        /// cell only signals presence and its text is not kept.
        /// </summary>
        private string[] m_articleFeatures = null;
        /// <summary>
        /// Sized in fillDefOrderArticle to the number of ud-field columns, and the next one to the
        /// number of NG columns.
        /// </summary>
        private UdField[] m_articleUdFields = null;
        private UdFieldNG[] m_articleUdFieldsNG = null;

        /// <summary>
        /// FORDER ranks parallel to m_articleFeatures, recomputed by getFeatureOrder each time an
        /// article is written.
        /// </summary>
        private int[] m_articleFeatureOrder = null;
        /// <summary>
        /// Field that each column feeds, by column position. It is built on the first
        /// fillDefOrderArticle call and reused for all rows.
        /// </summary>
        private eArticleDefinitionIndex[] m_articleDefinitionOrder = null;
        /// <summary>
        /// Articles written so far. Zero means T_NEW_CATALOG has not been opened yet, which the
        /// write and close methods use to decide what to close.
        /// </summary>
        private int m_articleCount = 0;
        /// <summary>
        /// Article count at which writeArticleIntoXml next flushes again. It is raised by 500 each
        /// time it is reached: 500, 1000, 1500 and so on.
        /// </summary>
        private int m_plus500 = 500;
        /// <summary>
        /// Static, so one log path is shared by every instance and by every later single-argument
        /// WriteTraceLog call.
        /// </summary>
        private static string logPath = null;      //wird gesetzt in void WriteTraceLog(string filePath, string logMessage)
        /// <summary>
        /// Static switch checked by both WriteTraceLog overloads; it is true as initialised here.
        /// </summary>
        private static bool writeLog = true;
        /// <summary>
        /// Catalog-structure rows written so far. Above zero means CATALOG_GROUP_SYSTEM was opened
        /// and must be closed, either by the first article or by closeXmlFile.
        /// </summary>
        private int m_catStructCount = 0;
        /// <summary>
        /// Created by openXmlFile on first use and shared by every write method; null until then.
        /// </summary>
        private System.Xml.XmlWriter m_xmlWriter = null;
        /// <summary>
        /// Output path, set by the caller before the first write. openXmlFile replaces its
        /// extension with ".xml" and lowercases it.
        /// </summary>
        public string m_catalogPath = "";
        /// <summary>
        /// Set when the first article opens T_NEW_CATALOG; it tells closeXmlFile to close that
        /// element.
        /// </summary>
        public bool m_catNodeIsOpen = false;
        /// <summary>
        /// Set by the caller. writeArticleIntoXml turns it into a REFERENCE_FEATURE_SYSTEM_NAME
        /// such as "ECLASS-5.1" and stores the result back here.
        /// </summary>
        public string m_eClass = "";

        /// <summary>
        /// Segment and supplier article number of each written article with a non-empty segment.
        /// Both are appended together, so index i of both lists belongs to the same article;
        /// writeCatalogToGroupMapToXml reads them.
        /// </summary>
        private List<string> m_segment = new List<string>();
        private List<string> m_supplierAid = new List<string>();

        /// <summary>
        /// Translation columns by column index, each holding the heading's last two characters and
        /// an empty value. fillDefOrderArticle fills these once, and every row uses them, so each
        /// translation column yields an element even when its cell is empty.
        /// </summary>
        private Dictionary<int, KeyValuePair<string, string>> longTranslations = new Dictionary<int, KeyValuePair<string, string>>();
        private Dictionary<int, KeyValuePair<string, string>> shortTranslations = new Dictionary<int, KeyValuePair<string, string>>();
        private Dictionary<int, KeyValuePair<string, string>> searchTranslations = new Dictionary<int, KeyValuePair<string, string>>();

        /// <summary>
        /// Column order for catalog-structure rows, built by isCatalogStructure. It is null when
        /// the headings lack one of the four required columns.
        /// </summary>
        private eCatalogStructureDefIndex[] m_catStructureDefinitionOrder = null;
        /// <summary>
        /// Cluster price field of each column, built by isClusterPriceDefinition.
        /// </summary>
        private eClusterPriceDefIndex[] m_catClusterPriceDefinitionOrder = null;

        /// <summary>
        /// Cluster price amounts and lower bounds packed from index 0, plus the single-valued
        /// cluster cells indexed by eClusterPriceDefIndex; fillClusterPriceData fills all three.
        /// </summary>
        private string[] m_clusterPriceAmount = null;
        private string[] m_clusterLowerBound = null;
        private string[] m_clusterPriceData = null;

        #endregion Ende der Variablendeklarationen


        #region Konstruktor

        /// <summary>
        /// Basis-Konstruktor
        /// </summary>
        public BmeCatXml()
        {
            // On construction the arrays are still null, so this only creates the empty
            // per-article dictionaries.
            clearArticleData();
        }
        #endregion Ende des Konstruktors


        #region Enumerationen

        /// <summary>
        /// Enumerationen, die von der Repräsentierung des Excel-Input bestimmt sind
        /// </summary>
        private enum eArticleDefinitionIndex
        {
            /// <summary>
            /// Marks a column that feeds no field. fillData skips it, and as -1 it never indexes
            /// m_data.
            /// </summary>
            none = -1,
            mode,
            segment,
            supplierAid,
            descrShort,
            descrLong,
            ean,
            buyerAid,
            manufacturerId,
            manufacturerName,
            deliveryTime,
            specialTreatType,
            specialTreatClass,
            keyword,
            remarks,
            zgsname,
            zgscode,
            is_main_article,
            main_article_supplier_aid,
            eClass,
            orderUnit,
            contentUnit,
            noCuPerOu,
            priceQuantity,
            quantityMin,
            quantityInterval,
            priceType,
            priceAmountMain,
            priceAmount,
            priceLowerBound,
            priceCurrency,
            tax,
            featureName,
            mimeType,
            mimeSource,
            customFieldChar,
            customFieldNum,
            referenceArtIdTo,
            referenceType,
            copperWeight,
            copperWeightBase,
            surchargeType,
            materialBasis,
            materialBasisWeight,
            aluWeight,
            aluWeightBase,
            depositAmount,
            artistTaxAmount,
            disposalAmount,
            percentCharge,
            excelInbound,
            excelOutbound,
            excelFilename,
            descrShortTranslation,
            descrLongTranslation,
            keywordsTranslation,
            udField,
            pref,
            erpGroupBuyer,
            blacklisted,
            minolinPPPPDFId,
            minolinPPPValue,
            minolinPPPExpireDate,
            minolinPPPDaysValid,
            minolinPPPStock,
            minolinPPPType,
            minolinPPPArticleUrl,
            minolinPPPPreviewText,
            minolinPPPPDFName,
            minolinPPPPDFPath,
            minolinPPPPrice,
            leadWeight,
            leadWeightBase,
            minolinPPPPDFTemplate,
            chargeScrapId,
            chargeScrapGz,
            chargeAlloyId,
            chargeAlloyGz,
            udFieldNG,
            stockMinAmount,
            stockCurrentAmount,
            featureVariant,
            stockIgnoreZero,
            stockNotfiy,
            url4Name,
            mimeDescr,
            intrastatNumber,
            intrastatWeight,
            intrastatCountry,
            cluster,
            parentArticle,
            discontinuedArticle,
            incoterm1,
            incoterm2,
            quotationText,
            charge,
            chargeOnce,
            chargeMultiple,
            intrastatWeightUnit,
            discountPercent,
            /// <summary>
            /// Sizes m_data, so a new member must be placed before max to get a slot there.
            /// </summary>
            max //number of enums
        }

        /// <summary>
        /// The values are positions in the catalog array of writeCatalogStructureInXmlFile, which
        /// reads catalog[0] to catalog[3] as type, group id, group name and parent id. The
        /// numbering must therefore stay as it is. Because 0 is an array slot's default, a slot
        /// that isCatalogStructure does not set reads as type.
        /// </summary>
        private enum eCatalogStructureDefIndex
        {
            none = -1,
            type,
            groupId,
            groupName,
            parentId
        }

        /// <summary>
        /// The values index m_clusterPriceData; none is -1 and is never stored.
        /// </summary>
        private enum eClusterPriceDefIndex
        {
            none = -1,
            cluster,
            supplierNumber,
            supplierName,
            priceQuantity,
            priceAmount,
            priceLowerbound,
            currency,
            tax,
            setupCosts,
            weight,
            weightQuantity,
            weightPerPalette
        }
        #endregion Ende der Enumerationen


        #region Methoden

        /// <summary>
        /// Stores the display names and original headings that fillData reads by column position.
        /// Call it before fillData, because feature, translation, custom field, ud-field and
        /// variant columns index into these arrays.
        /// </summary>
        public void setNameList(string[] names, string[] orgNames)
        {
            m_names = names;
            m_orgnames = orgNames;
        }

        /// <summary>
        /// Resets the current article's state after each write while keeping the array sizes fixed
        /// by fillDefOrderArticle. Array slots become "" and feature ranks become 0, the custom
        /// field dictionaries are emptied, and the translation, ud-field and variant dictionaries
        /// are replaced by new ones. The column-index translation maps and the segment lists are
        /// left alone, since they serve every row.
        /// </summary>
        public void clearArticleData()
        {
            // Before the first fillData m_data is null and is skipped. Afterwards every slot,
            // including those no column feeds, becomes "".
            if (m_data != null)
                for (int i = 0; i < m_data.Length; i++)
                    m_data[i] = "";

            if (m_mimeSource != null)
                for (int i = 0; i < m_mimeSource.Length; i++)
                    m_mimeSource[i] = "";

            if (m_mimeType != null)
                for (int i = 0; i < m_mimeType.Length; i++)
                    m_mimeType[i] = "";

            if (m_mimeDescr != null)
                for (int i = 0; i < m_mimeDescr.Length; i++)
                    m_mimeDescr[i] = "";

            if (m_priceAmount != null)
                for (int i = 0; i < m_priceAmount.Length; i++)
                    m_priceAmount[i] = "";

            if (m_priceLowerBound != null)
                for (int i = 0; i < m_priceLowerBound.Length; i++)
                    m_priceLowerBound[i] = "";

            if (m_customFieldChar != null)
                m_customFieldChar.Clear();

            if (m_customFieldNum != null)
                m_customFieldNum.Clear();

            if (m_articleRefIdTo != null)
                for (int i = 0; i < m_articleRefIdTo.Length; i++)
                    m_articleRefIdTo[i] = "";

            if (m_articleRefType != null)
                for (int i = 0; i < m_articleRefType.Length; i++)
                    m_articleRefType[i] = "";

            if (m_articleFeatures != null)
                for (int i = 0; i < m_articleFeatures.Length; i++)
                    m_articleFeatures[i] = "";

            if (m_articleFeatureOrder != null)
                for (int i = 0; i < m_articleFeatureOrder.Length; i++)
                    m_articleFeatureOrder[i] = 0;

            // New instances mean fillData's Add calls for the next row do not meet keys from the
            // previous article.
            m_descrLongTranslation = new Dictionary<string, string>();
            m_descrShortTranslation = new Dictionary<string, string>();
            m_keywordsTranslation = new Dictionary<string, string>();

            m_udFields = new Dictionary<string, UdField>();
            m_udFieldsNG = new Dictionary<string, UdFieldNG>();

            // Replacing this dictionary also drops the entries fillDefOrderArticle created from
            // VARIANTS headings; fillData recreates an entry whenever a row has variant cells.
            m_featureVariants = new Dictionary<string, FeatureVariant>();
        }

        
        /// <summary>
        /// füllt die Inhalte einer Datenzeile in andere Datenstrukturen
        /// </summary>
        /// <param name="rowData"></param>
        public void fillData(string[] rowData, PartnerDefinition pd, bool nullifyPrices)
        {
            // Distributes one row's cells over the article fields, using m_articleDefinitionOrder
            // to pick each cell's field by column position. fillDefOrderArticle must have run
            // first, and rowData must not be longer than its headings. Multi-valued columns pack
            // their non-empty cells from index 0 in column order, while single-valued ones go into
            // m_data. Call it once per writeArticleIntoXml, because the Add calls on the
            // per-article dictionaries throw on keys repeated before clearArticleData.
            int ptr = 0;
            // These counters only move forward, so the n-th non-empty cell of a kind lands in slot
            // n-1, whichever column it came from.
            int priceAmountIndex = 0;
            int priceLowerBoundIndex = 0;
            int mimeSourceIndex = 0;
            int mimeTypeIndex = 0;
            int mimeDescrIndex = 0;
            int customFieldCharIndex = 0;
            int customFieldNumIndex = 0;
            int referenceIdToIndex = 0;
            int referenceTypeIndex = 0;
            int udFieldsIndex = 0;
            int featureNameIndex = 0;
            int udFieldsIndexNG = 0;
            int loop = 0;

            // Allocated once with a slot per enum member. Later rows reuse it after
            // clearArticleData blanks it.
            if (m_data == null) { m_data = new string[(int)eArticleDefinitionIndex.max]; }
            while (loop < rowData.Length)
            {
                // ptr and loop advance together, so both name the current column.
                string sw = rowData[loop];

                if (sw != null && sw != "")
                {
                    // Only non-empty cells are trimmed; null stays null, and the cases below test
                    // for it.
                    sw = sw.Trim();

                    //add encoding for ö ä ü etc.
                    byte[] utfBytes = System.Text.Encoding.UTF8.GetBytes(sw);
                    // Encoding to UTF-8 and back leaves ordinary text unchanged; on the way,
                    // Encoding.UTF8 replaces an unpaired surrogate with U+FFFD.
                    sw = System.Text.Encoding.UTF8.GetString(utfBytes);
                }

                // For a translation column, an entry with an empty value is added before the
                // switch, so its element is written even when the cell is empty; the switch then
                // overwrites the value when the cell has text. Two translation columns of the same
                // kind whose headings end in the same two characters make this Add throw.
                if (longTranslations.ContainsKey(loop))
                {
                    KeyValuePair<string, string> kvp = longTranslations[loop];
                    m_descrLongTranslation.Add(kvp.Key, kvp.Value);
                } else if (shortTranslations.ContainsKey(loop))
                {
                    KeyValuePair<string, string> kvp = shortTranslations[loop];
                    m_descrShortTranslation.Add(kvp.Key, kvp.Value);
                } else if (searchTranslations.ContainsKey(loop))
                {
                    KeyValuePair<string, string> kvp = searchTranslations[loop];
                    m_keywordsTranslation.Add(kvp.Key, kvp.Value);
                }

                // Each column has exactly one field, set by fillDefOrderArticle, so at most one
                // case handles a cell.
                switch (m_articleDefinitionOrder[ptr])
                {
                    case eArticleDefinitionIndex.none:
                        break;

                    case eArticleDefinitionIndex.priceLowerBound:
                        if (sw != null && sw != "")
                        {
                            m_priceLowerBound.SetValue(sw, priceLowerBoundIndex);
                            priceLowerBoundIndex++;
                        }
                        break;

                    // The main price reaches m_data through the default case. Only the second and
                    // later PRICE_AMOUNT columns are packed here.
                    case eArticleDefinitionIndex.priceAmount:
                        if (sw != null && sw != "")
                        {
                            m_priceAmount.SetValue(sw, priceAmountIndex);
                            priceAmountIndex++;
                        }
                        break;

                    case eArticleDefinitionIndex.mimeSource:
                        if (sw != null && sw != "")
                        {
                            m_mimeSource.SetValue(sw, mimeSourceIndex);
                            mimeSourceIndex++;
                        }
                        break;

                    case eArticleDefinitionIndex.mimeType:
                        if (sw != null && sw != "")
                        {
                            m_mimeType.SetValue(sw, mimeTypeIndex);
                            mimeTypeIndex++;
                        }
                        break;

                    case eArticleDefinitionIndex.customFieldChar:
                        if (sw != null && sw != "")
                        {
                            // The key is the last character of the original heading:
                            // "UDX_CUSTOMFIELD_CHAR3" gives 3, and "UDX_CUSTOMFIELD_CHAR12" gives
                            // 2. A non-digit last character makes int.Parse throw, and two
                            // headings ending in the same digit make the Add throw.
                            char currChar = m_orgnames[ptr][m_orgnames[ptr].Length - 1];
                            int cIndex = int.Parse(currChar.ToString());
                            m_customFieldChar.Add(cIndex, sw);
                            customFieldCharIndex++;
                        }
                        break;

                    case eArticleDefinitionIndex.customFieldNum:
                        if (sw != null && sw != "")
                        {
                            // Same rule for numeric custom fields, but into their own dictionary,
                            // so CHAR3 and NUM3 do not collide.
                            char currChar = m_orgnames[ptr][m_orgnames[ptr].Length - 1];
                            int cIndex = int.Parse(currChar.ToString());
                            m_customFieldNum.Add(cIndex, sw);
                            customFieldNumIndex++;
                        }
                        break;

                    case eArticleDefinitionIndex.referenceArtIdTo:
                        if (sw != null && sw != "")
                        {
                            m_articleRefIdTo.SetValue(sw, referenceIdToIndex);
                            referenceIdToIndex++;
                        }
                        break;

                    case eArticleDefinitionIndex.referenceType:
                        if (sw != null && sw != "")
                        {
                            m_articleRefType.SetValue(sw, referenceTypeIndex);
                            referenceTypeIndex++;
                        }
                        break;


                    case eArticleDefinitionIndex.featureName:

                        if (sw != null && sw != "")
                        {
                            // The stored text is the column's display name, not the cell; the cell
                            // only decides whether the feature appears.
                            m_articleFeatures.SetValue(m_names[ptr], featureNameIndex);
                            featureNameIndex++;
                        }
                        break;

                    case eArticleDefinitionIndex.descrLongTranslation:

                        if (sw != null && sw != "")
                        {
                            // The key normally exists already from the step before the switch, so
                            // the cell text replaces the empty value placed there.
                            if (!m_descrLongTranslation.ContainsKey(m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2)))
                                m_descrLongTranslation.Add(m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2), sw);
                            else
                                m_descrLongTranslation[m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2)] = sw;
                        }
                        break;

                    case eArticleDefinitionIndex.descrShortTranslation:
                        if (sw != null && sw != "")
                        {
                            if (!m_descrShortTranslation.ContainsKey(m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2)))
                                m_descrShortTranslation.Add(m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2), sw);
                            else
                                m_descrShortTranslation[m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2)] = sw;
                        }
                        break;

                    case eArticleDefinitionIndex.keywordsTranslation:
                        if (sw != null && sw != "")
                        {
                            if (!m_keywordsTranslation.ContainsKey(m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2)))
                                m_keywordsTranslation.Add(m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2), sw);
                            else
                                m_keywordsTranslation[m_orgnames[ptr].Substring(m_orgnames[ptr].Length - 2, 2)] = sw;
                        }
                        break;

                    case eArticleDefinitionIndex.udField:
                        if (sw != null && sw.Length > 0)
                        {
                            // "x" in any case takes the partner definition's field as it is. Any
                            // other text also adds the field and sets that text as its
                            // DefaultValue, which the writer emits as FDEFAULTVALUE.
                            if (sw.ToLower() == "x")
                            {
                                // The partner definition is asked by original heading, while the
                                // dictionary key is the display name.
                                m_udFields.Add(m_names[ptr], pd.GetUdField(m_orgnames[ptr]));
                                udFieldsIndex++;
                            }
                            else //if default value, replace with the passed one
                            {
                                UdField udField = pd.GetUdField(m_orgnames[ptr]);
                                m_udFields.Add(m_names[ptr], udField);
                                udField.DefaultValue = sw;
                                udFieldsIndex++;
                            }
                        }
                        break;
                    case eArticleDefinitionIndex.mimeDescr:
                        if(sw != null && sw != "")
                        {
                            m_mimeDescr.SetValue(sw, mimeDescrIndex);
                            mimeDescrIndex++;
                        }
                        break;
                    case eArticleDefinitionIndex.udFieldNG:
                        // Unlike udField, only an "x" in any case selects the field; any other
                        // text is ignored.
                        if (sw != null && sw.ToLower() == "x")
                        {
                            m_udFieldsNG.Add(m_names[ptr], pd.GetUdFieldNG(m_orgnames[ptr]));
                            udFieldsIndexNG++;
                        }
                        break;

                    case eArticleDefinitionIndex.featureVariant:
                        // The cell holds pairs separated by "|", each a value and its supplier
                        // number supplement separated by ";". For example "a;b|c;d" gives the
                        // entries b→a and d→c, keyed by supplement as FeatureVariant keeps them.
                        // Pairs without ";" are skipped. A repeated supplement makes the Add
                        // throw.
                        if(sw!= null && sw.ToLower() != "") //format should be "VARIANTS#[feature name]#[view order]" -> [column 1: value] -> [column 2: SAID supplement] *n | [col 1:val] -> [col 2: SAID supplement]
                        {
                            string sOrgNames = m_orgnames[ptr];
                            string[] sOrgNamesSplit = sOrgNames.Split("#".ToCharArray());
                            string[] sValueSplit = sw.Split("|".ToCharArray());
                            // The heading must split on '#' into exactly three parts, otherwise
                            // the cell is ignored. When a new entry is created, a third part that
                            // is not an integer makes int.Parse throw.
                            if(sOrgNamesSplit.Length == 3)
                            {
                                foreach(string s in sValueSplit)
                                {
                                    if(s.Length > 0 && s.Contains(";"))
                                    {
                                        string[] sVarSplit = s.Split(";".ToCharArray());
                                        if (sVarSplit.Length < 2)
                                            continue;

                                        // For the first article the entry exists from
                                        // fillDefOrderArticle. After clearArticleData it does not,
                                        // so the first variant pair of each later row creates it
                                        // again.
                                        if(!m_featureVariants.ContainsKey(sOrgNamesSplit[1]))
                                        {
                                            m_featureVariants.Add(sOrgNamesSplit[1], new FeatureVariant(int.Parse(sOrgNamesSplit[2]), sOrgNamesSplit[1], new Dictionary<string, string>()));
                                        }
                                        m_featureVariants[sOrgNamesSplit[1]].Variants.Add(sVarSplit[1], sVarSplit[0]);
                                    }
                                }
                            }
                        }
                        break;

                    case eArticleDefinitionIndex.intrastatWeight:
                        // Unlike the default case, a null cell is not stored as "", so the slot
                        // keeps its cleared value.
                        if(sw != null)
                            m_data.SetValue(sw, (int)m_articleDefinitionOrder[ptr]);
                        break;


                    //breaks in all other cases
                    default:
                        {

                            // Several headings can feed one field: MANUFACTURER_AID and
                            // MANUFACTURER_TYPE_DESCR both map to manufacturerId, for example. In
                            // that case the later column's cell, even an empty one, overwrites the
                            // earlier.
                            m_data.SetValue((sw != null ? sw : ""), (int)m_articleDefinitionOrder[ptr]);

                        }
                        break;
                }
                ptr++;
                loop++;
            }
        }


        /// <summary>
        /// wertet die Reihenfolge der zu übergebenden ArticleDefinitionen aus
        /// </summary>
        /// <param name="orgNames"></param>
        public void fillDefOrderArticle(string[] orgNames, PartnerDefinition pd, bool nullifyPrices)
        {
            // Classifies every heading and stores the field each column feeds. The if-chain is
            // tested top to bottom and the first match wins, so the order of the tests decides
            // ambiguous headings. Afterwards it sizes each multi-valued array to the number of its
            // columns and registers translation columns by index. A null or empty heading throws
            // the resource error "excelNoOrgNameInSecondRow" with the column index.
            int loop = 0;
            int nPriceAmounts = 0;
            int nDescrShorts = 0;
            int nDescrLongs = 0;
            int nKeywords = 0;
            int nPriceLowerBounds = 0;
            int nMimeSources = 0;
            int nMimeTypes = 0;
            int nMimeDescrs = 0;
            int nCustomFieldChars = 0;
            int nCustomFieldNums = 0;
            int nReferenceIdTos = 0;
            int nReferenceTypes = 0;
            int udFieldsIndex = 0;
            int featureIndex = 0;
            int nUdFieldsNG = 0;

            // Calls after the first keep the map built here and do nothing.
            if (m_articleDefinitionOrder == null)
            {
                m_articleDefinitionOrder = new eArticleDefinitionIndex[orgNames.Length];

                foreach (string s in orgNames)
                {
                    // Each column starts as none, so a heading that matches no test below is
                    // ignored by fillData.
                    m_articleDefinitionOrder[loop] = eArticleDefinitionIndex.none;

                    if (s == null || s == "") throw new Exception(Globals.RessourceHandler.GetError("excelNoOrgNameInSecondRow",
                                                                            loop));

                    // "MODE" is matched anywhere in the heading and is tested first, so any
                    // heading containing it maps to mode.
                    if (s.IndexOf("MODE") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.mode, loop);

                    else if (s.IndexOf("SEGMENT") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.segment, loop);

                    else if (s.IndexOf("SUPPLIER_AID") >= 0 || s.IndexOf("SUPPLIER_PID") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.supplierAid, loop);

                    else if (s.EndsWith("SPECIAL_TREATMENT_CLASS"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.specialTreatClass, loop);

                    else if (s.IndexOf("DESCRIPTION_SHORT") >= 0)
                    {
                        // The first DESCRIPTION_SHORT column is the main text. Each later one is a
                        // translation named by its heading's last two characters: a heading ending
                        // in "AB" gives the element DESCRIPTION_SHORT_AB.
                        if (nDescrShorts <= 0)
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.descrShort, loop);
                        else
                        {
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.descrShortTranslation, loop);
                            // Keyed by column index, which is unique, so a repeated two-character
                            // ending only surfaces in fillData, where that ending becomes the key.
                            shortTranslations.Add(loop, new KeyValuePair<string, string>(s.Substring(s.Length-2,2), string.Empty));
                        }
                        nDescrShorts++;
                    }

                    else if (s.IndexOf("DESCRIPTION_LONG") >= 0)
                    {
                        // Long descriptions follow the same rule: the first column is the main
                        // text, the rest are translations.
                        if (nDescrLongs <= 0)
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.descrLong, loop);
                        else
                        {
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.descrLongTranslation, loop);
                            longTranslations.Add(loop, new KeyValuePair<string, string>(s.Substring(s.Length - 2, 2), string.Empty));
                        }
                        nDescrLongs++;
                    }

                    else if (s.IndexOf("EAN") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.ean, loop);

                    else if (s.IndexOf("BUYER_AID") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.buyerAid, loop);

                    else if (s.IndexOf("MANUFACTURER_NAME") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.manufacturerName, loop);

                    else if (s.IndexOf("MANUFACTURER_AID") >= 0 || s.IndexOf("MANUFACTURER_PID") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.manufacturerId, loop);

                    else if (s.IndexOf("MANUFACTURER_TYPE_DESCR") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.manufacturerId, loop);

                    else if (s.IndexOf("DELIVERY_TIME") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.deliveryTime, loop);

                    else if (s.EndsWith("TREATMENT_CLASS#TYPE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.specialTreatType, loop);

                    else if (s.EndsWith("TREATMENT_CLASS"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.specialTreatClass, loop);

                    else if (s.IndexOf("KEYWORD") >= 0)
                    {
                        // Keywords follow the same rule, giving KEYWORD_ elements with the
                        // two-character ending.
                        if (nKeywords <= 0)
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.keyword, loop);
                        else
                        {
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.keywordsTranslation, loop);
                            searchTranslations.Add(loop, new KeyValuePair<string, string>(s.Substring(s.Length - 2, 2), string.Empty));
                        }
                        nKeywords++;
                    }

                    else if (s.IndexOf("REMARKS") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.remarks, loop);

                    else if (s.IndexOf("ZGS_NAME") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.zgsname, loop);

                    else if (s.IndexOf("ZGS_CODE") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.zgscode, loop);

                    else if (s.IndexOf("IS_MAIN_ARTICLE") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.is_main_article, loop);

                    else if (s.IndexOf("MAIN_ARTICLE_SAID") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.main_article_supplier_aid, loop);

                    else if (s.EndsWith("PREF"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.pref, loop);

                    else if (s.EndsWith("ERP_GROUP_BUYER"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.erpGroupBuyer, loop);

                    else if (s.EndsWith("BLACKLISTED"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.blacklisted, loop);

                    else if (s.IndexOf("ECLASS") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.eClass, loop);

                    else if (s.IndexOf("ORDER_UNIT") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.orderUnit, loop);

                    else if (s.IndexOf("CONTENT_UNIT") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.contentUnit, loop);

                    else if (s.IndexOf("NO_CU_PER_OU") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.noCuPerOu, loop);

                    else if (s.IndexOf("PRICE_QUANTITY") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.priceQuantity, loop);

                    else if (s.IndexOf("QUANTITY_MIN") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.quantityMin, loop);

                    else if (s.IndexOf("QUANTITY_INTERVAL") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.quantityInterval, loop);

                    else if (s.IndexOf("PRICE_TYPE") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.priceType, loop);

                    else if (s.IndexOf("PRICE_AMOUNT") >= 0)
                    {
                        // The first PRICE_AMOUNT column is the main price kept in m_data. Later
                        // ones feed m_priceAmount, which is still sized by the total count below.
                        if (nPriceAmounts == 0)
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.priceAmountMain, loop);
                        else
                            m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.priceAmount, loop);

                        nPriceAmounts++;
                    }
                    else if (s.IndexOf("LOWER_BOUND") >= 0)
                    {
                        // LOWER_BOUND is tested after the PRICE_ headings above, and any heading
                        // containing it feeds the lower-bound array.
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.priceLowerBound, loop);
                        nPriceLowerBounds++;
                    }
                   else if (s.IndexOf("PRICE_CURRENCY") >= 0)
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.priceCurrency, loop);
                    else if (s.EndsWith("TAX"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.tax, loop);

                    else if (s.IndexOf("MIME_TYPE") >= 0)
                    {
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.mimeType, loop);
                        nMimeTypes++;
                    }
                    else if (s.IndexOf("MIME_SOURCE") >= 0)
                    {
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.mimeSource, loop);
                        nMimeSources++;
                    }
                    else if (s.IndexOf("MIME_DESCR") >= 0)
                    {
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.mimeDescr, loop);
                        nMimeDescrs++;
                    }

                    else if (s.IndexOf("UDX_CUSTOMFIELD_CHAR") >= 0)
                    {
                        // Custom field headings are only counted here; fillData reads their number
                        // from the heading's last character.
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.customFieldChar, loop);
                        nCustomFieldChars++;
                    }

                    else if (s.IndexOf("UDX_CUSTOMFIELD_NUM") >= 0)
                    {
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.customFieldNum, loop);
                        nCustomFieldNums++;
                    }
                    else if (s.IndexOf("ARTICLE_REFERENCE#ART_ID_TO") >= 0)
                    {
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.referenceArtIdTo, loop);
                        nReferenceIdTos++;
                    }

                    else if (s.IndexOf("ARTICLE_REFERENCE#TYPE") >= 0)
                    {
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.referenceType, loop);
                        nReferenceTypes++;
                    }

                    else if (s.IndexOf("FEATURE#FNAME") >= 0)
                    {
                        // Counted so that m_articleFeatures gets one slot per feature column.
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.featureName, loop);
                        featureIndex++;
                    }

                    else if (s.EndsWith("UDX_COPPER_WEIGHT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.copperWeight, loop);
                    else if (s.EndsWith("UDX_COPPER_WEIGHT_BASE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.copperWeightBase, loop);

                    else if (s.EndsWith("UDX.EDXF.SURCHARGE_TYPE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.surchargeType, loop);
                    else if (s.EndsWith("UDX.EDXF.MATERIAL_BASIS"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.materialBasis, loop);
                    else if (s.EndsWith("UDX.EDXF.MATERIAL_BASIS_WEIGHT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.materialBasisWeight, loop);

                    else if (s.EndsWith("UDX_ALU_WEIGHT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.aluWeight, loop);
                    else if (s.EndsWith("UDX_ALU_WEIGHT_BASE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.aluWeightBase, loop);

                    else if (s.EndsWith("UDX_LEAD_WEIGHT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.leadWeight, loop);
                    else if (s.EndsWith("UDX_LEAD_WEIGHT_BASE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.leadWeightBase, loop);

                    else if (s.EndsWith("UDX_DEPOSIT_AMOUNT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.depositAmount, loop);
                    else if (s.EndsWith("UDX_ARTIST_TAX_AMOUNT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.artistTaxAmount, loop);
                    else if (s.EndsWith("UDX_DISPOSAL_AMOUNT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.disposalAmount, loop);
                    else if (s.EndsWith("UDX_PERCENT_CHARGE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.percentCharge, loop);
                    else if (s.EndsWith("UDX_DISCOUNT_PERCENT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.discountPercent, loop);

                    else if (s.EndsWith("UDX_EXCEL_INBOUND"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.excelInbound, loop);
                    else if (s.EndsWith("UDX_EXCEL_OUTBOUND"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.excelOutbound, loop);
                    else if (s.EndsWith("UDX_EXCEL_FILENAME"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.excelFilename, loop);

                    else if (s.EndsWith("UDX.UNIQAPPP.PDFID"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPPDFId, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.EXPIRE_DATE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPExpireDate, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.DAYS_VALID"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPDaysValid, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.ARTICLE_URL"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPArticleUrl, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.PREVIEW_TEXT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPPreviewText, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.PDF_NAME"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPPDFName, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.PDF_PATH"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPPDFPath, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.TYPE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPType, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.VALUE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPValue, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.PRICE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPPrice, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.STOCK"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPStock, loop);
                    else if (s.EndsWith("UDX.UNIQAPPP.PDFTEMPLATE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.minolinPPPPDFTemplate, loop);

                    else if (s.EndsWith("UDX.CHARGE.SCRAP.ID"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeScrapId, loop);
                    else if (s.EndsWith("UDX.CHARGE.SCRAP.GZ"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeScrapGz, loop);

                    else if(s.EndsWith("UDX.CHARGE.CHARGEONCE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeOnce, loop);
                    else if(s.EndsWith("UDX_CHARGE_ONCE_AMOUNT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeOnce, loop);

                    else if (s.EndsWith("UDX.CHARGE.CHARGEMULTIPLE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeMultiple, loop);
                    else if (s.EndsWith("UDX_CHARGE_MULTIPLE_AMOUNT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeMultiple, loop);

                    else if (s.EndsWith("UDX.CHARGE.ALLOY.ID"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeAlloyId, loop);
                    else if (s.EndsWith("UDX.CHARGE.ALLOY.GZ"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.chargeAlloyGz, loop);

                    else if (s.EndsWith("UDX.STOCK.AMOUNT_MIN"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.stockMinAmount, loop);
                    else if (s.EndsWith("UDX.STOCK.AMOUNT_CURRENT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.stockCurrentAmount, loop);
                    else if (s.EndsWith("UDX.STOCK.IGNORE_ZERO"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.stockIgnoreZero, loop);
                    else if (s.EndsWith("UDX.STOCK.NOTIFY"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.stockNotfiy, loop);

                    else if (s.EndsWith("UDX.URL4_NAME"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.url4Name, loop);

                    else if (s.EndsWith("UDX.Intrastat_Nummer"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.intrastatNumber, loop);
                    else if (s.EndsWith("UDX.Gewicht"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.intrastatWeight, loop);
                    else if (s.EndsWith("UDX.Gewichtseinheit"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.intrastatWeightUnit, loop);
                    else if (s.EndsWith("UDX.Herstellungsland"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.intrastatCountry, loop);

                    else if (s.EndsWith("UDX.Cluster"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.cluster, loop);

                    else if (s.EndsWith("UDX.PARENT_ARTICLE_NUMBER"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.parentArticle, loop);
                    else if (s.EndsWith("UDX.DISCONTINUED_ARTICLE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.discontinuedArticle, loop);
                    else if (s.EndsWith("UDX.INCOTERM1"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.incoterm1, loop);
                    else if (s.EndsWith("UDX.INCOTERM2"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.incoterm2, loop);
                    else if (s.EndsWith("UDX.QUOTATION_TEXT"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.quotationText, loop);
                    else if (s.EndsWith("UDX.CHARGE"))
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.charge, loop);

                    else if(s.StartsWith("VARIANTS#"))
                    {
                        // sOrg[1] becomes the feature name, and sOrg[2] must parse as an integer
                        // view order, or the index or int.Parse throws. Two VARIANTS headings with
                        // the same name make the Add throw.
                        string[] sOrg = s.Split("#".ToCharArray());
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.featureVariant, loop);
                        // This entry serves the first article only, because clearArticleData
                        // replaces the dictionary after each write.
                        m_featureVariants.Add(sOrg[1], new FeatureVariant(int.Parse(sOrg[2]), sOrg[1], new Dictionary<string, string>()));
                    }

                    //udExtension-fields
                    else if (pd.IsAllowedUdField(s))
                    {
                        // Tested after all built-in names, so the partner definition only receives
                        // headings that no fixed field matched.
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.udField, loop);
                        udFieldsIndex++;
                    }
                    else if (pd.IsAllowedUdFieldNG(s))
                    {
                        // NG fields are checked after plain ud-fields, so a heading allowed as
                        // both becomes a plain ud-field.
                        m_articleDefinitionOrder.SetValue(eArticleDefinitionIndex.udFieldNG, loop);
                        nUdFieldsNG++;
                    }

                    loop++;
                }

                // Arrays are allocated only for kinds that have at least one column. The others
                // stay null, and writeArticleIntoXml and clearArticleData test for null.
                if (nPriceAmounts > 0)
                {
                    m_priceAmount = new string[nPriceAmounts];

                }

                if (nPriceLowerBounds > 0)
                {
                    m_priceLowerBound = new string[nPriceLowerBounds];

                }

                if (nMimeSources > 0)
                {
                    m_mimeSource = new string[nMimeSources];

                }

                if (nMimeTypes > 0)
                {
                    m_mimeType = new string[nMimeTypes];
                }

                if (nMimeDescrs > 0)
                    m_mimeDescr = new string[nMimeDescrs];

                if (nCustomFieldChars > 0)
                    m_customFieldChar = new Dictionary<int, string>();

                if (nCustomFieldNums > 0)
                    m_customFieldNum = new Dictionary<int, string>();

                if (nReferenceIdTos > 0)
                {
                    m_articleRefIdTo = new string[nReferenceIdTos];

                }

                if (nReferenceTypes > 0)
                {
                    m_articleRefType = new string[nReferenceTypes];

                }

                if (featureIndex > 0)
                    m_articleFeatures = new string[featureIndex];

                if (udFieldsIndex > 0)
                    m_articleUdFields = new UdField[udFieldsIndex];

                if (nUdFieldsNG > 0)
                    m_articleUdFieldsNG = new UdFieldNG[nUdFieldsNG];
            }
        }


        /// <summary>
        /// schreibt einen Katalogartikel in eine XML-Datei
        /// </summary>
        public void writeArticleIntoXml(bool nullifyPrices)
        {
            // Writes the article filled by fillData as one ARTICLE element in a fixed element
            // order, flushes, and clears the article state for the next row. nullifyPrices writes
            // every PRICE_AMOUNT as "0" and leaves out PRICE_CURRENCY. The first call opens the
            // writer.
            openXmlFile();

            #region Ende des artikelspezifischen Tags

            // Catalog-structure rows written earlier left CATALOG_GROUP_SYSTEM open. The first
            // article closes it so that T_NEW_CATALOG follows as its sibling inside BMECAT.
            if (m_catStructCount > 0 && m_articleCount == 0)
            {
                m_xmlWriter.WriteEndElement();
            }

            #endregion Ende des artikelspezifischen Tags

            m_articleCount++;
            #region Anfang des Katalogtags
            // Only the first article opens T_NEW_CATALOG. It stays open for all later articles and
            // the group map until closeXmlFile closes it.
            if (m_articleCount == 1)
            {
                m_xmlWriter.WriteStartElement("T_NEW_CATALOG");
                m_catNodeIsOpen = true;
            }
            #endregion Ende des Katalogtags


            #region Anfang des artikelspezifischen Tags
            m_xmlWriter.WriteStartElement("ARTICLE");
            m_xmlWriter.WriteAttributeString("mode", m_data[(int)eArticleDefinitionIndex.mode]);
            #endregion Ende des artikelspezifischen Tags

            // Articles with a segment are remembered together with their supplier number for
            // writeCatalogToGroupMapToXml.
            if(m_data[(int)eArticleDefinitionIndex.segment] != "" && m_data[(int)eArticleDefinitionIndex.segment] != null)
            {
                m_segment.Add(m_data[(int)eArticleDefinitionIndex.segment]);
                m_supplierAid.Add(m_data[(int)eArticleDefinitionIndex.supplierAid]);
            }


            #region Anfang der PRODUCT-DETAILS (fester Wert 1 für T_NEW_CATALOG)

            m_xmlWriter.WriteElementString("SUPPLIER_AID", m_data[(int)eArticleDefinitionIndex.supplierAid]);
            

            #region Anfang der ARTICLE-DETAILS
            m_xmlWriter.WriteStartElement("ARTICLE_DETAILS");

            m_xmlWriter.WriteElementString("DESCRIPTION_SHORT", m_data[(int)eArticleDefinitionIndex.descrShort]);
            // One element per translation, named from the two-character key: key "AB" gives
            // DESCRIPTION_SHORT_AB.
            foreach(var t in m_descrShortTranslation)
            {
                m_xmlWriter.WriteElementString("DESCRIPTION_SHORT_" + t.Key, t.Value);
            }

            //Langtext
            try
            {
                //workaround: replace weird character
                string descrLong = m_data[(int)eArticleDefinitionIndex.descrLong];
                // U+FFFF is not a control character, so RemoveControlCharacters would keep it; it
                // is removed explicitly here.
                descrLong = descrLong.Replace(Char.ConvertFromUtf32(65535), string.Empty);

                //workaround: replace '\0' char
                descrLong = descrLong.Replace(Char.ConvertFromUtf32(0), string.Empty);
                // This also drops tabs, carriage returns and line feeds, which char.IsControl
                // counts as controls, so the lines of a multi-line long text run together.
                descrLong = RemoveControlCharacters(descrLong);
                
                // Reached only when every step above succeeded. If anything in the try throws, the
                // catch lets the article go on without DESCRIPTION_LONG. That happens, for
                // example, on the first article when no column feeds the long text, since its slot
                // is still null then.
                m_xmlWriter.WriteElementString("DESCRIPTION_LONG", descrLong);
                
            }
            catch (Exception /*exc*/)
            {
                // Code crashes when reading emojis, needs encoding or similar. Until then: dont support emojis
                string exString = System.Security.SecurityElement.Escape(m_data[(int)eArticleDefinitionIndex.descrLong]);
            }

            foreach (var t in m_descrLongTranslation)
            {
                m_xmlWriter.WriteElementString("DESCRIPTION_LONG_" + t.Key, t.Value);
            }

            string sEan = m_data[(int)eArticleDefinitionIndex.ean];
            // These elements are written whether or not the cell had text, so every article
            // carries them.
            m_xmlWriter.WriteElementString("EAN", m_data[(int)eArticleDefinitionIndex.ean]);
            m_xmlWriter.WriteElementString("BUYER_AID", m_data[(int)eArticleDefinitionIndex.buyerAid]);
            // manufacturerId may come from a MANUFACTURER_AID, MANUFACTURER_PID or
            // MANUFACTURER_TYPE_DESCR column, whichever comes last in column order.
            m_xmlWriter.WriteElementString("MANUFACTURER_AID", m_data[(int)eArticleDefinitionIndex.manufacturerId]);
            m_xmlWriter.WriteElementString("MANUFACTURER_NAME", m_data[(int)eArticleDefinitionIndex.manufacturerName]);
            m_xmlWriter.WriteElementString("DELIVERY_TIME", m_data[(int)eArticleDefinitionIndex.deliveryTime]);

            // The element is always present. Text appears only when the class cell is non-empty,
            // and the type attribute additionally needs a non-empty type cell.
            m_xmlWriter.WriteStartElement("SPECIAL_TREATMENT_CLASS");
            if (m_data[(int)eArticleDefinitionIndex.specialTreatClass] != "")
            {
                if (m_data[(int)eArticleDefinitionIndex.specialTreatType] != "")
                    m_xmlWriter.WriteAttributeString("type", m_data[(int)eArticleDefinitionIndex.specialTreatType]);
                m_xmlWriter.WriteString(m_data[(int)eArticleDefinitionIndex.specialTreatClass]);
            }
            m_xmlWriter.WriteEndElement();

            m_xmlWriter.WriteElementString("KEYWORD", m_data[(int)eArticleDefinitionIndex.keyword]);

            foreach (var t in m_keywordsTranslation)
            {
                m_xmlWriter.WriteElementString("KEYWORD_" + t.Key, t.Value);
            }

            m_xmlWriter.WriteElementString("REMARKS", m_data[(int)eArticleDefinitionIndex.remarks]);

            //zgs only if set
            if (m_data[(int)eArticleDefinitionIndex.zgsname] != "" && m_data[(int)eArticleDefinitionIndex.zgsname] != null)
            {
                // Only the name decides; ZGS_CODE is written alongside it even when empty.
                m_xmlWriter.WriteElementString("ZGS_NAME", m_data[(int)eArticleDefinitionIndex.zgsname]);
                m_xmlWriter.WriteElementString("ZGS_CODE", m_data[(int)eArticleDefinitionIndex.zgscode]);
            }

            //main article handling
            if ((m_data[(int)eArticleDefinitionIndex.is_main_article] != "" && m_data[(int)eArticleDefinitionIndex.is_main_article] != null) ||
                (m_data[(int)eArticleDefinitionIndex.main_article_supplier_aid] != "" && m_data[(int)eArticleDefinitionIndex.main_article_supplier_aid] != null))
            {
                // When either field is set, both elements are written, the other possibly empty.
                m_xmlWriter.WriteElementString("IS_MAIN_ARTICLE", m_data[(int)eArticleDefinitionIndex.is_main_article]);
                m_xmlWriter.WriteElementString("MAIN_ARTICLE_SAID", m_data[(int)eArticleDefinitionIndex.main_article_supplier_aid]);
            }

            // SEGMENT and ERP_GROUP_BUYER are written whether or not they are empty.
            m_xmlWriter.WriteElementString("SEGMENT", m_data[(int)eArticleDefinitionIndex.segment]);

            m_xmlWriter.WriteElementString("ERP_GROUP_BUYER", m_data[(int)eArticleDefinitionIndex.erpGroupBuyer]);

            if ((m_data[(int)eArticleDefinitionIndex.pref] != "" && m_data[(int)eArticleDefinitionIndex.pref] != null)
                || (m_data[(int)eArticleDefinitionIndex.blacklisted] != "" && m_data[(int)eArticleDefinitionIndex.blacklisted] != null))
            {
                m_xmlWriter.WriteStartElement("ARTICLE_STATUS");
                // When both flags are "x", blacklisted wins. If pref or blacklisted holds text
                // other than "x", an ARTICLE_STATUS element without type is written.
                if (m_data[(int)eArticleDefinitionIndex.blacklisted] != null && m_data[(int)eArticleDefinitionIndex.blacklisted].ToLower() == "x")
                    m_xmlWriter.WriteAttributeString("type", "blacklisted");
                else if (m_data[(int)eArticleDefinitionIndex.pref] != null && m_data[(int)eArticleDefinitionIndex.pref].ToLower() == "x")
                    m_xmlWriter.WriteAttributeString("type", "core_article");
                m_xmlWriter.WriteEndElement();
            }

            m_xmlWriter.WriteEndElement();

            #endregion Ende der ARTICLE-DETAILS

            #region Anfang der ARTICLE-FEATURES
            m_xmlWriter.WriteStartElement("ARTICLE_FEATURES");
            // Maps m_eClass to a system name by the first matching test, in the order 4, 5, 6, 7,
            // 8, then "10". So "5.1" gives "ECLASS-5.1", "10" gives "ECLASS-10.1", "7.4" gives
            // "ECLASS-4.1" because '4' is tested first, and anything else gives "ECLASS-4.1". The
            // result is stored back, and each produced name passes the same tests unchanged, so
            // later articles keep it.
            if (m_eClass.IndexOf('4') >= 0) m_eClass = "ECLASS-4.1";
            else if (m_eClass.IndexOf('5') >= 0) m_eClass = "ECLASS-5.1";
            else if (m_eClass.IndexOf('6') >= 0) m_eClass = "ECLASS-6.1";
            else if (m_eClass.IndexOf('7') >= 0) m_eClass = "ECLASS-7.1";
            else if (m_eClass.IndexOf('8') >= 0) m_eClass = "ECLASS-8.1";
            else if (m_eClass.IndexOf("10") >= 0) m_eClass = "ECLASS-10.1";
            else m_eClass = "ECLASS-4.1";
            m_xmlWriter.WriteElementString("REFERENCE_FEATURE_SYSTEM_NAME", m_eClass);
            // The group id comes from the article's own ECLASS column, while the system name above
            // is shared by all articles.
            m_xmlWriter.WriteElementString("REFERENCE_FEATURE_GROUP_ID", m_data[(int)eArticleDefinitionIndex.eClass]);

            if(m_udFields != null && m_udFields.Count > 0)
            {
                // Each selected ud-field becomes its own FEATURE with FNAME "UD_FIELD", its view
                // order as FORDER and its name as FVALUE. FDEFAULTVALUE appears only when a
                // default value is set.
                foreach(var u in m_udFields)
                {
                    m_xmlWriter.WriteStartElement("FEATURE");
                    m_xmlWriter.WriteElementString("FNAME", "UD_FIELD");
                    m_xmlWriter.WriteElementString("FORDER", Convert.ToString(u.Value.ViewOrder));
                    m_xmlWriter.WriteElementString("FVALUE", u.Value.Name);
                    if(u.Value.DefaultValue != null && u.Value.DefaultValue.Length > 0)
                    {
                        m_xmlWriter.WriteElementString("FDEFAULTVALUE", u.Value.DefaultValue);
                    }
                    m_xmlWriter.WriteEndElement();                    
                }
            }

            if(m_udFieldsNG != null && m_udFieldsNG.Count > 0)
            {
                // NG fields always get FORDER 0.
                foreach (var u in m_udFieldsNG)
                {
                    m_xmlWriter.WriteStartElement("FEATURE");
                    m_xmlWriter.WriteElementString("FNAME", "UD_FIELD_NG");
                    m_xmlWriter.WriteElementString("FORDER", Convert.ToString(0));
                    m_xmlWriter.WriteElementString("FVALUE", u.Value.Name);
                    m_xmlWriter.WriteEndElement();
                }
            }

            if(m_featureVariants != null && m_featureVariants.Count > 0)
            {
                foreach(KeyValuePair<string, FeatureVariant> kvp in m_featureVariants)
                {
                    // A variant feature with no pairs in this row is left out.
                    if (kvp.Value.Variants.Count > 0)
                    {
                        m_xmlWriter.WriteStartElement("FEATURE");
                        m_xmlWriter.WriteElementString("FNAME", kvp.Key);
                        m_xmlWriter.WriteElementString("FORDER", kvp.Value.ViewOrder.ToString());
                        m_xmlWriter.WriteStartElement("VARIANTS");
                        // Each pair becomes a VARIANT: the dictionary value is its FVALUE and the
                        // key is its SUPPLIER_AID_SUPPLEMENT.
                        foreach(KeyValuePair<string, string> z in kvp.Value.Variants)
                        {
                            m_xmlWriter.WriteStartElement("VARIANT");
                            m_xmlWriter.WriteElementString("FVALUE", z.Value);
                            m_xmlWriter.WriteElementString("SUPPLIER_AID_SUPPLEMENT", z.Key);
                            m_xmlWriter.WriteEndElement();
                        }
                        m_xmlWriter.WriteEndElement();
                        m_xmlWriter.WriteEndElement();
                    }
                }
            }

            #region Anfang des ersten FEATURE-Blocks
            // All named features go into one FEATURE element as FNAME1, FNAME2 and so on, each
            // followed by a FORDER. The element is written even when no feature cell of this row
            // had text.
            if (m_articleFeatures != null && m_articleFeatures.Length != 0)
            {
                m_xmlWriter.WriteStartElement("FEATURE");

                int countFeatures = 1;              //für die Anzahl der vorhanden Features
                string tmp;

                // Ranks repeated names: ["A", "B", "A"] yields [1, 1, 2], so the output is FNAME1
                // A with FORDER 1, FNAME2 B with FORDER 1, and FNAME3 A with FORDER 2.
                getFeatureOrder();

                foreach (string tmp1 in m_articleFeatures)
                {
                    if (tmp1 != null && tmp1 != "")
                    {
                        tmp = "FNAME" + Convert.ToString(countFeatures);

                        m_xmlWriter.WriteElementString(tmp, tmp1);
                        // The non-empty names stand first in m_articleFeatures, so the name written
                        // as FNAME<countFeatures> has its rank at countFeatures - 1.
                        m_xmlWriter.WriteElementString("FORDER", Convert.ToString(m_articleFeatureOrder[countFeatures - 1]));

                        countFeatures++;
                    }
                }

                m_xmlWriter.WriteEndElement();
            }
            #endregion Ende des ersten FEATURE-Blocks
            #endregion Ende der ARTICLE-FEATURES
            m_xmlWriter.WriteEndElement();

            #region Anfang der ARTICLE-ORDER-DETAILS
            m_xmlWriter.WriteStartElement("ARTICLE_ORDER_DETAILS");

            // Order details are written verbatim, empty or not, without number conversion.
            m_xmlWriter.WriteElementString("ORDER_UNIT", m_data[(int)eArticleDefinitionIndex.orderUnit]);
            m_xmlWriter.WriteElementString("CONTENT_UNIT", m_data[(int)eArticleDefinitionIndex.contentUnit]);
            m_xmlWriter.WriteElementString("NO_CU_PER_OU", m_data[(int)eArticleDefinitionIndex.noCuPerOu]);
            m_xmlWriter.WriteElementString("PRICE_QUANTITY", m_data[(int)eArticleDefinitionIndex.priceQuantity]);
            m_xmlWriter.WriteElementString("QUANTITY_MIN", m_data[(int)eArticleDefinitionIndex.quantityMin]);
            m_xmlWriter.WriteElementString("QUANTITY_INTERVAL", m_data[(int)eArticleDefinitionIndex.quantityInterval]);

            m_xmlWriter.WriteEndElement();
            #endregion Ende der ARTICLE-ORDER-DETAILS

            #region Anfang der ARTICLE-PRICE-DETAILS
            m_xmlWriter.WriteStartElement("ARTICLE_PRICE_DETAILS");

            #region Anfang des ersten ARTICLE-PRICE-Blocks
            //Ersten Preis schreiben mit price type
            m_xmlWriter.WriteStartElement("ARTICLE_PRICE");
            // Both the main and the extra price blocks use price type "net_customer".
            m_xmlWriter.WriteAttributeString("price_type", "net_customer");

            // With nullifyPrices, only a "0" amount and the tax are written. Otherwise currency
            // and the main price are written, the price run through convertValue with exponent
            // fixing, so "1,5" becomes "1.5".
            if (nullifyPrices)
            {
                m_xmlWriter.WriteElementString("PRICE_AMOUNT", "0");
            }
            else
            {
                m_xmlWriter.WriteElementString("PRICE_CURRENCY", m_data[(int)eArticleDefinitionIndex.priceCurrency]);
                m_xmlWriter.WriteElementString("PRICE_AMOUNT", convertValue(m_data[(int)eArticleDefinitionIndex.priceAmountMain], true));
            }

            // Tax is converted without exponent fixing: a null tax becomes "0", and an empty one
            // stays empty.
            m_xmlWriter.WriteElementString("TAX", convertValue(m_data[(int)eArticleDefinitionIndex.tax]));

            m_xmlWriter.WriteEndElement();
            #endregion Ende des ersten ARTICLE-PRICE-Blocks

            #region Anfang der weiteren ARTICLE-PRICE-Blöcke mit etwaigen price amounts
            // Example: columns PRICE_AMOUNT=10, LOWER_BOUND=5 and PRICE_AMOUNT=9 give
            // m_priceAmount ["9", ""] and m_priceLowerBound ["5"]. The main block carries 10, one
            // extra block carries LOWER_BOUND 5 and amount 9, and the empty second slot is
            // skipped.
            if (m_priceAmount != null)
            {
                int iLoop = 0;
                //Alle anderen Preise beschreiben (zweiter);
                for (; iLoop < m_priceAmount.Length; iLoop++)
                {
                    if (m_priceAmount[iLoop] != null && m_priceAmount[iLoop] != "")
                    {
                        m_xmlWriter.WriteStartElement("ARTICLE_PRICE");
                        m_xmlWriter.WriteAttributeString("price_type", "net_customer");

                        // Entry i of the lower bounds pairs with entry i of the packed amounts, so
                        // an empty lower-bound cell earlier in the row shifts the pairing.
                        m_xmlWriter.WriteElementString("LOWER_BOUND", m_priceLowerBound[iLoop]);

                        if (nullifyPrices)
                        {
                            m_xmlWriter.WriteElementString("PRICE_AMOUNT", "0");
                        }
                        else
                        {
                            m_xmlWriter.WriteElementString("PRICE_AMOUNT", convertValue(m_priceAmount[iLoop], true));
                        }
                        // Every extra block repeats the article's tax.
                        m_xmlWriter.WriteElementString("TAX", convertValue(m_data[(int)eArticleDefinitionIndex.tax]));

                        m_xmlWriter.WriteEndElement();
                    }
                }
            }
            #endregion Ende der weiteren ARTICLE-PRICE-Blöcke

            m_xmlWriter.WriteEndElement();
            #endregion Ende der ARTICLE-PRICE-DETAILS

            #region Anfang der MIME-INFO
            m_xmlWriter.WriteStartElement("MIME_INFO");

            if (m_mimeSource != null)
            {
                // Each non-empty source gives one MIME element. Type and description arrays are
                // packed independently, so index i links the i-th non-empty source to the i-th
                // non-empty type. For sources "a.jpg" and "b.png" with type cells "" and
                // "image/png", a.jpg gets image/png and b.png falls back to image/jpeg.
                for (int iLoop = 0; iLoop < m_mimeSource.Length; iLoop++)
                {
                    if (m_mimeSource[iLoop] != null && m_mimeSource[iLoop] != "")
                    {
                        m_xmlWriter.WriteStartElement("MIME");

                        // The type is read at the same index as the source, and "image/jpeg" is
                        // used when there is no such type.
                        if (m_mimeType != null && iLoop < m_mimeType.Length && m_mimeType[iLoop] != null && m_mimeType[iLoop] != "")
                            m_xmlWriter.WriteElementString("MIME_TYPE", m_mimeType[iLoop]);
                        else
                            m_xmlWriter.WriteElementString("MIME_TYPE", "image/jpeg");
                        m_xmlWriter.WriteElementString("MIME_SOURCE", m_mimeSource[iLoop]);

                        // A description appears only when one exists at the same packed index.
                        if(m_mimeDescr != null && iLoop < m_mimeDescr.Length && m_mimeDescr[iLoop] != null && m_mimeDescr[iLoop] != "")
                        {
                            m_xmlWriter.WriteElementString("MIME_DESCR", m_mimeDescr[iLoop]);
                        }

                        m_xmlWriter.WriteEndElement();
                    }
                }
            }
            // MIME_INFO is written even when the article has no sources.
            m_xmlWriter.WriteEndElement();
            #endregion Ende der MIME-INFO

            #region Anfang der USER_DEFINED_DETAILS
            m_xmlWriter.WriteStartElement("USER_DEFINED_EXTENSIONS");
            
            int count = 1;
            
            if(m_customFieldChar != null && m_customFieldChar.Count > 0)
            {
                foreach(var c in m_customFieldChar)
                {
                    // The element name comes from the key, so key 3 gives UDX_CUSTOMFIELD_CHAR3.
                    // Elements follow the dictionary's enumeration order.
                    string fieldName = "UDX_CUSTOMFIELD_CHAR" + Convert.ToString(c.Key);
                    m_xmlWriter.WriteElementString(fieldName, c.Value);
                    count++;
                }
            }

            count = 1;
            if (m_customFieldNum != null && m_customFieldNum.Count > 0)
            {
                foreach (var c in m_customFieldNum)
                {
                    string fieldName = "UDX_CUSTOMFIELD_NUM" + Convert.ToString(c.Key);
                    // Null values are skipped; fillData only stores non-empty text.
                    if (c.Value != null)
                        m_xmlWriter.WriteElementString(fieldName, c.Value);
                    count++;
                }
            }

            // From here on, each UDX element appears only when its slot holds text, so empty
            // columns produce nothing. Some values are copied verbatim and others go through
            // convertValue.
            if(m_data[(int)eArticleDefinitionIndex.copperWeight] != null && m_data[(int)eArticleDefinitionIndex.copperWeight].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_COPPER_WEIGHT", m_data[(int)eArticleDefinitionIndex.copperWeight]);
            }

            if (m_data[(int)eArticleDefinitionIndex.copperWeightBase] != null && m_data[(int)eArticleDefinitionIndex.copperWeightBase].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_COPPER_WEIGHT_BASE", m_data[(int)eArticleDefinitionIndex.copperWeightBase]);
            }

            if (m_data[(int)eArticleDefinitionIndex.surchargeType] != null && m_data[(int)eArticleDefinitionIndex.surchargeType].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.EDXF.SURCHARGE_TYPE", m_data[(int)eArticleDefinitionIndex.surchargeType]);
            }

            if (m_data[(int)eArticleDefinitionIndex.materialBasis] != null && m_data[(int)eArticleDefinitionIndex.materialBasis].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.EDXF.MATERIAL_BASIS", m_data[(int)eArticleDefinitionIndex.materialBasis]);
            }

            if (m_data[(int)eArticleDefinitionIndex.materialBasisWeight] != null && m_data[(int)eArticleDefinitionIndex.materialBasisWeight].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.EDXF.MATERIAL_BASIS_WEIGHT", m_data[(int)eArticleDefinitionIndex.materialBasisWeight]);
            }

            if (m_data[(int)eArticleDefinitionIndex.aluWeight] != null && m_data[(int)eArticleDefinitionIndex.aluWeight].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_ALU_WEIGHT", m_data[(int)eArticleDefinitionIndex.aluWeight]);
            }

            if (m_data[(int)eArticleDefinitionIndex.aluWeightBase] != null && m_data[(int)eArticleDefinitionIndex.aluWeightBase].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_ALU_WEIGHT_BASE", m_data[(int)eArticleDefinitionIndex.aluWeightBase]);
            }

            if (m_data[(int)eArticleDefinitionIndex.leadWeight] != null && m_data[(int)eArticleDefinitionIndex.leadWeight].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_LEAD_WEIGHT", m_data[(int)eArticleDefinitionIndex.leadWeight]);
            }

            if (m_data[(int)eArticleDefinitionIndex.leadWeightBase] != null && m_data[(int)eArticleDefinitionIndex.leadWeightBase].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_LEAD_WEIGHT_BASE", m_data[(int)eArticleDefinitionIndex.leadWeightBase]);
            }

            if (m_data[(int)eArticleDefinitionIndex.depositAmount] != null && m_data[(int)eArticleDefinitionIndex.depositAmount].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_DEPOSIT_AMOUNT", m_data[(int)eArticleDefinitionIndex.depositAmount]);
            }

            if (m_data[(int)eArticleDefinitionIndex.artistTaxAmount] != null && m_data[(int)eArticleDefinitionIndex.artistTaxAmount].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_ARTIST_TAX_AMOUNT", m_data[(int)eArticleDefinitionIndex.artistTaxAmount]);
            }

            if (m_data[(int)eArticleDefinitionIndex.disposalAmount] != null && m_data[(int)eArticleDefinitionIndex.disposalAmount].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_DISPOSAL_AMOUNT", m_data[(int)eArticleDefinitionIndex.disposalAmount]);
            }

            if (m_data[(int)eArticleDefinitionIndex.percentCharge] != null && m_data[(int)eArticleDefinitionIndex.percentCharge].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_PERCENT_CHARGE", m_data[(int)eArticleDefinitionIndex.percentCharge]);
            }

            if(m_data[(int)eArticleDefinitionIndex.discountPercent] != null && m_data[(int) eArticleDefinitionIndex.discountPercent].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_DISCOUNT_PERCENT", m_data[(int)eArticleDefinitionIndex.discountPercent]);
            }

            if (m_data[(int)eArticleDefinitionIndex.excelInbound] != null && m_data[(int)eArticleDefinitionIndex.excelInbound].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_EXCEL_INBOUND", m_data[(int)eArticleDefinitionIndex.excelInbound]);
            }

            if (m_data[(int)eArticleDefinitionIndex.excelOutbound] != null && m_data[(int)eArticleDefinitionIndex.excelOutbound].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_EXCEL_OUTBOUND", m_data[(int)eArticleDefinitionIndex.excelOutbound]);
            }

            if (m_data[(int)eArticleDefinitionIndex.excelFilename] != null && m_data[(int)eArticleDefinitionIndex.excelFilename].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_EXCEL_FILENAME", m_data[(int)eArticleDefinitionIndex.excelFilename]);
            }


            if (m_data[(int)eArticleDefinitionIndex.minolinPPPArticleUrl] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPArticleUrl].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.ARTICLE_URL", m_data[(int)eArticleDefinitionIndex.minolinPPPArticleUrl]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPDaysValid] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPDaysValid].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.DAYS_VALID", m_data[(int)eArticleDefinitionIndex.minolinPPPDaysValid]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPExpireDate] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPExpireDate].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.EXPIRE_DATE", m_data[(int)eArticleDefinitionIndex.minolinPPPExpireDate]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPPDFId] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPPDFId].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.PDFID", m_data[(int)eArticleDefinitionIndex.minolinPPPPDFId]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPPDFName] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPPDFName].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.PDF_NAME", m_data[(int)eArticleDefinitionIndex.minolinPPPPDFName]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPPDFPath] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPPDFPath].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.PDF_PATH", m_data[(int)eArticleDefinitionIndex.minolinPPPPDFPath]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPPreviewText] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPPreviewText].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.PREVIEW_TEXT", m_data[(int)eArticleDefinitionIndex.minolinPPPPreviewText]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPPrice] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPPrice].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.PRICE", m_data[(int)eArticleDefinitionIndex.minolinPPPPrice]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPStock] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPStock].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.STOCK", m_data[(int)eArticleDefinitionIndex.minolinPPPStock]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPType] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPType].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.TYPE", m_data[(int)eArticleDefinitionIndex.minolinPPPType]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPValue] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPValue].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.VALUE", m_data[(int)eArticleDefinitionIndex.minolinPPPValue]);
            }

            if (m_data[(int)eArticleDefinitionIndex.minolinPPPPDFTemplate] != null && m_data[(int)eArticleDefinitionIndex.minolinPPPPDFTemplate].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX.UNIQAPPP.PDFTEMPLATE", m_data[(int)eArticleDefinitionIndex.minolinPPPPDFTemplate]);
            }

            // A scrap charge needs both the id and the Gz value. The id becomes an attribute, and
            // the Gz value becomes the converted text, without exponent fixing.
            if (m_data[(int)eArticleDefinitionIndex.chargeScrapId] != null && m_data[(int)eArticleDefinitionIndex.chargeScrapId].Length > 0 &&
                m_data[(int)eArticleDefinitionIndex.chargeScrapGz] != null && m_data[(int)eArticleDefinitionIndex.chargeScrapGz].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.CHARGE.SCRAP");
                m_xmlWriter.WriteAttributeString("id", m_data[(int)eArticleDefinitionIndex.chargeScrapId]);
                m_xmlWriter.WriteString(convertValue(m_data[(int)eArticleDefinitionIndex.chargeScrapGz]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int) eArticleDefinitionIndex.chargeAlloyId] != null && m_data[(int) eArticleDefinitionIndex.chargeAlloyId].Length > 0 &&
                m_data[(int) eArticleDefinitionIndex.chargeAlloyGz] != null && m_data[(int) eArticleDefinitionIndex.chargeAlloyGz].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.CHARGE.ALLOY");
                m_xmlWriter.WriteAttributeString("id", m_data[(int) eArticleDefinitionIndex.chargeAlloyId]);
                // Unlike scrap, the alloy value is converted with exponent fixing, so a value
                // containing a capital E is parsed and rewritten without the exponent.
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.chargeAlloyGz], true));
                m_xmlWriter.WriteEndElement();
            }

            // Both the CHARGEONCE and the UDX_CHARGE_ONCE_AMOUNT headings feed this slot, and
            // either way it is written as UDX_CHARGE_ONCE_AMOUNT; the multiple charge below works
            // the same way.
            if(m_data[(int)eArticleDefinitionIndex.chargeOnce] != null && m_data[(int) eArticleDefinitionIndex.chargeOnce].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_CHARGE_ONCE_AMOUNT", m_data[(int) eArticleDefinitionIndex.chargeOnce]);
            }
            if(m_data[(int)eArticleDefinitionIndex.chargeMultiple] != null && m_data[(int) eArticleDefinitionIndex.chargeMultiple].Length > 0)
            {
                m_xmlWriter.WriteElementString("UDX_CHARGE_MULTIPLE_AMOUNT", m_data[(int) eArticleDefinitionIndex.chargeMultiple]);
            }

            // Stock values pass through convertValue, so "2,5" is written as "2.5".
            if (m_data[(int)eArticleDefinitionIndex.stockMinAmount] != null && m_data[(int)eArticleDefinitionIndex.stockMinAmount].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.STOCK.AMOUNT_MIN");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.stockMinAmount]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int)eArticleDefinitionIndex.stockCurrentAmount] != null && m_data[(int)eArticleDefinitionIndex.stockCurrentAmount].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.STOCK.AMOUNT_CURRENT");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.stockCurrentAmount]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int)eArticleDefinitionIndex.stockIgnoreZero] != null && m_data[(int)eArticleDefinitionIndex.stockIgnoreZero].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.STOCK.IGNORE_ZERO");
                
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.stockIgnoreZero]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int)eArticleDefinitionIndex.stockNotfiy] != null && m_data[(int)eArticleDefinitionIndex.stockNotfiy].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.STOCK.NOTIFY");
                // The notify flag is written verbatim.
                m_xmlWriter.WriteString(m_data[(int)eArticleDefinitionIndex.stockNotfiy]);
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int) eArticleDefinitionIndex.url4Name] != null && m_data[(int) eArticleDefinitionIndex.url4Name].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.URL4_NAME");
                // Text values like this one, the incoterms and the quotation text also pass
                // through convertValue. Every comma becomes a dot, and when a dot and a comma both
                // occur, the earlier of the two is removed first.
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.url4Name]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int) eArticleDefinitionIndex.intrastatNumber] != null && m_data[(int) eArticleDefinitionIndex.intrastatNumber].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.Intrastat_Nummer");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.intrastatNumber]));
                m_xmlWriter.WriteEndElement();
            }

            if(m_data[(int) eArticleDefinitionIndex.intrastatWeight] != null && m_data[(int) eArticleDefinitionIndex.intrastatWeight].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.Gewicht");
                // The Intrastat weight is converted with exponent fixing, like prices.
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.intrastatWeight], true));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int) eArticleDefinitionIndex.intrastatWeightUnit] != null && m_data[(int) eArticleDefinitionIndex.intrastatWeightUnit].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.Gewichtseinheit");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.intrastatWeightUnit]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int)eArticleDefinitionIndex.intrastatCountry] != null && m_data[(int)eArticleDefinitionIndex.intrastatCountry].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.Herstellungsland");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.intrastatCountry]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int)eArticleDefinitionIndex.cluster] != null && m_data[(int)eArticleDefinitionIndex.cluster].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.Cluster");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.cluster]));
                m_xmlWriter.WriteEndElement();
            }

            if (m_data[(int)eArticleDefinitionIndex.parentArticle] != null && m_data[(int)eArticleDefinitionIndex.parentArticle].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.PARENT_ARTICLE_NUMBER");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.parentArticle]));
                m_xmlWriter.WriteEndElement();
            }
            if (m_data[(int)eArticleDefinitionIndex.discontinuedArticle] != null && m_data[(int)eArticleDefinitionIndex.discontinuedArticle].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.DISCONTINUED_ARTICLE");
                m_xmlWriter.WriteString(convertValue(m_data[(int)eArticleDefinitionIndex.discontinuedArticle]));
                m_xmlWriter.WriteEndElement();
            }
            if (m_data[(int) eArticleDefinitionIndex.incoterm1] != null && m_data[(int) eArticleDefinitionIndex.incoterm1].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.INCOTERM1");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.incoterm1]));
                m_xmlWriter.WriteEndElement();
            }
            if ( m_data[(int) eArticleDefinitionIndex.incoterm2] != null && m_data[(int) eArticleDefinitionIndex.incoterm2].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.INCOTERM2");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.incoterm2]));
                m_xmlWriter.WriteEndElement();
            }
            if (m_data[(int) eArticleDefinitionIndex.quotationText] != null && m_data[(int) eArticleDefinitionIndex.quotationText].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.QUOTATION_TEXT");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.quotationText]));
                m_xmlWriter.WriteEndElement();
            }
            if( m_data[(int) eArticleDefinitionIndex.charge] != null && m_data[(int) eArticleDefinitionIndex.charge].Length > 0)
            {
                m_xmlWriter.WriteStartElement("UDX.CHARGE");
                m_xmlWriter.WriteString(convertValue(m_data[(int) eArticleDefinitionIndex.charge]));
                m_xmlWriter.WriteEndElement();
            }

                m_xmlWriter.WriteEndElement();
            #endregion Ende der USER_DEFINED_DETAILS
            #region Anfang der ARTICLE_REFERENCE
            // ARTICLE_REFERENCE elements follow USER_DEFINED_EXTENSIONS inside ARTICLE. Each
            // non-empty target gets one, with the type at the same packed index added as an
            // attribute when present.
            if (m_articleRefIdTo != null && m_articleRefIdTo.Length != 0)
            {
                for (int iLoop = 0; iLoop < m_articleRefIdTo.Length; iLoop++)
                {
                    if (m_articleRefIdTo[iLoop] != null && m_articleRefIdTo[iLoop] != "")
                    {
                        m_xmlWriter.WriteStartElement("ARTICLE_REFERENCE");

                        if (m_articleRefType != null && m_articleRefType.Length > iLoop)
                        {
                            if (m_articleRefType[iLoop] != null && m_articleRefType[iLoop] != "")
                            {
                                m_xmlWriter.WriteAttributeString("type", m_articleRefType[iLoop]);
                            }
                        }

                        m_xmlWriter.WriteElementString("ART_ID_TO", m_articleRefIdTo[iLoop]);
                        m_xmlWriter.WriteEndElement();
                    }
                }
            }
            #endregion Ende der ARTICLE_REFERENCE
            #endregion Ende der PRODUCT-DETAILS (fester Wert 1 für T_NEW_CATALOG)

            // Closes ARTICLE; T_NEW_CATALOG stays open for the next article.
            m_xmlWriter.WriteEndElement();
            // Flushing after each article puts every finished article into the file before the
            // next row is processed.
            m_xmlWriter.Flush();

            // Reached at 500, 1000, 1500 articles and so on, with the threshold moving up by 500
            // each time.
            if (m_articleCount == m_plus500)
            {
                m_xmlWriter.Flush();
                m_plus500 += 500;
            }

            // Leaves the arrays sized but blank, ready for the next fillData.
            clearArticleData();
        }
        #region openXmlFile
        private void openXmlFile()
        {
            // The parameterless form opens without the HEADER element.
            openXmlFile(false);
        }

        private void openXmlFile(bool writeEmptyHeader)
        {
            // Only the first call creates the writer and later calls return at once, so every
            // write method can call this unconditionally.
            if (m_xmlWriter == null)
            {
                System.Xml.XmlWriterSettings sett = new System.Xml.XmlWriterSettings();
                // Each attribute goes on its own line, lines end with "\n", and the output is
                // indented and encoded as UTF-8.
                sett.NewLineOnAttributes = true;
                sett.Encoding = System.Text.Encoding.UTF8;
                sett.NewLineChars = "\n";
                sett.Indent = true;
                //Extension vom Filename wegschneiden (meist .txt) und durch .xml ersetzen
                string s = System.IO.Path.GetExtension(m_catalogPath);
                // Every occurrence of the extension text is replaced and the whole path is
                // lowercased, so "C:\Out\Cat.TXT" becomes "c:\out\cat.xml".
                m_catalogPath = m_catalogPath.Replace(s, ".xml").ToLower();

                // Logged only if a log path was set earlier through the two-argument
                // WriteTraceLog.
                WriteTraceLog("openXmlFile " + m_catalogPath);

                // Creating the writer on a path overwrites an existing file of that name.
                m_xmlWriter = XmlWriter.Create(m_catalogPath, sett);
                // Writes an XML declaration with standalone="yes".
                m_xmlWriter.WriteStartDocument(true);
                // BMECAT stays open as the root until closeXmlFile ends it.
                m_xmlWriter.WriteStartElement("BMECAT");

                // The HEADER element is written empty.
                if (writeEmptyHeader)
                {
                    m_xmlWriter.WriteStartElement("HEADER");
                    m_xmlWriter.WriteEndElement();
                }
            }
        }
        #endregion //openXmlFile

        #region writeCatalogToGroupMapToXml
        public void writeCatalogToGroupMapToXml()
        {
            // Writes one ARTICLE_TO_CATALOGGROUP_MAP per remembered article, pairing
            // m_supplierAid[u] with m_segment[u]. The elements go into whatever element is open,
            // which after the articles is T_NEW_CATALOG, so this belongs after the last
            // writeArticleIntoXml and before closeXmlFile. The lists are not cleared here, so a
            // second call writes the same pairs again. With no remembered segments, the file is
            // neither opened nor written.
            if(m_segment.Count > 0)
            {
                openXmlFile();
                for(int u = 0; u < m_segment.Count; u++)
                {
                    m_xmlWriter.WriteStartElement("ARTICLE_TO_CATALOGGROUP_MAP");
                    m_xmlWriter.WriteElementString("ART_ID", m_supplierAid[u]);
                    m_xmlWriter.WriteElementString("CATALOG_GROUP_ID", m_segment[u]);
                    m_xmlWriter.WriteEndElement();
                }
                m_xmlWriter.Flush();
            }
        }
        #endregion

        #region removeControlCharacters
        public string RemoveControlCharacters(string inString)
        {
            // Returns null for null. Otherwise it keeps every char for which char.IsControl is
            // false, so C0 and C1 controls such as tab, CR and LF are dropped, while U+FFFF and
            // surrogate halves stay.
            if (inString == null) return null;
            StringBuilder newString = new StringBuilder();
            char ch;
            for (int i = 0; i < inString.Length; i++)
            {
                ch = inString[i];
                if (!char.IsControl(ch))
                {
                    newString.Append(ch);
                }
            }
            return newString.ToString();
        }
        #endregion
        /// <summary>
        /// schließt die geöffnete XML-Datei
        /// </summary>
        public void closeXmlFile()
        {
            // Ends the document by closing, in this order: a CATALOG_GROUP_SYSTEM left open when
            // no article followed, T_NEW_CATALOG if an article opened it, and the BMECAT root. It
            // then closes the writer. Any exception during this is swallowed, and without a writer
            // nothing happens.
            if (m_xmlWriter != null )
            {
                try
                {
                    #region Ende des artikelspezifischen Tags

                    // When articles were written, the first one already closed
                    // CATALOG_GROUP_SYSTEM, so this runs only for a file with structure rows and
                    // no articles.
                    if (m_articleCount == 0 && m_catStructCount > 0)
                    {
                        // WriteState.Error means an earlier write failed. XmlWriter rejects
                        // further writes in that state, so they are skipped and only Close runs.
                        if (m_xmlWriter.WriteState != WriteState.Error)
                        {
                            m_xmlWriter.WriteEndElement();
                        }
                    }
                    #endregion Ende des artikelspezifischen Tags

                    #region Ende des Katalogtags

                    if (m_catNodeIsOpen)
                    {
                        if (m_xmlWriter.WriteState != WriteState.Error)
                        {
                            m_xmlWriter.WriteEndElement();
                        }
                    }

                    #endregion Ende des Katalogtags

                    if (m_xmlWriter.WriteState != WriteState.Error)
                    {
                        m_xmlWriter.WriteEndElement();
                        m_xmlWriter.Flush();
                    }

                    // Close also flushes the writer and releases the file.
                    m_xmlWriter.Close();
                }
                catch (Exception /*exc*/)
                {
                }
            }
        }

        public bool isConfigElementDefinition(string[] headings)
        {
            //check if all required headings are present
            bool hasConfigElementFlag = false;
            // Returns true as soon as one heading starts with "ARTICLE#UDX.CONFIG_ELEMENT#", and
            // false for an empty array. A null heading makes StartsWith throw.
            foreach (string h in headings)
            {
                if(h.StartsWith("ARTICLE#UDX.CONFIG_ELEMENT#"))
                {
                    hasConfigElementFlag = true;
                    break;
                }
            }

            return hasConfigElementFlag;
        }

        /// <summary>
        /// Decides whether the headings describe catalog-structure rows and, if so, records which
        /// of the four fields each leading column holds. The scan stops at the first null or empty
        /// heading. It returns true only when type, GROUP_ID, GROUP_NAME and PARENT_ID headings all
        /// occur; otherwise it sets the order to null and returns false.
        /// </summary>
        public bool isCatalogStructure(string[] headings1)
        {
            //check if all required headings are present
            bool hasTypeFlag = false;
            bool hasGroupIdFlag = false;
            bool hasGroupNameFlag = false;
            bool hasParentIdFlag = false;

            int ptr = 0;

            // Four slots, one per field. A slot that no recognised heading reaches keeps the
            // default value 0, which is type.
            m_catStructureDefinitionOrder = new eCatalogStructureDefIndex[(int)(4 /*max*/)];

            foreach (string h1 in headings1)
            {
                if (h1 != null)
                {
                    // Type headings are matched by their start, in all-lower or all-upper case;
                    // the other headings are matched anywhere in the text.
                    if (h1.StartsWith("type") || h1.StartsWith("TYPE"))
                    {
                        hasTypeFlag = true;
                        if(ptr <= m_catStructureDefinitionOrder.GetUpperBound(0))
                            m_catStructureDefinitionOrder.SetValue(eCatalogStructureDefIndex.type, ptr);
                        else
                        {
                            // A recognised heading beyond the fourth column shows a message and
                            // calls Application.Exit. That call asks the application to end but
                            // returns, so the scan goes on.
                            MessageBox.Show("index out of bound for header " + h1);
                            Application.Exit();
                        }
                    }
                    else if (h1.IndexOf("GROUP_ID") >= 0)
                    {
                        hasGroupIdFlag = true;
                        if (ptr <= m_catStructureDefinitionOrder.GetUpperBound(0))
                            m_catStructureDefinitionOrder.SetValue(eCatalogStructureDefIndex.groupId, ptr);
                        else
                        {
                            MessageBox.Show("index out of bound for header " + h1);
                            Application.Exit();
                        }
                    }
                    else if (h1.IndexOf("GROUP_NAME") >= 0)
                    {
                        hasGroupNameFlag = true;
                        if (ptr <= m_catStructureDefinitionOrder.GetUpperBound(0))
                            m_catStructureDefinitionOrder.SetValue(eCatalogStructureDefIndex.groupName, ptr);
                        else
                        {
                            MessageBox.Show("index out of bound for header " + h1);
                            Application.Exit();
                        }
                    }
                    else if (h1.IndexOf("PARENT_ID") >= 0)
                    {
                        hasParentIdFlag = true;
                        if (ptr <= m_catStructureDefinitionOrder.GetUpperBound(0))
                            m_catStructureDefinitionOrder.SetValue(eCatalogStructureDefIndex.parentId, ptr);
                        else
                        {
                            MessageBox.Show("index out of bound for header " + h1);
                            Application.Exit();
                        }
                    }
                    else if (h1 == "")
                    {
                        // An empty heading ends the scan, just like a null one.
                        break;
                    }
                    
                }
                else
                {
                    break;
                }
                ptr++;
            }



            //if all headings are availble, and allowed check, continue, else return to excelParser
            if (hasTypeFlag && hasGroupIdFlag && hasGroupNameFlag && hasParentIdFlag)
                return true;
            else
            {
                // With the order set to null, writeCatalogStructureInXmlFile cannot run on a map
                // from other headings; it would throw on the null instead.
                m_catStructureDefinitionOrder = null;
                return false;
            }

        }

        /// <summary>
        /// Maps each heading to a cluster price field and sizes the cluster price and lower-bound
        /// arrays by the number of PRICE_AMOUNT columns. It returns true when any heading matched.
        /// Unlike fillDefOrderArticle, it rebuilds the map on every call and tolerates null
        /// headings.
        /// </summary>
        public bool isClusterPriceDefinition(string[] orgNames)
        {
            int loop = 0;
            int nPriceAmounts = 0;
            bool _clusterPriceFlag = false;

            m_catClusterPriceDefinitionOrder = new eClusterPriceDefIndex[orgNames.Length];

            foreach (string s in orgNames)
            {

                // Each slot starts as none, and null headings stay none.
                m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.none, loop);
                if(s == null)
                {
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.none, loop);
                    loop++;
                    continue;
                }
                // Tests run top to bottom and the first match wins. WEIGHT_QUANTITY and
                // WEIGHT_PER_PALETTE are tested before plain WEIGHT, because
                // "CLUSTER_PRICE#WEIGHT" occurs inside both.
                if (s.IndexOf("CLUSTER_PRICE#CLUSTER") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.cluster, loop);

                else if (s.IndexOf("CLUSTER_PRICE#SUPPLIER_ID") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.supplierNumber, loop);

                else if (s.IndexOf("CLUSTER_PRICE#SUPPLIER_NAME") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.supplierName, loop);

                else if (s.IndexOf("CLUSTER_PRICE#PRICE_QUANTITY") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.priceQuantity, loop);

                else if (s.IndexOf("CLUSTER_PRICE#PRICE_AMOUNT") >= 0)
                {
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.priceAmount, loop);
                    nPriceAmounts++;
                }

                else if (s.IndexOf("CLUSTER_PRICE#LOWER_BOUND") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.priceLowerbound, loop);

                else if (s.IndexOf("CLUSTER_PRICE#PRICE_CURRENCY") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.currency, loop);

                else if (s.IndexOf("CLUSTER_PRICE#TAX") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.tax, loop);

                else if (s.IndexOf("CLUSTER_PRICE#SETUP_COSTS") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.setupCosts, loop);

                else if (s.IndexOf("CLUSTER_PRICE#WEIGHT_QUANTITY") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.weightQuantity, loop);
                else if (s.IndexOf("CLUSTER_PRICE#WEIGHT_PER_PALETTE") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.weightPerPalette, loop);
                else if (s.IndexOf("CLUSTER_PRICE#WEIGHT") >= 0)
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.weight, loop);

                else
                    m_catClusterPriceDefinitionOrder.SetValue(eClusterPriceDefIndex.none, loop);

                
                loop++;
            }

            // Any column other than none makes the headings a cluster price definition.
            for(int i=0; i < m_catClusterPriceDefinitionOrder.Length; i++)
            {
                
                if (m_catClusterPriceDefinitionOrder[i] != eClusterPriceDefIndex.none)
                { _clusterPriceFlag = true; break; }

            }

            // Lower bounds get as many slots as there are price columns. With no price column,
            // both arrays keep their earlier value.
            if (nPriceAmounts > 0)
            {
                m_clusterLowerBound = new string[nPriceAmounts];
                m_clusterPriceAmount = new string[nPriceAmounts];
            }

            return _clusterPriceFlag;
        }


        public void fillClusterPriceData(string[] rowData, PartnerDefinition pd)
        {
            // Reads one cluster-price row through the map from isClusterPriceDefinition, which
            // must have run for headings at least as long as rowData. Amounts and lower bounds are
            // packed from index 0 in column order, with empty cells skipped. Every other mapped
            // cell goes into m_clusterPriceData at its enum value. The packed arrays are
            // overwritten from index 0 on each call and are not cleared here.
            int loop = 0;
            int priceAmountIndex = 0;
            int priceLowerBoundIndex = 0;

            // One slot per enum value, 13 in all, which covers the field indices 0 to 11; the
            // array is rebuilt for each row.
            m_clusterPriceData = new string[Enum.GetValues(typeof(eClusterPriceDefIndex)).Length];

            foreach (var item in rowData)
            {

                string sw = item;
                if (sw != null && sw != "")
                {
                    sw = sw.Trim();

                    //add encoding for ö ä ü etc.
                    byte[] utfBytes = System.Text.Encoding.UTF8.GetBytes(sw);
                    sw = System.Text.Encoding.UTF8.GetString(utfBytes);
                }

                switch (m_catClusterPriceDefinitionOrder[loop])
                {

                    case eClusterPriceDefIndex.none:
                        {

                        }
                        break;
                    case eClusterPriceDefIndex.priceLowerbound:
                        if (sw != null && sw != "")
                        {
                            // A row with more non-empty lower bounds than there are price columns
                            // makes SetValue throw.
                            m_clusterLowerBound.SetValue(sw, priceLowerBoundIndex);
                            priceLowerBoundIndex++;
                        }
                        break;

                    case eClusterPriceDefIndex.priceAmount:
                        if (sw != null && sw != "")
                        {
                            m_clusterPriceAmount.SetValue(sw, priceAmountIndex);
                            priceAmountIndex++;
                        }
                        break;
                    
                    default:
                        {

                            m_clusterPriceData.SetValue((sw != null ? sw : ""), (int)m_catClusterPriceDefinitionOrder[loop]);

                        }
                        break;
                }
                loop++;
            }
        }



        /// <summary>
        /// Writes one catalog-structure row as a CATALOG_STRUCTURE element, opening the file and
        /// CATALOG_GROUP_SYSTEM on the first row. Cells are placed in a local array through the map
        /// from isCatalogStructure, so the row needs exactly four cells: more overrun the four-slot
        /// map, and fewer leave catalog[3] out of range. It returns null on success, or an error
        /// LogEntry when the type is not root, node or leaf.
        /// </summary>
        public LogEntry writeCatalogStructureInXmlFile(int row, string[] catalogStructure)
        {
            string[] catalog = new string[catalogStructure.Length];

            int loop = 0;
            foreach (var item in catalogStructure)
            {
                string sw = item;
                if (sw == null)
                {
                    sw = "";
                }
                // Cells are trimmed, and null cells are stored as "".
                catalog.SetValue(sw.Trim(), (int)m_catStructureDefinitionOrder[loop]);
                loop++;
            }

            openXmlFile();

            // The group system element opens before the first structure row and stays open until
            // the first article or closeXmlFile closes it.
            if (m_catStructCount == 0)
            {
                m_xmlWriter.WriteStartElement("CATALOG_GROUP_SYSTEM");
            }

            // Counted before the type check, so a rejected row still marks the group system as
            // open.
            m_catStructCount++;

            // An empty group name falls back to the group id.
            if (catalog[2] == "")
            {
                catalog.SetValue(catalog[1], 2);
            }

            // The type is compared without case after removing every character outside 0x20 to
            // 0x7F, so stray controls or non-ASCII characters around "root", "node" or "leaf" do
            // not cause a rejection. The attribute, however, is written from the unstripped text.
            string catLimX = StripControlChars(catalog[0]);
            if (string.Compare(catLimX, "root", true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                string.Compare(catLimX, "node", true, System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                string.Compare(catLimX, "leaf", true, System.Globalization.CultureInfo.InvariantCulture) != 0)
            {
                // A rejected row writes no element but still flushes. The caller gets an error
                // entry built from the resource text "excelCatStructTypeWrong" with the type and
                // the group id.
                m_xmlWriter.Flush();
                return new LogEntry(
                            LogType.Error,
                            row,
                            "",
                            "type",
                            "catalogDefinition",
                            Globals.RessourceHandler.GetError("excelCatStructTypeWrong",
                                                        new String[] { catalog[0], catalog[1] }));
            }

#region <CATALOG_STRUCTURE>
            m_xmlWriter.WriteStartElement("CATALOG_STRUCTURE");
            m_xmlWriter.WriteAttributeString("type", catalog[0]);
            m_xmlWriter.WriteElementString("GROUP_ID", catalog[1]);
            m_xmlWriter.WriteElementString("GROUP_NAME", catalog[2]);
            m_xmlWriter.WriteElementString("PARENT_ID", catalog[3]);
            m_xmlWriter.WriteEndElement();
#endregion //<CATALOG_STRUCTURE>
            m_xmlWriter.Flush();



            // null signals that the row was written.
            return null;
        }

        public static string StripControlChars(string s)
        {
            // Removes every character outside 0x20 to 0x7F, which drops control characters and
            // also all non-ASCII letters, so "Äroot\t" becomes "root".
            return System.Text.RegularExpressions.Regex.Replace(s, @"[^\x20-\x7F]", "");
        }

        #region getStringDiff
        private static string getStringDiff(string strA, string strB)
        {

            // Returns the tail where the two strings part, walking up to the longer length.
            // ("abc", "abcde") gives "de_2" and ("abcde", "abc") gives "de_1". ("abxyz", "abcd")
            // gives "xyz", because A is longer at the first difference. ("abc", "abxyz") gives
            // "yz_2", because a shorter A lets the walk continue past its end. Equal-length
            // strings always give "".
            int len = (strA.Length > strB.Length) ? strA.Length : strB.Length;

            string strResult = string.Empty;

            for (int loop = 0; loop < len; ++loop)
            {

                if ((loop >= strA.Length) && (loop < strB.Length))

                    return strB.Substring(loop, strB.Length - loop) + "_2";



                if ((loop >= strB.Length) && (loop < strA.Length))

                    return strA.Substring(loop, strA.Length - loop) + "_1";



                if (strA[loop] != strB[loop])
                {

                    if (strA.Length > strB.Length)
                        return strA.Substring(loop, strA.Length - loop);

                }

            }
            return string.Empty;

        }
        #endregion

        //replaces comma with point for CDATA output, writes null values as 0
        public static string convertValue(string value, bool fixExponent = false)
        {
            // Makes the dot the decimal separator. When both a dot and a comma occur, whichever
            // comes first is removed, and then every comma becomes a dot. "1.234,56" and
            // "1,234.56" both give "1234.56", and "12,5" gives "12.5", but "1.234.567,89" gives
            // "1234.567.89", since only one separator is removed. An empty string stays empty.
            string returnValue = value;

            // With fixExponent, text containing a capital "E" is parsed by double.Parse in the
            // current culture and rewritten with up to eight decimals and no exponent; a culture
            // decimal comma in that result is turned into a dot below. A lowercase "e" is left
            // alone, and text with "E" that is not a number makes double.Parse throw.
            if(returnValue != null && returnValue.Contains("E") & fixExponent)
            {
                returnValue = double.Parse(returnValue).ToString("0.########");
            }

            if (returnValue == null)
                returnValue = "0";

            int dotIndex = returnValue.IndexOf('.');
            int commaIndex = returnValue.IndexOf(',');

            if (dotIndex >= 0 && commaIndex >= 0) //if the value has both a dot AND a comma
            {
                if (commaIndex < dotIndex) //text before dot
                {
                    returnValue = returnValue.Remove(commaIndex, 1);
                }
                else
                {
                    returnValue = returnValue.Remove(dotIndex, 1);
                }
            }
            returnValue = returnValue.Replace(',', '.');
            return returnValue;
        }

        public void getFeatureOrder()
        {
            // Gives each position the occurrence number of its name among the positions up to it.
            // For ["X", "", "X", ""] the result is [1, 1, 2, 2], with empty names ranked among
            // themselves. m_articleFeatures must not be null, and the result array is rebuilt on
            // every call.
            int length = m_articleFeatures.Length;
            m_articleFeatureOrder = new int[length];

            foreach (string featureName in m_articleFeatures)
            {
                int ptr = 0;
                int iLoop = 0;

                foreach (string featureName2 in m_articleFeatures)
                {
                    if (featureName == featureName2)
                    {
                        ptr++;
                        m_articleFeatureOrder[iLoop] = ptr;
                    }
                    iLoop++;
                }
            }
        }

        public static void WriteTraceLog(string filePath, string logMessage)
        {
            // Derives the log path by replacing the extension text of filePath with ".log", so
            // "c:\out\cat.xml" gives "c:\out\cat.log". It stores that path for all later
            // single-argument calls and then writes the message.
            if (writeLog == true)
            {
                string xmlFilePath = "";
                string s = Path.GetExtension(filePath);
                xmlFilePath = filePath.Replace(s, ".log");
                logPath = xmlFilePath;
                WriteTraceLog(logMessage);
            }
        }

        public static void WriteTraceLog(string logMessage)
        {
            // Does nothing until a log path exists. Each call opens the file for appending,
            // creating it if absent, writes one line prefixed by the current time in long time
            // format, and closes it again.
            if (writeLog == true && logPath != null)
            {
                TextWriter tw = File.AppendText(logPath);
                tw.WriteLine(DateTime.Now.ToLongTimeString() + " : " + logMessage);
                tw.Close();
            }
        }

        #endregion Ende der Methoden
    }
}
