/*
 * Builds the text of an X12 interchange as a tree: a Document holds one ISA envelope, which holds
 * GS groups, and each group holds ST transaction sets made of plain Segments. ToText runs
 * top-down, with each level writing its header, then its children's text, then a trailer (IEA, GE,
 * SE) that carries a child count and repeats its control number. Every element builds its own
 * Scheme, so separators changed on one element do not reach the others. Form270 fills this tree
 * with one group and one transaction set for a single client's eligibility inquiry.
 */
using System;
using System.Collections.Generic;
using static Sql;

namespace EDI 
{
    public class BaseElement
	{
		public virtual string ToText()
		{
			return "?";
		}
		/// <summary>
		/// Each instance gets a fresh Scheme, so a separator change has to be made on every element
		/// for it to apply throughout the output.
		/// </summary>
		public Scheme scheme		= new Scheme();
	}

	public class Scheme
	{
		public string ElementSeparator		= "*";
		public string SegmentTerminator		= "~";
		public string SubElementSeparator	= ":";	

		/// <summary>
		/// These are the fixed widths of ISA01 to ISA15, indexed by element number minus one.
		/// ISAValue and ISAElement.ToText both rely on this order.
		/// </summary>
		public int[] ISALengths				= {2, 10, 2, 10, 2, 15, 2, 15, 6, 4, 1, 5, 9, 1, 1};
		public string[] ISADescription		= {
													"ISA01 - Authorization Information Qualifier ",
													"ISA02 - Authorization Information ",
													"•ISA03 - Security Information Qualifier ",
													"•ISA04 - Security Information - This was originally used as a kind of a password. The receiver ID might be public information such as a DUNS number, but this field might contain a value which is not public information. It is however clear text, so the security provided is not at a very high level. ",
													"•ISA05 - Interchange ID Qualifier ",
													"•ISA06 - Interchange Sender ID - Identifies the sender. ",
													"•ISA07 - Interchange ID Qualifier ",
													"•ISA08 - Interchange Receiver ID - Identifies the receiver. ",
													"•ISA09 - Interchange Date - YYMMDD",
													"•ISA10 - Interchange Time - HHMM ",
													"•ISA11 - Interchange Control Standards Identifier ",
													"•ISA12 - Interchange Control Version Number - Indicates the version of the ISA/IEA envelope ",
													"•ISA13 - Interchange Control Number - Uniquely identifies an interchange for tracking by trading partners and VANS, and can be used to detect duplicate, missing, or out of sequence transmissions. May take any numeric value, but is usually incremented by one for each interchange sent to the same trading partner.",
													"•ISA14 - Acknowledgment Requested - Indicates a request for a TA3 Interchange Acknowledgment to be sent. ",
													"•ISA15 - Test Indicator - Test or Production ",
													"•ISA16 - Subelement Separator "
												};

		/// <summary>
		/// Cuts text to the element's width, then pads numeric-style elements with leading zeros
		/// and the others with trailing spaces. Elements 5, 7 and 15 are only cut. isaNumber must
		/// be 1 to 15 and text must be non-null.
		/// </summary>
		public string ISAValue(string text, int isaNumber)
		{
			string result = text;
			if (result.Length > ISALengths[isaNumber - 1]) 
			{
				result = result.Substring(0, ISALengths[isaNumber - 1]);
			}

			switch (isaNumber) 
			{	
				case 1:
				case 3:
				case 9:
				case 10:
				case 12:
				case 13:
				case 14: 
				{
					// ControlNumber 1 written as ISA13, which is 9 wide, becomes "000000001". A
					// value that is already full width gains nothing.
					result = new string('0', ISALengths[isaNumber - 1] - result.Length) + result;
					break;
				}
				case 2: 
				case 4: 
				case 6: 
				case 8: 
				case 11:
				{
					// "SENDER" written as ISA06, which is 15 wide, gets nine trailing spaces.
					result = result + new string(' ', ISALengths[isaNumber - 1] - result.Length);
					break;
				}
	   
			}
			return result;
		}
	}
	public class Document : BaseElement
	{
		public ISAElement ISA = new ISAElement();

		public override string ToText()
		{
			return ISA.ToText();
		}
		
		/// <summary>
		/// Fields are declared in ISA element order and hold the defaults written into a new
		/// envelope. date_ is taken when the object is built, and YYMMDD and HHMM are derived from
		/// it.
		/// </summary>
		public class ISAElement : BaseElement
		{
            public string isa01_ = "00";
            public string isa02_ = "" ;
            public string isa03_ = "00" ;
            public string isa04_ = "";
            public string isa05_ = "ZZ";
            public string sender_ = "SENDER";
            public string isa07_ = "ZZ";
            public string receiver_ = "RECEIVER";
            private DateTime date_ = DateTime.Now;
            private string standartsId_ = "U";
            private string version_ = "00401";
            private uint controlNumber_;
            private string isa14_ = "0";
            private bool test_ = true;
			public List<GSElement> GSList = new List<GSElement>();
			
