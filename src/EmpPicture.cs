using System.Data;
using System.Drawing;
using System.IO;

/// <summary>
/// Employees' photos (employee_pictures).
/// </summary>
public static class EmpPicture
{
    // null when the employee has no photo
    public static Image Get(uint employeeId)
    {
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            IDbCommand cmd = SqlMacros.QueryCommand("select picture from employee_pictures where employee = @p0", conn);
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = "@p0";
            p.Value = employeeId;
            cmd.Parameters.Add(p);
            byte[] data = cmd.ExecuteScalar() as byte[];
            return data == null ? null : Image.FromStream(new MemoryStream(data));
        }
    }
}
