/*
 * Builds a report of client visits and notes over a date range, either as a landscape printed
 * report or as a plain-text file. PreloadData loads PCS visits, RN visits and client notes, keeps
 * the ones for the chosen client (or all clients when the client id is 0), and turns them into
 * rlist_, an ordered list of (client, date) records. The PrintPage methods then walk rlist_ using
 * currentClient as a cursor that is kept from page to page. Each printed row shows the client and
 * date in one cell and that client's visits and notes for that day beside it. PreloadData must
 * therefore run before printing, and the cursor is reset when page 1 starts.
 */
using System;
using SELRABEX;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using static Sql;
using Log;
using TELBELIA.Persistence.Facade.Common.Services;


namespace Reports
{
  /// <summary>
  /// Printable feedback report; the base class is given the title and supplies doc_, page,
  /// currentPage_ and Filter, which the members below use.
  /// </summary>
  public class DailyClientFeedBackReport : PrintReport
  {
    /// <summary>
    /// One entry per client per day, sorted by date ascending and then by client name; both the
    /// text export and every printed page read this list in order.
    /// </summary>
    List<Record> rlist_ = new List<Record>();
    /// <summary>
    /// Pairs a client with the day whose visits and notes belong in one report row.
    /// </summary>
    struct Record
    {
      public Client client;
      public DateTime dt;
    }
    