			public ISAElement()
			{
				Test = true;
				ControlNumber = 1;
				Version = "00401";
			}
			public DateTime Date
			{
				get{return date_;}
				set{date_ = value;}
			}
			public string YYMMDD
			{
				get 
				{
					// The two-digit year is the four-digit year with its first two characters
					// dropped. Month and day are zero-padded, so month 3 becomes "03".
					string sYear = date_.Year.ToString().Substring(2);

					string month = date_.Month.ToString();
					if (month.Length < 2)
						month = "0" + month;

					string day = date_.Day.ToString();
					if (day.Length < 2)
						day = "0" + day;
				
					return sYear + month + day;
				}
			}
			public string HHMM
			{
				get 
				{	
					string hour = date_.Hour.ToString();
					if (hour.Length < 2) 
						hour= "0" + hour;

					string minute = date_.Minute.ToString();
					if (minute.Length < 2)
						minute = "0" + minute;

					return hour + minute;
				}
			}
			public string StandartsID
			{
				get{ return standartsId_ ;}
				set {standartsId_ = value;}
			}
			public string Version
			{
				get{return version_;}
				set{version_ = value;}
			}
			public uint ControlNumber
			{
				get{return controlNumber_;}
				set{controlNumber_ = value;}	
			}
			public string ISA14
			{
				get{return isa14_;}
				set {isa14_ = value;}
			}
			public bool Test
			{
				get{return test_;}
				set{test_ = value;}
			}
			
			/// <summary>
			/// Each of the 15 values passes through ISAValue with its 1-based element number, so
			/// every ISA field comes out at exactly its width, whatever the input length.
			/// </summary>
			public override string ToText()
			{
				string result = "ISA";
				// When Test is set, ISA15 is "T"; otherwise it is "P".
				string[] values = {isa01_, isa02_, isa03_, isa04_, isa05_, sender_, isa07_, receiver_, YYMMDD, HHMM, StandartsID, Version, ControlNumber.ToString(), isa14_, (Test) ? "T" : "P"};
				for (int i = 0; i < values.Length; i++) 
				{
					result += scheme.ElementSeparator;
					string item = scheme.ISAValue(values[i], i + 1);
					// This padding covers elements 5, 7 and 15, which ISAValue leaves unpadded; a
					// one-letter ISA05 would gain one space.
					if (item.Length < scheme.ISALengths[i])
					{
						item += new string(' ', scheme.ISALengths[i] - item.Length);
					}
					result += item;
				}
				result += scheme.SubElementSeparator + scheme.SegmentTerminator + "\r\n";
				foreach (GSElement gs in GSList) 
				{
					result += gs.ToText();
				}
                // IEA reports the number of GS groups. It repeats the control number with the same
                // zero padding as ISA13, so the two match.
                result += "IEA" + scheme.ElementSeparator + GSList.Count.ToString() + scheme.ElementSeparator + scheme.ISAValue(ControlNumber.ToString(), 13) + scheme.SegmentTerminator;

				return result;
			}

		}
		/// <summary>
		/// date_ is set at construction and feeds GS04 through CCYYMMDD and GS05 through HHMM.
		/// </summary>
		public class GSElement : BaseElement
		{
			public List<STElement> STList = new List<STElement>();
			private string code_ = "";
			public string Code
			{
				get{return code_;}
				set{code_ = value;}
			}
			public string sender_ = "SENDER";
			public string receiver_ = "RECEIVER";
			private DateTime date_ = DateTime.Now;
			public string CCYYMMDD
			{
				get 
				{
					string sYear = date_.Year.ToString();

					string month = date_.Month.ToString();
					if (month.Length < 2)
						month = "0" + month;

					string day = date_.Day.ToString();
					if (day.Length < 2)
						day = "0" + day;
				
					return sYear + month + day;
				}
			}
			public string YYMMDD
			{
				get 
				{
					string sYear = date_.Year.ToString().Substring(2);

					string month = date_.Month.ToString();
					if (month.Length < 2)
						month = "0" + month;

					string day = date_.Day.ToString();
					if (day.Length < 2)
						day = "0" + day;
				
					return sYear + month + day;
				}
			}
			public string HHMM
			{
				get 
				{	
					string hour = date_.Hour.ToString();
					if (hour.Length < 2) 
						hour= "0" + hour;

					string minute = date_.Minute.ToString();
					if (minute.Length < 2)
						minute = "0" + minute;

					return hour + minute;
				}
			}
			private string gs07_ = "X";
			private string gs08_ = "004010X092A1";

