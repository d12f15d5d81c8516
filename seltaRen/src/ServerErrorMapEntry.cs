namespace seltaRen
{
    /// <summary>
    /// Maps a server error code (E0nn) to an Errors resource key. Extended entries get the
    /// server's own text appended.
    /// </summary>
    public class ServerErrorMapEntry
    {
        public int code;
        public bool extended;
        public string text;

        public ServerErrorMapEntry(int code, bool extended, string text)
        {
            this.code = code;
            this.extended = extended;
            this.text = text;
        }
    }
}
