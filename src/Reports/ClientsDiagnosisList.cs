using System;
using System.Collections.Generic;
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
using System.Linq;

using KDC.Persistence.Facade.Common.Services;
using KDC.DomainModel.Cloud.Common;
namespace Reports
{
    /// <summary>
    /// This report contains a list of the active clients with their diagnosis codes
    /// </summary>
    public class ClientsDiagnosisList : PrintReport
    {

        #region private fields
        DateTime dt_;
        /// <summary>
        /// list of clients
        /// </summary>
        Client.List_t clients_ =  new Client.List_t();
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
        float rowHeight = 0.2f;
        /// <summary>
        /// width of a mark separator
        /// </summary>
        float sepWidth = 0.3f;

        int currentClient = 0;
        #endregion
        #region construction
        /// <summary>
        /// creates a list of the clients active on the given day
        /// </summary>
        public ClientsDiagnosisList(Client.List_t clients, DateTime day):
            this()
        {
            // The client list is replaced when data is loaded, which reads the day from the
            // filter.
            dt_ = day;
            clients_ = Client.ActiveClients(dt_);
        }
        /// <summary>
        /// construction
        /// </summary>
        public ClientsDiagnosisList() :
            base("Client's diagnosis")
        {
            doc_.DefaultPageSettings.Landscape = true;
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


            Client.List_t clients = new Client.List_t();
            clients_.Clear();
            bool ret = Client.LoadActiveClients(dt_, conn, clients);
            if (ret)
            {
                foreach (Client c in clients)
                {

                    {
                        clients_.Add(c);
                    }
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
                currentClient = 0;
            }
            RepTable.Table outerTbl = new RepTable.Table();
            outerTbl.Location = new PointF(page.Left, page.Top);
            outerTbl.Width = page.Width;
            outerTbl.margin = 0;
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF();

            // The rows per page are 90% of the page height divided by the row height. Example: 7.5
            // / 0.2 * 0.9 gives 33 clients.
            int eitemsInPage = (int)(page.Height * 9 / 10 / rowHeight);
            int currentclient = currentClient;


            // The inner table starts with one row, and the client rows are added after the
            // existing rows.
            RepTable.Table tblEach = outerTbl.AddTable(0, 2, 1);
            tblEach.Width = outerTbl.Width;
            currentClient = currentclient;

            while (currentClient < currentclient + eitemsInPage && currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];
                // Only the code keys are printed, joined with "; ".
                var icdCodes = client.ICDCodes(dt_, true);
                List<string> cur = new List<string>();
                foreach(var x in icdCodes)
                {
                    cur.Add(x.Key);
                }
                int row = tblEach.Rows.Count;

                tblEach.Add(0, row, client.FullName, style);
                tblEach.Add(1, row, string.Join("; ", cur.ToArray()), style);

                tblEach.GetCell(0, row).outerBorderWidth = 0.01f;
                tblEach.GetCell(1, row).outerBorderWidth = 0.01f;

                // Column 0 is fitted to the name lengths, and column 1 takes all the remaining
                // width.
                tblEach.Columns[0].AdjustWidthByCell(row, e.Graphics);

                currentClient++;
            }
            tblEach.Columns[1].Width = tblEach.Width - tblEach.Columns[0].Width;


            // Row heights are set after the widths are fixed, so long code lists wrap within their
            // cell.
            tblEach.AdjustRows( e.Graphics);
            outerTbl.outerBorderWidth = 0.01f;
            outerTbl.innerBorderWidth = 0.01f;
            outerTbl.Print(e.Graphics, ref rect);



            // Another page is asked for while clients remain, and the cursor carries over to that
            // page.
            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
            return;
        }

    }
}
