namespace SELRABEX.Entities.Persistence
{
    /// <summary>
    /// An audit row of the history table: which record of which kind changed, how, by whom.
    /// </summary>
    public class HistoryRecord
    {
        public HistoryRecord(uint objectId, uint historyType, string text, uint userId, int refValue)
        {
            objectId_ = objectId;
            type_ = historyType;
            text_ = text;
            userId_ = userId;
            refValue_ = refValue;
        }

        // a null text records a deletion
        public string DBInsertQuery
        {
            get
            {
                return string.Format("insert into history(objectId,type,text,userId,refValue) values({0},{1},{2},{3},{4})",
                    objectId_, type_, SqlMacros.SqlValue(text_), userId_, refValue_);
            }
        }

        private readonly uint objectId_, type_, userId_;
        private readonly string text_;
        private readonly int refValue_;
    }
}
