/*
 * Holds one verification log line: LogType tells an error from a warning, and LogEntry keeps row,
 * SupplierAid, element, error code and description as public fields.
 */
namespace seltaRen
{
    public enum LogType
    {
        Error,
        Warning
    }

    /// <summary>
    /// One line of the verification log.
    /// </summary>
    public class LogEntry
    {
        public LogType Type;
        public int LineNumber;
        public string SupplierAid;
        public string Element;
        // Errors resource key
        public string ErrorCode;
        public string Description;

        public LogEntry(LogType type, int row, string supplierAid, string element, string errorCode, string description)
        {
            Type = type;
            // The constructor's row argument is stored as LineNumber.
            LineNumber = row;
            SupplierAid = supplierAid;
            Element = element;
            ErrorCode = errorCode;
            Description = description;
        }
    }
}
