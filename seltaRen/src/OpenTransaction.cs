using System.Collections.Generic;

namespace seltaRen
{
    /// <summary>
    /// An upload on the server whose parts have not all arrived yet (mode listtrans).
    /// </summary>
    public class OpenTransaction
    {
        public string transId;
        public ulong partnerId;
        public string partnerName;
        public string created;
        public int parts;
        // 1-based numbers of the parts the server still needs
        public List<int> missingParts = new List<int>();
    }
}
