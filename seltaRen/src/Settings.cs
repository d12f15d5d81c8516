/*
 * Holds the program's run-time configuration: proxy, upload URL, language and credential fields,
 * plus the parsed command line. The constructor fixes the order of work. It creates the two
 * per-user folders, writes a default ini file if none exists, parses the arguments into the static
 * dictionary and restarts the email log. It then asks for a language when none is stored, and only
 * after that loads the ini values into the fields. save writes the same keys back, encrypting the
 * proxy password with the same arguments load decrypts it with, while the static parameter helpers
 * drive unattended runs, whose log is mailed and whose catalog file is renamed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Net.Mail;
using System.Collections.Generic;

namespace seltaRen
{
    public class Settings
    {
        /// <summary>
        /// Filled by load from the Upload section; Globals.uploadURLreal is used only when the ini
        /// lacks the URL key.
        /// </summary>
        public string m_uploadURL = "";
        public string m_startDir = "";
        /// <summary>
        /// Roaming folder holding the ini file used by init, load, loadLanguage, save and
        /// saveLanguage; m_startDir is the local folder under the same path as the log files.
        /// </summary>
        public string m_brinovoDir = "";
        public string m_pathCatalog = "";
        public string m_userName = "";
        public string m_passWord = "";
        public string m_permission = "";
        public string m_userRole = "";
        public string m_savingPath = @"E:\PROJEKTE\work\";
        public string m_cryptMagic = null;
        public string m_transactionID = null;
        public string m_delayedCommitDate = "";
        public string m_workFolder = "";
	public string m_imageTypes = "";
	public string m_proxyHost = "";
	public string m_proxyUser = "";
	public string m_proxyPass = "";
	public string m_proxyAutomaticConfigScript = "";
	public string m_language = "";

        /// <summary>
        /// Set only by setCryptKeyAndIV: eight bytes each, cut from one hash of the password.
        /// </summary>
        public byte[] m_cryptKey = null;
        public byte[] m_cryptIV = null;

        public int m_maxErrorCount = 100;
	/// <summary>
	/// Stays 0 until load runs; load falls back to 8080 when the stored port isn't a number.
	/// </summary>
	public int m_proxyPort = 0;

        public int m_changeRowCount = 0;

        public bool m_saveCredentials = false;
	public bool m_useDefaultProxy = false;

	public bool m_useDefaultCredentials = false;

        public ArrayList m_catalogPartner = null;
        public ArrayList m_openTransaction = null;

        public PartnerDefinition m_selectedPartner = null;
        public OpenTransaction m_resumeTransaction = null;

	public bool m_proxyActive = false;
        public bool m_update = true;

        public bool m_openJobExistent = false;

        public bool m_retry = false;

        public bool m_nullifyPrices = false;

	public bool m_partsList = false;

        /// <summary>
        /// Keys are lower-case CommandKeys names, e.g. "catalogpath"; filled by parseCommandLine
        /// and read through getParam and hasParam.
        /// </summary>
        public static Dictionary<string, string> s_commandlineParams = new Dictionary<string, string>();

        /// <summary>
        /// Lower-cased CommandKeys names that parseCommandLine accepts; any other name is reported
        /// on the console and dropped.
        /// </summary>
        public static List<string> s_allowedCLParams = new List<string>();

        /// <summary>
        /// Each member, lower-cased, is a command-line parameter name, so matching ignores case.
        /// </summary>
        public enum CommandKeys
        {
            Username,
            Password,
            Profile,
            CatalogPath,
            UploadMode,
            LogEmail,
            RenameDone
        }

        /// <summary>
        /// init must run before load so the ini file exists, and parseCommandLine before
        /// initEMailLog so the arguments can be logged. loadLanguage returns the sentinel "empty"
        /// when no Language key is stored, which opens the language dialog before load reads the
        /// language.
        /// </summary>
        public Settings(string[] args)
        {
            m_startDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            m_startDir += @"\catman";

            m_brinovoDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            m_brinovoDir += @"\catman";

            if (!Directory.Exists(m_startDir))
            {
                Directory.CreateDirectory(m_startDir);
            }
            if (!Directory.Exists(m_brinovoDir))
            {
                Directory.CreateDirectory(m_brinovoDir);
            }

            init();
            parseCommandLine(args);

            initEMailLog();

            string availLang = loadLanguage();
            if (availLang.Equals("empty"))
            {
                LanguageSelectForm lsf = new LanguageSelectForm(this);
                lsf.ShowDialog();
            }

            load();
        }

        /// <summary>
        /// Deletes the previous email log so the mailed log holds only this run, then records each
        /// parameter with the password value masked.
        /// </summary>
        private void initEMailLog()
        {
            string logFileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\catman\catman_email.log";
            if (File.Exists(logFileName))
            {
                File.Delete(logFileName);
            }

            Globals.WriteLogForEmail("Init...");
            foreach (string key in s_commandlineParams.Keys)
            {
                // Keys are lower-case, so the comparison uses the lower-cased enum name
                // "password".
                string logValue = key == CommandKeys.Password.ToString().ToLower() ? "********" : s_commandlineParams[key];
                Globals.WriteLogForEmail("command line " + key + " ==> " + logValue);
            }
        }

        /// <summary>
        /// Lists the string fields one per line, in the order of the format arguments.
        /// </summary>
        public override string ToString()
        {
            return string.Format("uploadURL: {0}\nstartDir: {1}\nbrinovoDir: {2}\npathCatatlog: {3}\nuserName: {4}\npassword: {5}" +
                                  "\nuserRole: {6}\nsavingPath: {7}\ncryptMagic: {8}\ntransactionId: {9}\ndelayedCommitDate: {10}" +
                                    "\nworkFolder: {11}\nimageTypes: {12}\nproxyHost: {13}\nproxyUser: {14}\nproxyPass: {15}" +
                                    "\nproxyAutomaticConfigScript: {16}\nlanguage: {17}",
                                  m_uploadURL, m_startDir, m_brinovoDir, m_pathCatalog, m_userName, m_passWord, m_userRole,
                                      m_savingPath, m_cryptMagic, m_transactionID, m_delayedCommitDate, m_workFolder, m_imageTypes,
                                        m_proxyHost, m_proxyUser, m_proxyPass, m_proxyAutomaticConfigScript, m_language);
        }

        private void parseCommandLine(string[] args)
        {
            // Builds the accepted names from the enum, e.g. CommandKeys.LogEmail becomes
            // "logemail".
            Array commandKeys = Enum.GetValues(typeof(CommandKeys));
            foreach (object key in commandKeys)
            {
                s_allowedCLParams.Add(Convert.ToString(key).ToLower());
            }


            //COMMAND LINE HANDLING
            foreach (string param in args)
            {
                // Split never returns an empty array, so the length check below never fires; the
                // value is everything after the first '=', '=' signs included.
                string[] nameValue = param.Split("=".ToCharArray(), 2);
                if (nameValue.Length < 1)
                {
                    Console.WriteLine("unrecognized param format : " + param);
                    continue;
                }

                // Lower-casing makes "UserName=x" and "username=x" the same key; a bare flag such
                // as "RenameDone" keeps the value "true".
                string name = nameValue[0].ToLower();
                string value = "true";

                if (nameValue.Length > 1)
                {
                    // Only surrounding double quotes are trimmed: CatalogPath="C:\data\cat.csv"
                    // yields C:\data\cat.csv.
                    value = nameValue[1].Trim("\"".ToCharArray());
                }

                if (s_allowedCLParams.Contains(name))
                {
                    // A repeated parameter name keeps its last value.
                    s_commandlineParams[name] = value;

                    // The console echo masks the password value just as the email log does.
                    Console.WriteLine("recognized parameter: " + name + " == > " + (name == CommandKeys.Password.ToString().ToLower() ? "********" : value));
                }
                else
                {
                    Console.WriteLine("unrecognized parameter: " + name);
                }
            }
        }

        /// <summary>
        /// Creates the ini file with a Proxy and an Upload section only when it is missing, so load
        /// has a file to read; an existing file is left untouched.
        /// </summary>
        private void init()
        {
            string settingspath = Path.Combine(m_brinovoDir, Globals.iniFile);
            if (!File.Exists(settingspath))
            {
                FileStream iniFileStream = new FileStream(settingspath, FileMode.Create);
                StreamWriter writer = new StreamWriter(iniFileStream);
                writer.WriteLine("[Proxy]");
                writer.WriteLine("Active=false");
                writer.WriteLine("Host=");
                writer.WriteLine("Port=8080");
                writer.WriteLine("User=");
                writer.WriteLine("PassLen=0");
                writer.WriteLine("Pass=");
                writer.WriteLine("[Upload]");
                writer.WriteLine("URL=http://upload.example/catman/eprocupload.phtml");
                writer.Flush();
                iniFileStream.Flush();
                writer.Close();
                iniFileStream.Close();
            }
        }

        /// <summary>
        /// Each setting is read with a default for a missing key. Boolean keys count as true only
        /// when the text is "true" in any case, so "TRUE" is true and "yes" is false.
        /// </summary>
        private void load()
        {
            string settingspath = Path.Combine(m_brinovoDir, Globals.iniFile);

	    this.m_proxyActive = Globals.IniReadString("Proxy", "Active", "false", settingspath).ToLower() == "true";
            this.m_proxyHost = Globals.IniReadString("Proxy", "Host", "", settingspath);
            this.m_useDefaultCredentials = Globals.IniReadString("Proxy", "DefaultCredentials", "false", settingspath).ToLower() == "true";
            this.m_useDefaultProxy = Globals.IniReadString("Proxy", "DefaultProxy", "false", settingspath).ToLower() == "true";
            this.m_proxyAutomaticConfigScript = Globals.IniReadString("Proxy", "AutomaticConfigScript", "", settingspath);
            // Unlike loadLanguage, a missing Language key yields "de" here.
            this.m_language = Globals.IniReadString("Language", "Language", "de", settingspath);
            try
            {
                // A non-numeric port such as "80a", or an empty value, makes Convert.ToInt32
                // throw, and the port falls back to 8080.
                this.m_proxyPort = Convert.ToInt32(Globals.IniReadString("Proxy", "Port", "8080", settingspath));
            }
            catch
            {
                this.m_proxyPort = 8080;
            }
            this.m_proxyUser = Globals.IniReadString("Proxy", "User", "", settingspath);
            this.m_proxyPass = Globals.IniReadString("Proxy", "Pass", "", settingspath);
            // Only a non-empty stored value is decrypted; an empty Pass stays empty, matching what
            // save writes when there is no password.
            if (this.m_proxyPass != null && this.m_proxyPass != "")
            {
                this.m_proxyPass = Globals.DecryptAES(this.m_proxyPass, "PASSPHRASE_PLACEHOLDER", "SALT_PLACEHOLDER", "SHA1", 4, "IV_PLACEHOLDER16", 256);
            }

            this.m_uploadURL = Globals.IniReadString("Upload", "URL", Globals.uploadURLreal, settingspath);
        }

        private string loadLanguage()
        {
            string settingspath = Path.Combine(m_brinovoDir, Globals.iniFile);
            return Globals.IniReadString("Language", "Language", "empty", settingspath);
        }

        /// <summary>
        /// Writes back each key that load reads, one IniWriteString call per key rather than
        /// rewriting the file.
        /// </summary>
        public void save()
        {
            string settingspath = Path.Combine(m_brinovoDir, Globals.iniFile);
            Globals.IniWriteString("Proxy", "Active", m_proxyActive ? "true" : "false", settingspath);
            Globals.IniWriteString("Proxy", "Host", m_proxyHost, settingspath);
            Globals.IniWriteString("Proxy", "Port", Convert.ToString(m_proxyPort), settingspath);
            Globals.IniWriteString("Proxy", "User", m_proxyUser, settingspath);
            Globals.IniWriteString("Proxy", "DefaultCredentials", m_useDefaultCredentials ? "true" : "false", settingspath);
            Globals.IniWriteString("Proxy", "DefaultProxy", m_useDefaultProxy ? "true" : "false", settingspath);
            Globals.IniWriteString("Proxy", "AutomaticConfigScript", m_proxyAutomaticConfigScript, settingspath);
            Globals.IniWriteString("Language", "Language", m_language, settingspath);
            // The password is stored encrypted with the same arguments load passes to DecryptAES,
            // so the two calls must change together.
            if (this.m_proxyPass.Length > 0)
            {
                string encString = Globals.EncryptAES(this.m_proxyPass, "PASSPHRASE_PLACEHOLDER", "SALT_PLACEHOLDER", "SHA1", 4, "IV_PLACEHOLDER16", 256);
                Globals.IniWriteString("Proxy", "Pass", encString, settingspath);
            }
            else Globals.IniWriteString("Proxy", "Pass", "", settingspath);

            Globals.IniWriteString("Upload", "URL", m_uploadURL, settingspath);
        }

        public void saveLanguage(string language)
        {
            string settingspath = Path.Combine(m_brinovoDir, Globals.iniFile);
            // Writes the key at once and updates the field, so a later save keeps the choice.
            Globals.IniWriteString("Language", "Language", language, settingspath);
            this.m_language = language;
        }

        /// <summary>
        /// Derives key and IV from one hash of the password: bytes 0-7 become the key and bytes
        /// 8-15 the IV, so the hash must be at least 16 bytes long. m_cryptMagic is Globals.magic
        /// encrypted with that key and IV, base64-encoded.
        /// </summary>
        public void setCryptKeyAndIV(string passWord)
        {
            byte[] keyandiv = Globals.getHash(Globals.s2ba(passWord));
            m_cryptKey = new byte[8];
            Array.Copy(keyandiv, 0, m_cryptKey, 0, 8);
            m_cryptIV = new byte[8];
            Array.Copy(keyandiv, 8, m_cryptIV, 0, 8);
            m_cryptMagic = Convert.ToBase64String(Globals.encryptData(Globals.s2ba(Globals.magic), m_cryptKey, m_cryptIV));
        }

        public static string getParam(CommandKeys key)
        {
            // Throws KeyNotFoundException when the parameter wasn't given, so callers check
            // hasParam first.
            return s_commandlineParams[key.ToString().ToLower()];
        }

        public static bool hasParam(CommandKeys key)
        {
            return s_commandlineParams.ContainsKey(key.ToString().ToLower());
        }

        public static bool isUnattendedUpload()
        {
            // True only when all three of username, password and catalog path were passed.
            return hasParam(CommandKeys.Username) && hasParam(CommandKeys.Password) && hasParam(CommandKeys.CatalogPath);
        }

        public void sendEMailLog(bool success)
        {
            // Does nothing unless a logemail parameter was given; its value is the recipient.
            if (hasParam(CommandKeys.LogEmail))
            {
                string recipient = getParam(CommandKeys.LogEmail);

                MailMessage email = new MailMessage();
                email.From = new MailAddress("helpdesk@support.example");
                email.To.Add(recipient);
                email.Subject = "Unattended Catman Import - " + (success ? " SUCCESS" : "FAILED");

                // Reads the same file initEMailLog cleared at startup, joining its lines with CRLF
                // into the body.
                StreamReader sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\catman\catman_email.log", Encoding.UTF8);
                while (!sr.EndOfStream)
                {
                    email.Body += sr.ReadLine() + "\r\n";
                }
                sr.Close();

                SmtpClient smtp = new SmtpClient("mailhub.example", 25);

                // A send failure is shown in a message box instead of propagating, and the finally
                // block disposes the message and the client either way.
                try
                {
                    smtp.Send(email);
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error while sending user email log: " + exc.Message);
                }
                finally
                {
                    email.Dispose();
                    smtp.Dispose();
                }
            }
        }

        internal void renameCatalogFile()
        {
            // Appends ".done" to the catalog path, e.g. C:\data\cat.csv becomes
            // C:\data\cat.csv.done; the catalogpath parameter must also be present, or getParam
            // throws.
            if (hasParam(CommandKeys.RenameDone))
            {
                // This doesn't work if a file with target name exists, so we need to delete...
                if (File.Exists(getParam(CommandKeys.CatalogPath) + ".done"))
                {
                    File.Delete(getParam(CommandKeys.CatalogPath) + ".done");
                }
                File.Move(getParam(CommandKeys.CatalogPath), getParam(CommandKeys.CatalogPath) + ".done");
            }
        }
    }
}