			private uint controlNumber_;
			public uint ControlNumber
			{
				get{return controlNumber_;}
				set{controlNumber_ = value;}
			}
			/// <summary>
			/// Unlike the ISA, GS values are written neither padded nor cut, so an empty Code gives
			/// "GS**".
			/// </summary>
			public override string ToText()
			{
				string result = "GS";
				// GS06 is the group control number, GS07 the agency code and GS08 the version.
				string[] values = {code_, sender_, receiver_, CCYYMMDD, HHMM, ControlNumber.ToString(), gs07_, gs08_};
				for (int i = 0; i < values.Length; i++) 
				{
					result += scheme.ElementSeparator;
					result += values[i];
				}
				result += scheme.SegmentTerminator + "\r\n";
				foreach (STElement st in STList) 
				{
					result += st.ToText();
				}
				// GE counts the ST sets in this group and repeats ControlNumber, which is the same
				// value written as GS06.
				result += "GE" + scheme.ElementSeparator + STList.Count.ToString() + scheme.ElementSeparator + ControlNumber.ToString() + scheme.SegmentTerminator + "\r\n";
                
				return result;
			}
		}
		public class STElement : BaseElement
		{
			private string code_ = "???";
			public string Code
			{
				get{return code_;}
				set{code_ = value;}
			}
			public List<Segment> Segments = new List<Segment>();
			
			private uint controlNumber_;
			public uint ControlNumber
			{
				get{return controlNumber_;}
				set{controlNumber_ = value;}
			}
			/// <summary>
			/// ST carries the transaction code and the control number, and the SE trailer repeats
			/// that number. Form270 adds four segments, so its SE reports 6.
			/// </summary>
			public override string ToText()
			{
				string result = "ST";
				string[] values = {code_, ControlNumber.ToString()};
				for (int i = 0; i < values.Length; i++) 
				{
					result += scheme.ElementSeparator;
					result += values[i];
				}
				result += scheme.SegmentTerminator + "\r\n";
				foreach (Segment el in Segments) 
				{
					result += el.ToText();
				}
				// The SE count includes every segment of the transaction set, ST and SE themselves too.
				result += "SE" + scheme.ElementSeparator + (Segments.Count + 2).ToString() + scheme.ElementSeparator + ControlNumber.ToString() + scheme.SegmentTerminator+ "\r\n";
				return result;				
			}
		}	
		/// <summary>
		/// Writes the name, then each value behind an element separator, keeping empty values. A
		/// BHT segment with values "" and "13" gives "BHT**13~" followed by a line break.
		/// </summary>
		public class Segment : BaseElement
		{
			private string name_ = "";
			public List<string> Values = new List<string>();
			
			public Segment(string name)
			{
				name_ = name;
			}
			public override string ToText()
			{
				string result = name_;
				foreach (string v in Values) 
				{
					result += scheme.ElementSeparator;
					result += v;
				}
				result += scheme.SegmentTerminator + "\r\n";
				return result;	
			}

		
		}
		public class Element : BaseElement
		{
		
		}

	}
    public class Form270 : Document
    {
        /// <summary>
        /// Builds one fixed inquiry: a group with code HS, a 270 transaction set, a BHT segment, a
        /// payer NM1 with constant values, a subscriber NM1 from the client's last name, first name
        /// and Medicaid number, and an EQ segment. Every control number is 1.
        /// </summary>
        public Form270(Client c, DateTime date)
        {

            ISA.ControlNumber = 1;

            GSElement gs = new GSElement();
            gs.Code = "HS";
            gs.ControlNumber = 1;
            ISA.GSList.Add(gs);

            STElement st = new STElement();
            st.ControlNumber = 1;
            st.Code = "270";
            gs.STList.Add(st);

            Segment s = new Segment("BHT");
            s.Values.Add("");
            s.Values.Add("13");

            st.Segments.Add(s);

            s = new Segment("NM1");
            s.Values = new List<string>(new string[] { "PR", "2", "EXAMPLE HEALTH SERVICES", "", "", "", "", "PI", "00000" });

            st.Segments.Add(s);

            s = new Segment("NM1");
            
            // Client fields are written as they are. A null field adds nothing after its
            // separator, because string concatenation treats null as empty.
            s.Values = new List<string>(new string[] { "", "", c.LastName, c.FirstName, "", "", "", "MI", c.Medicaid });
            

            st.Segments.Add(s);

            s = new Segment("EQ");
            s.Values = new List<string>(new string[] { "30" });
            st.Segments.Add(s);


        }
        /// <summary>
        /// Setting Login also switches ISA01 to "03". The value is cut or space-padded to ten
        /// characters when the ISA is written.
        /// </summary>
        public string Login
        {
            get { return ISA.isa02_; }
            set { ISA.isa02_ = value; ISA.isa01_ = "03"; }
        }
        /// <summary>
        /// Setting Password also switches ISA03 to "01". Like Login, it ends up exactly ten
        /// characters wide in the ISA.
        /// </summary>
        public string Password
        {
            get { return ISA.isa04_; }
            set { ISA.isa04_ = value; ISA.isa03_ = "01"; }
        }

        public void AddClient()
        {
        }
    }

}
