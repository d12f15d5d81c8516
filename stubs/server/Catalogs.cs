// Part of the catalog server stand-in: reads the articles of an uploaded BMEcat catalog,
// compares them with the partner's accepted catalog and writes the job's logs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace CatalogServer
{
    public class Article
    {
        public string Aid, BuyerAid, Description, DescriptionLong, Keywords, DeliveryTime, Remarks, OrderUnit, NoCuPerOu, SpecialTreatment, SpecialTreatmentType, Mode;
        public double? Price;
    }

    public class Change
    {
        public string Mode;
        public Article Now, Before;
    }

    public static class Catalogs
    {
        private static string Text(XElement e, string name)
        {
            XElement found = e.Descendants().FirstOrDefault(d => d.Name.LocalName == name);
            return found == null ? "" : found.Value.Trim();
        }

        /// <summary>Every ARTICLE (BMEcat 1.2) or PRODUCT (2005) with its supplier id.</summary>
        public static List<Article> ReadBmecat(string path)
        {
            // The byte order mark decides the encoding: the client's cleaned catalog is UTF-16
            // while its declaration still names the source's encoding.
            XDocument doc;
            using (StreamReader reader = new StreamReader(path, Encoding.UTF8, true))
                doc = XDocument.Load(reader);
            List<Article> articles = new List<Article>();
            foreach (XElement a in doc.Descendants().Where(d => d.Name.LocalName == "ARTICLE" || d.Name.LocalName == "PRODUCT"))
            {
                string aid = Text(a, "SUPPLIER_AID");
                if (aid == "") aid = Text(a, "SUPPLIER_PID");
                if (aid == "") continue;
                string price = Text(a, "PRICE_AMOUNT");
                double p;
                XElement stc = a.Descendants().FirstOrDefault(d => d.Name.LocalName == "SPECIAL_TREATMENT_CLASS");
                articles.Add(new Article
                {
                    Aid = aid, BuyerAid = Text(a, "BUYER_AID"), Description = Text(a, "DESCRIPTION_SHORT"), DescriptionLong = Text(a, "DESCRIPTION_LONG"),
                    Keywords = string.Join(",", a.Descendants().Where(d => d.Name.LocalName == "KEYWORD").Select(k => k.Value.Trim())),
                    DeliveryTime = Text(a, "DELIVERY_TIME"), Remarks = Text(a, "REMARKS"), OrderUnit = Text(a, "ORDER_UNIT"), NoCuPerOu = Text(a, "NO_CU_PER_OU"),
                    SpecialTreatment = stc == null ? "" : stc.Value.Trim(), SpecialTreatmentType = stc == null ? "" : (string)stc.Attribute("type") ?? "",
                    Mode = ((string)a.Attribute("mode") ?? "").ToLowerInvariant(),
                    Price = double.TryParse(price, NumberStyles.Float, CultureInfo.InvariantCulture, out p) ? p : (double?)null
                });
            }
            return articles;
        }

        /// <summary>
        /// New and changed articles against the accepted ones; with replace, accepted articles
        /// missing from the upload are deleted, with update only those marked mode="delete".
        /// </summary>
        public static List<Change> Compare(List<Article> accepted, List<Article> uploaded, bool replace)
        {
            Dictionary<string, Article> before = accepted.GroupBy(a => a.Aid).ToDictionary(g => g.Key, g => g.Last());
            List<Change> changes = new List<Change>();
            HashSet<string> seen = new HashSet<string>();
            foreach (Article a in uploaded)
            {
                Article old;
                before.TryGetValue(a.Aid, out old);
                seen.Add(a.Aid);
                if (a.Mode == "delete")
                {
                    if (old != null) changes.Add(new Change { Mode = "delete", Now = old, Before = old });
                }
                else if (old == null)
                    changes.Add(new Change { Mode = "new", Now = a });
                else if (Marks(a, old).Any(m => m != ""))
                    changes.Add(new Change { Mode = "update", Now = a, Before = old });
            }
            if (replace)
                foreach (Article old in accepted.Where(o => !seen.Contains(o.Aid)))
                    changes.Add(new Change { Mode = "delete", Now = old, Before = old });
            return changes;
        }

        /// <summary>The catalog as it is once the job is accepted.</summary>
        public static List<Article> Apply(List<Article> accepted, List<Change> changes)
        {
            Dictionary<string, Article> result = accepted.GroupBy(a => a.Aid).ToDictionary(g => g.Key, g => g.Last());
            foreach (Change c in changes)
            {
                if (c.Mode == "delete") result.Remove(c.Now.Aid);
                else result[c.Now.Aid] = c.Now;
            }
            return result.Values.ToList();
        }

        // X for each of the nine marked fields that differs
        private static string[] Marks(Article now, Article old)
        {
            Func<string, string, string> m = (a, b) => a == b ? "" : "X";
            return new[]
            {
                m(now.Keywords, old.Keywords), m(now.Description, old.Description), m(now.DescriptionLong, old.DescriptionLong),
                m(now.DeliveryTime, old.DeliveryTime), m(now.Remarks, old.Remarks), m(now.OrderUnit, old.OrderUnit),
                m(now.NoCuPerOu, old.NoCuPerOu), m(now.SpecialTreatment, old.SpecialTreatment), m(now.SpecialTreatmentType, old.SpecialTreatmentType),
                now.Price == old.Price ? "" : "X"
            };
        }

        private static string Num(double? d)
        {
            return d.HasValue ? Math.Round(d.Value, 4).ToString(CultureInfo.InvariantCulture) : "0";
        }

        public static readonly string[] ChangeLogColumns =
        {
            "a_request_date", "a_mode", "a_supplier_aid", "a_buyer_aid", "a_description_short", "a_mark_keywords", "a_mark_description_short",
            "a_mark_description_long", "a_mark_delivery_time", "a_mark_remarks", "a_mark_order_unit", "a_mark_no_cu_per_ou",
            "a_mark_special_treatment_class", "a_mark_special_treatment_class_type", "a_new_price", "a_old_price", "a_changed_price_amount",
            "a_changed_price_percent"
        };

        /// <summary>The change log rows: tab-separated, prices with a '.' decimal point.</summary>
        public static List<string[]> ChangeLogRows(List<Change> changes, string date)
        {
            List<string[]> rows = new List<string[]>();
            foreach (Change c in changes)
            {
                string[] marks = c.Mode == "update" ? Marks(c.Now, c.Before) : new string[10].Select(x => "").ToArray();
                double? newPrice = c.Mode == "delete" ? null : c.Now.Price;
                double? oldPrice = c.Before == null ? null : c.Before.Price;
                double amount = (newPrice ?? 0) - (oldPrice ?? 0);
                double percent = oldPrice.HasValue && oldPrice.Value != 0 ? amount * 100 / oldPrice.Value : 0;
                List<string> row = new List<string> { date, c.Mode, c.Now.Aid, c.Now.BuyerAid, c.Now.Description };
                row.AddRange(marks.Take(9));
                row.AddRange(new[] { Num(newPrice), Num(oldPrice), Num(amount), Num(percent) });
                rows.Add(row.ToArray());
            }
            return rows;
        }

        public static void WriteChangeLog(string path, List<string[]> rows)
        {
            StringBuilder sb = new StringBuilder(string.Join("\t", ChangeLogColumns) + "\n");
            foreach (string[] r in rows)
                sb.Append(string.Join("\t", r.Select(v => v.Replace("\t", " ").Replace("\n", " "))) + "\n");
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        /// <summary>The change log as a workbook, one sheet.</summary>
        public static void WriteChangeLogXls(string path, List<string[]> rows)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("ArticleChangeLog");
            IRow header = sheet.CreateRow(0);
            for (int i = 0; i < ChangeLogColumns.Length; i++)
                header.CreateCell(i).SetCellValue(ChangeLogColumns[i]);
            for (int r = 0; r < rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int i = 0; i < rows[r].Length; i++)
                    row.CreateCell(i).SetCellValue(rows[r][i]);
            }
            using (FileStream fs = new FileStream(path, FileMode.Create))
                book.Write(fs);
        }

        /// <summary>The error log: articles the buyer cannot take over as they are.</summary>
        public static string ErrorLog(List<Article> uploaded)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var dup in uploaded.GroupBy(a => a.Aid).Where(g => g.Count() > 1))
                sb.AppendLine("Artikel " + dup.Key + ": mehrfach im Katalog (" + dup.Count() + "x)");
            foreach (Article a in uploaded.Where(a => a.Mode != "delete" && !a.Price.HasValue))
                sb.AppendLine("Artikel " + a.Aid + ": kein Preis angegeben");
            return sb.ToString();
        }

        public static void Save(string path, List<Article> articles)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
                new XmlSerializer(typeof(List<Article>)).Serialize(fs, articles);
        }

        public static List<Article> Load(string path)
        {
            if (!File.Exists(path))
                return new List<Article>();
            using (FileStream fs = File.OpenRead(path))
                return (List<Article>)new XmlSerializer(typeof(List<Article>)).Deserialize(fs);
        }
    }
}
