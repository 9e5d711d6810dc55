/*
 * Represents one claim, filled either from a CLAIM element's attributes by ReadXml or from a
 * vicnclaims row by Read, and formatted as a tab-separated report line by Text. Status checks
 * compare the upper-cased status with four constants. UniqueTCN is derived from the TCN, and Fill
 * carries a changed status over from another claim with the same TCN.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using static Sql;
using Ref;

namespace ICN.GHP
{
    public class Claim : Sql.IdObject<Claim>
    {
        private string error_ = "";
        private string memberID_ = "";
        private string status_ = "";
        private ulong tcn_, uniqueTCN_;
        private float amount_;
        private string provider_ = "";
        private DTime startDate_, throughDate_, billDate_;

        private List<string> errors_ = new List<string>();

        public string Error
        {
            get { return error_; }
            set { error_ = value; }
        }
        public DTime BillDate
        {
            get { return billDate_; }
            set { billDate_ = value; }
        }
        /// <summary>
        /// ToUpper makes the check case-insensitive, so "Denied" matches sDenied.
        /// </summary>
        public bool IsDenied
        {

            get { return status_.ToUpper() == sDenied; }
        }
        public bool IsToBeDenied
        {
            get { return status_.ToUpper() == sToBeDenied; }
        }
        public bool IsPaid
        {
            get { return status_.ToUpper() == sPaid; }
        }
        public bool IsToBePaid
        {
            get { return status_.ToUpper() == sToBePaid; }
        }
        public ulong TCN
        {
            get { return tcn_; }
        }

        public string MemberID
        {
            get { return memberID_; }
            set { memberID_ = value; }
        }
        public string Status
        {
            get { return status_; }
            set { status_ = value; }
        }
        public const string sPaid = "PAID", sToBePaid = "TO BE PAID", sToBeDenied = "TO BE DENIED", sDenied = "DENIED";
        public float Amount
        {
            get { return amount_; }
            set { amount_ = value; }
        }
        public DTime StartDate
        {
            get { return startDate_; }
            set { startDate_ = value; }
        }
        public DTime ThroughDate
        {
            get { return throughDate_; }
            set { throughDate_ = value; }
        }
        public string ProviderId
        {
            get { return provider_; }
            set { provider_ = value; }
        }

        /// <summary>
        /// The value is computed on first read and cached. A result of 0 counts as not yet
        /// computed, so a zero TCN is recomputed on every read.
        /// </summary>
        public ulong UniqueTCN
        {
            get
            {
                if (uniqueTCN_ == 0)
                {
                    uniqueTCN_ = UTCN;
                }
                return uniqueTCN_;
            }
        }

        /// <summary>
        /// When digits 11 and 12 of the TCN read "31", the result is the TCN minus 100000;
        /// 1234567890315 gives 1234567790315. Any other TCN is returned unchanged. A nonzero TCN
        /// needs at least 12 digits, or Substring throws.
        /// </summary>
        private ulong UTCN
        {
            get
            {
                ulong r = tcn_;
                if (tcn_ > 0 && tcn_.ToString().Substring(10, 2) == "31")
                {
                    r = tcn_ - 100000;
                }
                return r;
            }
        }
        /// <summary>
        /// Refreshes the cached UniqueTCN from the current tcn_.
        /// </summary>
        public override bool InitMembers(System.Data.IDbConnection conn, System.Data.IDbTransaction tran)
        {
            uniqueTCN_ = UTCN;
            return true;
        }

        private ulong oldtcn_;

        public ulong VoidedTCN
        {
            get { return oldtcn_; }
        }

        /// <summary>
        /// A missing oldtcn, tcn, amount or error_code leaves its field unchanged, while a missing
        /// status becomes "". Dates are parsed as MM/dd/yyyy with "/" separators.
        /// </summary>
        public bool ReadXml(XmlTextReader r)
        {

            string s = r.GetAttribute("oldtcn");
            if (s != null)
            {
                oldtcn_ = Convert.ToUInt64(s);
            }

            s = r.GetAttribute("tcn");
            if (s != null)
            {
                tcn_ = Convert.ToUInt64(s);
            }
            s = r.GetAttribute("startDate");
            startDate_ = DTime.fromMMddyyyy(s, "/");
            s = r.GetAttribute("throughDate");
            throughDate_ = DTime.fromMMddyyyy(s, "/");
            status_ = r.GetAttribute("status") ?? "";

            s = r.GetAttribute("amount");
            if (s != null)
            {
                // Drops "$" and reads surrounding parentheses as a negative sign. "($12.50)"
                // becomes "(12.50)", is marked minus, is trimmed to "12.50" and is stored negated.
                s = s.Trim().Replace("$", "");
                bool minus = s.StartsWith("(") && s.EndsWith(")");
                s = s.Trim(new[] { ')', '(' });
                amount_ = (float)CommonUtils.ToDouble(s) * (minus ? -1 : 1);
            }
            s = r.GetAttribute("error_code");
            if (s != null)
            {
                error_ = s;
            }


            // Consumes child nodes up to </CLAIM> so the caller resumes after this claim; a
            // self-closing <CLAIM/> has none.
            if (r.IsEmptyElement)
                return true;
            while (r.Read())
            {
                if (r.Name == "CLAIM" && r.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
            }
            return true;
        }
        private DateTime daterecord_;

        public DateTime Updated
        {
            get { return daterecord_; }
        }
        /// <summary>
        /// Reads the stored columns, including the daterecord timestamp behind Updated; billDate_
        /// and error_ are not read here. Any exception gives false.
        /// </summary>
        public override bool Read(IDataReader r)
        {
            try
            {
                ReadUInt(r, "id", ref id_);
                ReadString(r, "provider", ref provider_, "");
                ReadULong(r, "tcn", ref tcn_);
                ReadString(r, "member", ref memberID_);
                ReadDTime(r, "startDate", ref startDate_);
                ReadDTime(r, "throughDate", ref throughDate_);
                ReadString(r, "status", ref status_);
                ReadFloat(r, "amount", ref amount_);
                ReadDateTime(r, "daterecord", ref daterecord_);
                return (true);
            }
            catch (Exception ex)
            {

            }
            return false;
        }
        private bool changed_;

        /// <summary>
        /// Only a claim with the same TCN and a different status is applied: its status is copied
        /// over and this claim is marked changed.
        /// </summary>
        public void Fill(Claim c)
        {
            if (c.tcn_ == tcn_ && status_ != c.status_)
            {
                changed_ = true;
                status_ = c.status_;
            }
        }
        /// <summary>
        /// Both ends of the range are inclusive on the date part of startDate, and rows come back
        /// ordered by icn.
        /// </summary>
        public static bool LoadList(IDbConnection conn, IDbTransaction tran, DateTime from, DateTime to, BaseObject<Claim>.List_t result)
        {

            return LoadList(SqlMacros.QueryCommand(String.Format("select * from vicnclaims where  date(startDate) >= {0} and date(startDate) <= {1} order by icn", from.Date.SqlValue(), to.Date.SqlValue()), conn, tran), result);
        }
        /// <summary>
        /// The columns are provider, amount, status, TCN, start date, and then the bill date when
        /// one is set. An amount below zero prints VOID in place of the status.
        /// </summary>
        public string Text
        {
            get
            {
                string s = provider_;
                s += "\t";
                s += amount_.ToString();
                s += "\t";

                if (amount_ < 0)
                    s += "VOID\t";
                else
                {
                    s += status_;
                    // A status under five characters gets an extra tab to keep the columns
                    // aligned, so "PAID" is followed by two tabs and "DENIED" by one.
                    if (status_.Length < 5)
                        s += "\t";
                }
                s += "\t";
                s += tcn_.ToString();
                s += "    ";
                s += DTime.ToMMddyyyy(startDate_, "/");
                s += "    ";
                if (billDate_ != null)
                    s += DTime.ToMMddyyyy(billDate_, "/");
                return s;
            }
        }


    }

}
