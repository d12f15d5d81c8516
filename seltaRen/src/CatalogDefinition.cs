/*
 * Holds one article definition from the offline catalog: names, format, error, requirement and
 * warning texts, a bit set of flags, a sort position and a hashtable of values. Instances sort by
 * order through CompareTo. cleanup turns empty strings in five of the text fields into null, so
 * later null checks treat blank input as missing.
 */
namespace seltaRen
{
    using System;
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    ///    Nicht ganz sauberer Container für Artikeldefinitionen aus dem
    ///    Offline-Katalog
    /// </summary>
    public class CatalogDefinition : IComparable
    {
        public string deName;
        public string orgName;
        public string format;
        public string error;
        public string requires;
        public string warning_format;
        public string warning_text;
        /// <summary>
        /// flags combines the flag constants below by bitwise OR; order is the only key CompareTo
        /// uses.
        /// </summary>
        public int flags, order;
        public Hashtable values = new Hashtable();

        /// <summary>
        /// Each flag is a distinct power of two, so flags can be combined and tested with bit
        /// masks; for example flagUnit | flagMandatory gives 2 + 64 = 66.
        /// </summary>
        public static int flagEclass = 1;
        public static int flagUnit = 2;
        public static int flagUnitEmpty = 4;
        public static int flagUnique = 8;
        public static int flagPriceType = 16;
        public static int flagTranslation = 32;
        public static int flagMandatory = 64;
        public static int flagOADate = 128;
        public static int flagArticleChargeCustom = 256;
        public static int flagAllowMultiple = 512;

        public CatalogDefinition()
            : base()
        {
            deName = orgName = format = error = requires = null;
            flags = order = 0;
        }

        public CatalogDefinition(string deName,
            string orgName,
            string format,
            string error,
            string requires,
            int flags,
            int order) : base()
        {
            this.deName = deName;
            this.orgName = orgName;
            this.format = format;
            this.error = error;
            this.requires = requires;
            this.flags = flags;
            this.order = order;
        }

        /// <summary>
        /// Only these five fields are normalised; warning_format and warning_text keep empty
        /// strings.
        /// </summary>
        public void cleanup()
        {
            if (deName != null && deName.Length == 0) deName = null;
            if (orgName != null && orgName.Length == 0) orgName = null;
            if (format != null && format.Length == 0) format = null;
            if (error != null && error.Length == 0) error = null;
            if (requires != null && requires.Length == 0) requires = null;
        }

        public int CompareTo(Object obj)
        {
            // A null or any other type fails the is test and raises an ArgumentException with a
            // localized message.
            if (obj is CatalogDefinition)
                return order.CompareTo(((CatalogDefinition)obj).order);
            else
                throw new ArgumentException(Globals.RessourceHandler.GetError("notACatalogDef"));
        }
    }

}
