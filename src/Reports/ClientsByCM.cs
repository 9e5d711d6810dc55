/*
 * Exports active clients, grouped by program and then by case manager, to a CSV file instead of
 * printing them. PreloadData builds records_ as a flat list: a one-item row naming each program,
 * followed by two-item rows holding a client name and that client's case manager name. Export
 * turns this list into numbered CSV rows and asks the user where to save it. PrintPage draws
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Cloud.Common;
using KDC.Persistence.Facade.Common;
using KDC.Persistence.Billing;

using Common;

namespace Reports
{
    public class ClientsByCM : PrintReport
    {
        private int currentClient = 0;
        /// <summary>
        /// One-item rows are program headers and two-item rows are clients; Export tells them apart
        /// by this count.
        /// </summary>
        List<List<string>> records_ = new List<List<string>>();

        /// <summary>
        /// Styles for fonts
        /// </summary>
        private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        private string style = "fontFamily:Arial;fontSize:10";
        private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

        private Pen pen = new Pen(Brushes.Black, 0.01f);
        private float rowHeight = 0.2f;
        private float sepWidth = 0.3f;

        public ClientsByCM() : base("Clients by Case Managers in CSV")
        {
            // Sets ExternalExport; the output is produced by Export below.
            ExternalExport = true;
        }

        public override bool PreloadData(IDbConnection conn)
        {
            records_.Clear();

            // Maps program id, then case manager id, to clients; SortedDictionary keeps both
            // levels in ascending id order.
            SortedDictionary<uint, SortedDictionary<uint, Sql.BaseObject<Client>.List_t>> cm4judicia = new SortedDictionary<uint, SortedDictionary<uint, Sql.BaseObject<Client>.List_t>>();
            var clients = Client.ActiveClients();
            // Remote records for all clients are preloaded before the per-client lookups below.
            LocalClientService.PreloadRemoteClients(clients.ToList<ILocalClient>());

            foreach (Client c in clients)
            {
                var remote = RemoteClientFacade.GetById(c.RemoteId, true);
                // Clients with no remote record or no case manager are filed under id 0.
                uint caseManagerId = (uint)(remote != null && remote.CaseManagerId.HasValue ? remote.CaseManagerId.Value : 0);

                uint prog = c.Program();
                c.ProgramName();

                if (!cm4judicia.ContainsKey(prog)) cm4judicia[prog] = new SortedDictionary<uint, Sql.BaseObject<Client>.List_t>();
                if (!cm4judicia[prog].ContainsKey(caseManagerId)) cm4judicia[prog][caseManagerId] = new Sql.BaseObject<Client>.List_t();
                cm4judicia[prog][caseManagerId].Add(c);
            }

            foreach(uint prog in cm4judicia.Keys)
            {
                List<string> line = new List<string>();

                // Program 0 is labelled Unknown; any other id is looked up for its short name.
                line.Add(prog == 0 ? "Unknown" : LockInProviderFacade.GetByDbId((int?)prog).ShortName);
                records_.Add(line);

                foreach (uint cmid in cm4judicia[prog].Keys)
                {
                    // A case manager that is not found gives an empty name.
                    string cmanagername = CaseManagerFacade.GetById((int)cmid)?.Name ?? "";
                    // Within each case manager, clients are listed in NameOrdered order.
                    foreach (Client c in Client.NameOrdered(cm4judicia[prog][cmid].ToArray()))
                    {
                        line = new List<string>();
                        line.Add(c.FullName);
                        line.Add(cmanagername);
                        records_.Add(line);
                    }
                }
            }
            return true;
        }

        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
        }

        public override void Export()
        {
            List<List<string>> records = new List<List<string>>();
            DateTime today = DateTime.Now.Date;

            string[] headers = { "Number", "Provider\\Client", "Case Manager" };

            // i numbers the clients and restarts at 1 after each program header.
            int i = 0;
            for (int k = 0; k < records_.Count; k++)
            {
                // A program header becomes a blank row plus a row with the name in the middle
                // column. For example, a program with two clients yields ("","",""),
                // ("",program,""), ("1",client,cm), ("2",client,cm).
                if(records_[k].Count==1)
                {
                    i = 0;

                    records.Add(new List<string>{"", "", ""});
                    records.Add(new List<string> { "", records_[k][0], ""});
                }
                else
                {
                    ++i;

                    records.Add(new List<string> { "" + i, records_[k][0], records_[k][1] });
                }
            }

            string csv = CsvExport.Generate(records, ",", headers);

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "CSV files | *.csv";
            dlg.RestoreDirectory = false;
            // The suggested file name carries today's date in MMddyyyy form.
            dlg.FileName = $"Clients by case manager {today:MMddyyyy}.csv";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                File.WriteAllText(dlg.FileName, csv);
                // After saving, the containing folder is opened; cancelling the dialog writes
                // nothing.
                System.Diagnostics.Process.Start(Path.GetDirectoryName(dlg.FileName));
            }
            dlg.Dispose();
        }
    }
}
