using System.Collections.Generic;

public partial class Client
{
    /// <summary>
    /// A care plan of the client (client_ccp): its form version from its date on. The plan's
    /// coded field values (client_ccp_records, owner = the plan's id) are read with it and are
    /// members of the plan.
    /// </summary>
    public class CCP : Common.DataItem
    {
        private Dictionary<string, DataRecord> records_;

        protected override string DBTable()
        {
            return "client_ccp";
        }

        protected override void AfterRead()
        {
            records_ = CCPRecordManager.Manager.Load(getUInt("id"));
            foreach (KeyValuePair<string, DataRecord> r in records_)
                set(r.Key, r.Value.Value);
        }

        public int Version { get { return getInt("version"); } }
        public uint Owner { get { return getUInt("client"); } }

        /// <summary>
        /// The value of a code; null when the plan has none.
        /// </summary>
        public DataRecord Record(string code)
        {
            DataRecord r;
            return records_.TryGetValue(code, out r) ? r : null;
        }

        public string RecordValue(string code)
        {
            return Record(code)?.Value ?? "";
        }
    }
}
