/*
 * Reads users from the userlist table. CommonUser wraps one row and tests its comma-separated
 * roles. CommonUserService finds rows by name or id through one shared query, and keeps the
 * configured user once it has been found.
 */
using System.Configuration;
using System.Data;
using System.Linq;

namespace KDC.Persistence.Facade.Common
{
    /// <summary>
    /// A row of userlist; roles are kept comma separated.
    /// </summary>
    public class CommonUser : Sql.IdObject<CommonUser>
    {
        protected override string DBTable()
        {
            return "userlist";
        }

        public int UserId { get { return (int)Id; } }
        public string Name { get { return getString("name"); } }

        public bool HasRole(string role)
        {
            // Each role is trimmed before the exact, case-sensitive comparison, so "admin,
            // screening" holds "screening".
            return getString("roles").Split(',').Select(r => r.Trim()).Contains(role);
        }
    }

    /// <summary>
    /// The program's user: the userlist row named by the setting CurrentUser, read once.
    /// </summary>
    public class CommonUserService
    {
        private static CommonUser current_;

        protected CommonUserService()
        {
        }

        public static CommonUser Current
        {
            get
            {
                // Only a found user is kept: if CurrentUser names no row, current_ stays null and
                // the query runs again on each read.
                if (current_ == null)
                    current_ = Find("name", ConfigurationManager.AppSettings["CurrentUser"]);
                return current_;
            }
        }

        /// <summary>
        /// "" for an unknown user.
        /// </summary>
        public static string GetUserName(int userId)
        {
            CommonUser u = Find("id", userId);
            return u == null ? "" : u.Name;
        }

        private static CommonUser Find(string column, object value)
        {
            CommonUser u = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                CommonUser.LoadOne(DomainQuery.Command("select * from userlist where " + column + " = @p0", conn, value), ref u);
            return u;
        }
    }
}

namespace TELBELIA.Persistence.Facade.Common
{
    public class CommonUserService : KDC.Persistence.Facade.Common.CommonUserService
    {
    }
}
