/*
 * Builds a landscape, paged monthly attendance sheet that groups the month's active clients by
 * program, with one column per calendar week plus Allow and Total columns. PreloadData is the
 * entry point: it records the month, loads report notes once, buckets clients under the requested
 * programs, loads SELRABEX and RN visits for the same date span and then calls Create. Create lays
 * every page out ahead of time into pdoc_, splitting each program's clients over as many pages as
 * a 30-row budget needs. PrintPage then renders the prepared page matching the current page
 * number, so PreloadData must run before printing.
 */
using System;
using SELRABEX;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using static Sql;
using Common;
using Common.Report.Tool3;
using Drawing = System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using Printing = System.Drawing.Printing;

namespace Reports
{
  /// <summary>
  /// Pages are built into pdoc_ before printing rather than drawn during the print event.
  /// </summary>
  public class AttendanceReport1 : PrintReport
  {
    private CustomDocument pdoc_;
    /// <summary>
    /// A null value makes the first PreloadData load notes for its month; once set, later calls
    /// keep the dictionary already held.
    /// </summary>
    private ReportNote.ClientDict_t notes_ = null;
    private int currentClient;

    /// <summary>
    /// Returns false if either visit load fails, but still rebuilds the page layout in that case.
    /// </summary>
    public bool PreloadData( IDbConnection conn, DateTime dt, List<uint> plist )
    { 
      // Clearing first keeps repeated calls from mixing visits of an earlier month into this one.
      pssvisits_.Clear();
      rnvisits_.Clear();
      month_ = dt.Month;
      year_ = dt.Year;
      if( notes_ == null ) {
        notes_ = new ReportNote.ClientDict_t();
        Sql.BaseObject<ReportNote>.List_t n = new Sql.BaseObject<ReportNote>.List_t();
        ReportNote.Load( dt, (dt.AddMonths(1)).AddDays(-1), 0, DBUtils.OpenConnection, n );
        foreach( ReportNote note in n ) {
          // Notes are grouped by client, then by date in sorted order, with one list per date to
          // hold several notes on a day.
          if( !notes_.ContainsKey( note.ClientId ) ) notes_[note.ClientId] = new SortedList<DateTime,Sql.BaseObject<ReportNote>.List_t>();
          if( !notes_[note.ClientId].ContainsKey( note.Date ) ) notes_[note.ClientId][note.Date] = new Sql.BaseObject<ReportNote>.List_t();
          notes_[note.ClientId][note.Date].Add(note);
        }
      }
      List<uint> P = new List<uint>();
      foreach( uint p in plist ) P.Add( p );
      // The clients come back name-ordered and are appended in that order, so each program's list
      // below stays in name order.
      BaseObject<Client>.List_t cs = Client.NameOrdered( Client.ActiveClients( dt, ( dt.AddMonths(1)).AddDays(-1) ).ToArray() );
      pclients_ = new Dictionary<uint,BaseObject<Client>.List_t>();
      foreach( Client c in cs ) {
        // The program on the first day wins; if that is 0 the program on the last day is used, so
        // a client who joins a program mid-month is still placed.
        uint cp = c.Program( dt );
        if( cp == 0 ) cp = c.Program( ( dt.AddMonths(1)).AddDays(-1) );
        if( P.Contains( cp ) ) {
          if( !pclients_.ContainsKey( cp ) ) pclients_[cp] = new BaseObject<Client>.List_t();
          pclients_[cp].Add( c );
        }
      }
      BaseObject<SELRABEXVisit>.List_t pssvisits = new BaseObject<SELRABEXVisit>.List_t();
      BaseObject<RNVisit>.List_t rv = new BaseObject<RNVisit>.List_t();
      bool success  = SELRABEXVisit.LoadList( DBUtils.OpenConnection, 
        new DTime(dt),
        new DTime( (dt.AddMonths(1)).AddDays(-1) ),
        pssvisits );
      // The RN load runs only if the SELRABEX load succeeded; otherwise success stays false.
      success = success ? RNVisit.LoadList( DBUtils.OpenConnection, 
        new DTime(dt),
        new DTime( (dt.AddMonths(1)).AddDays(-1) ),
        rv, null ) : success;
      // On failure the visit dictionaries stay empty after the clearing above.
      if( success ) {
        foreach( SELRABEXVisit v in pssvisits ) {
          pssvisits_.Add( v );
        }
        foreach( RNVisit rnv in rv ) {
          rnvisits_.Add( rnv );
        }
      }
      Create();
      return success; 
    }

    public override bool PreloadData( IDbConnection conn )
    {
      // Uses the filter's month date and its selected programs.
      return PreloadData( conn, Filter.Month.Date, Filter.SeveralPrograms );
    }

