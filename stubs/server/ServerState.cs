// Part of the catalog server stand-in: its users, profiles and the state it keeps in files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace CatalogServer
{
    /// <summary>
    /// Loads users and partner profiles once from server.xml in the data folder. Counters, password
    /// changes, transactions and jobs are held in a StateData that is read from state.xml in the
    /// state folder, or starts empty when that file is absent. Save writes this data to
    /// state.xml.new first and then copies it over state.xml. Dir creates and returns folders below
    /// the state folder.
    /// </summary>
    public class User
    {
        public string Name, Password, Role, Permission, Company;
    }

    /// <summary>A partner profile: one seller delivering catalogs to one buyer.</summary>
    public class Profile
    {
        public ulong Id;
        public string Seller, Buyer, ServerId, ArticleChangeProfile, TemplateFile, EclassFile;
        // further info elements (unit map, image settings, flags), sent as they are
        public List<XElement> Extra = new List<XElement>();
    }

    public class HistoryEntry
    {
        public string DateTime, Status, User;
    }

    public class JobRecord
    {
        public string Id, Date, Mode, Status, Delay, UploadedBy, FileName;
        public ulong ProfileId;
        public int New, Update, Delete;
        public List<HistoryEntry> History = new List<HistoryEntry>();
    }

    public class Transaction
    {
        public string Id, User, Hash, FileName, FileType, Created, CatalogMode, Delay;
        public ulong PartnerId;
        public int Parts;
        public List<int> Received = new List<int>();
    }

    public class PasswordChange
    {
        public string User, Password, Previous;
    }

    /// <summary>What the server keeps between runs, in state.xml under the state folder.</summary>
    public class StateData
    {
        public int NextJob = 1001, NextTransaction = 1;
        public List<PasswordChange> Passwords = new List<PasswordChange>();
        public List<Transaction> Transactions = new List<Transaction>();
        public List<JobRecord> Jobs = new List<JobRecord>();
    }

    public class ServerState
    {
        public readonly string DataDir, StateDir;
        public readonly List<User> Users = new List<User>();
        public readonly List<Profile> Profiles = new List<Profile>();
        public StateData Data;

        public ServerState(string dataDir, string stateDir)
        {
            DataDir = dataDir;
            StateDir = stateDir;
            XElement root = XElement.Load(Path.Combine(dataDir, "server.xml"));
            foreach (XElement u in root.Elements("USER"))
                Users.Add(new User { Name = (string)u.Element("NAME"), Password = (string)u.Element("PASSWORD"), Role = (string)u.Element("ROLE"), Permission = (string)u.Element("PERMISSION"), Company = (string)u.Element("COMPANY") });
            string[] known = { "ID", "SELLER", "BUYER", "SERVER_ID", "ARTICLE_CHANGE_PROFILE", "TEMPLATE", "ECLASS" };
            foreach (XElement p in root.Elements("PROFILE"))
                Profiles.Add(new Profile
                {
                    Id = (ulong)p.Element("ID"), Seller = (string)p.Element("SELLER"), Buyer = (string)p.Element("BUYER"),
                    ServerId = (string)p.Element("SERVER_ID"), ArticleChangeProfile = (string)p.Element("ARTICLE_CHANGE_PROFILE"),
                    TemplateFile = (string)p.Element("TEMPLATE"), EclassFile = (string)p.Element("ECLASS"),
                    Extra = p.Elements().Where(e => !known.Contains(e.Name.LocalName)).ToList()
                });
            Directory.CreateDirectory(stateDir);
            string file = Path.Combine(stateDir, "state.xml");
            if (File.Exists(file))
                using (FileStream fs = File.OpenRead(file))
                    Data = (StateData)new XmlSerializer(typeof(StateData)).Deserialize(fs);
            else
                Data = new StateData();
        }

        public void Save()
        {
            string file = Path.Combine(StateDir, "state.xml");
            using (FileStream fs = new FileStream(file + ".new", FileMode.Create))
                new XmlSerializer(typeof(StateData)).Serialize(fs, Data);
            File.Copy(file + ".new", file, true);
            File.Delete(file + ".new");
        }

        public string Dir(params string[] parts)
        {
            string dir = Path.Combine(new[] { StateDir }.Concat(parts).ToArray());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public User FindUser(string name)
        {
            return Users.FirstOrDefault(u => u.Name == name);
        }

        public PasswordChange Passwords(string user)
        {
            return Data.Passwords.FirstOrDefault(p => p.User == user);
        }

        /// <summary>The profiles the user works with, as seller or as buyer.</summary>
        public IEnumerable<Profile> ProfilesOf(User user)
        {
            return Profiles.Where(p => user.Role == "seller" ? p.Seller == user.Name : p.Buyer == user.Name);
        }
    }
}
