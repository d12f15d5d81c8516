using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.Windows.Forms;
using DIG.Language;
using System.Text.RegularExpressions;
using System.Web;

namespace seltaRen
{
	public class Globals
	{
		/// <summary>
		/// Server error numbers, as sent in "Exxx: detail", mapped to resource keys. When the flag
		/// is true, the detail text is appended to the translated message.
		/// </summary>
		public static ServerErrorMapEntry[] serverErrorMap = new ServerErrorMapEntry[] {
			new ServerErrorMapEntry(1, false, "invalidLogin"),
			new ServerErrorMapEntry(2, false, "unknownActionMode"),
			new ServerErrorMapEntry(3, false, "invalidTransaction"),
			new ServerErrorMapEntry(4, true, "dbError"),
			new ServerErrorMapEntry(5, true, "fileSysError"),
			new ServerErrorMapEntry(6, false, "invalidHash"),
			new ServerErrorMapEntry(7, false, "incompleteQuery"),
			new ServerErrorMapEntry(8, true, "decryptError"),
		};

		public static string uploadURLreal = "http://catman.example/catman/upload.phtml";
		public static string magic = "eKatalog seltaRen";
		public static long partSize = 64 * 1024;
		/// <summary>
		/// The separator at the end lets a file name be appended directly.
		/// </summary>
		public static string catalogDataDir = "data" + Path.DirectorySeparatorChar;
		public static string catalogTempDir = "temp" + Path.DirectorySeparatorChar;
		public static string iniFile = "epu.ini";

		/// <summary>
		/// Null until LoadRessources runs. queryExit and error translation need it.
		/// </summary>
		public static ResourceHandler RessourceHandler = null;

		private static readonly object WriteLogLock = new object();
		private static readonly object WriteLogForEmailLock = new object();
		
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

