/*
 * Groups a catalog definition, a string value and a line number into one plain object.
 */
namespace seltaRen
{
    class BmeReqData
    {
        public CatalogDefinition cd;
        public string value;
        public int line;

        public BmeReqData(CatalogDefinition cd, string value, int line)
        {
            this.cd = cd;
            this.value = value;
            this.line = line;
        }
    }
}