    /// <summary>
    /// Visit lists filled by PreloadData with only the visits that passed the client filter; rows
    /// look them up by client id and date.
    /// </summary>
    SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
    RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();
    /// <summary>
    /// Notes grouped by date and then client id, so a row can find its notes with two key lookups
    /// and no scan.
    /// </summary>
    Dictionary<DateTime, Dictionary<uint, ClientNote.List_t>> notes_ = new Dictionary<DateTime, Dictionary<uint, ClientNote.List_t>>();
    /// <summary>
    /// Range and client filter saved by PreloadData for the row and header text; a client_ of 0
    /// means every client.
    /// </summary>
    DateTime from_, to_;
    uint client_;
    /// <summary>
    /// Index of the next rlist_ record to lay out; it carries over between PrintPage calls so each
    /// page continues where the last one stopped.
    /// </summary>
    int currentClient;
    /// <summary>
    /// When true, PreloadData writes and opens a text file instead of preparing data for printing.
    /// </summary>
    public bool Text = false;
    /// <summary>
    /// Clears all earlier state, so calling this again with a new range or client replaces the
    /// report data rather than adding to it.
    /// </summary>
    public bool PreloadData(IDbConnection conn, DateTime from, DateTime to, uint client)
    {
      pssvisits_.Clear();
      rnvisits_.Clear();
      notes_.Clear();
      from_ = from; to_ = to; client_ = client;
      rlist_.Clear();
      
      Dictionary<DateTime, List<uint>> clientids = new Dictionary<DateTime, List<uint>>();
      clientids = new Dictionary<DateTime, List<uint>>();
      SELRABEXVisit.List_t pssvisits = new SELRABEXVisit.List_t();
      RNVisit.List_t rnvisits = new RNVisit.List_t();
      ClientNote.List_t notes = new ClientNote.List_t();
      // The three loads run in a chain and stop at the first failure; if any fails, rlist_ stays
      // empty.
      bool res = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), pssvisits);
      if (res) res = RNVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), rnvisits);
      if (res) res = ClientNote.Load(from_, to_, client_, DBUtils.OpenConnection, notes);
      if (res)
      {
        foreach (SELRABEXVisit pssvisit in pssvisits)
        {
          // With a client filter set, visits for other clients are skipped but still loaded, so
          // the filter only narrows what is kept.
          if (client_ != 0 && pssvisit.ClientId != client_)
            continue;
          pssvisits_.Add(pssvisit);
          if (!clientids.ContainsKey(pssvisit.Date))
            clientids[pssvisit.Date] = new List<uint>();
          // The Contains check keeps a client once per date even if that client has several visits
          // and notes on that day, so they produce one record and not several.
          if (!clientids[pssvisit.Date].Contains(pssvisit.ClientId))
            clientids[pssvisit.Date].Add(pssvisit.ClientId);
        }
        foreach (RNVisit rnvisit in rnvisits)
        {
          if (client_ != 0 && rnvisit.ClientId != client_)
            continue;
          rnvisits_.Add(rnvisit);
          if (!clientids.ContainsKey(rnvisit.Date))
            clientids[rnvisit.Date] = new List<uint>();
          if (!clientids[rnvisit.Date].Contains(rnvisit.ClientId))
            clientids[rnvisit.Date].Add(rnvisit.ClientId);
        }

        foreach (ClientNote note in notes)
        {
          if (client_ != 0 && note.ClientId != client_)
            continue;
          // Builds the nested date and client buckets on demand, then adds the note to its bucket.
          if (!notes_.ContainsKey(note.Date))
            notes_[note.Date] = new Dictionary<uint, ClientNote.List_t>();
          if (!notes_[note.Date].ContainsKey(note.ClientId))
            notes_[note.Date][note.ClientId] = new ClientNote.List_t();
          notes_[note.Date][note.ClientId].Add(note);
          if (!clientids.ContainsKey(note.Date))
            clientids[note.Date] = new List<uint>();
          if (!clientids[note.Date].Contains(note.ClientId))
            clientids[note.Date].Add(note.ClientId);
        }
        // For a single client the dates with activity are replaced by every day of the range,
        // inclusive; a three-day range gives three records even if some days have nothing, and
        // those rows show an empty notes line.
        if (client_ != 0)//then show all days
        {
          clientids.Clear();
          for(DateTime day = from_;day <= to_;day = day.AddDays(1))
          {
            clientids[day] = new List<uint>();
            clientids[day].Add(client_);
          }
        }
        // Dates are taken in ascending order and the clients within each date in name order, which
        // fixes the record order for both outputs.
        foreach (DateTime dt in clientids.Keys.OrderBy(d => d))
        {
          Client.List_t clients = new Client.List_t();
          foreach (uint cid in clientids[dt])
            clients.Add(Client.Get(cid));
          clients = Client.NameOrdered(clients.ToArray());
          foreach (Client cl in clients)
          {
            Record r = new Record();
            r.client = cl;
            r.dt = dt;
            rlist_.Add(r);
          }
        }
      }
      // Text export runs on the data just built; if a load failed, the file holds only the header.
      if (Text)
      {
        // Fixed file name under the common application data folder; deleting it first keeps each
        // export from adding to the previous one.
        string tempfilename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\psstmptext.txt";
        if (System.IO.File.Exists(tempfilename))
          System.IO.File.Delete(tempfilename);
        // The header ends without a line break; the "\r\n" that starts each record closes it.
        System.IO.File.AppendAllText(tempfilename, Company.Name + "\r\n" +
          "Client's feedback list on " + DTime.ToMMddyyyy(from_, "/") + (to_ == from_ ? "" :
          " - " + DTime.ToMMddyyyy(to_, "/")));
        // Each record becomes one block: the leading "\r\n" element joined with "\r\n" leaves a
        // blank line before the client line.
        for (int i = 0; i < rlist_.Count; i++)
        {
          List<string> line = new List<string>();
          line.Add("\r\n");
          Client cl = rlist_[i].client;
          DateTime dt = rlist_[i].dt;
          string txt = cl.FullName + " " + ClientAddressService.GetPhonesString(cl);
          // Trimming spaces and commas from both ends drops the gap left when the phone string is
          // empty, so "Name " becomes "Name".
          txt = txt.Trim(new char[] { ' ', ',' });
          // The date is shown only for a multi-day range, since a single-day report already names
          // the date in its header.
          if (from_ != to_)
            txt = DTime.ToMMddyyyy(dt, "/") + "\r\n" + txt;
          line.Add(txt);
          foreach (SELRABEXVisit pssvisit in pssvisits_.Get(cl.Id, dt, true))
          {
            List<string> visitLine = new List<string>();
            visitLine.Add("PCS:" + pssvisit.Shift.IntervalInfo);
            // Billable PCS visits are shown as "Visited"; other statuses show their enum name, and
            // Cancelled adds the reason name in brackets.
            string stat = pssvisit.Status == SELRABEXVisit.Statuses.Billable ? "Visited" : pssvisit.Status.ToString();
            if (pssvisit.Status == SELRABEXVisit.Statuses.Cancelled)
              stat = stat + " [" + CancelReason.Find(pssvisit.Reason).Name + "]";
            visitLine.Add(stat);
            if (pssvisit.EmployeeId > 0)
            {
              string phn = Employee.Get(pssvisit.EmployeeId).getString("phone1") + ", " +
                Employee.Get(pssvisit.EmployeeId).getString("phone2");
              // Cleans up missing phones: ", 555" becomes "555", "555, " becomes "555" and ", "
              // becomes empty.
              phn = phn.Trim(new char[] { ' ', ',' });
              visitLine.Add(Employee.Get(pssvisit.EmployeeId).FullName);
              visitLine.Add(phn);
            }
            line.Add(string.Join(" ", visitLine.ToArray()));
          }
          foreach (RNVisit rnvisit in rnvisits_.Get(cl.Id, dt, true))
          {
            List<string> visitLine = new List<string>();
            visitLine.Add(rnvisit.SubTypeTitle + ":" + rnvisit.Shift.IntervalInfo);

            string stat = rnvisit.Status.ToString();
            if (rnvisit.Status == RNVisit.Statuses.Cancelled)
              stat = stat + " [" + CancelReason.Find(rnvisit.Reason).Name + "]";
            visitLine.Add(stat);
            if (rnvisit.EmployeeId > 0)
            {
              string phn = Employee.Get(rnvisit.EmployeeId).getString("phone1") + ", " +
                Employee.Get(rnvisit.EmployeeId).getString("phone2");
              phn = phn.Trim(new char[] { ' ', ',' });
              visitLine.Add(Employee.Get(rnvisit.EmployeeId).FullName);
              visitLine.Add(phn);
            }
            line.Add(string.Join(" ", visitLine.ToArray()));
          }
          // Unlike the printed layout, notes here are joined with no separator between them.
          string stxt = "";
          if (notes_.ContainsKey(dt) && notes_[dt].ContainsKey(cl.Id))
            foreach (ClientNote note in notes_[dt][cl.Id])
                stxt += note.Text;
          line.Add(stxt);
          System.IO.File.AppendAllText(tempfilename, string.Join("\r\n", line.ToArray()));
        }
        // Opens the finished file through Process.Start.
        System.Diagnostics.Process.Start(tempfilename);
        // Text mode always returns false, whatever the load result, once the file has been written
        // and opened.
        return false;
      }
      return res;
    }
    /// <summary>
    /// Default entry used by the base report: only the filter's day, for all clients.
    /// </summary>
    public override bool PreloadData(IDbConnection conn)
    {
      return PreloadData(conn, Filter.Day.Date, Filter.Day.Date, 0);
    }



    string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
    /// <summary>
    /// Styles are semicolon-separated key:value lists; code adds keys such as ";align:right" by
    /// appending to them.
    /// </summary>
    string style = "fontFamily:Arial;fontSize:10";
    string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
    string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
    string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
    string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
    string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
    Pen pen = new Pen(Brushes.Black, 0.01f);
    /// <summary>
    /// Base and minimum row height in page units; a client row starts at twice this.
    /// </summary>
    float rowHeight = 0.2f;
    /// <summary>
    /// Sets landscape so the wide visit lines fit across the page.
    /// </summary>
    public DailyClientFeedBackReport() : base("Daily Client's Feedback")
    {
      doc_.DefaultPageSettings.Landscape = true;
    }
    public override void PrintPage(PrintPageEventArgs e)
    {
      PrintPage(e, e.Graphics);
    }
    public override void PrintPage(PrintPageEventArgs e, Graphics g)
    {
      // Resetting the cursor on page 1 lets a preview and a later print each start from the first
      // record.
      if (currentPage_ == 1)
        currentClient = 0;

      RepTable.Table t = new RepTable.Table();
      t.Location = new PointF(page.Left, page.Top);
      t.Width = page.Width;
      t.margin = 0;
      float remH = page.Height;
      RectangleF rem = new RectangleF();

      // Each page repeats the page-number line and the title block, and their heights are taken
      // from remH before any record is placed.
      RepTable.Table hdr = t.AddObjectRow(0, t.Rows.Count, new object[] {
        "Page " + currentPage_.ToString(), 
          style+";align:right" }, e.Graphics);
      hdr.AdjustRows(e.Graphics);
      // The title row holds company name, a blank spacer, the title and the date range; the range
      // collapses to one date when from_ equals to_.
      RepTable.Table hdr1 = t.AddObjectRow(0, t.Rows.Count, new object[] { 
        Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold", " ", "", 
          "Client's feedback list", "fontFamily:Arial;fontSize:14;fontStyle:bold",
          DTime.ToMMddyyyy(from_, "/") + (to_ == from_ ? "" : " - " + DTime.ToMMddyyyy(to_, "/")), 
          "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right"}, 
        e.Graphics, true);
      hdr1.Columns[0].AdjustWidthByCell(0, e.Graphics);
      hdr1.AdjustRows(e.Graphics);
      remH -= hdr.Rows[0].Height;
      remH -= hdr1.Rows[0].Height;

      // Two-column body table: column 0 holds client and date, column 1 holds visits and notes;
      // records are added at the current row count.
      RepTable.Table tbl = t.AddTable(0, t.Rows.Count, 2, 1);
      tbl.Width = t.Width;
      // Adds records until the page height is used up or the list ends.
      while (remH > 0 && currentClient < rlist_.Count)
      {
        Client cl = rlist_[currentClient].client;
        DateTime dt = rlist_[currentClient].dt;
        int h = 1;
        int row = tbl.Rows.Count;
        // Name and phones go on separate lines in the cell; the trim removes only spaces and
        // commas, not the line break.
        string txt = cl.FullName + "\n" + ClientAddressService.GetPhonesString(cl);
        txt = txt.Trim(new char[] { ' ', ',' });
        if (from_ != to_)
          txt = DTime.ToMMddyyyy(dt, "/") + "\n" + txt;
        tbl.Add(0, row, txt, style+";align:center");
        h = 2;
        tbl.Columns[0].AdjustWidthByCell(row, e.Graphics);
        // Starting height of two base rows (0.4), before the cells below are measured.
        tbl.Rows[row].Height = h * rowHeight;

        List<string> lines = new List<string>();
        foreach (SELRABEXVisit pssvisit in pssvisits_.Get(cl.Id, dt, true))
        {
          List<string> line = new List<string>();
          line.Add("PCS:" + pssvisit.Shift.IntervalInfo);
          string stat = pssvisit.Status == SELRABEXVisit.Statuses.Billable ? "Visited" : pssvisit.Status.ToString();
          if (pssvisit.Status == SELRABEXVisit.Statuses.Cancelled)
            stat = stat + " [" + CancelReason.Find(pssvisit.Reason).Name + "]";
          line.Add(stat);
          if (pssvisit.EmployeeId > 0)
          {
            string phn = Employee.Get(pssvisit.EmployeeId).getString("phone1") + ", " +
              Employee.Get(pssvisit.EmployeeId).getString("phone2");
            phn = phn.Trim(new char[] { ' ', ',' });
            line.Add(Employee.Get(pssvisit.EmployeeId).FullName);
            line.Add(phn);
          }
          lines.Add(string.Join(" ", line.ToArray()));
        }
        foreach (RNVisit rnvisit in rnvisits_.Get(cl.Id, dt, true))
        {
          List<string> line = new List<string>();
          line.Add(rnvisit.SubTypeTitle + ":" + rnvisit.Shift.IntervalInfo);
          string stat = rnvisit.Status.ToString();
          if (rnvisit.Status == RNVisit.Statuses.Cancelled)
            stat = stat + " [" + CancelReason.Find(rnvisit.Reason).Name + "]";
          line.Add(stat);
          if (rnvisit.EmployeeId > 0)
          {
            string phn = Employee.Get(rnvisit.EmployeeId).getString("phone1") + ", " +
              Employee.Get(rnvisit.EmployeeId).getString("phone2");
            phn = phn.Trim(new char[] { ' ', ',' });
            line.Add(Employee.Get(rnvisit.EmployeeId).FullName);
            line.Add(phn);
          }
          lines.Add(string.Join(" ", line.ToArray()));
        }
        // Each note ends with "\n" so that notes stack on separate lines inside the cell.
        string notestxt = "";
        if (notes_.ContainsKey(dt) && notes_[dt].ContainsKey(cl.Id))
          foreach (ClientNote note in notes_[dt][cl.Id])
          {
            notestxt += note.Text;
            notestxt += "\n";
          }
        // The notes text is always added as the last line, even when it is empty.
        lines.Add(notestxt);

        if (h < lines.Count) h = lines.Count;
        tbl.Add(1, row, string.Join("\n", lines.ToArray()), style);
        tbl.Columns[1].AdjustWidthByCell(row, e.Graphics);
        // Column 1 takes whatever width column 0 leaves, so the row always spans the full table
        // width.
        tbl.Columns[1].Width = tbl.Width - tbl.Columns[0].Width;
        // Height is measured from both cells, then kept at no less than rowHeight by the check
        // below.
        tbl.Rows[row].AdjustHeightByCell(1, e.Graphics);
        tbl.Rows[row].AdjustHeightByCell(0, e.Graphics);
        if (tbl.Rows[row].Height < rowHeight) tbl.Rows[row].Height = rowHeight;

        tbl.GetCell(1, row).outerBorderWidth = 0.01f;
        tbl.GetCell(0, row).outerBorderWidth = 0.01f;

        // If the row would leave 0.1 or less of the page, it is removed and currentClient is not
        // advanced. That record is tried again at the top of the next page; a record taller than
        // a whole page is printed as far as it fits, as the first row of its page.
        if (row > 1 && remH - tbl.Rows[row].Height <= 0.1)
        {
          tbl.RemoveRow(row);
          e.HasMorePages = true;
          break;
        }
        remH -= tbl.Rows[row].Height;
        currentClient++;
      }
      // The whole page, headers and accepted rows, is drawn in one call after layout is done.
      t.Print(g, ref rem);

      // Sets HasMorePages whenever records remain, including when the loop stopped because remH
      // ran out rather than at the break.
      if (currentClient < rlist_.Count)
        e.HasMorePages = true;
    }
    /// <summary>
    /// Three-column variant of PrintPage: visits are listed one field per line in column 1, and
    /// notes get their own column 2.
    /// </summary>
    public void PrintPage1(PrintPageEventArgs e, Graphics g)
    {
      if (currentPage_ == 1)
        currentClient = 0;

      RepTable.Table t = new RepTable.Table();
      t.Location = new PointF(page.Left, page.Top);
      t.Width = page.Width;
      t.margin = 0;
      float remH = page.Height;
      RectangleF rem = new RectangleF();

      RepTable.Table hdr = t.AddObjectRow(0, t.Rows.Count, new object[] {
        "Page " + currentPage_.ToString(), 
          style+";align:right" }, e.Graphics);
      hdr.AdjustRows(e.Graphics);
      RepTable.Table hdr1 = t.AddObjectRow(0, t.Rows.Count, new object[] { 
        Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold", " ", "", 
          "Client's feedback list", "fontFamily:Arial;fontSize:14;fontStyle:bold",
          DTime.ToMMddyyyy(from_, "/") + (to_ == from_ ? "" : " - " + DTime.ToMMddyyyy(to_, "/")), 
          "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right"}, 
        e.Graphics, true);
      hdr1.Columns[0].AdjustWidthByCell(0, e.Graphics);
      hdr1.AdjustRows(e.Graphics);
      remH -= hdr.Rows[0].Height;
      remH -= hdr1.Rows[0].Height;

      // Three columns here: client, visits and notes.
      RepTable.Table tbl = t.AddTable(0, t.Rows.Count, 3, 1);
      tbl.Width = t.Width;
      while (remH > 0 && currentClient < rlist_.Count)
      {
        Client cl = rlist_[currentClient].client;
        DateTime dt = rlist_[currentClient].dt;
        int h = 1;
        int row = tbl.Rows.Count;
        string txt = cl.FullName + "\n" + ClientAddressService.GetPhonesString(cl);
        txt = txt.Trim(new char[] { ' ', ',' });
        if (from_ != to_)
          txt = DTime.ToMMddyyyy(dt, "/") + "\n" + txt;
        tbl.Add(0, row, txt, style+";align:center");
        h = 2;
        tbl.Columns[0].AdjustWidthByCell(row, e.Graphics);
        tbl.Rows[row].Height = h * rowHeight;

        // lines1 collects each visit field as its own line instead of joining a visit onto one
        // line.
        List<string> lines1 = new List<string>();
        List<string> lines2 = new List<string>();
        foreach (SELRABEXVisit pssvisit in pssvisits_.Get(cl.Id, dt, true))
        {
          lines1.Add("PCS:" + pssvisit.Shift.IntervalInfo);
          string stat = pssvisit.Status == SELRABEXVisit.Statuses.Billable ? "Visited" : pssvisit.Status.ToString();
          if (pssvisit.Status == SELRABEXVisit.Statuses.Cancelled)
            stat = stat + " [" + CancelReason.Find(pssvisit.Reason).Name + "]";
          lines1.Add(stat);
          if (pssvisit.EmployeeId > 0)
          {
            string phn = Employee.Get(pssvisit.EmployeeId).getString("phone1") + ", " +
              Employee.Get(pssvisit.EmployeeId).getString("phone2");
            phn = phn.Trim(new char[] { ' ', ',' });
            lines1.Add(Employee.Get(pssvisit.EmployeeId).FullName);
            lines1.Add(phn);
          }
        }
        foreach (RNVisit rnvisit in rnvisits_.Get(cl.Id, dt, true))
        {
          lines1.Add(rnvisit.SubTypeTitle + ":" + rnvisit.Shift.IntervalInfo);
          string stat = rnvisit.Status.ToString();
          if (rnvisit.Status == RNVisit.Statuses.Cancelled)
            stat = stat + " [" + CancelReason.Find(rnvisit.Reason).Name + "]";
          lines1.Add(stat);
          if (rnvisit.EmployeeId > 0)
          {
            string phn = Employee.Get(rnvisit.EmployeeId).getString("phone1") + ", " +
              Employee.Get(rnvisit.EmployeeId).getString("phone2");
            phn = phn.Trim(new char[] { ' ', ',' });
            lines1.Add(Employee.Get(rnvisit.EmployeeId).FullName);
            lines1.Add(phn);
          }
        }
        if (h < lines1.Count) h = lines1.Count;
        tbl.Add(1, row, string.Join("\n", lines1.ToArray()), style);
        string notestxt = "";
        if (notes_.ContainsKey(dt) && notes_[dt].ContainsKey(cl.Id))
          foreach (ClientNote note in notes_[dt][cl.Id])
          {
            notestxt += note.Text;
            notestxt += "\n";
          }
        // Notes go in their own cell, and no empty line is added when there are none.
        tbl.Add(2, row, notestxt, style);
        tbl.Columns[1].AdjustWidthByCell(row, e.Graphics);
        // Column 2 gets the width left after the client and visit columns are sized to their
        // contents.
        tbl.Columns[2].Width = tbl.Width - tbl.Columns[0].Width - tbl.Columns[1].Width;
        tbl.Rows[row].AdjustHeightByCell(1, e.Graphics);
        tbl.Rows[row].AdjustHeightByCell(0, e.Graphics);
        tbl.Rows[row].AdjustHeightByCell(2, e.Graphics);
        // Minimum row height here is 1 rather than rowHeight, so every record takes at least five
        // base rows of space.
        if (tbl.Rows[row].Height < 1) tbl.Rows[row].Height = 1;


        tbl.GetCell(1, row).outerBorderWidth = 0.01f;
        tbl.GetCell(2, row).outerBorderWidth = 0.01f;
        tbl.GetCell(0, row).outerBorderWidth = 0.01f;

        // As in PrintPage, a row that does not fit is removed and printed on the next page,
        // unless it is the first row of its page.
        if (row > 1 && remH - tbl.Rows[row].Height <= 0.1)
        {
          tbl.RemoveRow(row);
          e.HasMorePages = true;
          break;
        }
        remH -= tbl.Rows[row].Height;
        currentClient++;
      }
      t.Print(g, ref rem);

      if (currentClient < rlist_.Count)
        e.HasMorePages = true;
    }
  }
}
