/*
 * Holds one client visit record: its own columns plus two keyed side collections, numeric d-fields
 * and string s-fields, each stored as rows linked to the visit by its id. FromJSON sorts incoming
 * keys into general columns, one-based uint columns, the PCP date, d-fields or s-fields, and
 * ToJSON writes them back out. Save writes the visit row first, then replaces the visit's d- and
 * s-rows with the current collections, all on the caller's connection and transaction. LoadFields
 * fills the collections from the database once unless forced. The static lookup tables and the
 * Titles form layout are built lazily on first access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CMN;

using KDC.Report;
using KDC.Persistence.Facade.Common.Services;
using Newtonsoft.Json;

namespace SELRABEX
{
  public class SVVisit : DBItem<SVVisit>, Profile.IDateUniqueItem, Client.IClientItem
  {
    /// <summary>
    /// True when member begins with any entry of DCheckPrefixes, so "mental_3" matches "mental_".
    /// StartsWith is called on member, so it must not be null.
    /// </summary>
    public static bool IsDCheck(string member)
    {
      foreach (var c in DCheckPrefixes)
      {
        if (member.StartsWith(c))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Prefix match, so "c13_mental_2" counts. The exact keys in SFieldKeys never match here:
    /// "c13_c_mental" does not begin with "c13_mental".
    /// </summary>
    public static bool IsDField(string member)
    {
      foreach (var c in DFieldPrefixes)
      {
        if (member.StartsWith(c))
          return true;
      }
      return false;
    }

    public static bool IsSField(string member)
    {
      // Unlike the other two tests, this is an exact match on the whole key.
      return SFieldKeys.Contains(member);  
    }

    /// <summary>
    /// These prefixes are the key prefixes of Diets, Hygienes and MentalStatus, such as "diet_1".
    /// </summary>
    public static List<string> DCheckPrefixes = new List<string>() {
      "hyg_", "diet_", "mental_",
    };

    /// <summary>
    /// Values under keys with these prefixes are stored by FromJSON one higher than received.
    /// </summary>
    public static List<string> DFieldPrefixes = new List<string>() {
      "c13_mental",
      "c13_func",
      "c13_med",
      "c13_t_reg",
      "c13_m_reg",
      "c14_ask",
      "c15_ask",
      "c16_ask",
      "c17_ask",
      "c18_ask",
      "c13_skin",
      "c13_lmob",
    };

    public static List<string> SFieldKeys = new List<string>() {
      "c13_c_mental",
      "c13_c_func",
      "c13_c_med",
      "c13_c_t_reg",
      "c13_c_m_reg",
      "c14_c",
      "c15_c",
      "c16_c",
      "c17_c",
      "c18_c",
      "c13_c_skin",
      "c13_c_lmob",
    };

    /// <summary>
    /// Checks run in order and the first match wins, so "datePCP", "signature" and "signDate" are
    /// caught before the "d" and "s" prefix rules. Keys that match no rule are ignored.
    /// </summary>
    public void FromJSON(string json)
    {
      if (String.IsNullOrEmpty(json))
        return;
      
      string DATE_PCP_TAG = "datePCP";

      Dictionary<string, object> jsonfile = (Dictionary<string, object>)JsonConvert.DeserializeObject(json, typeof(Dictionary<string, object>));
      foreach (string key in jsonfile.Keys)
      {
        // Only string JSON values are read. Any other JSON value gives null here, and
        // Convert.ToUInt32 turns a null string into 0.
        string value = jsonfile[key] as string;
        if (GeneralFields.Contains(key))
        {
          // Vital readings are cut to their first 10 characters before they are stored. A null
          // value for a vital key is stored as null.
          if (key.StartsWith("vital") && value != null && value.Length > 10)
            value = value.Substring(0, 10);
          set(key, value);
          continue;
        }

        // Stored one higher than received, so 0 means unset. For example, "activityLevel": "2" is
        // stored as 3, and ToJSON writes 2 again.
        if (UIntFields.Contains(key))
        {
          set(key, System.Convert.ToUInt32(value) + 1);
          continue;
        }

        // Expects MM/dd/yyyy with "/" separators. An empty or missing value stores null.
        if (key == DATE_PCP_TAG)
        {
          set(key, string.IsNullOrEmpty(value) ? null : DTime.fromMMddyyyy(value, "/"));
          continue;
        }

        /*
        DField sets
        */
        if (IsDField(key))
        {
          // One is added here as for the uint columns. For example, "c14_ask": "2" becomes 3. A
          // non-numeric string throws from Convert.ToUInt32.
          SetDField(key, System.Convert.ToUInt32(value) + 1);
          continue;
        }

        // Form codes such as "b103" or "d104" are stored unchanged. "diet_" keys also begin with
        // "d", so they are handled here rather than by the check-prefix branch below.
        if (key.StartsWith("b") || key.StartsWith("d"))
        {
          SetDField(key, System.Convert.ToUInt32(value));
          continue;
        }

        // In practice this receives "hyg_" and "mental_" keys. Like the branch above, it stores
        // the value unchanged.
        if (IsDCheck(key))
        {
          SetDField(key, System.Convert.ToUInt32(value));
          continue;
        }

        /*
        SField
        */
        if (IsSField(key))
        {
          SetSField(key, value);
          continue;
        }

        // Other keys beginning with "s", such as "s118", become s-fields. A null value is rejected
        // by SetSField, so no field is created.
        if (key.StartsWith("s"))
        {
          SetSField(key, value);
          continue;
        }
      }
    }

    /// <summary>
    /// Builds single-quoted JSON text by hand. D- and s-fields come first, each named "_" plus its
    /// key, so "d104" is written as "_d104". Next come the general fields, the set uint columns,
    /// the PCP date and the nurse name.
    /// </summary>
    public string ToJSON()
    {
      string result = "{";
      List<string> pairs = new List<string>();

      // d- and s- fields, keys prefixed with '_'
      pairs.AddRange(DFields.Select(field => FieldToJSON("_" + field.Key, field.Value.Value.ToString())));
      // An s-field with a null value is written as an empty string by FieldToJSON.
      pairs.AddRange(SFields.Select(field => FieldToJSON("_" + field.Key, field.Value.Value)));

      // 10 General fields
      foreach (var f in GeneralFields)
      {
        // Every general field is written, even when it is empty.
        pairs.Add(FieldToJSON(f, getString(f)));
      }

      // others
      foreach (var f in UIntFields)
      {
        // General, activityLevel and assistanceNeeded are written zero-based, as FromJSON reads
        // them: the one added on import is subtracted here, and an unset value (0) is left out.
        if (getUInt(f) > 0)
          pairs.Add(FieldToJSON(f, (getUInt(f) - 1).ToString()));
      }
      // The nurse entry comes from NurseService, looked up by RemoteNurseId, which may be null.
      pairs.Add(FieldToJSON("datePCP", DTime.ToMMddyyyy(getDate("datePCP"), "/")));
      pairs.Add(FieldToJSON("nurse", NurseService.RemoteName(RemoteNurseId)));

      result += string.Join(",", pairs);
      result += "}";
      return result;
    }

    string FieldToJSON(string name, string value)
    {
      // The output is single-quoted JSON, and quotes and backslashes inside a value are escaped.
      // For example, O'Neil becomes 'O\'Neil'. The name itself is not escaped. A null value is
      // written as an empty string.
      return string.Format("'{0}':{1}", name, JsonConvert.ToString(value == null ? "" : value, '\''));
    }

    // loads the date of the client's last visit on or before d where the d-field had the given value, or null
    public static DTime LoadLastFieldDDate(DateTime d, string code, int value, uint client)
    {
      // MAX over the joined rows yields one row. When no visit matches, that row holds NULL and
      // comes back as DBNull. The code and the date go through SqlValue, while value and client
      // are formatted as numbers.
      object lastDate = SqlMacros.QueryCommand(string.Format("select max(sv.date) as date " +
        " from sv_visits sv inner join sv_visits_d d on d.visit = sv.id where d.value = {0} and d.member={1} and sv.client={2} and sv.date <= {3}",
        value, SqlMacros.SqlValue(code), client, SqlMacros.SqlValue(d)),
        DBUtils.OpenConnection).ExecuteScalar();

      // DBNull becomes null. Otherwise the DateTime is wrapped in a DTime.
      lastDate = (lastDate == System.DBNull.Value) ? null : new DTime((DateTime)lastDate);      
      return (lastDate as DTime);
    }

    /// <summary>
    /// Matches the date exactly. Returns null when the query fails or finds nothing, and the first
    /// row when several visits share the date.
    /// </summary>
    public static SVVisit Find(UInt32 clientId, DateTime date)
    {
      SVVisit.List_t list = new SVVisit.List_t();
      bool b = SVVisit.LoadList(SqlMacros.QueryCommand(string.Format("select * from {0} where client = {1} and date = {2} ", SVVisit.DBTable, clientId,
        SqlMacros.SqlValue(date)), DBUtils.OpenConnection), list);

      return (!b) ? null : list.FirstOrDefault();
    }

    /// <summary>
    /// Built on first access and then reused. Its keys are the "diet_" d-check keys.
    /// </summary>
    public static Dictionary<string, string> Diets
    {
      get
      {
        if (diets_ == null)
        {
          diets_ = new Dictionary<string, string>();
          diets_.Add("diet_1", "Diabetic");
          diets_.Add("diet_2", "Low Sodium");
          diets_.Add("diet_3", "Low Fat / Low Cholesterol");
          diets_.Add("diet_4", "Renal");
          diets_.Add("diet_5", "Regular");
          diets_.Add("diet_6", "Other");
        }
        return diets_;
      }
    }

    /// <summary>
    /// Built on first access. Its keys match the "hyg_" d-check prefix.
    /// </summary>
    public static Dictionary<string, string> Hygienes
    {
      get
      {
        if (hyg_ == null)
        {
          hyg_ = new Dictionary<string, string>();
          hyg_.Add("hyg_1", "Toileting");
          hyg_.Add("hyg_2", "Bathing");
          hyg_.Add("hyg_3", "Oral Hygiene");
          hyg_.Add("hyg_4", "Dressing");
          hyg_.Add("hyg_5", "Eating");
        }
        return hyg_;
      }
    }

    /// <summary>
    /// Built on first access. Its keys match the "mental_" d-check prefix.
    /// </summary>
    public static Dictionary<string, string> MentalStatus
    {
      get
      {
        if (mentals_ == null)
        {
          mentals_ = new Dictionary<string, string>();
          mentals_.Add("mental_1", "Alert");
          mentals_.Add("mental_2", "Oriented");
          mentals_.Add("mental_3", "Disoriented");
          mentals_.Add("mental_4", "Forgetful");
          mentals_.Add("mental_5", "Depressed");
          mentals_.Add("mental_6", "Anxious");
          mentals_.Add("mental_7", "Agitated");
          mentals_.Add("mental_8", "Other");
        }
        return mentals_;
      }
    }

    /// <summary>
    /// One line of the form layout. The text is split on commas into Items, so "     RUE(,[b113a],)
    /// LUE(,[b113b],)" gives five items: three text pieces and the bracketed markers "[b113a]" and
    /// "[b113b]".
    /// </summary>
    public class Title
    {
      /// <summary>
      /// Empty text gives a single empty item. Key is null for headings built by the one-argument
      /// constructor.
      /// </summary>
      public Title(string text, string key) 
      {
        items = new List<string>(text.Split(new char[]{','}));
        Key = key;
      }

      public Title(string text)
        : this(text, null)
      {
      }

      public string Key;
      public List<string> Items
      {
        get
        {
          return items;
        }
      }

      List<string> items = new List<string>();
    }
    /// <summary>
    /// Columns that FromJSON stores one higher and ToJSON writes one lower. A stored 0 is treated
    /// as unset.
    /// </summary>
    public static string[] UIntFields = new string[] { "general", "activityLevel", "assistanceNeeded" };
    /// <summary>
    /// Keys that starting with "vital" are cut to 10 characters on import.
    /// </summary>
    public static string[] GeneralFields = new string[] { "vital1", "vital2", "vital3", "vital4", "vital5", "vital6", "vital7", "comments", "signature", "signDate" };


    /// <summary>
    /// Entries are in display order. Section and sub-section headings carry no Key. Keys on the
    /// other lines are d-field codes, and bracketed items name b- and s-field codes.
    /// </summary>
    public static List<Title> Titles
    {
      get
      {
        if (titles == null)
        {
          titles = new List<Title>();

          titles.Add(new Title("1. CARDIOVASCULAR"));
          titles.Add(new Title("Heart rhythm:"));
          titles.Add(new Title("   Regular rhythm", "b103"));
          titles.Add(new Title("   Irregular rhythm", "d104"));
          titles.Add(new Title("Chest pain:", "d105"));
          titles.Add(new Title("Edema:", "d106"));
          titles.Add(new Title("   Type:"));
          titles.Add(new Title("      Pitting", "d108"));
          titles.Add(new Title("      Non-pitting", "d109"));
          titles.Add(new Title("   Location and Size:"));
          titles.Add(new Title("      Generalized", "d111"));
          titles.Add(new Title("      Local:", "d112"));
          titles.Add(new Title("     RUE(,[b113a],)  LUE(,[b113b],)", "d113"));
          titles.Add(new Title("     RLE(,[b114a],)  LLE(,[b114b],)", "d114"));

          titles.Add(new Title("2. RESPIRATORY"));
          titles.Add(new Title("Lung sounds:,[s118]", "d118"));
          titles.Add(new Title("[s119]"));
          titles.Add(new Title("Dyspnea / SOB", "d120"));
          titles.Add(new Title("   With exertion", "d121"));
          titles.Add(new Title("   Without exertion", "d122"));
          titles.Add(new Title("Oxygen:,[s201]", "d201"));
          titles.Add(new Title("[s202]"));
          titles.Add(new Title("Cough:"));
          titles.Add(new Title("   Productive", "d204"));
          titles.Add(new Title("   Non-productive", "d205"));
          titles.Add(new Title(""));

          titles.Add(new Title("3. GI"));
          titles.Add(new Title("Indigestion ,[b208a], / Heartburn ,[b208b]", "d208"));
          titles.Add(new Title("Nausea ,[b209a],/ Vomiting ,[b209b]", "d209"));
          titles.Add(new Title("Appetite", "d210"));
          titles.Add(new Title("Flatus", "d211"));
          titles.Add(new Title("Diarrhea", "d212"));
          titles.Add(new Title("Constipation", "d213"));
          titles.Add(new Title("Date of last BM:,[s214]"));
          titles.Add(new Title(""));

          titles.Add(new Title("4. GU"));
          titles.Add(new Title("Burning pain", "d217"));
          titles.Add(new Title("Frequency", "d219"));
          titles.Add(new Title("Urgency", "d220"));
          titles.Add(new Title("Nocturia,[s221]", "d221"));
          titles.Add(new Title("Incontinence", "d222"));

          titles.Add(new Title("5. MOBILITY"));
          titles.Add(new Title("Poor balance", "d302"));
          titles.Add(new Title("Unsteady gait", "d303"));
          titles.Add(new Title("Ambulation,[s304]", "d304"));
          titles.Add(new Title("Cast,[s308]", "d308"));
          titles.Add(new Title("Supportive devices:,[s309]", "d309"));
          titles.Add(new Title("[s310]"));

          titles.Add(new Title("6. SKIN"));
          titles.Add(new Title("Integrity"));
          titles.Add(new Title("   Lesion,[s313]", "d313"));
          titles.Add(new Title("   Bruises,[s314]", "d314"));
          titles.Add(new Title("   Rash,[s317]", "d317"));
          titles.Add(new Title("   Other:,[s319]", "d319"));
          titles.Add(new Title(""));

          titles.Add(new Title("7. MUSCULOSCELETAL"));
          titles.Add(new Title("Weakness", "d322"));
          titles.Add(new Title("Joint Pain:,[s401]", "d401"));
          titles.Add(new Title("Swollen Joints:,[s403]", "d403"));
          titles.Add(new Title("Stiffness,[s404]", "d404"));
          titles.Add(new Title("Leg cramps", "d405"));
          titles.Add(new Title("Numbness,[s406]", "d406"));
          titles.Add(new Title("ROM:"));
          titles.Add(new Title("      RUE(,[b408a],)  LUE(,[b408b],)", "d408"));
          titles.Add(new Title("      RLE(,[b409a],)  LLE(,[b409b],)", "d409"));

          titles.Add(new Title(""));
          titles.Add(new Title("8. NERVOUS  SYSTEM"));
          titles.Add(new Title("Headache", "d412"));
          titles.Add(new Title("Vertigo(,[b413a],)  Dizziness(,[b413b],)", "d413"));
          titles.Add(new Title("Tinnitus,[s414]", "d414"));
          titles.Add(new Title("Tremors,[s415]", "d415"));
          titles.Add(new Title("Aphasia ,[b417a],/ Inarticulate speech ,[b417b]", "d417"));

          titles.Add(new Title(""));
          titles.Add(new Title("9. PSYCHOSOCIAL"));

          titles.Add(new Title("Coping ability", "d420"));
          titles.Add(new Title("Delaved grieving reaction", "d421"));
          titles.Add(new Title("", "d422"));

        }
        return titles;
      }
    }

    /// <summary>
    /// One numeric row linking a visit to a member key and its value.
    /// </summary>
    public class DField : DBItem<DField>
    {
      public DField(uint svisit, uint value, string key)
      {
        set("visit", svisit);
        set("value", value);
        set("member", key);
      }

      public DField()
      {
      }

      public uint Visit
      {
        get
        {
          return getUInt("visit");
        }
      }

      public string Key
      {
        get
        {
          return getString("member");
        }
      }

      public uint Value
      {
        get
        {
          return getUInt("value");
        }
        set
        {
          set("value", value);
        }
      }

      /// <summary>
      /// Only a value of exactly 1 counts as true. A stored 2 is false.
      /// </summary>
      public bool AsBool
      {
        get
        {
          return (Value == 1);
        }
      }

      /// <summary>
      /// Succeeds when DeleteRows returns 0 or more, so a visit with no rows still succeeds.
      /// </summary>
      public static bool DeleteByVisit(IDbConnection conn, IDbTransaction tran, uint visit, ref string err)
      {
        return Sql.DeleteRows(SqlMacros.QueryCommand("delete from " + DBTable + " where visit = " + visit.ToString(), conn, tran), ref err) >= 0;
      }
      
      /// <summary>
      /// Adds rows to the caller's dictionary keyed by member. Dictionary.Add throws if the key is
      /// already present, whether from an earlier entry or from two rows with the same member.
      /// </summary>
      public static bool Load(IDbConnection conn, uint visit, Dictionary<string, DField> result)
      {
        List_t list = new List_t();
        bool b = LoadList(SqlMacros.QueryCommand("select * from " + DBTable + " where visit = " + visit.ToString(), conn), list);
        if (b)
        {
          foreach (DField rr in list)
          {
            result.Add(rr.Key, rr);
          }
        }
        return b;
      }
    }

    /// <summary>
    /// One string row linking a visit to a member key and its text.
    /// </summary>
    public class SField : DBItem<SField>
    {
      public SField(uint svisit, string value, string key)
      {
        set("visit", svisit);
        set("value", value);
        set("member", key);
      }

      public uint Visit
      {
        get
        {
          return getUInt("visit");
        }
      }

      public string Key
      {
        get
        {
          return getString("member");
        }
      }

      public string Value
      {
        get
        {
          return getString("value");
        }
        set
        {
          set("value", value);
        }
      }

      public SField()
      {
      }

      public static bool DeleteByVisit(IDbConnection conn, IDbTransaction tran, uint visit, ref string err)
      {
        return Sql.DeleteRows(SqlMacros.QueryCommand("delete from " + DBTable + " where visit = " + visit.ToString(), conn, tran), ref err) >= 0;
      }

      /// <summary>
      /// Same loading rule as DField.Load, including the throw on a duplicate member key.
      /// </summary>
      public static bool Load(IDbConnection conn, uint visit, Dictionary<string, SField> result)
      {
        List_t list = new List_t();
        bool b = LoadList(SqlMacros.QueryCommand("select * from " + DBTable + " where visit = " + visit.ToString(), conn), list);
        if (b)
        {
          foreach (SField rr in list)
          {
            result.Add(rr.Key, rr);
          }
        }
        return b;
      }
    }

    /// <summary>
    /// Each field is cloned, so later edits to the copy's fields leave the source's field objects
    /// untouched. Cloned fields keep the source's visit id until Save rewrites it.
    /// </summary>
    override public void CloneFrom(SVVisit t)
    {
      dfields_.Clear();
      foreach (DField f in t.dfields_.Values)
      {
        dfields_.Add(f.Key, f.Clone());
      }
      sfields_.Clear();
      foreach (SField f in t.sfields_.Values)
      {
        sfields_.Add(f.Key, f.Clone());
      }
      loaded_ = t.loaded_;
      base.CloneFrom(t);
    }

    override public SVVisit Clone()
    {
      SVVisit svvisit = new SVVisit();
      svvisit.CloneFrom(this);
      return svvisit;
    }

    /// <summary>
    /// Passing client 0 to the overload below drops the where clause, so visits of every client are
    /// loaded.
    /// </summary>
    static public bool Load(IDbConnection conn, List<Client.IClientItem> items)
    {
      return Load(conn, items, 0);
    }

    /// <summary>
    /// Appends to items without clearing them first.
    /// </summary>
    static bool Load(IDbConnection conn, List<Client.IClientItem> items, uint client)
    {
      List_t list = new List_t();
      string cmd = "select * from " + DBTable;
      if (client > 0)
      {
        cmd += " where client = " + client.ToString();
      }
      bool b = LoadList(SqlMacros.QueryCommand(cmd, conn), list);
      if (b)
      {
        foreach (SVVisit rr in list)
        {
          items.Add(rr);
        }
      }
      return b;
    }

    /// <summary>
    /// The client's stored visits are replaced only when the query succeeds. On failure, Storage is
    /// left as it was.
    /// </summary>
    static public bool Load(IDbConnection conn, Client client)
    {
      List<Client.IClientItem> items = new List<Client.IClientItem>();
      bool b = Load(conn, items, client.Id);
      if (b)
      {
        client.Storage.Remove(typeof(SVVisit));
        foreach (Client.IClientItem item in items)
        {
          client.Storage.AddItem(item);
        }
      }
      return b;
    }

    public string PublishId
    {
      get
      {
        return getString("publishId");
      }
      set
      {
        this.set("publishId", value);
      }
    }

    /// <summary>
    /// Reading drops the time of day.
    /// </summary>
    public DateTime Date
    {
      get
      {
        return this.getDate("date").Date;
      }
      set
      {
        this.set("date", new DTime(value));
      }
    }

    public uint ClientId
    {
      get
      {
        return this.getUInt("client");
      }
      set
      {
        this.set("client", value);
      }
    }

    public uint UserRecord
    {
      get
      {
        return this.getUInt("userrecord");
      }
      set
      {
        this.set("userrecord", value);
      }
    }

    public DTime DateRecord
    {
      get
      {
        return this.getDate("daterecord");
      }
      set
      {
        this.set("daterecord", value);
      }
    }

    /// <summary>
    /// Zero, negative and null values are all stored as null, since a null int? fails value &gt; 0.
    /// </summary>
    public int? RemoteNurseId
    {
      set
      {
        this.set("nurseId", value > 0 ? value : null);
      }
      get
      {
        return this.getNullInt("nurseId");
      }
    }

    public int? RemoteRNId
    {
      set
      {
        this.set("rnId", value > 0 ? value : null);
      }
      get
      {
        return this.getNullInt("rnId");
      }
    }

    /// <summary>
    /// Id 0 means the visit is new and is created; otherwise it is updated. For an existing visit,
    /// all old d- and s-rows are deleted, and then every current field is inserted as a new row.
    /// The first failure stops the sequence, and its message is in err.
    /// </summary>
    public bool Save(IDbConnection conn, IDbTransaction tran, ref string err)
    {
      bool isNew = (Id == 0);
      bool b = isNew ? DBCreate(conn, tran, ref err) : DBUpdate(conn, tran, ref err);

      if (b && !isNew)
      {
        b = DField.DeleteByVisit(conn, tran, Id, ref err);
        b = b ? SField.DeleteByVisit(conn, tran, Id, ref err) : b;
      }

      if (b)
      {
        foreach (SField f in SFields.Values)
        {
          // A zero Id makes DBCreate insert a new row, because the old rows were just deleted.
          f.Id = 0;
          // Fields added before the visit's first save were built with visit 0 by SetDField or
          // SetSField, so the visit id is set again here.
          f.set("visit", Id);
          b = f.DBCreate(conn, tran, ref err);
          if (!b)
            break;
        }
      }

      if (b)
      {
        foreach (DField f in DFields.Values)
        {
          f.Id = 0;
          f.set("visit", Id);
          b = f.DBCreate(conn, tran, ref err);
          if (!b)
            break;
        }
      }
      return b;
    }

    /// <summary>
    /// Child rows are removed before the visit row. A visit with Id 0 returns false without
    /// touching the database.
    /// </summary>
    public bool Delete(IDbConnection conn, IDbTransaction tran, ref string err)
    {
      bool b = false;
      if (Id > 0)
      {
        b = DField.DeleteByVisit(conn, tran, Id, ref err);
        b = b ? SField.DeleteByVisit(conn, tran, Id, ref err) : b;
        b = b ? DBDelete(conn, tran, ref err) : b;
      }
      return b;
    }

    /// <summary>
    /// A missing key gives an empty string.
    /// </summary>
    public string SValue(string key)
    {
      if (!sfields_.ContainsKey(key))
      {
        return "";
      }
      return sfields_[key].Value;
    }

    public uint DValue(string key, uint defaultValue = 0)
    {
      if (!dfields_.ContainsKey(key))
      {
        return defaultValue;
      }
      return dfields_[key].Value;
    }

    /// <summary>
    /// True only for a stored 1. A missing key gives false.
    /// </summary>
    public bool BValue(string key)
    {
      if (!dfields_.ContainsKey(key))
      {
        return false;
      }
      return (dfields_[key].Value == 1);
    }

    /// <summary>
    /// Returns the live dictionary. LoadFields replaces the dictionary object, so a reference taken
    /// earlier stops reflecting the visit.
    /// </summary>
    public Dictionary<string, DField> DFields
    {
      get {
        return dfields_;
      }
    }

    public Dictionary<string, SField> SFields
    {
      get {
        return sfields_;
      }
    }

    /// <summary>
    /// Only boxed uint or int values are accepted, so a long returns false. A negative int makes
    /// Convert.ToUInt32 throw an OverflowException. A new field takes the current Id, which is 0
    /// before the first save.
    /// </summary>
    public bool SetDField(string key, object value)
    {
      if (value == null)
      {
        return false;
      }
      else if (value.GetType() != typeof(uint) && value.GetType() != typeof(int))
      {
        return false;
      }
      value = System.Convert.ToUInt32(value);

      if (key == null || key.Length == 0)
      {
        return false;
      }

      var field = dfields_.ContainsKey(key) ? dfields_[key] : null;
      if (field == null)
      {
        field = new DField(Id, (uint)value, key);
        dfields_[key] = field;
      }
      else
      {
        field.Value = System.Convert.ToUInt32(value);
      }
      return true;
    }

    /// <summary>
    /// Only non-null strings are accepted. An existing field keeps its object, and only its value
    /// changes.
    /// </summary>
    public bool SetSField(string key, object value)
    {
      if (value == null)
      {
        return false;
      }
      else if (value.GetType() != typeof(string))
      {
        return false;
      }

      string varValue = value as string;
      if (key == null || key.Length == 0)
      {
        return false;
      }

      var field = sfields_.ContainsKey(key) ? sfields_[key] : null;
      if (field == null)
      {
        field = new SField(Id, varValue, key);
        sfields_[key] = field;
      }
      else
      {
        field.Value = varValue;
      }
      return true;
    }

    public bool Loaded
    {
      get {
        return loaded_;
      }
    }

    /// <summary>
    /// force clears the loaded flag so the rows are read again. The dictionaries are replaced
    /// before querying, so a failed load leaves them partly filled or empty. Returns true only when
    /// a load ran and both queries succeeded. A call that finds the fields already loaded returns
    /// false, so Loaded tells whether data is present.
    /// </summary>
    public bool LoadFields(IDbConnection conn, bool force)
    {
      bool b = false;
      if (force)
      {
        loaded_ = false;
      }
      if (!loaded_)
      {
        dfields_ = new Dictionary<string, DField>();
        sfields_ = new Dictionary<string, SField>();
        // A visit with Id 0 has no stored rows, so its collections stay empty and loaded_ stays
        // false.
        if (Id > 0)
        {
          b = DField.Load(conn, Id, dfields_);
          b = b ? SField.Load(conn, Id, sfields_) : b;
        }
        loaded_ = b;
      }
      return b;
    }


    /// <summary>
    /// Keyed by member. Filled by LoadFields, SetDField and CloneFrom.
    /// </summary>
    private Dictionary<string, DField> dfields_ = new Dictionary<string, DField>();
    private Dictionary<string, SField> sfields_ = new Dictionary<string, SField>();

    /// <summary>
    /// Set only by LoadFields and CloneFrom. Fields added through SetDField or SetSField do not
    /// change it.
    /// </summary>
    private bool loaded_;
    public static string[] Appearance = new string[] { "Good", "Fair", "Poor" };

    private static Dictionary<string, string> diets_ = null;
    private static Dictionary<string, string> hyg_ = null;
    private static Dictionary<string, string> mentals_ = null;
    private static List<Title> titles = null;
  }
}
