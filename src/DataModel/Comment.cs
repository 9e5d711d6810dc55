/*
 * Lists the comment categories with their display labels and loads the comments of one category
 * from the comments table as id/name items. The label map is built once, on the first read of
 * Types, and then reused; Reflector holds nothing.
 */
using System;
using static Sql;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace DataModel
{
    public class Comment
    {
        private static Dictionary<Type, string> types_;
        public static Dictionary<Type, string> Types
        {
            get
            {
                if (types_ == null)
                {

                    types_ = new Dictionary<Type, string>();
                    types_.Add(Type.CCNF_MIF, "CCNF / MIF");
                    types_.Add(Type.ProgressNotes, "Progress Notes");
                    types_.Add(Type.APR, "APR");
                    types_.Add(Type.AssMonth, "AssMonth");
                    types_.Add(Type.CarePlan, "CarePlan");
                }
                return types_;
            }
        }
        public enum Type
        {
            CCNF_MIF = 1,
            ProgressNotes = 2,
            APR = 3,
            AssMonth = 4,
            CarePlan = 5,
        }
        public static bool LoadList(Type type, IDbConnection conn, IDbTransaction tran, BaseObject<DictItem>.List_t res)
        {
            // The category's integer value goes straight into the query, so ProgressNotes gives
            // "type = 2". Rows come back ordered by gr, then id.
            return BaseObject<DictItem>.LoadList(SqlMacros.QueryCommand(string.Format("select id,text as name from comments where type = {0} order by gr,id asc", (int)type), conn, tran), res);
        }
    }
    public class Reflector
    {
        public Reflector()
        {

        }

    }

}