    #region data members
    Dictionary<uint,Sql.BaseObject<Client>.List_t> pclients_ = 
      new Dictionary<uint,Sql.BaseObject<Client>.List_t>();
    SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
    RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();
    Common.Report.Tool3.Style styleTitle = 
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center" );
    Common.Report.Tool3.Style style = 
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:10" );
    Common.Report.Tool3.Style styleSmall = 
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:8;align:center" );
    Common.Report.Tool3.Style styleSmaller = 
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:7;align:center" );
    Common.Report.Tool3.Style styleBold = 
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:9;fontStyle:bold" );
    Common.Report.Tool3.Style styleData = 
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:10;fontStyle:bold" );
    Common.Report.Tool3.Style styleCheck = 
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right" );
    Common.Report.Tool3.Style SHPlain_Title =
      new Common.Report.Tool3.Style( "fontFamily:Arial;fontSize:14;fontStyle:bold" );    
    Pen pen = new Pen( Brushes.Black, 0.01f );
    float rowHeight = 0.2f;
    Dictionary<int,uint> WeekCounts = new Dictionary<int,uint>();
    List<System.DateTime[]> weeks = new List<System.DateTime[]>();
    #endregion    
    
    /// <summary>
    /// Passing a notes dictionary lets PreloadData skip loading notes itself.
    /// </summary>
    public AttendanceReport1( ReportNote.ClientDict_t notes ) : base( "Monthly Attendance" )
    {
      notes_ = notes;
      doc_.DefaultPageSettings.Landscape = true;
      pdoc_ = new CustomDocument( Name );
    }    
    
    /// <summary>
    /// Create still needs PreloadData, which sets the month and year again from its date.
    /// </summary>
    public AttendanceReport1( int year, int month )
    {
      DateTime dt = new DateTime( year, month, 1 );
      this.month_ = month;
      this.year_  = year;
      pdoc_ = new CustomDocument( Name );
      doc_.DefaultPageSettings.Landscape = true;
    }

    public override void PrintPage( Printing.PrintPageEventArgs e )
    {
      PrintPage( e, e.Graphics );
    }
    public override void PrintPage( Printing.PrintPageEventArgs e, Graphics g )
    {
      // currentPage_ is 1-based; a number past the built pages draws nothing and leaves
      // HasMorePages false.
      if( currentPage_-1 < pdoc_.Pages.Count ) {
        pdoc_.Pages[currentPage_-1].Bounds = new RectangleF( page.Location, page.Size );
        pdoc_.Pages[currentPage_-1].PrintPage( e.Graphics ).Print( e.Graphics );
        // More pages are requested only while this is not the last built page.
        if( currentPage_-1 < pdoc_.Pages.Count-1 ) e.HasMorePages = true;
      }
    }
  
