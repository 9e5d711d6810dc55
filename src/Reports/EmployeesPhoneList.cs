using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Common;
using CMN;
using CMN.DBRecord;
using DBRecord = CMN.DBRecord;
using Configurator;
using DBC;
using System.Drawing.Printing;
using SELRABEX;

namespace Reports
{
    /// <summary>
    /// This report contains the phones and addresses of the selected active employees
    /// </summary>
    public class EmployeesPhoneList : PrintReport
    {

        #region private fields
        DateTime dt_;
        /// <summary>
        /// list of employees
        /// </summary>
        Employee.List_t employees_ =  new Employee.List_t();
        /// <summary>
        /// title font
        /// </summary>
        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        /// <summary>
        /// regular font
        /// </summary>
        string style = "fontFamily:Arial;fontSize:10";
        /// <summary>
        /// small font
        /// </summary>
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        /// <summary>
        /// bold font
        /// </summary>
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        /// <summary>
        /// data font
        /// </summary>
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";

        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

        /// <summary>
        /// Pen to draw some lines
        /// </summary>
        System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);
        /// <summary>
        /// cell height
        /// </summary>
        float rowHeight = 0.4f;
        /// <summary>
        /// width of a mark separator
        /// </summary>
        float sepWidth = 0.3f;

        int currentEmployee = 0;
        #endregion
        #region construction
        /// <summary>
        /// creates a list of the employees active on the given day
        /// </summary>
        public EmployeesPhoneList(Client.List_t clients, DateTime day):
            this()
        {
            dt_ = day;
            // The employee list is replaced when data is loaded, which reads the day from the
            // filter.
            employees_ = Employee.ActiveEmployees(dt_);
        }
        /// <summary>
        /// construction
        /// </summary>
        public EmployeesPhoneList() :
            base("Employee's phones")
        {
        }
        /// <summary>
        /// Loads the data to print
        /// </summary>
        /// <param name="conn">
        /// The open connection in transaction to use for loading the data.
        /// </param>
        /// <returns>
        /// if true then data is loaded successfully and Printing will take in place
        /// otherwise data loading failed and no printing will be done.
        /// </returns>
        public override bool PreloadData(IDbConnection conn)
        {
            dt_ = Filter.Day.Date;


            Employee.List_t employees = new Employee.List_t();
            employees_.Clear();
            bool ret = Employee.LoadActiveEmployees(dt_, conn, employees);
            if (ret)
            {
                Employee.SearchFilter filter = new Employee.SearchFilter();
                using (EmployeeSearchFilterForm formf = new EmployeeSearchFilterForm(filter))

                // Cancelling the filter dialog returns false, so nothing is printed. Only
                // employees that pass the filter are listed.
                if (formf.ShowDialog() == DialogResult.OK)
                {
                    foreach (Employee c in employees)
                    {
                        if (filter.Check(c))
                        {
                            employees_.Add(c);
                        }
                    }
                }
                else
                {
                    return false;
                }

            }
            return ret;
        }



        #endregion

        /// <summary>
        /// prints the page
        /// </summary>
        /// <param name="e">
        /// parameters
        /// </param>
        /// <remarks>
        /// prints the data to e.Graphics
        /// </remarks>
        public override void PrintPage(PrintPageEventArgs e)
        {

            if (currentPage_ == 1)
            {
                currentEmployee = 0;
            }
            RepTable.Table outerTbl = new RepTable.Table();
            outerTbl.Location = new PointF(page.Left, page.Top);
            outerTbl.Width = page.Width;
            outerTbl.margin = 0;
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF();

            // This report keeps the default orientation. The rows per page are 90% of the height /
            // 0.4. Example: 10 / 0.4 * 0.9 gives 22 employees.
            int eitemsInPage = (int)(page.Height * 9 / 10 / rowHeight);
            int currentemployee = currentEmployee;


            currentEmployee = currentemployee;

            while (currentEmployee < currentemployee + eitemsInPage && currentEmployee < employees_.Count)
            {
                Employee employee = employees_[currentEmployee];
                string p1 = employee.getString("phone1");
                string p2 = employee.getString("phone2");

                // The parts are joined as "street, APT: room, city state, zip". The APT part is
                // left out when room is empty.
                string strAddress = employee.getString("address") + ", ";
                if (employee.getString("room").Length > 0)
                {
                    strAddress = strAddress + "APT: " + employee.getString("room") + ", ";
                }
                strAddress = strAddress + employee.getString("city") + " " + employee.getString("state") + ", " + employee.getString("zip");

                var row = outerTbl.AddObjectRow(0, outerTbl.Rows.Count,
                        new object[] 
                        {   employee.FullName, style, 
                            (p1 + ", " + p2).Trim(new char[] {' ',','}), style,
                            strAddress, style
                        },
                        e.Graphics);
                row.Rows[0].Height = rowHeight;
                row.outerBorderWidth = 0.01f;
                row.innerBorderWidth = 0.01f;
                currentEmployee++;
            }




            outerTbl.outerBorderWidth = 0.01f;
            outerTbl.innerBorderWidth = 0.01f;
            outerTbl.Print(e.Graphics, ref rect);



            if (currentEmployee < employees_.Count)
            {
                e.HasMorePages = true;
            }
            return;
        }

    }
}