		[DllImport("kernel32", EntryPoint="GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        
		/// <summary>
		/// A null value removes the key from the section.
		/// </summary>
		public static long IniWriteString(string section, string key, string value, string filePath)
		{
			return WritePrivateProfileString(section, key, value, filePath);
		}
        
		/// <summary>
		/// Makes the window handles of a control and all its children on the calling (UI) thread.
		/// Under Mono a control without a handle reports that no Invoke is needed, and a worker
		/// thread that touches it then makes its handle on that thread, where later Invoke calls
		/// wait forever.
		/// </summary>
		public static void CreateHandles(Control control)
		{
			// Reading Handle is what creates it. Children are walked because each has its own
			// handle.
			IntPtr handle = control.Handle;
			foreach (Control child in control.Controls)
				CreateHandles(child);
		}

		/// <summary>A flat button with the button background, as the wizard pages draw them.</summary>
		public static void InitializeButton(Button button, string name, string text, int x, int y, int width, int tabIndex)
		{
			button.BackgroundImage = global::seltaRen.Properties.Resources.button;
			button.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
			button.FlatStyle = FlatStyle.Flat;
			button.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			button.ForeColor = System.Drawing.Color.Black;
			button.Location = new System.Drawing.Point(x, y);
			button.Name = name;
			button.Size = new System.Drawing.Size(width, 33);
			button.TabIndex = tabIndex;
			button.Text = text;
		}

		/// <summary>
		/// The buffer holds 511 characters plus the terminating null, so longer values are cut. def
		/// is returned when the key is missing.
		/// </summary>
		public static string IniReadString(string section, string key, string def, string filePath)
		{
			StringBuilder sb = new StringBuilder(512);
			int bytesRead = GetPrivateProfileString(section, key, def, sb, 512, filePath);
			return sb.ToString();
		}
		
		public delegate void changeProgressType(ProgressBar pb, ProgressBarStyle style);
		/// <summary>
		/// Delegate instance for changing a ProgressBar's style through Invoke from another thread.
		/// </summary>
		public static changeProgressType cpt = new changeProgressType(changeProgressTypeMethod);
		
		public static void changeProgressTypeMethod(ProgressBar pb, ProgressBarStyle style)
		{
			pb.Style = style;
		}

		/// <summary>
		/// True only when the user answers Yes.
		/// </summary>
		public static bool queryExit()
		{
			return (MessageBox.Show(RessourceHandler.GetMessage("dlgExitLong"), RessourceHandler.GetMessage("dlgExitShort"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
		}		

		/// <summary>
		/// Ends the program as Application.Exit does on Windows. Under Mono, Application.Exit ends
		/// only the innermost of the pages' nested ShowDialog loops, and the process goes on.
		/// </summary>
		public static void exitApplication()
		{
			// FormClosing handlers can cancel the exit. The process is ended only if none did.
			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
			Application.Exit(e);
			if (!e.Cancel)
				Environment.Exit(0);
		}

		/// <summary>
		/// Shows a page again that a later page hid. Under Mono, ShowDialog disables the other open
		/// forms and enables them again only when the dialog is closed, not when it is hidden, as the
		/// pages are; Windows enables them when the hidden dialog's loop ends.
		/// </summary>
		public static void showPageAgain(Form page)
		{
			page.Enabled = true;
			page.Show();
		}
		
		/// <summary>
		/// Runs a change of a form, or a message box, on the form's own thread; a worker thread
		/// waits until it has run.
		/// </summary>
		public static void onFormThread(Control form, MethodInvoker change)
		{
			if (form.InvokeRequired)
				form.Invoke(change);
			else
				change();
		}

		public static bool isExcelFile(string filename)
		{
			// The extension is compared in lowercase, so ".XLS" matches too.
			return (".xls".CompareTo(Path.GetExtension(filename).ToLower()) == 0 || ".xlsx".CompareTo(Path.GetExtension(filename).ToLower()) == 0);
		}
		
		//get md5 of file; if error, returns null
		public static string getFileHash(string fileName) 
		{
			if(!File.Exists(fileName)) return null;
						
			MD5 md5 = MD5.Create();
			byte[] myHash = null;
			
			try {
				FileStream FileToCheck = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				myHash = md5.ComputeHash(FileToCheck);
				FileToCheck.Close();
			} catch(Exception) {
				return null;
			}
			
			return Globals.ba2hs(myHash);
		}
		
		public static byte[] getHash(byte[] data)
		{
			return getHash(data, 0, data.Length);
		}
		
		public static byte[] getHash(byte[] data, int offset, int count)
		{
			MD5 md5 = MD5.Create();
			return md5.ComputeHash(data, offset, count);
		}

		/// <summary>
		/// Two hex digits per byte, so "0aff" gives {0x0a, 0xff}. An odd last character is ignored,
		/// and a non-hex pair throws FormatException.
		/// </summary>
		public static byte[] hs2ba(string str)
		{
			byte[] returnData = new byte[str.Length / 2];
			for (int i = 0; i < returnData.Length; i++)
				returnData[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
			return returnData;
		}

		/// <summary>
		/// Lowercase, two digits per byte. {0x0a, 0xff} gives "0aff", and an empty array gives "".
		/// </summary>
		public static string ba2hs(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
				sb.Append(data[i].ToString("x2"));

			return sb.ToString();
		}

		/// <summary>
		/// One char per byte, using the byte value as the char code (0–255).
		/// </summary>
		public static string ba2s(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
				sb.Append(Convert.ToChar(data[i]));

			return sb.ToString();
		}

		/// <summary>
		/// Each char keeps only its low eight bits, so U+0100 becomes 0.
		/// </summary>
		public static byte[] s2ba(string str)
		{
			int i;
			int len = str.Length;
			byte[] returnData = new byte[len];
			for (i = 0; i < len; i++)
				returnData[i] = (byte)str[i];
			return returnData;
		}

		public static byte[] encryptData(byte[] data, byte[] key, byte[] iv)
		{
			return encryptData(data, 0, data.Length, key, iv);
		}
		
		/// <summary>
		/// Zero padding rounds the output up to a multiple of 8, so 13 bytes give 16 and 16 bytes
		/// stay 16. The receiver must learn the real length some other way.
		/// </summary>
		public static byte[] encryptData(byte[] data, int offset, int count, byte[] key, byte[] iv)
		{
			MemoryStream ms = new MemoryStream();
			DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
			cryptoProvider.Mode = CipherMode.CBC;
			cryptoProvider.Padding = PaddingMode.Zeros;
			CryptoStream cs = new CryptoStream(ms, cryptoProvider.CreateEncryptor(key, iv), CryptoStreamMode.Write);
			cs.Write(data, offset, count);
			// FlushFinalBlock writes the last, padded block into ms. Without it, ms would lack the
			// final partial block when read below.
			cs.FlushFinalBlock();
			byte[] encryptedData = new byte[ms.Length];
			ms.Seek(0, SeekOrigin.Begin);
			ms.Read(encryptedData, 0, (int)ms.Length);
			// This comes after the read because closing cs closes ms as well.
			cs.Close();
			return encryptedData;
		}

		/// <summary>
		/// DES in CBC mode with zero padding. The padding cannot tell real trailing zeros from
		/// filler, so the caller passes decryptLen (the X-Crypt-Len header) and the result is cut
		/// to it. For example, 13 plain bytes travel as 16, and decryptLen 13 drops the 3 filler
		/// zeros. If decryptLen is longer than the output, the extra bytes stay zero.
		/// </summary>
		public static byte[] decryptData(byte[] data, byte[] key, byte[] iv, int decryptLen)
		{
			MemoryStream ms = new MemoryStream();
			DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
			cryptoProvider.Mode = CipherMode.CBC;
			cryptoProvider.Padding = PaddingMode.Zeros;
			CryptoStream cs = new CryptoStream(ms, cryptoProvider.CreateDecryptor(key, iv), CryptoStreamMode.Write);
			cs.Write(data, 0, data.Length);
			cs.FlushFinalBlock();
			byte[] decryptedData = new byte[decryptLen];
			ms.Seek(0, SeekOrigin.Begin);
			ms.Read(decryptedData, 0, decryptLen);
			// Closing the CryptoStream also closes ms, so this comes after ms has been read.
			cs.Close();
			return decryptedData;
		}

		/// <summary>
		/// POSTs payload to url, with vars as query parameters whose values must be strings. A
		/// reply counts as success only when it has an X-Crypt-Len header; its body is then
		/// DES-decrypted into reply.reply. Otherwise reply.errMsg holds the failure text.
		/// </summary>
		public static HttpReply sendHttpRequest(Settings settings, string url, System.Collections.Hashtable vars, byte[] payload)
		{
			HttpReply reply = new HttpReply();
			int iRetries = 0;
			bool bRetry = true;

			Globals.WriteLog("request settings: proxyActive=" + settings.m_proxyActive + ", proxyHost=" + settings.m_proxyHost + ", retry=" + settings.m_retry, null);

			while (bRetry)
			{
				try
				{
					bool bFirstArg = true;
					string requestUrl = url;
					// Only values are URL-encoded; keys go in as they are. A Hashtable gives no
					// fixed order, so the parameter order in the URL may vary.
					foreach (string key in vars.Keys)
					{
						requestUrl += (bFirstArg ? "?" : "&") + key + "=" + System.Web.HttpUtility.UrlEncode((string)vars[key], Encoding.ASCII);
						bFirstArg = false;
					}

					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
					request.KeepAlive = false;
					request.Method = "POST";
					// 400000 ms is 400 seconds, about 6.7 minutes.
					request.Timeout = 400000;
					request.ProtocolVersion = HttpVersion.Version10;

					// if a proxy setting is active, set the proxy we've specified
					// or use the default system proxy
					if (settings.m_proxyActive && ((settings.m_proxyHost != null && settings.m_proxyHost.Length > 0) || settings.m_useDefaultProxy || (settings.m_proxyAutomaticConfigScript != null && settings.m_proxyAutomaticConfigScript != "")))
					{
						WebProxy proxy = null;
						if(settings.m_proxyAutomaticConfigScript != null && settings.m_proxyAutomaticConfigScript != "")
						{
							proxy = new WebProxy();

							proxy.Address = new Uri(settings.m_proxyAutomaticConfigScript);

							if (settings.m_useDefaultCredentials)
							{
								proxy.UseDefaultCredentials = true;
							}
							else
							{
								if (settings.m_proxyUser != null && settings.m_proxyUser.Length > 0 && settings.m_proxyPass != null)
								{
									proxy.Credentials = new NetworkCredential(settings.m_proxyUser, settings.m_proxyPass);
								}
							}

							request.Proxy = proxy;
						}
						else
						{
							if (!settings.m_useDefaultProxy)
							{
								proxy = new WebProxy(settings.m_proxyHost, settings.m_proxyPort);

								if (settings.m_useDefaultCredentials)
								{
									proxy.UseDefaultCredentials = true;
								}
								else
								{
									if (settings.m_proxyUser != null && settings.m_proxyUser.Length > 0 && settings.m_proxyPass != null)
										proxy.Credentials = new NetworkCredential(settings.m_proxyUser, settings.m_proxyPass);
								}

								request.Proxy = proxy;
							}
							else
							{
								IWebProxy iproxy = WebRequest.GetSystemWebProxy();

								// The system proxy takes credentials only from user and password;
								// m_useDefaultCredentials is not looked at here.
								if (settings.m_proxyUser != null && settings.m_proxyUser.Length > 0 && settings.m_proxyPass != null)
									iproxy.Credentials = new NetworkCredential(settings.m_proxyUser, settings.m_proxyPass);

								request.Proxy = iproxy;
							}
						}
					}
					else
					{
						// The empty proxy makes the request skip the system proxy settings
						// entirely.
						request.Proxy = GlobalProxySelection.GetEmptyWebProxy();
					}

					request.ContentType = null;
					// ContentLength must be set before GetRequestStream. It is 0 when there is no
					// payload.
					request.ContentLength = (payload != null ? payload.Length : 0);

					BinaryWriter br = new BinaryWriter(request.GetRequestStream(), Encoding.Default);
					// Write(byte[]) writes the raw bytes with no length prefix, so the body is
					// exactly ContentLength bytes.
					if (payload != null) br.Write(payload);
					br.Flush();
					br.Close();

					WebResponse response = request.GetResponse();

					Globals.WriteLog("http response: ", response);

					string responselen = response.Headers["X-Crypt-Len"];

					Globals.WriteLog("http X-Crypt-Len: ", responselen);

					if (responselen != null)
					{
						// A non-numeric header throws FormatException here. That is not a
						// WebException, so it is not retried.
						int decryptLen = int.Parse(responselen);

						BinaryReader sr = new BinaryReader(response.GetResponseStream(), Encoding.Default);

						byte[] fullresponse = new byte[0];
						byte[] buf = new byte[4096];
						byte[] prevresponse;

						int retval;
						// The whole body is gathered first, because decryptData needs all of it at
						// once.
						while ((retval = sr.Read(buf, 0, buf.Length)) > 0)
						{
							prevresponse = fullresponse;
							fullresponse = new byte[prevresponse.Length + retval];
							Array.Copy(prevresponse, fullresponse, prevresponse.Length);
							Array.Copy(buf, 0, fullresponse, prevresponse.Length, retval);
						}

						sr.Close();

						reply.reply = decryptData(fullresponse, settings.m_cryptKey, settings.m_cryptIV, decryptLen);
						reply.success = true;
					}
					else
					{
						StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.Default);
						string cont = sr.ReadToEnd();
						sr.Close();

						// A reply without the header is turned into an exception carrying the body
						// text. This is not a WebException, so it ends the loop without a retry.
						throw new Exception(cont);
					}

					bRetry = false;

				}
				catch (Exception e)
				{
					HttpWebResponse httpResp = null;
					bRetry = false;
					if (e is WebException)
					{
						httpResp = (HttpWebResponse)((WebException)e).Response;
						// Only WebExceptions are retried, and only when m_retry is set. That
						// allows five retries, so six attempts at most, with no pause between
						// them.
						if (settings.m_retry && iRetries < 5)
						{
							bRetry = true;
							iRetries++;
						}
						else
						{
							bRetry = false;
						}
					}

					// For an HTTP error status the server's body becomes errMsg; otherwise the
					// text is built from the exception.
					if (httpResp != null)
					{
						try
						{
							StreamReader sr = new StreamReader(httpResp.GetResponseStream(), Encoding.Default);
							reply.errMsg = sr.ReadToEnd();
							sr.Close();
						}
						catch
						{
							;
						}
					}
					else // kein http-Fehler?
					{
						if (e.Message.IndexOf("squid", StringComparison.OrdinalIgnoreCase) >= 0)
						{
							reply.errMsg = "Squid-Error ocurred. Please contact your network administrator.";
						}
						else if (e.Message.IndexOfAny(new char[] { '@', '%', '&' }) >= 0)  // proxy Fehler, Malware?
						{
							reply.errMsg = "There seems to be a problem with your firewall (ports 80 and 443 have to be open in order for the catman-tool to work.)";
							reply.errMsg += "\nPlease contact your network administrator.\n";
							reply.errMsg += e.Message + "\nStacktrace " + e.StackTrace;
						}
						else
						{
							reply.errMsg = "\nStackTrace: " + e.StackTrace +
								"Source: " + e.Source +
								"\nFehler: " + e.Message;
                        }

						Globals.WriteLog("error: ", reply.errMsg);						
					}
				}
			}

			if (reply.errMsg != null)
			{
				// This turns an HTML error page into plain text. <br> and <p> must become breaks
				// before the catch-all tag removal below, or the breaks would be lost. For
				// example, "<p>E001: x<br><br>" ends as "E001: x".
				reply.errMsg = Regex.Replace(reply.errMsg, "<br>", Environment.NewLine, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
				reply.errMsg = Regex.Replace(reply.errMsg, "<p>", Environment.NewLine, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
				reply.errMsg = Regex.Replace(reply.errMsg, "<.*?>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
				// CRLF is folded to \n first, so the trims and the collapse below only deal with
				// \n.
				reply.errMsg = reply.errMsg.Replace("\r\n", "\n");
				reply.errMsg = Regex.Replace(reply.errMsg, "^\\n*", string.Empty, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
				reply.errMsg = Regex.Replace(reply.errMsg, "\\n*$", string.Empty, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
				reply.errMsg = Regex.Replace(reply.errMsg, "\\n+", Environment.NewLine, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

				// The match needs exactly three digits, a colon and whitespace. Without Multiline,
				// ^ and $ span the whole text and '.' stops at \n, so only a one-line message
				// matches. For example, "E004: table x" gives code 4 and the detail "table x".
				Match m = Regex.Match(reply.errMsg, @"^E(\d\d\d):\s(.*)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

				if (m.Success)
				{
					try
					{
						int errNum = Convert.ToInt32(m.Groups[1].Captures[0].Value);

						foreach (ServerErrorMapEntry err in serverErrorMap)
						{
							if (err.code == errNum)
							{
								// err.text is a resource key. For extended entries the server's
								// detail is appended with no separator. Codes not in the map keep
								// the cleaned server text, and translatedError stays false.
								reply.errMsg = RessourceHandler.GetError(err.text);
								if (err.extended) reply.errMsg += m.Groups[2].Captures[0].Value;
								reply.translatedError = true;
								break;
							}
						}
					}
					catch
					{
						;
					}

				}
			}

			if (reply.reply != null && reply.reply.Length != 0)
			{
				Globals.WriteLog("response body: ", ba2s(reply.reply));
			}

			Globals.WriteLog("response: ", reply);

			return reply;
		}

		/// <summary>
		/// Appends to catman.log under local application data. The catman folder must already
		/// exist, and a failure to open reaches the caller. The lock keeps lines from this
		/// process's threads whole.
		/// </summary>
		private static void WriteLog(string logline, object data)
		{
            lock (WriteLogLock)
            {
                StreamWriter f = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\catman\\catman.log", true, Encoding.UTF8);

                f.WriteLine(DateTime.Now.ToString("yyyy-MM-dd_HH:mm:ss") + " - " + logline);

                if (data != null)
                {
                    ObjectDumper.Dump(f, data);
                }

                f.Flush();
                f.Close();
            }
        }

		/// <summary>
		/// Writes only when the LogEmail parameter is given. It uses its own lock and file.
		/// </summary>
		public static void WriteLogForEmail(string logline)
		{
			if (Settings.hasParam(Settings.CommandKeys.LogEmail))
			{
                lock (WriteLogForEmailLock)
                {
                    StreamWriter f = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\catman\\catman_email.log", true, Encoding.UTF8);

                    f.WriteLine(DateTime.Now.ToString("yyyy-MM-dd_HH:mm:ss") + " - " + logline);

                    f.Flush();
                    f.Close();
                }
            }
        }

		/// <summary>
		/// Any failure is ignored. A missing file is not an error for File.Delete.
		/// </summary>
		public static void DeleteFile(string filename)
		{
			try
			{
				File.Delete(filename);
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// Matches the exact type only, so subclasses do not count. Returns the first such open
		/// form, or null.
		/// </summary>
		public static Form getOpenForm(Type formType)
		{
			foreach (Form f in Application.OpenForms)
			{
				if (formType.Equals(f.GetType()))
					return f;
			}
			return null;
		}

		public static void LoadRessources(Type type, string ns)
		{
			// Only the first call creates the handler; later calls with another type or namespace
			// change nothing.
			if (RessourceHandler == null)
			{
				RessourceHandler = new ResourceHandler(type, ns);
			}
		}
		
		/// <summary>
		/// keySize is in bits, so 256 gives 32 key bytes. The same passphrase, salt, hash name,
		/// iterations, IV and key size must be given to DecryptAES.
		/// </summary>
		public static string EncryptAES(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
		{
          	// Convert strings into byte arrays.
          	// Let us assume that strings only contain ASCII codes.
         	// If strings include Unicode characters, use Unicode, UTF7, or UTF8 
         	// encoding.
         	byte[] initVectorBytes         = System.Text.Encoding.ASCII.GetBytes(initVector);
         	byte[] saltValueBytes          = System.Text.Encoding.ASCII.GetBytes(saltValue);
         	byte[] plainTextBytes          = System.Text.Encoding.UTF8.GetBytes(plainText);

         	// First, we must create a password, from which the key will be 
         	// derived. This password will be generated from the specified 
         	// passphrase and salt value. The password will be created using
         	// the specified hash algorithm. Password creation can be done in
         	// several iterations.
         	PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, 
                         				 	saltValueBytes, 
                         				 	hashAlgorithm, 
                         				 	passwordIterations);

         	// Use the password to generate pseudo-random bytes for the encryption
        	// key. Specify the size of the key in bytes (instead of bits).
         	byte[] keyBytes = password.GetBytes(keySize / 8);

         	// Create uninitialized Rijndael encryption object.
         	RijndaelManaged symmetricKey = new RijndaelManaged();

         	// It is reasonable to set encryption mode to Cipher Block Chaining
         	// (CBC). Use default options for other symmetric key parameters.
         	symmetricKey.Mode = CipherMode.CBC;        

         	// Generate encryptor from the existing key bytes and initialization 
         	// vector. Key size will be defined based on the number of the key 
         	// bytes.
         	ICryptoTransform encryptor = symmetricKey.CreateEncryptor(
                         				 	keyBytes, 
                         				 	initVectorBytes);

         	// Define memory stream which will be used to hold encrypted data.
         	System.IO.MemoryStream memoryStream      = new System.IO.MemoryStream();        

         	// Define cryptographic stream (always use Write mode for encryption).
         	CryptoStream cryptoStream = new CryptoStream(memoryStream,
                         				 encryptor,
                         				 CryptoStreamMode.Write);
        	// Start encrypting.
         	cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

         	// Finish encrypting.
         	cryptoStream.FlushFinalBlock();

         	// Convert our encrypted data from a memory stream into a byte array.
         	byte[] cipherTextBytes = memoryStream.ToArray();

         	// Close both streams.
         	memoryStream.Close();
         	cryptoStream.Close();

         	 // Convert encrypted data into a base64-encoded string.
         	string cipherText = Convert.ToBase64String(cipherTextBytes);

         	// Return encrypted string.
         	return cipherText;
     	}

		/// <summary>
		/// Text that is not valid base64 gives "" instead of an exception.
		/// </summary>
		public static string DecryptAES(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
		{
         	// Convert strings defining encryption key characteristics into byte
         	// arrays. Let us assume that strings only contain ASCII codes.
        	// If strings include Unicode characters, use Unicode, UTF7, or UTF8
      		// encoding.
      		byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes(initVector);
      		byte[] saltValueBytes = System.Text.Encoding.ASCII.GetBytes(saltValue);
      		byte[] cipherTextBytes;

      		// Convert our ciphertext into a byte array.
      		try {
      			cipherTextBytes = Convert.FromBase64String(cipherText);
      		} catch(Exception) {
      			return "";
      		}

      		// First, we must create a password, from which the key will be 
      		// derived. This password will be generated from the specified 
     		// passphrase and salt value. The password will be created using
     		// the specified hash algorithm. Password creation can be done in
     		// several iterations.
     		PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, 
                         				 	saltValueBytes, 
                         				 	hashAlgorithm, 
                         				 	passwordIterations);

         	// Use the password to generate pseudo-random bytes for the encryption
         	// key. Specify the size of the key in bytes (instead of bits).
         	byte[] keyBytes = password.GetBytes(keySize / 8);

        	// Create uninitialized Rijndael encryption object.
         	RijndaelManaged symmetricKey = new RijndaelManaged();
 
         	// It is reasonable to set encryption mode to Cipher Block Chaining
         	// (CBC). Use default options for other symmetric key parameters.
         	symmetricKey.Mode = CipherMode.CBC;            

         	// Generate decryptor from the existing key bytes and initialization 
         	// vector. Key size will be defined based on the number of the key 
         	// bytes.
         	ICryptoTransform decryptor = symmetricKey.CreateDecryptor(
                         				 	keyBytes, 
                         				 	initVectorBytes);

         	// Define memory stream which will be used to hold encrypted data.
         	System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(cipherTextBytes);
        
         	// Define cryptographic stream (always use Read mode for decryption).
         	CryptoStream cryptoStream = new CryptoStream(memoryStream, 
                         				 decryptor,
                         				 CryptoStreamMode.Read);

         	// Since at this point we don't know what the size of decrypted data
         	// will be, allocate the buffer long enough to hold ciphertext;
         	// plaintext is never longer than ciphertext.
         	byte[] plainTextBytes = new byte[cipherTextBytes.Length];

         	// Start decrypting.
         	int decryptedByteCount = cryptoStream.Read(plainTextBytes, 
                         				    0, 
                         				    plainTextBytes.Length);
        	// Close both streams.
        	memoryStream.Close();
         	cryptoStream.Close();

         	// Convert decrypted data into a string. 
         	// Let us assume that the original plaintext string was UTF8-encoded.
         	string plainText = System.Text.Encoding.UTF8.GetString(plainTextBytes, 
                         				 0, 
                         				 decryptedByteCount);

         	// Return decrypted string.   
         	return plainText;
     	}
	}
}