    int month_ = 0;
    int year_ = 0;
    /// <summary>
    /// Requires month_ in 1 to 12, since it builds a date from it and indexes the month names with
    /// month_-1.
    /// </summary>
    private void Create( )
    {
      DateTime d1 = new DateTime(year_, month_, 1);
      DateTime d2 = d1.AddMonths(1).AddDays(-1);
      currentClient = 0;
      // Clearing keeps a second call from appending to pages built earlier; page numbers then run
      // across all programs in one sequence.
      pdoc_.Pages.Clear();
      weeks = new List<System.DateTime[]>();
      for( System.DateTime sd=d1; sd<=d2; sd=sd.AddDays(1) ) {
        // A week starts on the 1st or on any Sunday and ends on a Saturday or the last day, so a
        // 31-day month starting on a Wednesday gives five weeks: 1 to 4, 5 to 11, 12 to 18, 19 to
        // 25 and 26 to 31.
        if( sd == d1 || sd.DayOfWeek == DayOfWeek.Sunday ) {
          weeks.Add(new System.DateTime[] { sd,sd });
        }
        if( sd == d2 || sd.DayOfWeek == DayOfWeek.Saturday ) {
          // The 1st always opens a week, so the list is never empty when an end date is written.
          weeks[weeks.Count == 0 ? 0 : weeks.Count-1][1] = sd;
        }
      }
      foreach( uint pid in pclients_.Keys ) {
        bool programDone = false;
        int clientIndex = 0;
        while( !programDone ) {
          int rowct = 0;
          // The outer loop adds one page per pass until every client of this program is placed.
          Common.Report.Tool3.Page p = pdoc_.AddPage();
          p.DefaultBounds.Y = 0.2f;
          p.DefaultBounds.X = 0.2f;
          Common.Report.Tool3.Table tp = p.Table.AppendTable();
          tp.Append( "Page " + pdoc_.Pages.Count.ToString(), style.Right );
          tp = p.Table.AppendTable();
          tp.Append( Company.Name, SHPlain_Title, "PCS ATTENDANCE - "+ProgramManager.ProgramFullName(pid),
            SHPlain_Title, DTime.Months[month_-1]+", "+year_.ToString(), SHPlain_Title.Right );
          rowct += 2;
          // Columns are: 0 client name, 1 to weeks.Count the weeks, then Allow and Total, so with
          // five weeks Allow is column 6 and Total column 7.
          int datecol = weeks.Count+1;
          tp = p.Table.AppendTable();
          for (int w=0;w<weeks.Count;w++) {
            string s = DTime.ToMMddyyyy(weeks[w][0],"/");
            // Only the first label gets the starting weekday and only the last multi-day label
            // gets the ending weekday; single-day weeks show one date.
            if( w == 0 ) s = DTime.WeekDayNames3[(int)weeks[w][0].DayOfWeek]+", "+s;
            if( weeks[w][0] != weeks[w][1] ) {
              s += " - " + DTime.ToMMddyyyy(weeks[w][1],"/");
              if( w == weeks.Count-1 ) s += ", " + DTime.WeekDayNames3[(int)weeks[w][1].DayOfWeek];
            }
            tp.Add(w+1,0,s,styleSmaller);
            tp.GetItem(w+1,0).CellStyle.outerBorderWidth_ = 0.01f;
          }
          tp.Add(datecol,0,"Allow", styleSmall);
          tp.GetItem(datecol,0).CellStyle.outerBorderWidth_ = 0.01f;
          tp.CellStyle.outerBorderWidth_ = 0.01f;
          tp.Add(datecol+1,0,"Total", styleSmall);
          tp.GetItem(datecol+1,0).CellStyle.outerBorderWidth_ = 0.01f;
          tp.SetColumnWidth( Table.Column.SizePolicy.Auto );
          rowct += 1;
          // clientIndex lives outside the page loop, so the next page resumes where this one
          // stopped.
          while( clientIndex < pclients_[pid].Count ) {
            Client c = pclients_[pid][clientIndex];
            int rowval = 1;
            int addrows = 0;
            DTime admitdt = c.EnrollDate( d2, true ); 
            DTime disdt = c.DischargeDate( d2, true );
            int row = tp.Rows.Count;
            tp.Add( 0, row, c.FullName, style+";align:center");
            tp.GetItem(0,row).CellStyle.outerBorderWidth_ = 0.01f;
            Sql.BaseObject<Common.DataItem>.List_t scheduleItems = Client.Schedule.ItemsOnDate(d1, d2, c.Profile);      
            // Clients with no enrollment date inside the month get one blank cell spanning every
            // week column plus Allow and Total.
            if( admitdt == null || !DTime.IsBetween( admitdt.Date, d1, d2 ) ) {
              tp.Add( 1, row, " ", "" );           
              tp.GetItem(1,row).ColSpan = weeks.Count+2;
              tp.GetItem(1,row).CellStyle.outerBorderWidth_ = 0.01f;
            } else {
              for( int w=0; w<weeks.Count; w++ ) {
                DateTime d = weeks[w][0];
                DateTime de = weeks[w][1];
                // Only the week holding the admission date gets a filled cell; the loop breaks
                // after placing it.
                if( DTime.IsBetween(admitdt.Date, d, de) ) {
                  string s = "Admitted: " + DTime.ToMMddyyyy(admitdt, "/");
                  DTime firstsched = null;
                  foreach( DataItem item in scheduleItems ) {
                    DTime dt = ((Client.Schedule)item).FirstDay;
                    // Keeps the earliest non-null FirstDay across the items; a null first value is
                    // replaced by the next item, and the result stays null only if none has a
                    // date.
                    if( firstsched == null || (dt!= null && dt.Date < firstsched.Date) ) firstsched = dt;
                  }
                  if( firstsched != null ) {
                    s += "\nBegin Services:" + DTime.ToMMddyyyy(firstsched, "/");
                    // The extra text line makes this client count as two rows in the page budget.
                    addrows = 1;
                  }
                  tp.Add(w+1,row,s, styleSmall+";cellBackColor:pink" );        
                  tp.GetItem(w+1,row).CellStyle.outerBorderWidth_ = 0.01f;
                  // For admission in the third week, w is 2: a blank cell at column 1 spans two
                  // columns, the admission cell sits at column 3 and a trailing blank starts at
                  // column 4.
                  if( w > 0 ) {
                    tp.Add(1,row, " ", "" ); 
                    tp.GetItem(1,row).ColSpan = w;
                    tp.GetItem(1,row).CellStyle.outerBorderWidth_ = 0.01f;
                  }
                  // An admission in the last week leaves no week columns after it, so no trailing
                  // blank is added.
                  if( w >= weeks.Count-1 ) break;

                  tp.Add(w+2,row, " ", "" ); 
                  tp.GetItem(w+2,row).ColSpan = weeks.Count-w-1;
                  tp.GetItem(w+2,row).CellStyle.outerBorderWidth_ = 0.01f;
                  break;
                }
              }
            }
            // Title and header use 3 rows, so single-row clients fit 27 per page: the 28th gives 1
            // + 0 + 30 = 31, which exceeds 30.
            if( (rowval + addrows + rowct) > 30 ) {
              // The row is already in the table, so it is hidden with zero height; clientIndex is
              // not advanced, so the same client heads the next page.
              tp.Rows[row].Height = 0;
              break;
            }
            clientIndex++;
            rowct += rowval + addrows;
            // Setting programDone ends the page loop for this program, and the next program starts
            // on a fresh page.
            if( clientIndex == pclients_[pid].Count ) { programDone = true; break; }
          }
          if( clientIndex == pclients_[pid].Count ) programDone = true;
        }
      }
    }
  }
}
