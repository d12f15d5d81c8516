/*
 * Maps enum codes for errors, progress messages and dialog labels to German or English text,
 * chosen from the operating system's installed UI language. Each of the three public lookups first
 * calls setLanguage, which writes the one shared static field m_language. It then switches on the
 * requested code and, inside each case, on m_language, taking the German text for Deutsch and the
 * English text for every other value. Many texts are composite format strings that callers fill
 * with string.Format, and a few end in a separator so callers can append detail. A code without a
 * case yields an empty string instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Language
{
	/// <summary>
	/// Static text table for the interface. Every lookup re-reads the machine's installed UI
	/// language, so there is no per-instance state, and a language cannot be forced from code.
	/// </summary>
	public class Language
	{

		// Attribute

		private enum eLanguage
		{
			/// <summary>
			/// setLanguage never assigns Default, so this value holds only until the first call
			/// that sees an installed culture of "de" or "en".
			/// </summary>
			Default,
			/// <summary>
			/// Chosen whenever the installed UI culture's two-letter ISO name is "de". That covers
			/// every German regional culture, since de-DE, de-AT and de-CH all report "de". It is
			/// the only value that the inner switches test explicitly.
			/// </summary>
			Deutsch,
			/// <summary>
			/// Set for any culture whose two-letter name is "en", such as en-US or en-GB. No inner
			/// switch has an English case, so this value and Default reach the same default branch
			/// and yield identical texts.
			/// </summary>
			English
		};

		/// <summary>
		/// Starts as Default, the enum's zero value. Every inner switch sends Default to the
		/// English branch, so English is the fallback.
		/// </summary>
		private static eLanguage m_language;

		// Methoden

		public enum eErrorCode
		{
			/// <summary>
			/// The three lookup methods match these members by name, so the order of this list does
			/// not decide which text is returned. Inserting a member does shift the integer value
			/// of every member after it, which matters to any code that converts these values to or
			/// from int.
			/// </summary>
			CatDef0001,
			CatDef0002,
			Error,
			PrefPortNotNum,
			CatTemplate0001,
			CatTemplate0002,
			ExcelNotInstalled,
			ExcelError,
			ExcelCatDefNotFound,
			ExcelFormat,
			ExcelRequire,
			ExcelEClass,
			ExcelUnit,
			ExcelUnique,
			ExcelDate,
			BmeCatValue,
			BmeCatGroupId,
			BmeCatGroupName,
			BmeCatFormat,
			BmeCatEClass,
			BmeCatRequire,
			PriceRequired,
			EClassRequired,
			BmeCatUnit,
			BmeCatUnique,
			LoginError,
			UploadError,
			UploadFileRead,
			Download,
			FileHash,
			ServerReplyIncomplete,
			HttpError,
			ColumWidth,
			InvalidUsernamePassword,
			UnknownActionMode,
			InvalidTransaction,
			Database,
			FileSystem,
			HashDosnTFit,
			IncompleteQuery,
			Decrypt,
			FilePartsOrder,
			InArticleWithSupplAidLastTag,
			BmeCatXmlStructure,
			AtributeNameDoesNotFitWithDef,
			VerifyRequireDetailed,
			VerifyCatalogStackTrace,
			CatalogDefNotFound,
			CatalogDefNotFoundInExcelFile,
			ExcelCatStructFirstLineEmpty,
			ExcelCatStructTypeWrong,
			ExcelNoOrgNameInSecondRow,
			DlgJobNoConfigIni,
			ExcelFileIsEmpty,
			CatalogStructureConf,
			CatalogDefinition,
			CatalogData,
			CatalogDataWarning,
			Format,
			FormatWarning,
			CatTemplate,
			LocalLog,
			ExcelNoData,
			CatalogFieldDataNotFound,
			ArticleChargeCustomIdNotAllowed,
			WebEdiNoSupplier,
			WebEdiWrongSupplier
		};

		/// <summary>
		/// Only "de" and "en" change m_language. For any other installed language the field keeps
		/// its last value: Default (English) on first use. It keeps the last de/en value only if
		/// the installed culture reported one earlier in the same process.
		/// </summary>
		public static void setLanguage()
		{
			// InstalledUICulture is the language the operating system was installed with. It is
			// not the current user's or thread's UI culture, so changing Thread.CurrentUICulture
			// does not affect these texts.
			if (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "de") m_language = eLanguage.Deutsch;
			// The name cannot be "de" and "en" at once, so at most one of the two assignments runs
			// per call. A third language would need its own check here, its own eLanguage member
			// and a case in every inner switch below.
			if (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "en") m_language = eLanguage.English;
		}

		/// <summary>
		/// Returns the error text for the installed language. A code with no case below, such as
		/// CatalogStructureConf, yields an empty string rather than an exception, so callers get no
		/// error when a text is missing.
		/// </summary>
		public static string getErrorByErrorCode(eErrorCode errorCode)
		{
			// This empty string is returned when no case matches. That happens for
			// CatalogStructureConf, and also for an integer cast to eErrorCode that names no
			// member, because the switch has no default branch and throws nothing.
			string textOut = "";
			// Language is refreshed on every call, so adding a cache here would change behaviour
			// if the culture check ever reported something different.
			setLanguage();
			// The cases are grouped loosely rather than in enum order, so find a code by searching
			// for its name. The compiler rejects a repeated case label, so each code maps to at
			// most one pair of texts.
			switch (errorCode)
			{
				case eErrorCode.ExcelFileIsEmpty:
					// Every inner switch in all three methods has this shape: a Deutsch case and a
					// default that holds English. Deutsch is the only language tested, so Default,
					// English and any member added later all fall through to English until a case
					// is written for them.
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Plain text with no placeholder, so callers can show it directly.
							// Passing it through string.Format also works because it contains no
							// braces.
							textOut = "Fehler: Die Excel-Tabelle ist Leer!";
							break;
						default: // English
							textOut = "Error: The Excel-File is empty!";
							break;
					}
					break;

				case eErrorCode.DlgJobNoConfigIni:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The file name config.ini is written into both texts, so renaming it
							// means editing each of them.
							textOut = "Bitte erstellen sie die config.ini und tragen Sie ihre Benutzerdaten ein!";
							break;
						default: // English
							textOut = "There is noch config.ini-file. Please create the file and enter your userdata!";
							break;
					}
					break;

				case eErrorCode.ExcelNoOrgNameInSecondRow:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Composite format string. {0} is meant to be a column number, e.g. 3
							// gives "Der Wert der 3. Spalte". Callers must pass the arguments
							// through string.Format, and any literal brace added to a text must be
							// doubled.
							textOut = "Der Wert der {0}. Spalte in der Zeile 2 ist leer. Haben sie die 2. Zeile verändert?";
							break;
						default: // English
							// English keeps the German ordinal style of a number followed by a
							// period. With 3 as the argument, the result starts "The value of the
							// 3. column in the second row".
							textOut = "The value of the {0}. column in the second row is empty. Do you changed the second row?";
							break;
					}
					break;

				// A fixed sentence in both languages with no placeholder, so a caller that wants
				// to add the object's type must append it rather than format it in.
				case eErrorCode.CatDef0001:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Das Objekt ist keine Katalogdefinition";
							break;
						default: // English
							textOut = "Object is not a CatalogDefinition";
							break;
					}
					break;

				case eErrorCode.BmeCatEClass:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Placeholders must keep the same indexes in both languages, because
							// callers pass one argument list regardless of language.
							textOut = "Das Element '{0}' enthält die ungültige Klassifikationsnummer '{1}'";
							break;
						default: // English
							// English takes the same two arguments as German. With "X" and "123"
							// it yields "The Element 'X' contains an invalid eClass number '123'".
							// ExcelEClass further down uses the same argument order, with a column
							// in place of an element.
							textOut = "The Element '{0}' contains an invalid eClass number '{1}'";
							break;
					}
					break;

				case eErrorCode.BmeCatFormat:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Three placeholders filled in order: {0} names the element, {1} is
							// shown after the colon and {2} is labelled as the element's value. A
							// call that supplies only two arguments makes string.Format throw a
							// FormatException, because index 2 has no value.
							textOut = "Element '{0}': '{1}', Wert des Elementes: '{2}'";
							break;
						default: // English
							textOut = "Element '{0}': '{1}', value of the elementes: '{2}'";
							break;
					}
					break;

				case eErrorCode.BmeCatRequire:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// In both languages {0} is the element that is filled and {1} is the
							// element that must then be filled as well. ExcelRequire states the
							// same rule for columns, with the same argument order.
							textOut = "Wenn Element '{0}' befüllt ist, muß auch Element '{1}' befüllt sein";
							break;
						default: // English
							textOut = "If the element '{0}' is existen , the element '{1}' have to exist, too";
							break;
					}
					break;

				case eErrorCode.PriceRequired:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// One placeholder, the price type, quoted in both texts. For example,
							// "net" gives a German text ending in "vom Typ 'net'.".
							textOut = "Der Artikel hat keinen Preiseintrag vom Typ '{0}'.";
							break;
						default: // English
							textOut = "There is no price entry for this article with type '{0}'.";
							break;
					}
					break;

				case eErrorCode.CatalogFieldDataNotFound:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The field name in {0} is not wrapped in quotes here, unlike most
							// texts in this table, so a name containing spaces runs straight into
							// the surrounding words.
							textOut = "Pflichtfeld {0} wurde nicht gefunden.";
							break;
						default: // English
							textOut = "Mandatory field {0} not found.";
							break;
					}
					break;

				case eErrorCode.ArticleChargeCustomIdNotAllowed:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is shown unquoted in both languages. Zuschlag in German and
							// product charge in English name the same thing.
							textOut = "Der Zuschlag {0} ist nicht definiert.";
							break;
						default: // English
							textOut = "The product charge {0} is not defined.";
							break;
					}
					break;

				case eErrorCode.WebEdiNoSupplier:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder, since the supplier id is missing and there is
							// nothing to show. WebEdiWrongSupplier below has the same shape and
							// does not include the wrong id either.
							textOut = "Keine WebEDI Lieferanten ID angegeben.";
							break;
						default: // English
							textOut = "No WebEDI supplier id found.";
							break;
					}
					break;

				case eErrorCode.WebEdiWrongSupplier:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Falsche WebEDI Lieferanten ID angegeben.";
							break;
						default: // English
							textOut = "Wrong WebEDI supplier id found.";
							break;
					}
					break;

				case eErrorCode.EClassRequired:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the eClass version the article must be classified under,
							// shown in quotes in both languages.
							textOut = "Der Artikel hat keine eClass Klassifikation aus der Version '{0}'.";
							break;
						default: // English
							textOut = "The article has no eClass Key from version '{0}'.";
							break;
					}
					break;

				case eErrorCode.BmeCatUnique:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Three arguments in this order: the element name, the duplicate
							// value, and the row where that value was already used. With "ID",
							// "A1" and 7, the English text ends "the value 'A1' is already used in
							// row 7.". ExcelUnique uses the same order for columns.
							textOut = "Das Element '{0}' darf nur einzigartige Werte enthalten, der Wert '{1}' wurde jedoch schon in Zeile {2} verwendet.";
							break;
						default: // English
							textOut = "The element '{0}' should only have unique values. the value '{1}' is already used in row {2}.";
							break;
					}
					break;

				case eErrorCode.BmeCatUnit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {2} holds the list of allowed units and is wrapped in quotes here,
							// while ExcelUnit leaves its {2} unquoted. The caller decides how the
							// list itself is joined into one string.
							textOut = "Das Element '{0}' enthält die ungültige Einheit '{1}' - nur folgende Einheiten sind erlaubt: '{2}'";
							break;
						default: // English
							textOut = "The element '{0}' has an invalid unit '{1}' - Only the following units are permitted: '{2}'";
							break;
					}
					break;

				case eErrorCode.BmeCatValue:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} may name either an element or an attribute, since this one text
							// covers both.
							textOut = "Konnte den Wert des XML-Elements oder Attributs '{0}' nicht ermitteln";
							break;
						default: // English
							textOut = "Could not get the value of the XML-element or attribute '{0}'.";
							break;
					}
					break;

				case eErrorCode.BmeCatGroupName:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the id of the structure entry whose name is empty.
							// BmeCatGroupId below covers the case where the id itself is empty, so
							// that text takes no argument.
							textOut = "Name des Struktureintrags mit der ID '{0}' ist leer.";
							break;
						default: // English
							textOut = "The name of the structure entry with id '{0}' is empty.";
							break;
					}
					break;

				case eErrorCode.BmeCatGroupId:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Id des Struktureintrags ist leer.";
							break;
						default: // English
							textOut = "The id of the structure entry is empty.";
							break;
					}
					break;

				case eErrorCode.CatDef0002:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the item that needs another definition and {1} is the
							// definition that was not found. German and English keep that order.
							textOut = "Benötigte Katalogdefinition nicht gefunden: '{0}' benötigt Definition '{1}'";
							break;
						default: // English
							textOut = "Error, catalog definition not found: '{0}' needs definition '{1}'";
							break;
					}
					break;

				case eErrorCode.CatTemplate:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// A bare caption with no placeholder, unlike CatTemplate0001 and
							// CatTemplate0002, which are full error sentences about the same
							// template.
							textOut = "Katalogtemplate";
							break;
						default: // English
							textOut = "Catalog template";
							break;
					}
					break;

				case eErrorCode.CatTemplate0001:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// ORG_NAME appears literally in both languages and is not translated.
							textOut = "Katalog-Template XML ist fehlerhaft: ORG_NAME fehlt";
							break;
						default: // English
							textOut = "Catalog template is incorrect: ORG_NAME doesn't exists";
							break;
					}
					break;

				case eErrorCode.CatTemplate0002:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder. Callers append the unknown flag after the colon.
							textOut = "Katalogtemplate XML ist fehlerhaft: Unbekanntes FLAG:";
							break;
						default: // English
							// Like the German text, it ends in a colon with no trailing space, so
							// whatever the caller appends follows the colon directly.
							textOut = "catalog template is incorrect: Unknown FLAG:";
							break;
					}
					break;

				case eErrorCode.ColumWidth:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is shown unquoted in both languages and is the only argument.
							textOut = "Bitte machen sie die Spalte {0} in der Excel-Datei breiter!";
							break;
						default: // English
							textOut = "Please enlarge the column {0} in your Excel-File!";
							break;
					}
					break;

				case eErrorCode.Download:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Same wording as eMessageCode.DownloadFile in
							// getMessageByMessageCode. The two are separate literals, so editing
							// one leaves the other unchanged.
							textOut = "Hole {0} vom Server...";
							break;
						default: // English
							textOut = "Download {0} from server...";
							break;
					}
					break;

				case eErrorCode.Error:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler";
							break;
						default: // English
							textOut = "Error";
							break;
					}
					break;

				case eErrorCode.ExcelCatDefNotFound:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder. The sheet names are not part of the text, so it
							// reads the same however many sheets were searched.
							textOut = "Konnte Spalten lt. Katalogdefintion in keinem der Excel-Tabellen finden (wurde die erste Zeile verändert?)";
							break;
						default: // English
							textOut = "Could not find columheaders in accordiance with catalog definition in any Excel sheet (Has the first row been changed?)";
							break;
					}
					break;

				case eErrorCode.ExcelEClass:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the column and {1} is the rejected value, both quoted in both
							// texts. This is the same argument order as BmeCatEClass.
							textOut = "Die Spalte '{0}' enthält die ungültige Klassifikationsnummer '{1}'";
							break;
						default: // English
							textOut = "In the column '{0}' is an invalid eClass number '{1}'";
							break;
					}
					break;

				case eErrorCode.ExcelError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Ends in ": " so callers can append the underlying Excel error
							// message directly.
							textOut = "Microsoft Excel Fehler: ";
							break;
						default: // English
							textOut = "Error in Microsoft Excel: ";
							break;
					}
					break;

				case eErrorCode.ExcelFormat:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Three arguments: the column, the cell value and an error text. {2}
							// is not quoted, so a full sentence can be placed there.
							textOut = "Spalte '{0}': Wert: '{1}' Fehler: {2}";
							break;
						default: // English
							textOut = "Column '{0}', value: '{1}' Error: {2}";
							break;
					}
					break;

				case eErrorCode.ExcelNotInstalled:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// One text covers both a missing installation and a failure while
							// driving Excel, so the message does not tell the two apart.
							textOut = "Microsoft Excel ist nicht installiert (oder Fehler beim Ansteuern)";
							break;
						default: // English
							textOut = "Microsoft Excel is not installed (or while accessing Excel)";
							break;
					}
					break;

				case eErrorCode.ExcelRequire:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the column that has a value and {1} is the column that must
							// then have one too. For example, "Price" and "Currency" give "If
							// column 'Price' has a value, the column 'Currency' must have a value,
							// too".
							textOut = "Wenn Spalte '{0}' befüllt ist, muß auch Spalte '{1}' befüllt sein";
							break;
						default: // English
							textOut = "If column '{0}' has a value, the column '{1}' must have a value, too";
							break;
					}
					break;

				case eErrorCode.ExcelUnique:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Die Spalte '{0}' darf nur einzigartige Werte enthalten, der Wert '{1}' wurde jedoch schon in Zeile {2} verwendet.";
							break;
						default: // English
							textOut = "The column '{0}' should have only unique values. The value '{1}' is already in use in row {2}.";
							break;
					}
					break;

				case eErrorCode.ExcelUnit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Takes the same three arguments as BmeCatUnit, with a column instead
							// of an element, but {2} is not wrapped in quotes here.
							textOut = "Die Spalte '{0}' enthält die ungültige Einheit '{1}' - nur folgende Einheiten sind erlaubt: {2}";
							break;
						default: // English
							textOut = "The column '{0}' contains an invalid unit '{1}' - only the following units are permitted: {2}";
							break;
					}
					break;

				case eErrorCode.ExcelDate:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the column and {1} is the cell content that could not be read
							// as an Excel date.
							textOut = "Die Spalte '{0}' enthält kein gültiges Excel Datum '{1}'";
							break;
						default: // English
							textOut = "The column '{0}' contains an invalid excel date '{1}'";
							break;
					}
					break;

				case eErrorCode.FileHash:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// German shows {0} without quotes and English wraps it in single
							// quotes. Both take one argument, the file name.
							textOut = "Konnte den MD5-Hash der Datei {0} nicht erzeugen.";
							break;
						default: // English
							textOut = "Could not create MD5-Hash of the File '{0}'.";
							break;
					}
					break;

				case eErrorCode.HttpError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The \n\n escape puts two line feeds before {0}, so the server's
							// error starts after a blank line. For example, "Timeout" yields the
							// sentence, then an empty line, then Timeout.
							textOut = "Der Webserver hat den folgenden Fehler zurückgeliefert:\n\n{0}";
							break;
						default: // English
							textOut = "The webserver has sended the following error:\n\n{0}";
							break;
					}
					break;

				case eErrorCode.LoginError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} receives the login failure detail. InvalidUsernamePassword
							// further down is a separate fixed text with no argument.
							textOut = "Fehler beim Login: {0}";
							break;
						default: // English
							textOut = "Error while logging in: {0}";
							break;
					}
					break;

				case eErrorCode.PrefPortNotNum:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder, so the rejected port value is not echoed back in the
							// message.
							textOut = "Port muß numerisch sein.";
							break;
						default: // English
							textOut = "Port must be numeric.";
							break;
					}
					break;

				case eErrorCode.ServerReplyIncomplete:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Unvollständige Antwort des Servers.";
							break;
						default: // English
							textOut = "Incomplete answer from server.";
							break;
					}
					break;

				case eErrorCode.UploadError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} takes the upload failure detail, shown unquoted after the colon.
							textOut = "Fehler beim Hochladen: {0}";
							break;
						default: // English
							textOut = "Error while uploading: {0}";
							break;
					}
					break;

				case eErrorCode.UploadFileRead:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// German leaves {0} unquoted and English quotes it. The one argument
							// is the file that could not be read in full.
							textOut = "Konnte die Datei {0} nicht vollständig einlesen.";
							break;
						default: // English
							textOut = "Couldn't read the File '{0}' complely.";
							break;
					}
					break;

				// None of the texts from here through FilePartsOrder contains a placeholder, so
				// they can be shown without string.Format.
				case eErrorCode.InvalidUsernamePassword:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Ungültige Benutzer/Passwort-Kombination";
							break;
						default: // English
							textOut = "Invalid username/password combination.";
							break;
					}
					break;

				case eErrorCode.UnknownActionMode:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Unbekannter Aktions-Modus.";
							break;
						default: // English
							textOut = "Unknown Action mode.";
							break;
					}
					break;

				case eErrorCode.InvalidTransaction:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Ungültige Transaktion.";
							break;
						default: // English
							textOut = "Invalid transaction.";
							break;
					}
					break;

				case eErrorCode.Database:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The German text ends in a colon and the English text in a period,
							// neither with a trailing space, so detail appended by a caller joins
							// the two texts differently.
							textOut = "Datenbank-Fehler:";
							break;
						default: // English
							textOut = "Database error.";
							break;
					}
					break;

				case eErrorCode.FileSystem:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Ends with a trailing separator, like ExcelError and Decrypt, so the
							// caller's detail text is concatenated after it.
							textOut = "Dateisystem-Fehler: ";
							break;
						default: // English
							textOut = "Filesystem error: ";
							break;
					}
					break;

				case eErrorCode.HashDosnTFit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Hash stimmt nicht überein.";
							break;
						default: // English
							textOut = "Hash does not fit.";
							break;
					}
					break;

				case eErrorCode.IncompleteQuery:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Unvollständige Anfrage.";
							break;
						default: // English
							textOut = "Incomplete query.";
							break;
					}
					break;

				case eErrorCode.Decrypt:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Verschlüsselungs-Fehler: ";
							break;
						default: // English
							textOut = "Decryption error: ";
							break;
					}
					break;

				case eErrorCode.FilePartsOrder:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// A fixed text; neither the expected nor the actual part order is
							// included.
							textOut = "Fehler: Dateiteile sind nicht in der richtigen Reihenfolge!";
							break;
						default: // English
							textOut = "Error: File parts are not in a correct order.";
							break;
					}
					break;

				case eErrorCode.InArticleWithSupplAidLastTag:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} carries the reading error, shown unquoted after the colon.
							// BmeCatXmlStructure below has the same form for syntax errors.
							textOut = "Fehler beim einlesen des XMLs: {0}";
							break;
						default: // English
							textOut = "Error while reading xml: {0}";
							break;
					}
					break;

				case eErrorCode.BmeCatXmlStructure:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "XML Syntax Fehler: {0}";
							break;
						default: // English
							textOut = "XML syntax error: {0}";
							break;
					}
					break;

				case eErrorCode.AtributeNameDoesNotFitWithDef:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the attribute name from the catalog definition and {1} is the
							// attribute found in the BMECat data, in that order for both
							// languages.
							textOut = "Attributname der Katalogdefinition '{0}' stimmt nicht mit dem BMECat-Attribute '{1}' überein.";
							break;
						default: // English
							textOut = "Attribute name of catalog definition '{0}' does not match with the BMECat attribute '{1}'.";
							break;
					}
					break;

				case eErrorCode.VerifyRequireDetailed:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Die von der Spalte '{0}' benötigte Spalte '{1}' wurde nicht gefunden.";
							break;
						default: // English
							// The English text puts {1} before {0}, but the argument order is the
							// same as in German: {0} is the requiring column and {1} is the column
							// that was not found.
							textOut = "The column '{1}' which is required from column '{0}' could not be found.";
							break;
					}
					break;

				case eErrorCode.VerifyCatalogStackTrace:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the error and {1} is the place where it occurred, both
							// quoted.
							textOut = "Fehler in der Katalogverifizierung: '{0}' an der Stelle: '{1}'";
							break;
						default: // English
							textOut = "Errror in catalog verification: '{0}' in the following area '{1}'.";
							break;
					}
					break;

				case eErrorCode.CatalogDefNotFound:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is a column name that has no matching entry in the catalog
							// definition. CatalogDefNotFoundInExcelFile below covers the opposite
							// direction, a definition element that is missing from the file.
							textOut = "Spalte '{0}' wurde in der Katalogdefinition nicht gefunden!";
							break;
						default: // English
							textOut = "Column '{0}' not found in catalog definition.";
							break;
					}
					break;

				case eErrorCode.CatalogDefNotFoundInExcelFile:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Folgendes Element aus der Katalogdefinition ist in der Exceldatei nicht enthalten: '{0}'.";
							break;
						default: // English
							textOut = "The following element of the catalog definition was not found in the Excel file: {0}'.";
							break;
					}
					break;

				case eErrorCode.ExcelCatStructFirstLineEmpty:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder. The text names the first line of the structure sheet
							// as the likely cause.
							textOut = "Fehler beim Einlesen der Katalogstruktur: Wahrscheinlich ist die erste Zeile des Katalogstruktur-Sheets leer. Bitte ändern sie das!";
							break;
						default: // English
							textOut = "Error with catalog structure: Probably the first line of your catalog structure sheet is empty. Please change that!";
							break;
					}
					break;

				case eErrorCode.ExcelCatStructTypeWrong:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// German uses {0} and {1} and English uses only {0}. Callers must
							// therefore always supply two arguments, or the German format call
							// throws a FormatException. An unused extra argument is ignored by
							// string.Format.
							textOut = "Fehler beim Einlesen der Katalogstruktur: Unbekannter Typ gefunden '{0}' -> {1}.";
							break;
						default: // English
							// With the arguments "X" and "Y", German yields "... Unbekannter Typ
							// gefunden 'X' -> Y." and English yields "... unknown type found
							// 'X'.", with Y ignored.
							textOut = "Error with catalog structure: unknown type found '{0}'.";
							break;
					}
					break;

				// CatalogDefinition, CatalogData, CatalogDataWarning, Format and FormatWarning are
				// short captions with no placeholders. CatalogData and Format each have a matching
				// warning text, but CatalogDefinition does not.
				case eErrorCode.CatalogDefinition:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler in Katalogdefinition";
							break;
						default: // English
							textOut = "Error in catalog definition";
							break;
					}
					break;

				case eErrorCode.CatalogData:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler in Katalogdaten";
							break;
						default: // English
							textOut = "Error in catalog data";
							break;
					}
					break;

				case eErrorCode.CatalogDataWarning:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Warnung bei Katalogdaten";
							break;
						default: // English
							textOut = "Warning of catalog data";
							break;
					}
					break;

				case eErrorCode.Format:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Formatfehler";
							break;
						default: // English
							textOut = "Format Error";
							break;
					}
					break;

				case eErrorCode.FormatWarning:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Formatwarnung";
							break;
						default: // English
							textOut = "Format warning";
							break;
					}
					break;

				case eErrorCode.LocalLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// A short caption only; the cause of the log file error is not part of
							// the text.
							textOut = "Logdatei Fehler";
							break;
						default: // English
							textOut = "Logfile Error";
							break;
					}
					break;

				case eErrorCode.ExcelNoData:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder. The parenthesis tells the user to check for an empty
							// first column or first row.
							textOut = "Es wurden keine Artikel Daten gefunden (Kontrollieren Sie ob die 1. Spalte oder 1. Zeile leer ist).";
							break;
						default: // English
							textOut = "No article data were found (Please check if the first column or row is empty).";
							break;
					}
					break;
			}
			// The text is returned unformatted. Placeholders such as {0} stay in the string until
			// a caller applies string.Format.
			return textOut;
		}

		/// <summary>
		/// Every member of this enum has a case in getMessageByMessageCode, so each one returns a
		/// text. TransfAbort is the one whose German text is empty.
		/// </summary>
		public enum eMessageCode
		{
			UnfinishedJobFound,
			DlgExitLong,
			DlgExitShort,
			VerifyAbort,
			TransfAbort,
			DlgAbort,
			VerifyParseCatalogTemplate,
			VerifyParseEclass,
			VerifyGetExcelData,
			VerifyGetBmecatData,
			VerifyTooManyErrors,
			VerifyXErrorsFound,
			VerifyArticleCount,
			VerifyOk,
			VerifyError,
			Login,
			LoginContactServer,
			LoginGetOpenTrans,
			UploadCompress,
			UploadCalcCheckSum,
			UploadStartUpload,
			UploadUpload,
			UploadUploadLast,
			UploadDone,
			UploadAbort,
			DownloadFile,
			OpenTransaction,
			WorkingPath,
			NoHelp,
			ExportingChangeLog,
			LoadingLog,
			LoadingJobs,
			UploadingFiles,
			GatheringUploadFileInfos,
			CompressingFilesAndCreatingPackets,
			CreatingDBFromChangeLog,
			DownloadLogsDone,
			LoadingErrorLog,
			LoadChangeLog,
			WriteCatalogStructure,
			VerifyErrorCount,
			WriteCatalogGroupMap,
			JobDlgLookingForNewJob,
			Waiting,
			CheckCatalogDefinitions,
			XlsCheckCatalogByDefinitions,
			VerifyProcessingArticle,
			OpenJobExists,
			ImportOnlyCorrectArticles,
			ImportArticlesWithWarnings,
			LoadingImages,
			CantDeleteLogfiles,
			NoJobsFound,
			PleaseWaitChangeLog,
			CompressingFiles
		};

		/// <summary>
		/// Same scheme as getErrorByErrorCode: progress and prompt texts, with an empty string for
		/// a code that has no case.
		/// </summary>
		public static string getMessageByMessageCode(eMessageCode messageCode)
		{
			// Returned unchanged only for a value outside the enum, since every named member has a
			// case below.
			string textOut = "";
			setLanguage();
			switch (messageCode)
			{
				case eMessageCode.PleaseWaitChangeLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Close to the dialog text PleaseWait, but this one names the
							// changelog in English and capitalises Sie in German. The two are
							// separate literals.
							textOut = "Bitte haben Sie Geduld. Das Protokoll wird geladen...";
							break;
						default: // English
							textOut = "Please be patient. The changelog is loading...";
							break;
					}
					break;

				case eMessageCode.NoJobsFound:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The text says that no data are available and does not mention jobs.
							textOut = "Keine Daten vorhanden";
							break;
						default: // English
							textOut = "No data available";
							break;
					}
					break;

				case eMessageCode.CantDeleteLogfiles:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Ends in ": " in both languages, so a caller can append the reason
							// after one space.
							textOut = "Logdateien konnten nicht gelöscht werden: ";
							break;
						default: // English
							textOut = "Couldn't delete logfiles: ";
							break;
					}
					break;

				case eMessageCode.LoadingImages:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Bilder werden geladen...";
							break;
						default: // English
							textOut = "Loading images ...";
							break;
					}
					break;

				case eMessageCode.ImportOnlyCorrectArticles:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the count of correct articles and {1} is the count of
							// incorrect ones, e.g. 95 and 5. "<<Weiter>>" and "<<Forward>>" name
							// the wizard's next button and should match its label.
							textOut = "Die Daten von {0} Artikeln sind korrekt und die Daten von {1} sind inkorrekt. Wenn Sie die korrekten Artikel importieren wollen, klicken sie auf <<Weiter>>!";
							break;
						default: // English
							textOut = "The data of {0} articles are correct and the data of {1} are incorrect. When you like to import the correct articles, press <<Forward>>!";
							break;
					}
					break;

				case eMessageCode.ImportArticlesWithWarnings:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the number of warnings; for 3 the English text starts "3
							// warnings were raised". The <<Weiter>> and <<Forward>> labels match
							// those in ImportOnlyCorrectArticles.
							textOut = "{0} Warnungen wurden ausgelöst, wenn Sie die Warnungen ignorieren und alle Artikel importieren wollen, klicken Sie auf <<Weiter>>!";
							break;
						default: // English
							textOut = "{0} warnings were raised, if you want to ignore the warnings and import all the articles, press <<Forward>> to proceed!";
							break;
					}
					break;

				case eMessageCode.OpenJobExists:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder, so the catalog that is still in process is not
							// named.
							textOut = "Es ist noch ein Katalog in Bearbeitung. Warte Sie bitte bis die Bearbeitung beendet wurde oder brechen sie die Bearbeitung ab.";
							break;
						default: // English
							textOut = "There is still a catalog in process. Please wait for the process to end or cancel the process by yourself";
							break;
					}
					break;

				case eMessageCode.VerifyProcessingArticle:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the current article number and {1} is the total, e.g.
							// "Überprüfe 10 Artikel von 250 Artikeln...".
							textOut = "Überprüfe {0} Artikel von {1} Artikeln...";
							break;
						default: // English
							textOut = "Checking {0} article from {1} articles...";
							break;
					}
					break;

				case eMessageCode.XlsCheckCatalogByDefinitions:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The English texts of this case, CheckCatalogDefinitions, Waiting and
							// JobDlgLookingForNewJob end in a trailing space that the German texts
							// do not have.
							textOut = "Überprüfe die Spalten der Exceldatei anhand der Katalogdefinitionen...";
							break;
						default: // English
							textOut = "Checking columns of Excel file by catalog definitions... ";
							break;
					}
					break;

				case eMessageCode.CheckCatalogDefinitions:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Überprüfe Katalogdefinitionen...";
							break;
						default: // English
							textOut = "Checking catalog definitions... ";
							break;
					}
					break;

				case eMessageCode.Waiting:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Waiting and JobDlgLookingForNewJob put a space before the ellipsis
							// in both languages, unlike most progress texts in this method.
							textOut = "Warten ...";
							break;
						default: // English
							textOut = "Waiting ... ";
							break;
					}
					break;

				case eMessageCode.JobDlgLookingForNewJob:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Suche nach Jobs ...";
							break;
						default: // English
							textOut = "Looking for jobs ... ";
							break;
					}
					break;

				case eMessageCode.DlgAbort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// DlgAbort asks about aborting, while DlgExitLong and DlgExitShort ask
							// about exiting. Each text is a question with no argument.
							textOut = "Möchten sie abbrechen?";
							break;
						default: // English
							textOut = "Do you really want to abort?";
							break;
					}
					break;

				case eMessageCode.DlgExitLong:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Möchten Sie den Assistenten wirklich beenden?";
							break;
						default: // English
							textOut = "Do you really want to exit?";
							break;
					}
					break;

				case eMessageCode.UnfinishedJobFound:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The German text contains \n, which splits it into two lines, while
							// the English text is a single line.
							textOut = "Es existiert bereits ein noch nicht abgeschlossenes Update für diesen Partner.\nBrechen Sie dieses Update ab oder warten Sie bis das Update übernommen wurde.";
							break;
						default: // English
							textOut = "There exists already an nonfinished update for this partner. Abort the existing update or wait until it's finished.";
							break;
					}
					break;

				case eMessageCode.DlgExitShort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Beenden?";
							break;
						default: // English
							textOut = "Exit?";
							break;
					}
					break;

				case eMessageCode.DownloadFile:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Same wording as eErrorCode.Download. {0} is what is being fetched
							// from the server.
							textOut = "Hole {0} vom Server...";
							break;
						default: // English
							textOut = "Download {0} from server...";
							break;
					}
					break;

				case eMessageCode.Login:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Refers to the button by the quoted texts 'Weiter' and 'next'.
							// eDialogObjectCode.Next returns "Weiter" and "Next", although the
							// English word here is lower case.
							textOut = "Geben Sie Ihren Benutzernamen und Passwort ein, und klicken Sie auf 'Weiter' um sich einzuloggen.";
							break;
						default: // English
							textOut = "To login, please enter your login name and password and click on 'next'.";
							break;
					}
					break;

				// LoginContactServer and LoginGetOpenTrans are progress texts with no arguments;
				// the second reports fetching the list of open transactions.
				case eMessageCode.LoginContactServer:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Kontaktiere Katalog-Server...";
							break;
						default: // English
							textOut = "Contacting catalog server...";
							break;
					}
					break;

				case eMessageCode.LoginGetOpenTrans:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Hole Liste der noch offenen Transaktionen...";
							break;
						default: // English
							textOut = "Getting list of open transactions...";
							break;
					}
					break;

				case eMessageCode.OpenTransaction:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {2:F1} formats the progress with one decimal in the current culture.
							// For example, 42.35 shows as "42,4" under German formatting and
							// "42.4" under English.
							textOut = "{0} (Angelegt:{1}, Übertragung zu {2:F1}% fertig)";
							break;
						default: // English
							// Takes the same three arguments as German: a name, the creation value
							// and the percentage. {1} is inserted without a format specifier, so
							// its appearance depends on the value the caller passes.
							textOut = "{0} (Created:{1}, Transfer finishing {2:F1}%...";
							break;
					}
					break;

				case eMessageCode.TransfAbort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The German text is empty and the English text is a single period.
							// Under German, this code therefore returns the same value as a code
							// with no case, and a caller cannot tell the two apart by the result.
							textOut = "";
							break;
						default: // English
							textOut = ".";
							break;
					}
					break;

				case eMessageCode.UploadAbort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Reports a transfer already aborted by the user as a statement,
							// whereas VerifyAbort asks whether to abort.
							textOut = "Übertragung vom Benutzer abgebrochen.";
							break;
						default: // English
							textOut = "Transfer aborted by user";
							break;
					}
					break;

				// UploadCompress, UploadCalcCheckSum, UploadStartUpload, UploadUpload,
				// UploadUploadLast and UploadDone are progress texts. Only UploadUpload and
				// UploadUploadLast take arguments.
				case eMessageCode.UploadCalcCheckSum:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Berechne Prüfsummen des komprimierten Katalogs...";
							break;
						default: // English
							textOut = "Calculate check sum of compressed catalog";
							break;
					}
					break;

				case eMessageCode.UploadCompress:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Komprimiere Katalog...";
							break;
						default: // English
							textOut = "Compressing catalog...";
							break;
					}
					break;

				case eMessageCode.UploadDone:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Katalog erfolgreich übertragen.";
							break;
						default: // English
							textOut = "Catalog uploades successfully";
							break;
					}
					break;

				case eMessageCode.UploadStartUpload:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Beginnen der Übertragung des Katalogs...";
							break;
						default: // English
							textOut = "Start upload of catalog...";
							break;
					}
					break;

				case eMessageCode.UploadUpload:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the current part and {1} is the part count. The last part
							// uses UploadUploadLast instead.
							textOut = "Übertrage Katalog (Teil {0} von {1})...";
							break;
						default: // English
							textOut = "Upload catalog (part {0} of {1})...";
							break;
					}
					break;

				case eMessageCode.UploadUploadLast:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// Takes the same two arguments as UploadUpload. For a catalog in 4
							// parts, part 4 gives "Upload catalog (part 4 of 4) and wait for
							// finishing...".
							textOut = "Übertrage Katalog (Teil {0} von {1}) und warte auf Fertigstellung...";
							break;
						default: // English
							textOut = "Upload catalog (part {0} of {1}) and wait for finishing...";
							break;
					}
					break;

				case eMessageCode.VerifyAbort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Möchten Sie die Verifizierung wirklich abbrechen?";
							break;
						default: // English
							textOut = "Do you really wish to abort the verfication of the catalog?";
							break;
					}
					break;

				case eMessageCode.VerifyArticleCount:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the number of articles to be checked; for example, 250 gives
							// "250 Artikel werden überprüft...".
							textOut = "{0} Artikel werden überprüft...";
							break;
						default: // English
							textOut = "{0} articel  are in examination...";
							break;
					}
					break;

				case eMessageCode.VerifyError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// VerifyError and VerifyOk are the two closing texts of a
							// verification, one for a catalog with errors and one for a catalog
							// without. Neither takes an argument.
							textOut = "Verifizierung beendet - der Katalog enthält Fehler.";
							break;
						default: // English
							textOut = "Verification finished - the catalog has errors.";
							break;
					}
					break;

				case eMessageCode.VerifyXErrorsFound:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the error count; for example, 12 gives "12 Fehler gefunden.".
							// VerifyErrorCount further down takes the same single count in a
							// longer sentence.
							textOut = "{0} Fehler gefunden.";
							break;
						default: // English
							textOut = "{0} Errors found.";
							break;
					}
					break;

				case eMessageCode.VerifyGetBmecatData:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// VerifyGetBmecatData and VerifyGetExcelData name the two sources that
							// catalog data is read and checked from. Neither takes an argument.
							textOut = "BMEcat lesen und prüfen...";
							break;
						default: // English
							textOut = "Read and check BMEcat...";
							break;
					}
					break;

				case eMessageCode.VerifyGetExcelData:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Daten aus Excel lesen und prüfen...";
							break;
						default: // English
							textOut = "Read and check data from Excel-File...";
							break;
					}
					break;

				case eMessageCode.VerifyOk:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Verifizierung beendet - der Katalog ist fehlerfrei.";
							break;
						default: // English
							textOut = "Verification finished - the catalog is accurate";
							break;
					}
					break;

				case eMessageCode.VerifyParseCatalogTemplate:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// VerifyParseCatalogTemplate and VerifyParseEclass are progress texts
							// without placeholders.
							textOut = "Katalog-Template einlesen...";
							break;
						default: // English
							textOut = "Read catalog template";
							break;
					}
					break;

				case eMessageCode.VerifyParseEclass:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Eclass-Definition einlesen...";
							break;
						default: // English
							textOut = "Read eClass definition...";
							break;
					}
					break;

				case eMessageCode.VerifyTooManyErrors:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder, so the number of errors found is not part of the
							// text.
							textOut = "Zuviele Fehler gefunden, Verifizierung wurde vorzeitig abgebrochen.";
							break;
						default: // English
							textOut = "Too many Errors, verification aborted.";
							break;
					}
					break;

				case eMessageCode.WorkingPath:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// A prompt for a directory that lists logs and catalogs as examples of
							// the data stored there.
							textOut = "Bitte geben sie den Pfad an, wo Programmspezifische Daten abgelegt werden sollen (Protokolle, Kataloge etc.)!";
							break;
						default: // English
							textOut = "Please name a path in which software specific data will be archived (logs, catalogs etc.)";
							break;
					}
					break;

				case eMessageCode.NoHelp:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// A fixed apology with no argument.
							textOut = "Entschuldigen sie, die Hilfe ist derzeit noch nicht vorhanden.";
							break;
						default: // English
							textOut = "Sorry, currently there is no help available.";
							break;
					}
					break;

				case eMessageCode.LoadingLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// LoadingLog and ExportingChangeLog are progress texts without
							// arguments. Both say Protokoll in German and log in English.
							textOut = "Protokoll wird geladen...";
							break;
						default: // English
							textOut = "Loading log...";
							break;
					}
					break;

				case eMessageCode.ExportingChangeLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Protokoll wird exportiert...";
							break;
						default: // English
							textOut = "Exporting log...";
							break;
					}
					break;

				case eMessageCode.LoadingJobs:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Jobs werden geladen...";
							break;
						default: // English
							textOut = "Loading jobs...";
							break;
					}
					break;

				case eMessageCode.UploadingFiles:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// UploadingFiles, CompressingFilesAndCreatingPackets,
							// GatheringUploadFileInfos and CompressingFiles describe the upload of
							// images and documents. None of them takes an argument.
							textOut = "Bilder und Dokumente werden hochgeladen...";
							break;
						default: // English
							textOut = "Uploading images and documents...";
							break;
					}
					break;

				case eMessageCode.CompressingFilesAndCreatingPackets:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Komprimiere Dateien und erstelle Upload Pakete...";
							break;
						default: // English
							textOut = "Compressing files and creating upload packages...";
							break;
					}
					break;

				case eMessageCode.GatheringUploadFileInfos:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Sammle Daten für Upload von Bilder und Dokumenten...";
							break;
						default: // English
							textOut = "Gathering information for picture and file upload...";
							break;
					}
					break;

				case eMessageCode.CompressingFiles:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Bilder und Dokumente werden komprimiert...";
							break;
						default: // English
							textOut = "Compressing images and documents...";
							break;
					}
					break;

				case eMessageCode.CreatingDBFromChangeLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// No placeholder. The text names the article change log as the source
							// the database is built from.
							textOut = "Datenbank wird aus den Artikeländerungen-Protokoll erzeugt";
							break;
						default: // English
							textOut = "Creating DB from change log ...";
							break;
					}
					break;

				case eMessageCode.DownloadLogsDone:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// DownloadLogsDone is the completion text, while LoadingErrorLog and
							// LoadChangeLog below are the progress texts for the two log
							// downloads.
							textOut = "Protokolle erfolgreich heruntergeladen.";
							break;
						default: // English
							textOut = "Download Logs successfull.";
							break;
					}
					break;

				case eMessageCode.LoadingErrorLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Herunterladen des Fehlerprotokolles...";
							break;
						default: // English
							textOut = "Download error log...";
							break;
					}
					break;

				case eMessageCode.LoadChangeLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Herunterladen des Protokolles fuer Artikeländerungen ...";
							break;
						default: // English
							textOut = "Download change log...";
							break;
					}
					break;

				case eMessageCode.WriteCatalogStructure:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// WriteCatalogStructure and WriteCatalogGroupMap are progress texts
							// without arguments.
							textOut = "Schreibe Katalogstruktur...";
							break;
						default: // English
							textOut = "Writing catalog structure...";
							break;
					}
					break;

				case eMessageCode.VerifyErrorCount:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// {0} is the number of errors found during verification; for example,
							// 7 gives a German text starting "7 Fehler während".
							textOut = "{0} Fehler während der Katalogverifizierung aufgetreten.";
							break;
						default: // English
							textOut = "{0} errors occurred while verifiing the catalog";
							break;
					}
					break;

				case eMessageCode.WriteCatalogGroupMap:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Schreibe Eingliederungen der Artikel in das Kataloggruppensystem...";
							break;
						default: // English
							textOut = "Writing map of articles to the catalog group system...";
							break;
					}
					break;
			}
			// As in getErrorByErrorCode, the text is returned with its placeholders still
			// unfilled.
			return textOut;

		}

		/// <summary>
		/// Verification and ResetPassword have no case in getDialogObjectText, so they return an
		/// empty string. Every other member has a case.
		/// </summary>
		public enum eDialogObjectCode
		{
			/// <summary>
			/// Several of these names are job status codes, ValidationQueued through
			/// JobCommitRunning. Their texts are status captions, not button labels.
			/// </summary>
			User, Passwort, SaveCredentials, Help, Preferences, Back, Next, Exit, New,
			Edit, ImageUpload, Buyer, Seller, Mode, Refresh, AffectedArticles, Article,
			ErrorLog, ChangeLog, AcceptCatalog, DismissCatalog, Save, EditJob, Search,
			PriceChange, Go, SupplierAid, DescriptionShort, DeliveryTime, PriceAmount,
			PriceAmountOld, Tax, Abort, Dateibrowser, Up, ImagesToUpload, Upload,
			ChooseCatalogpartner, ChooseCatalogFile, Path, UploadMode, Verification,
			StatusMessage, Transfer, AbortTransfer, Cancel, Date, OpenJobs, CompletedJobs,
			AllJobs, FileBrowser, UserIdentification, UseProxy, UploadTo, Adress,
			DemoSystem, RealSystem, Remove, OpenTransactions, ResumeTransaction,
			NewTransaction, DownloadLogs, Log, PleaseWait, JobView, Row, Description,
			ValidationQueued, ValidationRunning, ValidationError, ValidationErrorNotified,
			BmecatmakerQueued, BmecatmakerRunning, BmecatmakerError,
			BmecatmakerErrorNotified, BmecatParserQueued, BmecatParserRunning,
			BmecatParserError, NotifySellerQueued, WaitingForSellerCommit, NotifyBuyerQueued,
			WaitingForBuyerCommit, BuyerCommited, WaitingForCommit, SellerRejected,
			SellerCanceled, BuyerRejected, NotifyBuyerRejected, CancelEditingCatalog,
			JobFinished, JobCommitError, JobCommitRunning, DisplayedEntries, Logout,
			History, EmailCsvParserRunning, CommitMode, CommitInstant, CommitDelayed,ResetPassword
		};

		/// <summary>
		/// Returns the label or status caption for a dialog element. Codes with no case return an
		/// empty string, so a missing entry shows as a blank label.
		/// </summary>
		public static string getDialogObjectText(eDialogObjectCode dialogObjectCode)
		{
			// Returned for Verification, for ResetPassword and for any value outside the enum.
			string textOut = "";
			setLanguage();
			switch (dialogObjectCode)
			{
				case eDialogObjectCode.SaveCredentials:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// The German text names user and password explicitly, while the
							// English text says credentials. Both label the same option.
							textOut = "Benutzer und Passwort merken";
							break;
						default: // English
							textOut = "Save credentials";
							break;
					}
					break;

				case eDialogObjectCode.History:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// German returns "Details" and English returns "History", so these two
							// texts are not word-for-word translations.
							textOut = "Details";
							break;
						default: // English
							textOut = "History";
							break;
					}
					break;

				case eDialogObjectCode.Logout:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abmelden";
							break;
						default: // English
							textOut = "Logout";
							break;
					}
					break;

				case eDialogObjectCode.DisplayedEntries:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "angezeigte Einträge";
							break;
						default: // English
							textOut = "displayed entries";
							break;
					}
					break;

				// JobCommitRunning and JobCommitError describe the data commit step, and
				// JobFinished below is the closing status.
				case eDialogObjectCode.JobCommitRunning:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Datenübernahme ist in Arbeit";
							break;
						default: // English
							textOut = "Commiting data";
							break;
					}
					break;

				case eDialogObjectCode.JobCommitError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler bei der Datenübernahme";
							break;
						default: // English
							textOut = "Error while commiting data";
							break;
					}
					break;

				case eDialogObjectCode.JobFinished:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abgeschlossen";
							break;
						default: // English
							textOut = "finished";
							break;
					}
					break;

				// The Validation captions follow the pattern "Queue: X", a running text, then
				// "Error: X"; the German texts use "Warteschlange: X" and "Fehler: X".
				case eDialogObjectCode.ValidationQueued:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Warteschlange: Katalogprüfung";
							break;
						default: // English
							textOut = "Queue: Validate catalog";
							break;
					}
					break;



				case eDialogObjectCode.ValidationRunning:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Prüfe Katalog";
							break;
						default: // English
							textOut = "Validating catalog";
							break;
					}
					break;

				case eDialogObjectCode.ValidationError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler: Katalogprüfung";
							break;
						default: // English
							textOut = "Error: Validate Catalog";
							break;
					}
					break;

				case eDialogObjectCode.ValidationErrorNotified:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							// This is the notified state; the German text says the error log has
							// been sent.
							textOut = "Fehlerprotokoll verschickt: Katalogprüfung";
							break;
						default: // English
							textOut = "Error log: Validate catalog";
							break;
					}
					break;


				// The four Bmecatmaker entries follow the same queued / running / error / notified
				// pattern as the Validation entries above.
				case eDialogObjectCode.BmecatmakerQueued:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Warteschlange: BMECat erstellen";
							break;
						default: // English
							textOut = "Queue: Create BMECat";
							break;
					}
					break;

				// Placed between the Bmecatmaker cases although it is not one of them. Case order
				// inside the switch has no effect on which text is returned.
				case eDialogObjectCode.EmailCsvParserRunning:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Erstelle BMECat aus CSV";
							break;
						default: // English
							textOut = "Creating BMECat from CSV";
							break;
					}
					break;

				case eDialogObjectCode.BmecatmakerRunning:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Erstelle BMECat";
							break;
						default: // English
							textOut = "Creating BMECat";
							break;
					}
					break;

				case eDialogObjectCode.BmecatmakerError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler: BMECat erstellen";
							break;
						default: // English
							textOut = "Error: Create BMECat";
							break;
					}
					break;

				case eDialogObjectCode.BmecatmakerErrorNotified:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehlerprotokoll verschickt: BMECat erstellen";
							break;
						default: // English
							textOut = "Errorlog sended: Create BMECat";
							break;
					}
					break;

				// BmecatParser has queued, running and error texts but no notified text, unlike
				// Validation and Bmecatmaker.
				case eDialogObjectCode.BmecatParserQueued:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Warteschlange: Bearbeitung BMECat";
							break;
						default: // English
							textOut = "Queue: Process BMECat";
							break;
					}
					break;

				case eDialogObjectCode.BmecatParserRunning:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Verarbeite BMECat";
							break;
						default: // English
							textOut = "Processing BMECat";
							break;
					}
					break;

				case eDialogObjectCode.BmecatParserError:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler beim Bearbeiten des BMECat";
							break;
						default: // English
							textOut = "Error while working BMECat";
							break;
					}
					break;

				// NotifySellerQueued and BuyerCommited give almost the same texts, "Queue: Notify
				// seller" and "Queue: notify seller", so the two statuses read alike.
				case eDialogObjectCode.NotifySellerQueued:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "In Warteschlange: Lieferant wird benachrichtigt";
							break;
						default: // English
							textOut = "Queue: Notify seller";
							break;
					}
					break;

				// WaitingForSellerCommit and WaitingForBuyerCommit mirror each other for the two
				// partners.
				case eDialogObjectCode.WaitingForSellerCommit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Warten auf Freigabe von Lieferant";
							break;
						default: // English
							textOut = "Waiting for seller approval";
							break;
					}
					break;

				case eDialogObjectCode.NotifyBuyerQueued:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "In Warteschlange: Kunde wird benachrichtigt";
							break;
						default: // English
							textOut = "Queue: Notify Buyer";
							break;
					}
					break;

				case eDialogObjectCode.WaitingForBuyerCommit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Warten auf Kunden Freigabe";
							break;
						default: // English
							textOut = "Waiting for buyer approval";
							break;
					}
					break;

				// Despite its name, this code returns a queue caption about notifying the seller.
				case eDialogObjectCode.BuyerCommited:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "In Warteschlange: Lieferant wird benachrichtig";
							break;
						default: // English
							textOut = "Queue: notify seller";
							break;
					}
					break;

				// Returns an accepted-by-buyer text; the German text adds that the update is being
				// applied.
				case eDialogObjectCode.WaitingForCommit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Vom Kunden akzeptiert, Update wird übernommen";
							break;
						default: // English
							textOut = "Accepted by buyer";
							break;
					}
					break;

				// BuyerRejected and NotifyBuyerRejected share the German text "Abgelehnt vom
				// Kunden", so under German both codes show the same caption.
				case eDialogObjectCode.BuyerRejected:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abgelehnt vom Kunden";
							break;
						default: // English
							textOut = "Recected by buyer";
							break;
					}
					break;

				case eDialogObjectCode.NotifyBuyerRejected:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abgelehnt vom Kunden";
							break;
						default: // English
							textOut = "Rejected by buyer";
							break;
					}
					break;

				// SellerRejected and SellerCanceled separate a rejection by the seller from a
				// cancellation by the seller.
				case eDialogObjectCode.SellerRejected:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abgelehnt vom Lieferanten";
							break;
						default: // English
							textOut = "Recected by seller";
							break;
					}
					break;

				case eDialogObjectCode.SellerCanceled:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abgebrochen vom Lieferanten";
							break;
						default: // English
							textOut = "Canceled by seller";
							break;
					}
					break;

				// Abort and Cancel both return "Abbrechen" in German and differ only in English,
				// Abort versus Cancel.
				case eDialogObjectCode.Abort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abbrechen";
							break;
						default: // English
							textOut = "Abort";
							break;
					}
					break;

				case eDialogObjectCode.AbortTransfer:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Übertragung abbrechen";
							break;
						default: // English
							textOut = "Abort Transfer";
							break;
					}
					break;

				case eDialogObjectCode.AcceptCatalog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Katalog akzeptieren";
							break;
						default: // English
							textOut = "Accept catalog";
							break;
					}
					break;

				case eDialogObjectCode.AffectedArticles:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Betroffene Artikel";
							break;
						default: // English
							textOut = "Affected articles";
							break;
					}
					break;

				case eDialogObjectCode.AllJobs:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Alle Jobs";
							break;
						default: // English
							textOut = "All jobs";
							break;
					}
					break;

				case eDialogObjectCode.Article:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Artikel";
							break;
						default: // English
							textOut = "Article";
							break;
					}
					break;

				case eDialogObjectCode.Back:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Zurück";
							break;
						default: // English
							textOut = "Back";
							break;
					}
					break;

				// Buyer and Seller are translated as Kunde and Lieferant, the same German words
				// used in the status captions above.
				case eDialogObjectCode.Buyer:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Kunde";
							break;
						default: // English
							textOut = "Buyer";
							break;
					}
					break;

				case eDialogObjectCode.Cancel:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abbrechen";
							break;
						default: // English
							textOut = "Cancel";
							break;
					}
					break;

				case eDialogObjectCode.ChangeLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Änderungsprotokoll";
							break;
						default: // English
							textOut = "Changelog";
							break;
					}
					break;

				case eDialogObjectCode.ChooseCatalogFile:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Katalogdatei auswählen";
							break;
						default: // English
							textOut = "Choose catalog file";
							break;
					}
					break;

				case eDialogObjectCode.ChooseCatalogpartner:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Katalogpartner auswählen";
							break;
						default: // English
							textOut = "choose catalog partner";
							break;
					}
					break;

				case eDialogObjectCode.CompletedJobs:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Abgeschlossene Jobs";
							break;
						default: // English
							textOut = "Completed Jobs";
							break;
					}
					break;

				case eDialogObjectCode.Date:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Datum";
							break;
						default: // English
							textOut = "Date";
							break;
					}
					break;

				// Dateibrowser and FileBrowser return identical texts in both languages, so they
				// are two codes for the same label.
				case eDialogObjectCode.Dateibrowser:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Dateibrowser";
							break;
						default: // English
							textOut = "File browser";
							break;
					}
					break;

				case eDialogObjectCode.DeliveryTime:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Lieferzeit";
							break;
						default: // English
							textOut = "Delivery time";
							break;
					}
					break;

				case eDialogObjectCode.DescriptionShort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Kurzbeschreibung";
							break;
						default: // English
							textOut = "Description short";
							break;
					}
					break;

				case eDialogObjectCode.DismissCatalog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Katalog ablehnen";
							break;
						default: // English
							textOut = "Dismiss catalog";
							break;
					}
					break;

				case eDialogObjectCode.Edit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Bearbeiten";
							break;
						default: // English
							textOut = "Edit";
							break;
					}
					break;

				case eDialogObjectCode.EditJob:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Job bearbeiten";
							break;
						default: // English
							textOut = "Edit Job";
							break;
					}
					break;

				// German "Fehler" is also the German text of eErrorCode.Error, while the English
				// text here is plural.
				case eDialogObjectCode.ErrorLog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Fehler";
							break;
						default: // English
							textOut = "Errors";
							break;
					}
					break;

				case eDialogObjectCode.Exit:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Beenden";
							break;
						default: // English
							textOut = "Exit";
							break;
					}
					break;

				case eDialogObjectCode.Go:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Los";
							break;
						default: // English
							textOut = "Go";
							break;
					}
					break;

				case eDialogObjectCode.Help:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Hilfe";
							break;
						default: // English
							textOut = "Help";
							break;
					}
					break;

				case eDialogObjectCode.ImagesToUpload:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Bilder zum hochladen";
							break;
						default: // English
							textOut = "Images to upload";
							break;
					}
					break;

				case eDialogObjectCode.ImageUpload:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Bilder hochladen";
							break;
						default: // English
							textOut = "Image upload";
							break;
					}
					break;

				case eDialogObjectCode.Mode:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Modus";
							break;
						default: // English
							textOut = "Mode";
							break;
					}
					break;

				case eDialogObjectCode.New:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Neu";
							break;
						default: // English
							textOut = "New";
							break;
					}
					break;

				// Returns "Weiter", the word that message texts such as ImportOnlyCorrectArticles
				// put inside <<Weiter>>.
				case eDialogObjectCode.Next:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Weiter";
							break;
						default: // English
							textOut = "Next";
							break;
					}
					break;

				case eDialogObjectCode.OpenJobs:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Offene Jobs";
							break;
						default: // English
							textOut = "Open jobs";
							break;
					}
					break;

				// The member name is the German word, while the English branch returns "Password".
				case eDialogObjectCode.Passwort:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Passwort";
							break;
						default: // English
							textOut = "Password";
							break;
					}
					break;

				case eDialogObjectCode.Path:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Pfad";
							break;
						default: // English
							textOut = "Path";
							break;
					}
					break;

				// CommitMode is the caption, and CommitInstant and CommitDelayed below return the
				// texts of its two options, right after approval and at a given date.
				case eDialogObjectCode.CommitMode:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Inproduktivnahme";
							break;
						default: // English
							textOut = "Commit mode";
							break;
					}
					break;

				case eDialogObjectCode.CommitInstant:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "sofort nach Freigabe";
							break;
						default: // English
							textOut = "right after approval";
							break;
					}
					break;

				case eDialogObjectCode.CommitDelayed:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "an diesem Datum";
							break;
						default: // English
							textOut = "at this date";
							break;
					}
					break;

				case eDialogObjectCode.Preferences:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Einstellungen";
							break;
						default: // English
							textOut = "Preferences";
							break;
					}
					break;

				// PriceAmount and PriceAmountOld pair the current price with the previous one;
				// German shortens them to Preis and Alter Preis.
				case eDialogObjectCode.PriceAmount:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Preis";
							break;
						default: // English
							textOut = "Price amount";
							break;
					}
					break;

				case eDialogObjectCode.PriceAmountOld:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Alter Preis";
							break;
						default: // English
							textOut = "Price amount old";
							break;
					}
					break;

				case eDialogObjectCode.PriceChange:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Preisänderung";
							break;
						default: // English
							textOut = "Price change";
							break;
					}
					break;

				case eDialogObjectCode.Refresh:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Aktualisieren";
							break;
						default: // English
							textOut = "Refresh";
							break;
					}
					break;

				case eDialogObjectCode.Save:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Speichern";
							break;
						default: // English
							textOut = "Save";
							break;
					}
					break;

				case eDialogObjectCode.Search:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Suchen";
							break;
						default: // English
							textOut = "Search";
							break;
					}
					break;

				case eDialogObjectCode.Seller:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Lieferant";
							break;
						default: // English
							textOut = "Seller";
							break;
					}
					break;

				case eDialogObjectCode.StatusMessage:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Statusmeldung";
							break;
						default: // English
							textOut = "Status message";
							break;
					}
					break;

				// German returns Herstellernummer, while English keeps the term Supplier AID.
				case eDialogObjectCode.SupplierAid:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Herstellernummer";
							break;
						default: // English
							textOut = "Supplier AID";
							break;
					}
					break;

				// German returns the abbreviation MwSt and English returns the word Tax.
				case eDialogObjectCode.Tax:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "MwSt";
							break;
						default: // English
							textOut = "Tax";
							break;
					}
					break;

				case eDialogObjectCode.Transfer:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Übertragung";
							break;
						default: // English
							textOut = "Transfer";
							break;
					}
					break;

				case eDialogObjectCode.Up:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Aufwärts";
							break;
						default: // English
							textOut = "Up";
							break;
					}
					break;

				case eDialogObjectCode.Upload:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Hochladen";
							break;
						default: // English
							textOut = "Upload";
							break;
					}
					break;

				case eDialogObjectCode.UploadMode:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Uploadmodus";
							break;
						default: // English
							textOut = "Upload mode";
							break;
					}
					break;

				case eDialogObjectCode.User:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Benutzer";
							break;
						default: // English
							textOut = "User";
							break;
					}
					break;
				// Returns the same texts as Dateibrowser above.
				case eDialogObjectCode.FileBrowser:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Dateibrowser";
							break;
						default: // English
							textOut = "File browser";
							break;
					}
					break;
				case eDialogObjectCode.UserIdentification:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Benutzeridentifikation";
							break;
						default: // English
							textOut = "User identification";
							break;
					}
					break;
				case eDialogObjectCode.UseProxy:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Proxy verwenden";
							break;
						default: // English
							textOut = "Use proxy";
							break;
					}
					break;
				case eDialogObjectCode.UploadTo:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Hochladen nach";
							break;
						default: // English
							textOut = "Upload to";
							break;
					}
					break;
				// German returns Adresse; the English text is spelled the same as the member name.
				case eDialogObjectCode.Adress:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Adresse";
							break;
						default: // English
							textOut = "Adress";
							break;
					}
					break;
				// DemoSystem and RealSystem return the labels of the two systems; neither takes an
				// argument.
				case eDialogObjectCode.DemoSystem:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Demosystem";
							break;
						default: // English
							textOut = "Demo system";
							break;
					}
					break;
				case eDialogObjectCode.RealSystem:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Echtsystem";
							break;
						default: // English
							textOut = "Real system";
							break;
					}
					break;
				case eDialogObjectCode.Remove:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Entfernen";
							break;
						default: // English
							textOut = "Remove";
							break;
					}
					break;
				// OpenTransactions is the plural caption; the message OpenTransaction formats a
				// single entry from a name, a creation value and a progress figure.
				case eDialogObjectCode.OpenTransactions:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Offene Übertragungen";
							break;
						default: // English
							textOut = "Open transactions";
							break;
					}
					break;
				case eDialogObjectCode.ResumeTransaction:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Übertragung fortsetzen";
							break;
						default: // English
							textOut = "Resume transaction";
							break;
					}
					break;
				case eDialogObjectCode.NewTransaction:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Neue Übertragung";
							break;
						default: // English
							textOut = "New transaction";
							break;
					}
					break;
				case eDialogObjectCode.DownloadLogs:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Protokolle herunterladen";
							break;
						default: // English
							textOut = "Download logs";
							break;
					}
					break;
				case eDialogObjectCode.Log:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Protokoll";
							break;
						default: // English
							textOut = "Log";
							break;
					}
					break;
				// Differs from eMessageCode.PleaseWaitChangeLog only in the capitalisation of sie
				// in German and in log versus changelog in English.
				case eDialogObjectCode.PleaseWait:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Bitte haben sie Geduld. Das Protokoll wird geladen...";
							break;
						default: // English
							textOut = "Please be patient. The log is loading...";
							break;
					}
					break;
				case eDialogObjectCode.JobView:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Jobansicht";
							break;
						default: // English
							textOut = "Job view";
							break;
					}
					break;
				case eDialogObjectCode.Row:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Zeile";
							break;
						default: // English
							textOut = "Row";
							break;
					}
					break;
				case eDialogObjectCode.Description:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Beschreibung";
							break;
						default: // English
							textOut = "Description";
							break;
					}
					break;

				// A caption for cancelling the editing of the catalog; no argument.
				case eDialogObjectCode.CancelEditingCatalog:
					switch (m_language)
					{
						case eLanguage.Deutsch:
							textOut = "Bearbeitung des Kataloges abrechen";
							break;
						default: // English
							textOut = "Cancel the editing of the catalog";
							break;
					}
					break;
			}
			// Empty for Verification and ResetPassword; otherwise the label in the installed
			// language.
			return textOut;
		}

	}
}
