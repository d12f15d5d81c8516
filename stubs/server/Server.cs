// Stand-in for the catalog server that the program talks to through Globals.sendHttpRequest.
// It keeps real state in files under its state folder: logins are checked against the users'
// passwords, replies are DES-encrypted with the user's key, uploads are joined, checked and
// turned into jobs, and jobs move on when they are accepted, refused or aborted.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace CatalogServer
{
    public class ServerException : Exception
    {
        public readonly int Code;

        public ServerException(int code, string text) : base(text)
        {
            Code = code;
        }
    }

    public class Server
    {
        private const string Magic = "eKatalog seltaRen";
        private const int LogPartSize = 64 * 1024;
        private static readonly string[] Terminal = { "finished", "seller-rejected", "buyer-rejected", "canceled-by-seller", "canceled-by-dig", "canceled-by-timeout", "expired" };

        private HttpListener m_listener;
        private readonly object m_lock = new object();
        public readonly ServerState State;

        public Server(string dataDir, string stateDir)
        {
            State = new ServerState(dataDir, stateDir);
        }

        /// <summary>Raised when a part of an upload has been stored, with its number.</summary>
        public event Action<Transaction, int> PartReceived;

        public void Start(string prefix)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(prefix);
            m_listener.Start();
            m_listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = m_listener.EndGetContext(ar);
                m_listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            byte[] reply = null, key = null, iv = null;
            int status = 200;
            string error = null;
            try
            {
                lock (m_lock)
                    reply = Handle(ctx.Request.QueryString, body, out key, out iv);
            }
            catch (ServerException e)
            {
                status = e.Code == 1 ? 403 : 400;
                error = string.Format("E{0:000}: {1}", e.Code, e.Message);
            }
            catch (Exception e)
            {
                status = 500;
                error = "E004: " + e.Message.Replace("\n", " ");
            }
            Console.WriteLine("{0} {1} -> {2}", DateTime.Now.ToString("HH:mm:ss"), ctx.Request.QueryString["mode"], error ?? "ok");
            try
            {
                byte[] data;
                if (error == null)
                {
                    data = Crypt(reply, key, iv, true);
                    ctx.Response.AddHeader("X-Crypt-Len", reply.Length.ToString());
                }
                else
                    data = Encoding.ASCII.GetBytes(error);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        public static void KeyOf(string password, out byte[] key, out byte[] iv)
        {
            byte[] hash = MD5.Create().ComputeHash(Latin1(password));
            key = hash.Take(8).ToArray();
            iv = hash.Skip(8).Take(8).ToArray();
        }

        public static string MagicOf(string password)
        {
            byte[] key, iv;
            KeyOf(password, out key, out iv);
            return Convert.ToBase64String(Crypt(Latin1(Magic), key, iv, true));
        }

        private static byte[] Latin1(string s)
        {
            return s.Select(c => (byte)c).ToArray();
        }

        private static byte[] Crypt(byte[] data, byte[] key, byte[] iv, bool encrypt)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros })
            {
                if (!encrypt && data.Length % 8 != 0)
                    throw new ServerException(8, "length " + data.Length + " is no multiple of 8");
                ICryptoTransform t = encrypt ? des.CreateEncryptor(key, iv) : des.CreateDecryptor(key, iv);
                return data.Length == 0 ? data : t.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static string Hex(byte[] hash)
        {
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        private static string Need(NameValueCollection q, string name)
        {
            string v = q[name];
            if (string.IsNullOrEmpty(v))
                throw new ServerException(7, "missing " + name);
            return v;
        }

        private static byte[] Xml(string xml)
        {
            return Latin1(xml);
        }

        private static string X(string s)
        {
            return SecurityElement.Escape(s ?? "");
        }

        private static byte[] Gzip(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                    gz.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Checks user and magic. A login (getcatmanversion, info) needs the current password;
        /// the session that changed the password may go on with the one before.
        /// </summary>
        private User Authenticate(NameValueCollection q, string mode, out byte[] key, out byte[] iv)
        {
            User user = State.FindUser(q["user"] ?? "");
            key = iv = null;
            if (user == null)
                throw new ServerException(1, "invalid login");
            PasswordChange change = State.Passwords(user.Name);
            string current = change == null ? user.Password : change.Password;
            bool login = mode == "getcatmanversion" || mode == "info";
            string magic = q["magic"] ?? "";
            string used = null;
            if (magic == MagicOf(current))
                used = current;
            else if (!login && change != null && change.Previous != null && magic == MagicOf(change.Previous))
                used = change.Previous;
            if (used == null)
                throw new ServerException(1, "invalid login");
            if (login && change != null && change.Previous != null)
            {
                change.Previous = null;
                State.Save();
            }
            KeyOf(used, out key, out iv);
            return user;
        }

        public byte[] Handle(NameValueCollection q, byte[] body, out byte[] key, out byte[] iv)
        {
            string mode = Need(q, "mode");
            User user = Authenticate(q, mode, out key, out iv);
            byte[] payload = null;
            if (q["cryptlen"] != null)
            {
                int len = int.Parse(q["cryptlen"]);
                payload = Crypt(body, key, iv, false);
                if (len > payload.Length)
                    throw new ServerException(8, "cryptlen " + len + " exceeds the data");
                payload = payload.Take(len).ToArray();
            }
            switch (mode)
            {
                case "getcatmanversion":
                    return Xml("<VERSION_INFO><VERSION_NR>1</VERSION_NR><VERSION_DATE>2026-01-01</VERSION_DATE><VERSION_URL>http://catman.example/download/</VERSION_URL><RELEASE_TYPE>release</RELEASE_TYPE><EXP_DUR>365</EXP_DUR><EXT>.exe</EXT></VERSION_INFO>");
                case "info":
                    return Info(user);
                case "listtrans":
                    return ListTransactions(user);
                case "removetrans":
                    RemoveTransaction(user, Need(q, "transaction"));
                    return Xml("<OK></OK>");
                case "download":
                    return Download(user, Need(q, "filename"));
                case "jobdata":
                    return JobData(user);
                case "packlogs":
                    return PackLogs(user, Need(q, "log_prefix"));
                case "downloadfile":
                    return DownloadFile(user, Need(q, "file"));
                case "newupload":
                    return NewUpload(user, q, payload);
                case "upload":
                    Upload(user, q, payload);
                    return Xml("<OK></OK>");
                case "uploadzippedimages":
                    UploadPictures(user, q, payload);
                    return Xml("<OK></OK>");
                case "updateusersettings":
                    if (q["action"] != "changepassword")
                        throw new ServerException(2, "unknown action " + q["action"]);
                    ChangePassword(user, Need(q, "newpwd"));
                    return Xml("<OK></OK>");
                case "updatejob":
                    UpdateJob(user, Need(q, "job"), Need(q, "action"), q["reason"] ?? "");
                    return Xml("<OK></OK>");
                default:
                    throw new ServerException(2, "unknown mode " + mode);
            }
        }

        private string PartnerName(Profile p, User user)
        {
            return State.FindUser(user.Role == "seller" ? p.Buyer : p.Seller).Company;
        }

        private string FileHash(string name)
        {
            return Hex(MD5.Create().ComputeHash(File.ReadAllBytes(Path.Combine(State.DataDir, name))));
        }

        private byte[] Info(User user)
        {
            StringBuilder sb = new StringBuilder("<CATALOG><USER_ROLE>" + user.Role + "</USER_ROLE><PERMISSION>" + X(user.Permission) + "</PERMISSION>");
            foreach (Profile p in State.ProfilesOf(user))
            {
                sb.Append("<PARTNER><ID>" + p.Id + "</ID><NAME>" + X(PartnerName(p, user)) + "</NAME><SERVER_ID>" + X(p.ServerId) + "</SERVER_ID>");
                sb.Append("<ARTICLE_CHANGE_PROFILE>" + X(p.ArticleChangeProfile) + "</ARTICLE_CHANGE_PROFILE>");
                sb.Append("<TEMPLATE><FILE>" + X(p.TemplateFile) + "</FILE><HASH>" + FileHash(p.TemplateFile) + "</HASH></TEMPLATE>");
                sb.Append("<ECLASS><FILE>" + X(p.EclassFile) + "</FILE><HASH>" + FileHash(p.EclassFile) + "</HASH></ECLASS>");
                foreach (var e in p.Extra)
                    sb.Append(e.ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
                sb.Append("</PARTNER>");
            }
            return Xml(sb.Append("</CATALOG>").ToString());
        }

        private Profile ProfileOf(User user, ulong id)
        {
            Profile p = State.ProfilesOf(user).FirstOrDefault(x => x.Id == id);
            if (p == null)
                throw new ServerException(3, "unknown partner " + id);
            return p;
        }

        private byte[] ListTransactions(User user)
        {
            StringBuilder sb = new StringBuilder("<OPEN>");
            foreach (Transaction t in State.Data.Transactions.Where(t => t.User == user.Name))
            {
                sb.Append("<TRANSACTION><ID>" + t.Id + "</ID><PARTNER>" + t.PartnerId + "</PARTNER><CREATED>" + t.Created + "</CREATED><PARTS>" + t.Parts + "</PARTS>");
                for (int i = 1; i <= t.Parts; i++)
                    if (!t.Received.Contains(i))
                        sb.Append("<PART>" + i + "</PART>");
                sb.Append("</TRANSACTION>");
            }
            return Xml(sb.Append("</OPEN>").ToString());
        }

        private Transaction TransactionOf(User user, string id)
        {
            Transaction t = State.Data.Transactions.FirstOrDefault(x => x.Id == id && x.User == user.Name);
            if (t == null)
                throw new ServerException(3, "unknown transaction " + id);
            return t;
        }

        private void RemoveTransaction(User user, string id)
        {
            Transaction t = TransactionOf(user, id);
            State.Data.Transactions.Remove(t);
            Directory.Delete(State.Dir("parts", t.Id), true);
            State.Save();
        }

        private byte[] Download(User user, string name)
        {
            if (!State.ProfilesOf(user).Any(p => p.TemplateFile == name || p.EclassFile == name))
                throw new ServerException(5, "no file " + name);
            return Gzip(File.ReadAllBytes(Path.Combine(State.DataDir, name)));
        }

        private IEnumerable<JobRecord> JobsOf(User user)
        {
            HashSet<ulong> ids = new HashSet<ulong>(State.ProfilesOf(user).Select(p => p.Id));
            return State.Data.Jobs.Where(j => ids.Contains(j.ProfileId));
        }

        private byte[] JobData(User user)
        {
            List<JobRecord> jobs = JobsOf(user).ToList();
            StringBuilder sb = new StringBuilder("<JOBTABLE><COUNT>" + jobs.Count + "</COUNT>");
            foreach (Profile p in State.ProfilesOf(user))
                sb.Append("<PARTNER><ID>" + p.Id + "</ID><NAME>" + X(PartnerName(p, user)) + "</NAME></PARTNER>");
            int n = 0;
            foreach (string s in jobs.Select(j => j.Status).Distinct())
                sb.Append("<STATUS><ID>" + (++n) + "</ID><NAME>" + s + "</NAME></STATUS>");
            foreach (JobRecord j in jobs)
            {
                Profile p = State.Profiles.First(x => x.Id == j.ProfileId);
                sb.Append("<JOB><ID>" + j.Id + "</ID><DATE>" + j.Date + "</DATE><SELLER>" + X(State.FindUser(p.Seller).Company) + "</SELLER><BUYER>" + X(State.FindUser(p.Buyer).Company) + "</BUYER>");
                sb.Append("<MODE>" + j.Mode + "</MODE><STATUS>" + j.Status + "</STATUS><LOG>" + j.Id + ".log</LOG><CHGLOG>" + j.Id + ".chglog</CHGLOG>");
                sb.Append("<ARTICLE_CHANGE_PROFILE_ID>" + X(p.ArticleChangeProfile) + "</ARTICLE_CHANGE_PROFILE_ID><SERVER_ID>" + X(p.ServerId) + "</SERVER_ID>");
                sb.Append("<NEW>" + j.New + "</NEW><UPDATE>" + j.Update + "</UPDATE><DELETE>" + j.Delete + "</DELETE>");
                foreach (HistoryEntry h in j.History)
                    sb.Append("<HISTORY><DATETIME>" + h.DateTime + "</DATETIME><STATUS>" + h.Status + "</STATUS><USER>" + X(h.User) + "</USER></HISTORY>");
                sb.Append("</JOB>");
            }
            return Xml(sb.Append("</JOBTABLE>").ToString());
        }

        private JobRecord JobOf(User user, string id)
        {
            JobRecord j = JobsOf(user).FirstOrDefault(x => x.Id == id);
            if (j == null)
                throw new ServerException(3, "unknown job " + id);
            return j;
        }

        // the job's log files, by the element names of packlogs
        private static readonly string[][] LogKinds =
        {
            new[] { "LOG", "log" }, new[] { "CHANGE_LOG", "chglog" }, new[] { "ARCHIVE_ZIP_LOG", "archive.zip" }, new[] { "XLS_LOG", "xls" }
        };

        private byte[] PackLogs(User user, string prefix)
        {
            JobRecord job = JobOf(user, prefix);
            StringBuilder sb = new StringBuilder("<LOG_DOWNLOAD>");
            foreach (string[] kind in LogKinds)
            {
                string file = Path.Combine(State.Dir("jobs"), job.Id + "." + kind[1]);
                if (!File.Exists(file))
                    continue;
                long size = new FileInfo(file).Length;
                sb.Append("<" + kind[0] + "_SIZE>" + size + "</" + kind[0] + "_SIZE>");
                int parts = (int)Math.Max(1, (size + LogPartSize - 1) / LogPartSize);
                for (int i = 1; i <= parts; i++)
                    sb.Append("<" + kind[0] + "><" + kind[0] + "_PART>" + i + "</" + kind[0] + "_PART><" + kind[0] + "_FILE_PART>" + job.Id + "." + kind[1] + "." + i + ".gz</" + kind[0] + "_FILE_PART></" + kind[0] + ">");
            }
            return Xml(sb.Append("</LOG_DOWNLOAD>").ToString());
        }

        private byte[] DownloadFile(User user, string token)
        {
            Match m = Regex.Match(token, @"^(\d+)\.(log|chglog|archive\.zip|xls)\.(\d+)\.gz$");
            if (!m.Success)
                throw new ServerException(5, "no file " + token);
            JobRecord job = JobOf(user, m.Groups[1].Value);
            byte[] all = File.ReadAllBytes(Path.Combine(State.Dir("jobs"), job.Id + "." + m.Groups[2].Value));
            int part = int.Parse(m.Groups[3].Value);
            return Gzip(all.Skip((part - 1) * LogPartSize).Take(LogPartSize).ToArray());
        }

        private static string Tag(string fragment, string tag)
        {
            Match m = Regex.Match(fragment, "<" + tag + ">(.*?)</" + tag + ">", RegexOptions.Singleline);
            if (!m.Success)
                throw new ServerException(7, "missing " + tag);
            return m.Groups[1].Value;
        }

        private byte[] NewUpload(User user, NameValueCollection q, byte[] payload)
        {
            if (user.Role != "seller")
                throw new ServerException(2, "only sellers upload catalogs");
            if (payload == null)
                throw new ServerException(7, "missing upload data");
            string fragment = new string(payload.Select(b => (char)b).ToArray());
            Profile p = ProfileOf(user, ulong.Parse(Tag(fragment, "PARTNER")));
            Transaction t = new Transaction
            {
                Id = "T" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + (State.Data.NextTransaction++).ToString("0000"),
                User = user.Name, PartnerId = p.Id, Hash = Tag(fragment, "HASH").ToLowerInvariant(), Parts = int.Parse(Tag(fragment, "PARTS")),
                FileName = Tag(fragment, "FILENAME"), FileType = Tag(fragment, "FILETYPE"), Created = Now()
            };
            State.Data.Transactions.Add(t);
            State.Dir("parts", t.Id);
            State.Save();
            return Xml("<TRANSACTION>" + t.Id + "</TRANSACTION>");
        }

        private void Upload(User user, NameValueCollection q, byte[] payload)
        {
            Transaction t = TransactionOf(user, Need(q, "transaction"));
            int part = int.Parse(Need(q, "part"));
            if (payload == null || part < 1 || part > t.Parts)
                throw new ServerException(7, "missing part data");
            if (Hex(MD5.Create().ComputeHash(payload)) != Need(q, "hash").ToLowerInvariant())
                throw new ServerException(6, "part " + part);
            File.WriteAllBytes(Path.Combine(State.Dir("parts", t.Id), part + ".bin"), payload);
            if (!t.Received.Contains(part))
                t.Received.Add(part);
            if (PartReceived != null)
                PartReceived(t, part);
            t.CatalogMode = q["catalogmode"] == "replace" ? "replace" : "update";
            t.Delay = q["delay"] ?? "";
            if (t.Received.Count == t.Parts)
                Complete(user, t);
            State.Save();
        }

        /// <summary>All parts are there: join, check, unzip, and make the job.</summary>
        private void Complete(User user, Transaction t)
        {
            string dir = State.Dir("parts", t.Id);
            byte[] gz;
            using (MemoryStream all = new MemoryStream())
            {
                for (int i = 1; i <= t.Parts; i++)
                {
                    byte[] part = File.ReadAllBytes(Path.Combine(dir, i + ".bin"));
                    all.Write(part, 0, part.Length);
                }
                gz = all.ToArray();
            }
            if (Hex(MD5.Create().ComputeHash(gz)) != t.Hash)
            {
                t.Received.Clear();
                throw new ServerException(6, "catalog " + t.FileName);
            }
            JobRecord job = new JobRecord
            {
                Id = (State.Data.NextJob++).ToString(), Date = Now(), Mode = t.CatalogMode, ProfileId = t.PartnerId,
                Delay = t.Delay, UploadedBy = user.Name, FileName = t.FileName, Status = "waiting-for-seller-commit"
            };
            string jobs = State.Dir("jobs");
            string catalog = Path.Combine(jobs, job.Id + ".catalog.xml");
            using (GZipStream unzip = new GZipStream(new MemoryStream(gz), CompressionMode.Decompress))
            using (FileStream fs = new FileStream(catalog, FileMode.Create))
                unzip.CopyTo(fs);

            List<Article> uploaded;
            try
            {
                uploaded = Catalogs.ReadBmecat(catalog);
            }
            catch (System.Xml.XmlException e)
            {
                throw new ServerException(5, "catalog is no BMEcat: " + e.Message);
            }
            List<Article> accepted = Catalogs.Load(Path.Combine(State.Dir("accepted"), t.PartnerId + ".xml"));
            List<Change> changes = Catalogs.Compare(accepted, uploaded, t.CatalogMode == "replace");
            job.New = changes.Count(c => c.Mode == "new");
            job.Update = changes.Count(c => c.Mode == "update");
            job.Delete = changes.Count(c => c.Mode == "delete");
            Catalogs.Save(Path.Combine(jobs, job.Id + ".articles.xml"), Catalogs.Apply(accepted, changes));

            List<string[]> rows = Catalogs.ChangeLogRows(changes, job.Date);
            Catalogs.WriteChangeLog(Path.Combine(jobs, job.Id + ".chglog"), rows);
            Catalogs.WriteChangeLogXls(Path.Combine(jobs, job.Id + ".xls"), rows);
            File.WriteAllText(Path.Combine(jobs, job.Id + ".log"), Catalogs.ErrorLog(uploaded), new UTF8Encoding(false));
            using (ZipArchive zip = ZipFile.Open(Path.Combine(jobs, job.Id + ".archive.zip"), ZipArchiveMode.Create))
                zip.CreateEntryFromFile(catalog, Path.GetFileName(t.FileName));

            // the new job replaces the unfinished one of the same partner (article change profile)
            Profile profile = State.Profiles.First(p => p.Id == t.PartnerId);
            foreach (JobRecord older in State.Data.Jobs.Where(j => !Terminal.Contains(j.Status)
                && State.Profiles.Any(p => p.Id == j.ProfileId && p.ArticleChangeProfile == profile.ArticleChangeProfile && p.ServerId == profile.ServerId)))
            {
                older.Status = "canceled-by-seller";
                older.History.Add(new HistoryEntry { DateTime = job.Date, Status = older.Status, User = user.Name });
            }
            job.History.Add(new HistoryEntry { DateTime = job.Date, Status = "catalogUploaded", User = user.Name });
            job.History.Add(new HistoryEntry { DateTime = job.Date, Status = job.Status, User = user.Name });
            State.Data.Jobs.Add(job);
            State.Data.Transactions.Remove(t);
            Directory.Delete(dir, true);
        }

        private void UploadPictures(User user, NameValueCollection q, byte[] payload)
        {
            string profile = Need(q, "artchngprofileid");
            if (!State.ProfilesOf(user).Any(p => p.ArticleChangeProfile == profile))
                throw new ServerException(3, "unknown article change profile " + profile);
            if (payload == null)
                throw new ServerException(7, "missing picture data");
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(payload), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                        using (Stream s = e.Open())
                            s.CopyTo(Stream.Null);
            }
            catch (InvalidDataException e)
            {
                throw new ServerException(5, "no readable ZIP: " + e.Message);
            }
            string dir = State.Dir("pictures", profile);
            string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Path.GetFileName(Need(q, "filename"));
            File.WriteAllBytes(Path.Combine(dir, name), payload);
        }

        private void ChangePassword(User user, string newPassword)
        {
            PasswordChange change = State.Passwords(user.Name);
            if (change == null)
                State.Data.Passwords.Add(change = new PasswordChange { User = user.Name, Password = user.Password });
            change.Previous = change.Password;
            change.Password = newPassword;
            State.Save();
        }

        /// <summary>
        /// Accept, refuse or abort: the seller accepts or refuses a job waiting for the seller's
        /// commit and aborts an open job; the buyer accepts or refuses one waiting for the buyer.
        /// </summary>
        private void UpdateJob(User user, string id, string action, string reason)
        {
            JobRecord job = JobOf(user, id);
            string next = null;
            bool seller = user.Role == "seller";
            if (seller && job.Status == "waiting-for-seller-commit" && action == "accept")
                next = "waiting-for-buyer-commit";
            else if (seller && job.Status == "waiting-for-seller-commit" && action == "refuse")
                next = "seller-rejected";
            else if (seller && action == "abort" && !Terminal.Contains(job.Status))
                next = "canceled-by-seller";
            else if (!seller && job.Status == "waiting-for-buyer-commit" && action == "refuse")
                next = "buyer-rejected";
            else if (!seller && job.Status == "waiting-for-buyer-commit" && action == "accept")
            {
                DateTime delay;
                bool later = DateTime.TryParse(job.Delay, CultureInfo.InvariantCulture, DateTimeStyles.None, out delay) && delay.Date > DateTime.Today;
                next = later ? "waiting-for-commit" : "finished";
                string jobs = State.Dir("jobs");
                File.Copy(Path.Combine(jobs, job.Id + ".articles.xml"), Path.Combine(State.Dir("accepted"), job.ProfileId + ".xml"), true);
            }
            if (next == null)
                throw new ServerException(2, action + " is not possible for job " + id + " (" + job.Status + ")");
            string now = Now();
            if (reason.Trim() != "")
                job.History.Add(new HistoryEntry { DateTime = now, Status = seller ? "sellerFeedback" : "buyerFeedback", User = user.Name + ": " + reason.Trim() });
            job.Status = next;
            job.History.Add(new HistoryEntry { DateTime = now, Status = next, User = user.Name });
            State.Save();
        }
    }
}
