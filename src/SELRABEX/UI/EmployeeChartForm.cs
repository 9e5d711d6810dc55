/*
 * Shows, for one employee, a grid row for every chart type in personal.chart_types with the date
 * and user of the employee's item of that type. Types the employee has no item of get blank cells.
 * The chart service is built for the employee and ResetChart is called before any Get. Its
 * ReadOnly flag decides whether the grid can be edited.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DataModel;
using KDC.DomainModel.Personal;
using KDC.Persistence.Facade.Common;
using NEW_EMP;
using SELRABEX.Rules;

namespace SELRABEX.UI
{
	/// <summary>
	/// An employee's chart: each chart type with the item the employee has of it, when it was made
	/// and by whom.
	/// </summary>
	public class EmployeeChartForm : Form
	{
		public EmployeeChartForm ( Employee employee)
		{
			PCSChartItemService chart = new PCSChartItemService ( employee);
			chart.ResetChart ();
			Text = "Chart of " + chart.EmployeeName;
			DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = chart.ReadOnly, AllowUserToAddRows = false,
				RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
			grid.Columns.Add ( "type", "Chart");
			grid.Columns.Add ( "created", "Made");
			grid.Columns.Add ( "user", "By");
			List<DictItem> types = new List<DictItem> ();
			Sql.LoadList ( SqlMacros.QueryCommand ( "select id, name from personal.chart_types order by name", chart.Connection), types);
			foreach ( DictItem t in types)
			{
				// Get is reached through the interface. It returns null for a type the employee
				// has no item of, which gives the blank cells.
				ChartItem item = ( ( IChartItemService) chart).Get ( ( int) t.Id);
				grid.Rows.Add ( t.Name, item == null ? "" : DTime.ToMMddyyyy ( item.getDate ( "created")),
					item == null ? "" : CommonUserService.GetUserName ( item.getInt ( "user")));
			}
			Controls.Add ( grid);
			// Added after the grid, the label is docked first and takes the top strip, so the Fill
			// grid gets only the space below it.
			Controls.Add ( new Label { Text = "SSN: " + chart.SSN, Dock = DockStyle.Top });
			Width = 500;
		}
	}
}
