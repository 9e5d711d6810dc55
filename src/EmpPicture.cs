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
        byte[] data;
        using (IDbConnection conn = DBUtils.OpenConnection)
            data = DomainQuery.Command("select picture from employee_pictures where employee = @p0", conn, employeeId).ExecuteScalar() as byte[];
        return data == null ? null : Image.FromStream(new MemoryStream(data));
    }
}
