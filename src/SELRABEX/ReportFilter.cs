/*
 * Links report parameters to WinForms controls chosen by the caller. Each Set method stores a
 * control, and the time, client and program setters also record which kind of filter applies. The
 * getters read the control's current value only when called. When no control was set they return
 * 0, an empty string, null or an empty list.
 */
namespace SELRABEX
{
	using System;
	using System.Windows.Forms;
	using System.Collections.Generic;

	using static Sql;
	using Common;
	using DataModel;

	public class ReportFilter
	{
		/// <summary>
		/// Kind of date filter last set through SetTimeDepend; Day, Month and Interval each read a
		/// different picker.
		/// </summary>
		public enum TimeDepend
		{
			None = 0,
			Day = 1,
			Month = 2,
			Interval = 3
		}

		public enum ClientDepend
		{
			None = 0,
			Selected = 1
		}

		public enum ProgramDepend
		{
			None = 0,
			Single = 1,
			Several = 2
		}

		private TextBox teDatabase;
		private ClientDepend clientsFilter = ClientDepend.None;
		private ProgramDepend programs_ = ProgramDepend.None;

		private ComboBox locations_ = null;
		private ComboBox doctors_ = null;
		private ListBox clients_ = null;
		private CheckBox ProgramSeveral_CCSP = null;
		private CheckBox ProgramSeveral_SOURCE1 = null;
		private CheckBox ProgramSeveral_SOURCE2 = null;
		private CheckBox ProgramSeveral_SOURCE3 = null;
		private CheckBox ProgramSeveral_SOURCE4 = null;

		private ComboBox ProgramSingle_combo;
		private TimeDepend interval_ = TimeDepend.None;

		private DateTimePicker TimeDay = null;
		private DateTimePicker TimeMonth = null;
		private DateTimePicker TimeIntervalFrom = null;
		private DateTimePicker TimeIntervalTo = null;

		private CheckedListBox SeveralPrograms_ = null;

		public ReportFilter()
		{
		}

		public void SetDatabaseDepend(TextBox te)
		{
			teDatabase = te;
		}

		/// <summary>
		/// Null when no text box was set, otherwise the box's text at the moment of reading.
		/// </summary>
		public string GetDatabaseDepend
		{
			get { return teDatabase == null ? null : teDatabase.Text; }
		}

		public ProgramDepend GetProgramDepend
		{
			get { return programs_; }
		}

		public ClientDepend GetClientDepend
		{
			get { return clientsFilter; }
		}

		public void SetClientDepend(ListBox clients)
		{
			clients_ = clients;
			clientsFilter = ClientDepend.Selected;
		}


		public BaseObject<Client>.List_t SelectedClients
		{
			get
			{
				// Gathers each non-null entry in the list box's Items collection; the list is
				// empty when no list box was set.
				BaseObject<Client>.List_t rslt = new BaseObject<Client>.List_t();
				if (clients_ != null)
				{
					foreach (Client c in clients_.Items)
						if (c != null)
							rslt.Add(c);
				}
				return rslt;
			}
		}

		public void SetLocationDepend(ComboBox loc)
		{
			locations_ = loc;
		}

		public bool LocationDepend
		{
			get { return locations_ != null; }
		}

		public uint Location
		{
			get
			{
				if (locations_ == null)
					return 0;
				// Needs a DictItem selected in the combo box; with no selection the as cast yields
				// null and reading Id throws.
				return (locations_.SelectedItem as DictItem).Id;
			}
		}

		public string LocationText
		{
			get
			{
				if (locations_ == null)
					return "";
				return (locations_.SelectedItem as DictItem).Name;
			}
		}

		public void SetDoctorDepend(ComboBox doctors)
		{
			doctors_ = doctors;
		}

		public bool DoctorDepend
		{
			get { return doctors_ != null; }
		}

		public uint Doctor
		{
			get
			{
				if (doctors_ == null)
					return 0;
				// Same precondition as Location: a DictItem must be selected.
				return (doctors_.SelectedItem as DictItem).Id;
			}
		}

		public string DoctorText
		{
			get
			{
				if (doctors_ == null)
					return "";
				return (doctors_.SelectedItem as DictItem).Name;
			}
		}

		public void SetProgramsDepend(
					CheckBox ccsp
					, CheckBox source1
					, CheckBox source2
					, CheckBox source3
					, CheckBox source4
				)
		{
			ProgramSeveral_CCSP = ccsp;
			ProgramSeveral_SOURCE1 = source1;
			ProgramSeveral_SOURCE2 = source2;
			ProgramSeveral_SOURCE3 = source3;
			ProgramSeveral_SOURCE4 = source4;
			// Stores the five check boxes and marks the filter as Several.
			programs_ = ProgramDepend.Several;
		}

		/// <summary>
		/// Both this overload and the five-check-box one set the kind to Several, but
		/// SeveralPrograms reads only this list.
		/// </summary>
		public void SetProgramsDepend(CheckedListBox programs)
		{
			SeveralPrograms_ = programs;
			programs_ = ProgramDepend.Several;
		}

		public void SetProgramsDepend(ComboBox program)
		{
			ProgramSingle_combo = program;
			programs_ = ProgramDepend.Single;
		}

		public TimeDepend GetTimeDepend
		{
			get { return interval_; }
		}

		/// <summary>
		/// Handles only Day and Month; any other value leaves the stored picker and kind unchanged.
		/// Interval is set through the two-picker overload.
		/// </summary>
		public void SetTimeDepend(TimeDepend td, DateTimePicker dtp)
		{
			switch (td)
			{
				case TimeDepend.Day:
					TimeDay = dtp;
					interval_ = td;
					break;
				case TimeDepend.Month:
					TimeMonth = dtp;
					interval_ = td;
					break;
			}
		}

		public void SetTimeDepend(DateTimePicker from, DateTimePicker to)
		{
			TimeIntervalFrom = from;
			TimeIntervalTo = to;
			interval_ = TimeDepend.Interval;
		}


		public DTime Day
		{
			get
			{
				if (TimeDay == null)
					return null;
				return new DTime(TimeDay.Value.Date);
			}
		}

		public DTime Month
		{
			get
			{
				if (TimeMonth == null)
					return null;
				DateTime d = TimeMonth.Value.Date;
				// Moves back to the first of the month: on the 17th, AddDays(1 - 17) subtracts 16
				// days.
				d = d.AddDays(1 - d.Day);
				return new DTime(d);
			}
		}

		public DTime DateFrom
		{
			get
			{
				if (TimeIntervalFrom == null)
					return null;
				return new DTime(TimeIntervalFrom.Value.Date);
			}
		}

		public DTime DateTo
		{
			get
			{
				if (TimeIntervalTo == null)
					return null;
				return new DTime(TimeIntervalTo.Value.Date);
			}
		}

		public List<uint> SeveralPrograms
		{
			get
			{
				List<uint> rslt = new List<uint>();
				if (SeveralPrograms_ != null)
				{
					// Each checked entry is treated as a MedicaidProvider, and its DBId is
					// collected.
					foreach (Billing.MedicaidProvider p in SeveralPrograms_.CheckedItems)
					{
						rslt.Add(p.DBId);
					}
				}
				return rslt;
			}
		}

		public int SingleProgram
		{
			get
			{
				if (ProgramSingle_combo == null)
					return 0;
				// Needs a MedicaidProvider selected; its DBId is narrowed from uint to int.
				return (int)(ProgramSingle_combo.SelectedItem as Billing.MedicaidProvider).DBId;
			}
		}
	}
}
