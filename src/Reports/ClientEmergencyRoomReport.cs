/*
 * Builds a landscape printed report of emergency room visits for all clients within the filter's
 * date range. PreloadData fills records with one four-string row per visit. PrintPage then lays
 * those rows out page by page, using currentRecord as a cursor that persists between its calls.
 * PreloadData must run before printing. PrintPage resets the cursor on the first page and sets
 * HasMorePages while rows remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using static Sql;
using System.Drawing.Printing;
using Common;
using CMN;
using CMN.DBRecord;
using Configurator;
using DBC;

using KDC.Persistence.Facade.Cloud.Common;
using KDC.DomainModel;
using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Common;
using KDC.Persistence.Facade.Common.Services;

namespace Reports
{
    public class ClientEmergencyRoomReport : PrintReport
    {
        DateTime from;
        DateTime to;
        /// <summary>
        /// Each inner list holds, in order, the client name, the visit date as MM/dd/yyyy, the
        /// hospital and the note; PrintPage reads them by position 0 to 3.
        /// </summary>
        private List<List<string>> records = new List<List<string>>();
        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;
        /// <summary>
        /// Index into records of the first row for the next page; it advances by the number of rows
        /// printed on each page.
        /// </summary>
        int currentRecord = 0;
        public ClientEmergencyRoomReport() :
            base("Emergency Room Report")
        {
            Landscape = true;
        }
        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            records.Clear();
            // Both bounds are cut to midnight, and the filter below includes both ends.
            from = Filter.DateFrom.Date;
            to = Filter.DateTo.Date;
            List<Client> all = Client.AllClients();
            // Clients without a RemoteId are left out of the bulk load, though the loop below
            // still calls GetList for every client.
            List<int> ids = all.Where(x => x.RemoteId != null).Select(x => x.RemoteId.Value).ToList();
            // Reset and LoadList run once, before the per-client loop, so every GetList call below
            // comes after the bulk load for these ids.
            ClientEmergencyRoomFacade.Reset();
            ClientEmergencyRoomFacade.LoadList(ids, ClientApplicationService.Current.Company.Facility);

            foreach (Client client in all)
            {
                var visits = ClientEmergencyRoomFacade.GetList(client, ClientApplicationService.Current.Company.Facility); 
                List<ClientEmergencyRoom> ems = visits.Where(x =>
                    x.Date >= from && x.Date <= to
                ).ToList();
                if (ems.Any())
                {
                    foreach (ClientEmergencyRoom em in ems)
                    {
                        List<string> record = new List<string>();
                        record.Add(client.FullName);
                        record.Add(DTime.ToMMddyyyy(em.Date, "/"));
                        record.Add(em.Hospital);
                        record.Add(em.Note);
                        records.Add(record);
                    }
                }
            }
            // Always reports success; a client with no visit in range simply adds no rows.
            return true;
        }
        public override void PrintPage(PrintPageEventArgs e)
        {
            float top = page.Top;
            RepTable.Table outerTbl = new RepTable.Table();
            outerTbl.Location = new PointF(page.Left, top + 0.1f);
            outerTbl.Width = page.Width;
            outerTbl.margin = 0;
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF();


            // Header row: the interval text in bold, then the page number in the regular style.
            outerTbl.AddObjectRow(0, outerTbl.Rows.Count, new object[] { "Emergency Room Visits on " + DTime.IntervalText(from, to), styleBold,"page " + currentPage_,style }, e.Graphics);

            // This first print of the outer table measures where the header ends, so the height
            // left for data can be taken from rect.Bottom.
            outerTbl.Print(e.Graphics, ref rect);
            top = rect.Bottom;
            float freeHeight = page.Height - top;

            if(currentPage_ == 1)
            {
                // Restarting at record 0 on page 1 lets the same report object be printed again
                // from the start.
                currentRecord = 0;
            }

            float rowHeight = 0.2f;
            // Each data row is 2 * rowHeight tall, and one rowHeight is held back; e.g. freeHeight
            // 7.0 gives (7.0 - 0.2) / 0.2 / 2 = 17 rows.
            int eitemsInPage = (int)((freeHeight -rowHeight) / rowHeight/2);
            // Clamp to the rows still left so the last page does not index past the end of
            // records.
            if (eitemsInPage > (records.Count-currentRecord))
            {
                eitemsInPage = (records.Count - currentRecord);
            }

            RepTable.Table tblEach = outerTbl.AddTable(0, 2, eitemsInPage );
            tblEach.Width = outerTbl.Width ;
            // Column 0 has no heading; it holds the running row number.
            tblEach.Add(0, 0, "", styleBold);
            tblEach.Add(1, 0, "Name", styleBold);
            tblEach.Add(2, 0, "Date", styleBold);
            tblEach.Add(3, 0, "Hospital", styleBold);
            tblEach.Add(4, 0, "Notes", styleBold);
            tblEach.Rows[0].Height = 2*rowHeight;
            for (int k = 0; k < tblEach.Columns.Count; k++)
            {
                tblEach.GetCell(k, 0).outerBorderWidth = 0.01f;
                // Every column except Name (column 1) is passed to AdjustWidthByCell for its
                // header cell.
                if (k != 1) 
                {
                    tblEach.Columns[k].AdjustWidthByCell(0, e.Graphics);
                 }
            }
            for (int i = 0; i < eitemsInPage; i++)
            {
                List<string> record = records[currentRecord + i];
                

                // Numbering continues across pages: with currentRecord at 17, the first row on
                // page 2 shows 18.
                tblEach.Add(0, i + 1, (currentRecord + i + 1).ToString(), style + ";align:center");
                tblEach.Add(1, i + 1, record[0], styleTitle + ";align:center");
                tblEach.Add(2, i + 1, record[1], styleTitle + ";align:center");
                tblEach.Add(3, i + 1, record[2], styleTitle + ";align:center");
                tblEach.Add(4, i + 1, record[3], styleTitle + ";align:center");
                tblEach.Rows[i + 1].Height = rowHeight *2; 
                for (int k = 0; k < tblEach.Columns.Count; k++)
                {
                    tblEach.GetCell(k, i + 1).outerBorderWidth = 0.01f;
                    if (k != 1) 
                    {
                        tblEach.Columns[k].AdjustWidthByCell(i + 1, e.Graphics);
                    }
                }

            }
            outerTbl.Print(e.Graphics, ref rect);

            // Another page is requested only when more rows remain than this page held; otherwise
            // HasMorePages stays false and printing ends.
            if(records.Count - currentRecord > eitemsInPage)
            {
                currentRecord = currentRecord + eitemsInPage;
                e.HasMorePages = true;
            }
            return;
            
        }
    }
}
