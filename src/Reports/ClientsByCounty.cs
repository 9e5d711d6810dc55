/*
 * Builds a multi-page document of clients active on the filter day before printing starts, with
 * one section for each county of the client's legal address, and then prints it page by page.
 * PreloadData groups clients by county name and keeps each client's legal address in a side
 * dictionary. It appends numbered rows of name, full address and first phone to pages of pdoc_,
 * and starts a new page after every 50 clients within a county. PrintPage maps the 1-based
 * currentPage_ onto pdoc_.Pages and asks for more pages until the last one has printed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using DataModel;
using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Common.Services;
using RepTable;
using static Sql;
using Utils;
using Common.Report.Tool3;
using Utils.Dialog;

namespace Reports
{
	public class ClientsByCounty : PrintReport
	{
		private DateTime dt_;
		private Document pdoc_;
		private int currentClient;
		private Client.List_t clients_ = new Client.List_t();
		private DictItem.List_t cmlist = new DictItem.List_t();
		private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
		private string style = "fontFamily:Arial;fontSize:10";
		private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
		private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
		private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
		private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
		private Pen pen = new Pen(Brushes.Black, 0.01f);
		private float rowHeight = 0.2f;
		private float sepWidth = 0.3f;

		public ClientsByCounty() : base("Clients by county")
		{
			// Gives pdoc_ a value before any data is loaded; PreloadData replaces it.
			pdoc_ = new CustomDocument(this.Name);
		}

		public override bool PreloadData(IDbConnection conn)
		{
			clients_.Clear();
			dt_ = Filter.Day.Date;
			// A fresh document on each load keeps pages from an earlier load out of this printout.
			pdoc_ = new CustomDocument(this.Name);
			Dictionary<string, Client.List_t> filter_l = new Dictionary<string, Client.List_t>();
			Dictionary<Client, BaseClientAddress> address_d = new Dictionary<Client, BaseClientAddress>();
			foreach (Client c in Client.ActiveClients(dt_))
			{
				BaseClientAddress ba = ClientAddressService.GetLegal(c);
				// Clients whose legal address has a null or empty county share one "No County"
				// section.
				string county_s = String.IsNullOrEmpty(ba.CountyName) ? "No County" : ba.CountyName;
				if (!filter_l.ContainsKey(county_s))
				{
					filter_l[county_s] = new Client.List_t();
				}
				filter_l[county_s].Add(c);
				// The address is kept so row building reuses it instead of calling GetLegal again.
				address_d[c] = ba;
			}
			Style headerStyle = new Style(styleBold);
			Style cellStyle = new Style(style);
			foreach (string loc_s in filter_l.Keys)
			{
				Page page = pdoc_.AddPage();
				page.Table.AddColumns(1);
				page.Table.Columns[0].Width = 0.5f;
				int i = 0;
				page.Table.Append(new object[] { "Clients in County: " + loc_s, headerStyle, 2 });
				foreach (Client c in filter_l[loc_s])
				{
					// i counts rows already added for this county, so at 50, 100 and so on a
					// "...>" row closes the page and a new page without a county heading begins;
					// e.g. 120 clients give 50, 50 and 20 rows.
					if (i % 50 == 0 && i > 1)
					{
						page.Table.Append(new object[] { "...>" });
						page = pdoc_.AddPage();
						page.Table.AddColumns(1);
						page.Table.Columns[0].Width = 0.5f;
					}
					// ++i numbers rows from 1, and the count restarts for each county because i is
					// reset per section.
					page.Table.Append(new object[] { "" + (++i), cellStyle,
						c.FullName ?? "", cellStyle,
						address_d[c].FullAddress ?? "", cellStyle,
						ClientAddressService.GetPhones(c).Phone1,cellStyle
						});
				}
			}
			return true;
		}

		public override void PrintPage(PrintPageEventArgs e)
		{
			// currentPage_ is 1-based; a page number past the end of the document prints nothing.
			if(currentPage_ - 1 < pdoc_.Pages.Count)
			{
				pdoc_.Pages[currentPage_ - 1].Bounds = new RectangleF(page.Location, page.Size);
				pdoc_.Pages[currentPage_ - 1].PrintPage(e.Graphics).Print(e.Graphics);
				// More pages are requested only while a later page exists; for 3 pages this is set
				// on pages 1 and 2 but not on 3.
				if(currentPage_ - 1 < pdoc_.Pages.Count - 1)
				{
					e.HasMorePages = true;
				}
			}
		}
	}
}
