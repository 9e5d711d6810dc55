/*
 * Writes active clients, in the order Client.NameOrdered returns, to a CSV file instead of
 * printing them. The constructor sets ExternalExport, and PreloadData loads the ordered client
 * list. Export builds one row per client with a running number, name, Medicaid value, enrollment
 * date, phones and real address. It then asks the user where to save, writes the file and opens
 * its folder. PrintPage draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Common;
using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Common.Services;
using RepTable;
using Utils;
using Utils.Dialog;

namespace Reports
{
	public class ClientsCSV : PrintReport
	{
		private int currentClient;

		private Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();

		private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";

		private string style = "fontFamily:Arial;fontSize:10";

		private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";

		private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";

		private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";

		private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

		private Pen pen = new Pen(Brushes.Black, 0.01f);

		private float rowHeight = 0.2f;

		private float sepWidth = 0.3f;

		public ClientsCSV()
			: base("Clients in CSV")
		{
			base.ExternalExport = true;
		}

		public override bool PreloadData(System.Data.IDbConnection conn)
		{
			// The list is replaced on each load rather than cleared and appended to.
			clients_ = Client.NameOrdered(Client.ActiveClients().ToArray());
			return true;
		}

		public override void PrintPage(PrintPageEventArgs e)
		{
		}

		public override void Export()
		{
			List<List<string>> rows = new List<List<string>>();
			DateTime date = DateTime.Now.Date;
			// The header order must match the order of values added to each row below.
			string[] headers = new string[6] { "Number", "Name", "Medicaid", "Enrolled", "Phone", "Real Address" };
			for (int i = 0; i < clients_.Count; i++)
			{
				Client client = clients_[i];
				string phonesString = ClientAddressService.GetPhonesString(client);
				// Enrollment is looked up relative to the current time, not a filter date.
				DTime enrolled = client.EnrollDate(DateTime.Now, returnCurrentIfNull: true);
				_ = client.DischargeDate(DateTime.Now, returnCurrentIfNull: true);
				rows.Add(new List<string>
				{
					(i + 1).ToString(),
					client.FullName,
					client.Medicaid,
					DTime.ToMMddyyyy(enrolled),
					phonesString,
					client.FullRealAddress
				});
			}
			// Rows are joined with "," as the separator, with the header line from headers.
			string contents = CsvExport.Generate(rows, ",", headers);
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.Filter = "CSV files | *.csv";
			saveFileDialog.RestoreDirectory = false;
			// The suggested name carries today's date in MMddyyyy form.
			saveFileDialog.FileName = $"Clients in CSV {date:MMddyyyy}.csv";
			// The file is written only if the user confirms; cancelling leaves no file and opens
			// nothing.
			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				File.WriteAllText(saveFileDialog.FileName, contents);
				// Passing the folder path to Process.Start opens that folder in the shell.
				System.Diagnostics.Process.Start(Path.GetDirectoryName(saveFileDialog.FileName));
			}
		}
	}
}
