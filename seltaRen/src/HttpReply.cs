namespace seltaRen
{
    /// <summary>
    /// Result of Globals.sendHttpRequest: the decrypted reply body, or the (translated) error.
    /// </summary>
    public class HttpReply
    {
        public byte[] reply = null;
        public bool success = false;
        public string errMsg = null;
        // true when errMsg was taken from Globals.serverErrorMap
        public bool translatedError = false;
    }
}
