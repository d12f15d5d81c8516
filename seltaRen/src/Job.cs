using System.Collections.Generic;

namespace seltaRen
{
    /// <summary>
    /// One catalog job as sent by the server (mode jobdata).
    /// </summary>
    public class Job
    {
        public string m_date;
        public string m_seller;
        public string m_buyer;
        public string m_mode;
        // localized status text
        public string m_status;
        public string m_id;
        public string m_log;
        public string m_chglog;
        public string m_articleChangeProfile;
        public string m_new;
        public string m_update;
        public string m_delete;
        // raw status as the server sends it
        public string m_origStatus;
        public string m_serverId;
        public List<Dictionary<string, string>> m_jobHistory = new List<Dictionary<string, string>>();

        public Job(string date, string seller, string buyer, string mode, string status, string id, string log, string chglog,
            string articleChangeProfile, string jobNew, string jobUpdate, string jobDelete, string origStatus, string serverId)
        {
            m_date = date;
            m_seller = seller;
            m_buyer = buyer;
            m_mode = mode;
            m_status = status;
            m_id = id;
            m_log = log;
            m_chglog = chglog;
            m_articleChangeProfile = articleChangeProfile;
            m_new = jobNew;
            m_update = jobUpdate;
            m_delete = jobDelete;
            m_origStatus = origStatus;
            m_serverId = serverId;
        }
    }

    public enum JobStatusEnum
    {
        OpenJobs,
        FinishedJobs,
        AllJobs
    }

    /// <summary>
    /// Entry of the job filter combo box: the shown text and the filter it stands for.
    /// </summary>
    public class JobStatus
    {
        private string m_text;
        private JobStatusEnum m_status;

        public JobStatus(string text, JobStatusEnum status)
        {
            m_text = text;
            m_status = status;
        }

        public JobStatusEnum Status
        {
            get { return m_status; }
        }

        public override string ToString()
        {
            return m_text;
        }
    }
}
