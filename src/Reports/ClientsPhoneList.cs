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

using KDC.Persistence.Facade.Common.Services;
using KDC.DomainModel.Cloud.Common;

namespace Reports
{
    /// <summary>
    /// This report contains the phones and addresses of the selected active clients
    /// </summary>
    public class ClientsPhoneList : PrintReport
    {

        #region private fields
        DateTime dt_;
        bool displayenroll;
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
        float rowHeight = 0.4f;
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
        public ClientsPhoneList(Client.List_t clients, DateTime day):
            this()
        {
            dt_ = day;
            clients_ = Client.ActiveClients(dt_);
        }
        /// <summary>
        /// construction
        /// </summary>
        public ClientsPhoneList() :
            base("Client's phones")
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
                Client.SearchFilter filter = new Client.SearchFilter();
                ClientSearchFilterForm formf = new ClientSearchFilterForm(filter);

                // Cancelling the filter dialog returns false, so nothing is printed. Only clients
                // that pass the filter are listed.
                if (formf.ShowDialog() == DialogResult.OK)
                {
                    // The enrollment date is shown only when the filter uses an enrollment month.
                    displayenroll = filter.EnrollInMonth != 0;
                    foreach (Client c in clients)
                    {
                        if (filter.Check(c))
                        {
                            clients_.Add(c);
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
                currentClient = 0;
            }
            RepTable.Table outerTbl = new RepTable.Table();
            outerTbl.Location = new PointF(page.Left, page.Top);
            outerTbl.Width = page.Width;
            outerTbl.margin = 0;
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF();

            // With a 0.4 row height, a 7.5 high page gives (int)(7.5 * 0.9 / 0.4) = 16 clients.
            int eitemsInPage = (int)(page.Height * 9 / 10 / rowHeight);
            int currentclient = currentClient;


            currentClient = currentclient;

            while (currentClient < currentclient + eitemsInPage && currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];
                var add = KDC.Persistence.Facade.Common.Services.ClientAddressService.GetReal(client);

                string strAddress = add.Address + ", ";
                if (add.Room.Length > 0)
                {
                    strAddress = strAddress + "APT: " + add.Room + ", ";
                }
                strAddress = strAddress + add.City + " " + add.State + ", " + add.Zip;

                // A missing contact is replaced by an empty one, so a client without contacts
                // prints a blank phone column instead of failing.
                var ec1 = ClientContactService.Get(client, 1) ?? new ClientContact();
                var ec2 = ClientContactService.Get(client, 2) ?? new ClientContact();

                string p1 = ec1.HomePhone + ", " + ec1.WorkPhone;
                // Trimming removes the separator when a phone is empty. Example: "" + ", " + "555"
                // becomes "555", and two empty phones become "".
                p1 = p1.Trim(new char[] {' ',','});
                string p2 = ec2.HomePhone + ", " + ec2.WorkPhone;
                p2 = p2.Trim(new char[] {' ',','});


                // The contact's name is added only when a phone exists, so a contact without
                // phones adds no text.
                if (p1.Length > 0)
                {
                    p1 = ec1.Name + ":" + p1;
                }
                if (p2.Length > 0)
                {
                    p2 = ec2.Name + ":" + p2;
                }

                string p = p1 + "\n" + p2;

                // Removes the line break and separators left when one or both contacts are empty,
                // so a single contact prints on one line.
                p = p.Trim(new char[] { ' ', ',', '\n', ':' });
                p = p.Trim(new char[] { ' ', ',', '\n', ':' });

                string fullname = client.FullName;
                if (displayenroll)
                {
                    // The enrollment date is taken as of today, not the report day.
                    fullname = fullname + "\nEnrolled: " + DTime.ToMMddyyyy(client.EnrollDate(System.DateTime.Now.Date,true), "/");
                }
                var row = outerTbl.AddObjectRow(0, outerTbl.Rows.Count,
                        new object[] 
                        {   fullname, style, 
                            ClientAddressService.GetPhonesString(client), style,
                            p, style,
                            strAddress, style
                        },
                        e.Graphics);
                // Each row is fixed at rowHeight tall.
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
