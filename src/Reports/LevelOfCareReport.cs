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

namespace Reports
{
    /// <summary>
    /// This report contains a list of clients with the date of their member version
    /// </summary>
    public class LevelOfCareReport : PrintReport
    {

        #region private fields
        DateTime dt_;
        /// <summary>
        /// list of clients
        /// </summary>
        Client.List_t clients_ =  new Client.List_t();
        /// <summary>
        /// Maps a client id to the date shown for that client. Every client in clients_ gets an
        /// entry, and PrintPage looks the date up by id.
        /// </summary>
        Dictionary<uint, DTime> dates_ = new Dictionary<uint, DTime>();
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
        /// construction
        /// </summary>
        public LevelOfCareReport() :
            base("Client's Member Version Report")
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
            dates_.Clear();
            dt_ = Filter.Day.Date;


            clients_.Clear();
            Client.List_t clients = new Client.List_t();
            bool ret = Client.LoadActiveClients(dt_, conn, clients);
            ret = ret && MemberVersion.Load(conn);
            foreach (Client client in clients)
            {
                MemberVersion mv = MemberVersion.Get(client.Id, (uint)dt_.Year, "MV") ?? MemberVersion.Get(client.Id, (uint)dt_.Year - 1, "MV");
                DTime member_version = mv == null ? null : mv.Date;
                bool displayed = true;
                if (member_version != null)
                {
                    if (!(member_version.Date.AddMonths(11) < dt_))
                    {
                        continue;
                    }
                }
                if (displayed)
                {
                    clients_.Add(client);
                    dates_[client.Id] = member_version;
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

            // The heading row is repeated on every page, above that page's rows.
            RepTable.Table tH = outerTbl.AddObjectRow(0, outerTbl.Rows.Count,
                        new object[] 
                        {   "Client's name", styleBold, 
                            "Level Updated", styleBold
                        },
                        e.Graphics);
            tH.Rows[0].Height = rowHeight;
            tH.outerBorderWidth = 0.01f;
            tH.innerBorderWidth = 0.01f;
            // The count does not allow for the heading row. Example: 10 / 0.2 * 0.9 gives 45
            // client rows.
            int eitemsInPage = (int)(page.Height * 9 / 10 / rowHeight);
            int currentclient = currentClient;


            currentClient = currentclient;

            while (currentClient < currentclient + eitemsInPage && currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];
                string s = style;
                // The lookup throws if the client has no entry, so clients_ and dates_ must be
                // filled together.
                DTime md = dates_[client.Id];

                // Pink marks a client with no date, or whose date plus 11 months is earlier than
                // the report day.
                if (md == null || md.Date.AddMonths(11)<dt_)
                {
                    s = s + ";cellBackColor:pink";
                }

                var row = outerTbl.AddObjectRow(0, outerTbl.Rows.Count,
                        new object[] 
                        {   client.FullName, style, 
                            DTime.ToMMddyyyy(md,"/"), s
                        },
                        e.Graphics);
                row.Rows[0].Height = rowHeight;
                row.outerBorderWidth = 0.01f;
                row.innerBorderWidth = 0.01f;
                currentClient++;
            }




            outerTbl.outerBorderWidth = 0.01f;
            outerTbl.innerBorderWidth = 0.01f;
            outerTbl.Print(e.Graphics, ref rect);



            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
            return;
        }

    }
}
