using System.Collections.Generic;

namespace seltaRen
{
    /// <summary>
    /// A feature with variants (VARIANTS#name#order column): supplement -> value.
    /// </summary>
    public class FeatureVariant
    {
        public int ViewOrder;
        public string Name;
        public Dictionary<string, string> Variants;

        public FeatureVariant(int viewOrder, string name, Dictionary<string, string> variants)
        {
            ViewOrder = viewOrder;
            Name = name;
            Variants = variants;
        }
    }
}
