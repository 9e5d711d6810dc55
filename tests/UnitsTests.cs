/*
 * Checks that UnitsReportForm totals the selrabex and rn visits of a date range by department,
 * month and status, newest month first. It uses a subclass that sets the form's two pickers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class UnitsTests
{
    // the form on a range of its own
    class UnitsForm : SELRABEX.UnitsReportForm
    {
        public UnitsForm(DateTime from, DateTime to)
        {
            dtpUnitsFrom.Value = from;
            dtpUnitsTo.Value = to;
        }
    }

    [Fact]
    public void TheFormShowsUnitsPerDepartmentAndMonthNewestFirst()
    {
        Db.Exec("delete from selrabex_visits where date between '2001-01-01' and '2001-03-31'");
        Db.Exec("delete from rn_visits where date between '2001-01-01' and '2001-03-31'");
        Db.Exec("insert into selrabex_visits(client,date,step,len,status) values(1,'2001-01-03',4,8,3),(2,'2001-01-31',4,4,3),(1,'2001-02-01',4,2,4),(1,'2001-03-01',4,6,3)");
        Db.Exec("insert into rn_visits(client,date,step,len,status) values(1,'2001-01-10',1,1,2),(1,'2001-02-10',1,1,1),(2,'2001-02-28',1,2,1)");
        // the pickers show month and year: the days picked do not narrow the months
        using (UnitsForm f = new UnitsForm(new DateTime(2001, 1, 20), new DateTime(2001, 2, 15)))
        {
            f.Show();
            DataGridView grid = f.Controls.Find("gvUnits", true).OfType<DataGridView>().Single();
            // January's two status 3 PCS visits, of lengths 8 and 4, give count 2 and 12 units.
            // The 28 February RN visit counts although the range ends on the 15th, and March is
            // left out.
            Assert.Equal(new[] {
                "PCS 2001 February Medicaid 15 min Cancelled 1 2",
                "PCS 2001 January Medicaid 15 min Billable 2 12",
                "RN 2001 February Hour Planned 2 3",
                "RN 2001 January Hour Visited 1 1" },
                grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue))));
        }
    }
}
