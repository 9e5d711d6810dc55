/*
 * Edits one employee in a layout built at load time from an XML file. A DateFieldTable draws the
 * fields and calls back into this form to read values from the current Employee and to write
 * changes. Most writes go through UpdateMember in a transaction that is committed on success or
 * rolled back with a message. Members named "exval_<id>_<field>" go to the employee's
 * expired-value items instead. Load must succeed before LoadEmployee fills anything, and
 * blockSignals stops the write handlers while fields are filled by code.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using KDC.Persistence.Facade.Cloud.Common;
using KDC.DomainModel.Cloud.Common;
using DataModel;


namespace SELRABEX.UI
{ using CMN = SELRABEX.Common;
	public partial class EmployeeForm : Form
	{
		private readonly ToolTip tt = new ToolTip ();
		private readonly DateFieldTable tbl = new DateFieldTable ();
		/// <summary>
		/// The employee property calls Employee.Get with this id on every access, so setting the id
		/// alone switches which employee the handlers act on.
		/// </summary>
		private uint employeeId;

		private Employee employee
		{
			get { return Employee.Get ( employeeId); }
		}

		/// <summary>
		/// Ids in the order added, used by Fill to choose the prior and next employee; with
		/// duplicates, IndexOf finds the first.
		/// </summary>
		private readonly List<uint> employees_ = new List<uint> ();
		public void AddEmployee ( uint id) { employees_.Add ( id); }
		private TableLayoutFormat tableFormat;
		private PictureBox photo;
		/// <summary>
		/// Set only after the layout loads; until then LoadEmployee returns false and does nothing.
		/// </summary>
		private bool ok = false;
		private bool blockSignals = false;

		public EmployeeForm ( )
		{
			InitializeComponent ();
		}

		private System.DateTime dt_ = System.DateTime.Now.Date;

		/// <summary>
		/// Always returns true; it is in the load chain only to hook the lookup provider before
		/// tbl.Make runs.
		/// </summary>
		private bool InitLookup ( )
		{
			tbl.GetLookupValues = GetLookupValues;
			return true;
		}

		/// <summary>
		/// Only "county" and "sex" give items, each sorted by Sort and then Value; any other name
		/// gives an empty list.
		/// </summary>
		private List<DictItem> GetLookupValues ( string lookupName)
		{
			List<DictItem> list = new List<DictItem> ();
			switch ( lookupName)
			{
				case "county":
					list.AddRange ( from x in LookupFacade.GetValues ( LookupType.County, null).OrderBy ( x => x.Sort).ThenBy ( x => x.Value) select DictItem.Special ( ( uint) x.LookupValueId, x.Value));
					break;
				case "sex":
					list.AddRange ( from x in LookupFacade.GetValues ( LookupType.Sex, null).OrderBy ( x => x.Sort).ThenBy ( x => x.Value) select DictItem.Special ( ( uint) x.LookupValueId, x.Value));
					break;
			}
			return list;
		}

		public bool LoadEmployee ( uint id)
		{
			if ( ok)
			{
				employeeId = id;
				return Fill ();
			}
			return false;
		}

		/// <summary>
		/// Reads the file from the working directory, and the first TABLE element that loads wins.
		/// It then fills the nested table of the "ExpiredValues" cell with a header row plus one
		/// row per expired-info entry. Returns false if the file is missing or no table loads.
		/// </summary>
		private bool LoadTableFormat ( )
		{
			const string form_name = "employeeform_ro.xml";
			if ( File.Exists ( form_name))
			{
				var rdr =  new XmlTextReader ( File.ReadAllText ( form_name), XmlNodeType.Document, null);
				// A null resolver keeps the reader from fetching external DTDs or entities.
				rdr.XmlResolver = null;
				while ( rdr.Read ())
				{
					if ( rdr.Name.ToUpper () == "TABLE" && rdr.NodeType == XmlNodeType.Element
						&& tableFormat.LoadXml ( rdr))
					{
						Text = "Employee's data edit form";
						CellLayoutFormat exvalues = tableFormat.GetCell ( "ExpiredValues");
						if ( exvalues != null)
						{
							TableLayoutFormat exvalueTable = exvalues.Table;
							if ( exvalueTable != null)
							{
								exvalueTable.Rows.Add ( Employee.ExpiredInfo.HeaderRowFormat);
								foreach ( Employee.ExpiredInfo ei in Employee.ExpiredInfo.Info.Values)
									exvalueTable.Rows.Add ( ei.RowFormat);
							}
						}
						return true;
					}
				}
			}
			return false;
		}

		private string left ( string text, int len)
		{
			return text.Length > len ? text.Substring ( 0, len) : text;
		}

		/// <summary>
		/// The prior and next buttons share one handler, which reads the target id from the
		/// button's Tag.
		/// </summary>
		private void MakeEvents ( )
		{
			blockSignals = true;
			tbl.GetDateMember += tbl_GetDateMember;
			tbl.SetDateMember += tbl_SetDateMember;
			tbl.GetTextMember += tbl_GetTextMember;
			tbl.SetValueMember += tbl_SetValueMember;
			tbl.GetValueMember += tbl_GetValueMember;
			tbl.ClickButtonMember += tbl_ClickButtonMember;
			tbl.GetIdListMember += tbl_GetIdListMember;
			tbl.SetIdListMember += tbl_SetIdListMember;
			tbl [ "btnPriorEmployee"].Click += btnChangeEmployee_Click;
			tbl [ "btnNextEmployee"].Click += btnChangeEmployee_Click;
			tbl [ "btnChart"].Click += OpenChart;
			blockSignals = false;
		}

		private void OpenChart ( object sender, EventArgs e)
		{
			var chart = new EmployeeChartForm ( employee);
			chart.ShowDialog ();
		}

		/// <summary>
		/// Id lists are stored as comma-separated text, so "3,,7" gives [3, 7]. Text that is not a
		/// number throws FormatException.
		/// </summary>
		private void tbl_GetIdListMember ( object sender, DateFieldTable.GetIdListArgs e)
		{
			string [] strVals = employee.getString ( e.Member).Split ( new char [] { ','}, StringSplitOptions.RemoveEmptyEntries);
			e.Value = new List<uint> ();
			foreach ( string s in strVals)
				e.Value.Add ( System.Convert.ToUInt32 ( s));
		}

		/// <summary>
		/// A null new value is saved as an empty string. e.Cancel is cleared only after a commit
		/// and otherwise stays as received.
		/// </summary>
		private void tbl_SetIdListMember ( object sender, DateFieldTable.SetIdListArgs e)
		{
			if ( e.Member.Length > 0 && !blockSignals)
			{
				List<uint> list = new List<uint> ();
				if ( e.NewValue != null)
					list = e.NewValue;
				List<string> values = new List<string> ();
				foreach ( uint v in list)
					values.Add ( v.ToString ());
				IDbConnection conn = DBUtils.OpenConnection;
				IDbTransaction tran = DBUtils.BeginTransaction ( conn);
				string msg = "";
				if ( employee.UpdateMember ( conn, tran, e.Member, string.Join ( ",", values.ToArray ()), ref msg))
				{
					tran.Commit ();
					e.Cancel = false;
				}
				else
				{
					tran.Rollback ();
					MessageBox.Show ( msg);
				}
			}
		}

		/// <summary>
		/// Enroll and discharge buttons open the enrollment history read-only, and only for
		/// non-applicants, then refill all fields.
		/// </summary>
		private void tbl_ClickButtonMember ( object sender, DateFieldTable.ClickButtonArgs e)
		{
			if ( e.Member == "EnrollDate" || e.Member == "DischargeDate")
			{
				if ( employee.ApplicationDate == null)
				{
					new CMN.StateDataItemForm ( employee.Id, employee.Profile, typeof ( Employee.EnrollItem),
						Employee.EnrollItem.Titles, new Employee.EnrollItem.Factory ()) 
						{ ReadOnly = true }.ShowDialog ();
					tbl.FillMembers ();
				}
			}
			else if ( e.Member == "application" && employee.ApplicationDate != null)
			{
				// After confirmation and a date, three statements run in one transaction: {0} is
				// now, {1} is PersonalId and {2} is the chosen date. On commit, the in-memory
				// application value is cleared, enroll items are reloaded and the checkboxes are
				// updated.
				if ( MessageBox.Show ( "Would you like to remove this employee from applicants?",
						"Enrollment of applicant", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					Utils.Dialog.AskDate dlgEnroll = new Utils.Dialog.AskDate
					{
						Text = "Employee Enrollment Date",
						Date = DTime.Today
					};
					if ( dlgEnroll.ShowDialog () == DialogResult.OK)
					{
						string msgEnroll = "";
						string sql = "delete from personal.dep_application where department = 3 and employee = {1};" +
							"update personal.employees set app_changed = {0} where id = {1};" +
							"insert into personal.dep_enroll(date,employee,department) values({2},{1},3);";
						sql = string.Format ( sql, SqlMacros.SqlValue ( System.DateTime.Now), employee.PersonalId, SqlMacros.SqlValue ( dlgEnroll.Date));
						IDbConnection cn = DBUtils.OpenConnection;
						IDbTransaction tr = CMN.DB.BeginTransaction ( cn);
						if ( !CMN.DB.ExecuteOnRow ( cn, tr, sql, ref msgEnroll))
						{
							tr.Rollback ();
							System.Windows.Forms.MessageBox.Show ( msgEnroll);
						}
						else
						{
							tr.Commit ();
							employee [ "application"] = null;
							Employee.EnrollItem.Load ( DBUtils.OpenConnection, null);
							tbl.FillMembers ();
							CheckApplicant ();
						}
					}
				}
			}
		}

		private void tbl_GetValueMember ( object sender, DateFieldTable.GetValueArgs e)
		{
			if ( e.Member.Length > 0)
			{
				if ( e.Member.StartsWith ( "exval_"))
					e.Value = employee.ExpiredValues.getValue ( e.Member);
				else
					e.Value = employee.getValue ( e.Member);
			}
		}

		/// <summary>
		/// Fill stores the neighbour's id in Tag, and only on enabled buttons.
		/// </summary>
		private void btnChangeEmployee_Click ( object sender, EventArgs e)
		{
			Button btn = sender as Button;
			if ( btn != null && btn.Tag != null)
			{
				uint id = System.Convert.ToUInt32 ( btn.Tag);
				LoadEmployee ( id);
			}
		}

		/// <summary>
		/// For example, "exval_12_value" splits into id 12 and field "value", and names that do not
		/// split into three parts are ignored. A missing item is created. If the save fails, the
		/// field's previous value is restored; on success the item is stored and the exval_ fields
		/// are refilled.
		/// </summary>
		private void tbl_SetValueMember ( object sender, DateFieldTable.SetValueArgs e)
		{
			if ( e.Member.Length > 0 && !blockSignals)
			{
				if ( e.Member.StartsWith ( "exval_"))
				{
					string [] mm = e.Member.Split ( new char [] { '_'});
					if ( mm.Length == 3)
					{
						uint exv_id = System.Convert.ToUInt32 ( mm [ 1]);
						Employee.ExpiredValue ev = employee.ExpiredValues.getItem ( exv_id) as Employee.ExpiredValue;
						if ( ev == null)
							ev = new Employee.ExpiredValue ( exv_id, employee.Id);
						object prev = ev [ mm [ 2]];
						ev [ mm [ 2]] = e.NewValue;
						if ( ev.DBSaveMessage ( DBUtils.OpenConnection))
						{
							e.Cancel = false;
							employee.ExpiredValues [ exv_id] = ev;
							tbl.FillMembers ( "exval_");
						}
						else
						{
							ev [ mm [ 2]] = prev;
						}
					}
				}
				else
				{
					IDbConnection conn = DBUtils.OpenConnection;
					IDbTransaction tran = DBUtils.BeginTransaction ( conn);
					string msg = "";
					if ( employee.UpdateMember ( conn, tran, e.Member, e.NewValue, ref msg))
					{
						tran.Commit ();
						e.Cancel = false;
						// The update may change ApplicationDate, which controls the visit
						// checkboxes.
						CheckApplicant ();
					}
					else
					{
						tran.Rollback ();
						MessageBox.Show ( msg);
					}
				}
			}
		}

		/// <summary>
		/// The three visit checkboxes are enabled only while the employee has no application date.
		/// </summary>
		private void CheckApplicant ( )
		{
			( tbl [ "chkSupervisoryVisit"] as CheckBox).Enabled = employee.ApplicationDate == null;
			( tbl [ "chkSELRABEXVisit"] as CheckBox).Enabled = employee.ApplicationDate == null;
			( tbl [ "chkAdminVisit"] as CheckBox).Enabled = employee.ApplicationDate == null;
		}

		private void tbl_GetTextMember ( object sender, DateFieldTable.GetTextArgs e)
		{
			if ( e.Member.Length > 0)
				e.Text = employee [ e.Member] as string;
		}

		private void tbl_SetDateMember ( object sender, DateFieldTable.SetDateArgs e)
		{
			string msg = "";
			if ( e.Member.Length > 0 && !blockSignals)
			{
				if ( e.Member.StartsWith ( "exval_"))
				{
					string [] mm = e.Member.Split ( new char [] { '_'});
					if ( mm.Length == 3)
					{
						uint exv_id = System.Convert.ToUInt32 ( mm [ 1]);
						Employee.ExpiredValue ev = employee.ExpiredValues.getItem ( exv_id) as Employee.ExpiredValue;
						if ( ev == null)
							ev = new Employee.ExpiredValue ( exv_id, employee.Id);
						// Clearing an item's "date" field deletes the whole item rather than
						// saving a null.
						if ( mm [ 2] == "date" && e.NewValue == null)
						{
							if ( ev.DBDeleteMessage ( DBUtils.OpenConnection))
							{
								employee.ExpiredValues.Remove ( exv_id);
								e.Cancel = false;
							}
						}
						else
						{
							object prev = ev [ mm [ 2]];
							ev [ mm [ 2]] = e.NewValue;
							if ( ev.DBSaveMessage ( DBUtils.OpenConnection))
							{
								e.Cancel = false;
								employee.ExpiredValues [ exv_id] = ev;
							}
							else
							{
								ev [ mm [ 2]] = prev;
							}
						}
						// Refilled on success and on failure, so a rejected edit shows the stored
						// value again.
						tbl.FillMembers ( "exval_");
					}
				}
				else
				{
					IDbConnection conn = DBUtils.OpenConnection;
					IDbTransaction tran = DBUtils.BeginTransaction ( conn);
					if ( employee.UpdateMember ( conn, tran, e.Member, e.NewValue, ref msg))
					{
						tran.Commit ();
						e.Cancel = false;
					}
					else
					{
						tran.Rollback ();
						MessageBox.Show ( msg);
					}
				}
			}
		}

		private void tbl_GetDateMember ( object sender, DateFieldTable.GetDateArgs e)
		{
			if ( e.Member.Length > 0)
			{
				if ( e.Member.StartsWith ( "exval_"))
					e.date = employee.ExpiredValues.getValue ( e.Member) as DTime;
				else
					e.date = employee [ e.Member] as DTime;
			}
		}

		/// <summary>
		/// The width is fixed at 200 and the height keeps the aspect ratio: a 400×300 image gives
		/// 200*300/400 = 150.
		/// </summary>
		private void ResetPhoto ( )
		{
			if ( photo != null)
			{
				photo.Width = 200;
				photo.Image = EmpPicture.Get ( employee.Id);
				if ( photo.Image != null)
					photo.Height = photo.Width * photo.Image.Height / photo.Image.Width;
			}
		}

		/// <summary>
		/// blockSignals stops FillMembers from writing values back through the setters. For
		/// example, with ids [5, 8, 9] and current id 8, the index is 1, Prior gets 5 and Next gets
		/// 9. If the current id is not in the list, the index is -1, so only Next is enabled,
		/// pointing to the first id.
		/// </summary>
		private bool Fill ()
		{
			blockSignals = true;
			tbl.FillMembers ();
			ResetPhoto ();
			blockSignals = false;
			tbl [ "btnPriorEmployee"].Enabled = false;
			tbl [ "btnNextEmployee"].Enabled = false;
			if ( employees_.Count > 0)
			{
				int index = employees_.IndexOf ( employee.Id);
				if ( index > 0)
				{
					tbl [ "btnPriorEmployee"].Enabled = true;
					tbl [ "btnPriorEmployee"].Tag = employees_ [ index - 1];
				}
				if ( index < employees_.Count - 1)
				{
					tbl [ "btnNextEmployee"].Enabled = true;
					tbl [ "btnNextEmployee"].Tag = employees_ [ index + 1];
				}
			}
			CheckApplicant ();
			return true;
		}

		/// <summary>
		/// The checks short-circuit in order. MakeEvents runs only after tbl.Make, because it looks
		/// up controls by name. The photo box goes into cell (0,0) of "tblPhoto" when that panel
		/// exists.
		/// </summary>
		private void EmployeeForm_Load ( object sender, EventArgs e)
		{
			tableFormat = new TableLayoutFormat ();
			if ( LoadTableFormat () && InitLookup () 
				&& tbl.Make ( tableFormat, layoutTable, DBUtils.OpenConnection))
			{
				MakeEvents ();
				TableLayoutPanel pp = tbl [ "tblPhoto"] as TableLayoutPanel;
				if ( pp != null)
				{
					photo = new PictureBox ();
					photo.SizeMode = PictureBoxSizeMode.StretchImage;
					photo.BackColor = Color.Red;
					pp.Controls.Add ( photo, 0, 0);
				}
				ok = true;
				CMN.Logger.Trace  ( "Employee - ok");
			}
		}
	}
}
