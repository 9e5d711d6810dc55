/*
 * Keeps a static cache of text choices grouped by code, which it loads once from the distinct
 * code/text pairs of client_ccp_records. It also exposes a lazily created manager bound to that
 * same table, along with two fixed field layouts. Items and AddItem both call InitItems first, so
 * whichever runs first triggers the single database read; after that only memory is read or
 * changed. FieldsVersion1 and FieldsVersion2 each build their list of DataRecord.Field entries on
 * first access and return that same list on every later call. The two layouts share most entries
 * and tokens; version 2 regroups and relabels the task section and adds a few new tokens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Sql;

/// <summary>
/// Manager for the client_ccp_records table. The static members items_ and mgr_ are shared by every
/// instance, while the two field lists are cached per instance.
/// </summary>
public class CCPRecordManager:DataRecord.Manager
{
    /// <summary>
    /// Maps each code to the texts seen for it. It stays null until InitItems runs and is never
    /// replaced once set, so its non-null state is also the "already loaded" flag.
    /// </summary>
    private static Dictionary<string, List<string> > items_ = null;

    /// <summary>
    /// Fills items_ from the database the first time it is called and does nothing afterwards. Rows
    /// are grouped by code in the order the query returns them: rows (A,x), (B,y), (A,z) give
    /// A→[x,z] and B→[y].
    /// </summary>
    private static void InitItems()
    {
        // Only this null check decides whether to load, so an empty dictionary counts as loaded.
        if (items_ == null)
        {
            // The dictionary is assigned before the query runs, so if LoadList returns false the
            // cache stays empty and later calls do not try again.
            items_ = new Dictionary<string, List<string>>();
            var list = new DBObject.List_t();
            // The query uses distinct, so each code/text pair arrives once and the loop can append
            // without the Contains check that AddItem needs.
            if (DBObject.LoadList(SqlMacros.QueryCommand("select distinct code,text from client_ccp_records", DBUtils.OpenConnection, null), list))
            {
                foreach (DBObject row in list)
                {
                    string code = row.getString("code");
                    string text = row.getString("text");
                    // The first text for a code creates its list; later texts for the same code
                    // are appended to it.
                    if (!items_.ContainsKey(code))
                    {
                        items_[code] = new List<string>();
                    }
                    items_[code].Add(text);
                }
            }
        }
    }

    /// <summary>
    /// Returns the texts known for a code, loading the cache on first use. A null code makes
    /// ContainsKey throw ArgumentNullException.
    /// </summary>
    public static List<string> Items(string code)
    {
        InitItems();
        if (!items_.ContainsKey(code))
        {
            // For an unknown code this is a new list that is not stored, so anything a caller adds
            // to it is lost.
            return new List<string>();
        }
        // This is the cached list object itself, so changes a caller makes to it show up in later
        // Items calls for the same code.
        return items_[code];
    }

    /// <summary>
    /// Records a text under a code in memory only, so later Items calls return it; nothing here
    /// writes to client_ccp_records.
    /// </summary>
    public static void AddItem(string code, string value)
    {
        // This must run before any use of items_, which is null until loaded. If AddItem created
        // the dictionary itself, InitItems would later see it as non-null and skip the database
        // read entirely.
        InitItems();

        // A null or empty code or value is ignored. The check comes after loading, so even an
        // ignored call triggers the first read.
        if (code == null || code.Length == 0 || value == null || value.Length == 0)
        {
            return;
        }

        // A code not yet known gets a new list, so Items for that code returns the added value
        // afterwards.
        if (!items_.ContainsKey(code))
        {
            items_[code] = new List<string>();
        }
        // List.Contains compares strings ordinally and case-sensitively, so "Walker" and "walker"
        // are kept as two entries.
        if(!items_[code].Contains(value))
        {
            items_[code].Add(value);
        }
    }

    /// <summary>
    /// Passes the table name to the base manager; it is the same table InitItems reads the
    /// code/text choices from.
    /// </summary>
    public CCPRecordManager():base("client_ccp_records")
    {
    }

    /// <summary>
    /// Backing field for Manager; it is null until Manager is first read.
    /// </summary>
    private static CCPRecordManager mgr_ = null;

    /// <summary>
    /// Creates one shared instance on first read and returns it afterwards. The constructor stays
    /// public, so other instances can still be made, each with its own cached field lists.
    /// </summary>
    public static CCPRecordManager Manager
    {
        get
        {
            if(mgr_ == null)
            {
                mgr_ = new CCPRecordManager();
            }
            return mgr_;
        }
    }

    /// <summary>
    /// Cache for FieldsVersion1; it is null until the getter builds it.
    /// </summary>
    private List<DataRecord.Field> fieldsVersion1_ = null;

    /// <summary>
    /// Builds the version 1 layout once per instance and returns the same list object on every
    /// later call, so changes a caller makes to it are seen by all later readers of this instance.
    /// Each entry is a string of literal text and bracketed tokens separated by '|'. A few entries
    /// also take a leading integer.
    /// </summary>
    public List<DataRecord.Field> FieldsVersion1
    {
        get
        {
            // The list is built only while the field is still null, and it is filled completely
            // before the getter returns it.
            if (fieldsVersion1_ == null)
            {
                fieldsVersion1_ = new List<DataRecord.Field>();

                // Integer-taking entries appear at 0 "General", 1 functional status, 2 the first
                // task block, 3 the second task block, 3 again at medications, and 4 the repeated
                // problem block. So this list passes 3 twice, while version 2 passes each of 0 to
                // 4 once.
                fieldsVersion1_.Add(new DataRecord.Field(0, "General"));
                // This entry holds two tokens on one line, [l1] and [l2], each after its own label
                // segment.
                fieldsVersion1_.Add(new DataRecord.Field("1. Client’s name: | [l1] |  2. Medicaid #: | [l2] "));
                // Company.Name is joined into the string when the list is built, so a later change
                // to it does not show here until a new instance builds its list.
                fieldsVersion1_.Add(new DataRecord.Field("3. Service Provider: “" + Company.Name + "”"));
                fieldsVersion1_.Add(new DataRecord.Field("4. Services provided: PERSONAL SUPPORT SERVICES"));
                fieldsVersion1_.Add(new DataRecord.Field("5. Times of services: |[l5]"));
                fieldsVersion1_.Add(new DataRecord.Field("6. Frequency of services: |[l6]"));
                fieldsVersion1_.Add(new DataRecord.Field("7. Duration of services: |[l7]"));
                fieldsVersion1_.Add(new DataRecord.Field("8. Total service hours per week: |[l8]"));
                // Two tokens, [l9_1] and [l9_2], bound the effective period, with the literal "to"
                // segment between them.
                fieldsVersion1_.Add(new DataRecord.Field("9. Effective date of Service Plan:   |[l9_1] | to  | [l9_2]"));
                fieldsVersion1_.Add(new DataRecord.Field("10. Date initial plan is created:    | [l10] "));
                fieldsVersion1_.Add(new DataRecord.Field("11. Client’s PCP’s name:  | [s_pcp]"));
                fieldsVersion1_.Add(new DataRecord.Field("12. Client’s Medical diagnosis: | [lst12]"));
                fieldsVersion1_.Add(new DataRecord.Field("13. Problem"));
                fieldsVersion1_.Add(new DataRecord.Field("a)Alteration in:| [s20_aa]"));
                fieldsVersion1_.Add(new DataRecord.Field("a)Related to:| [s20_ar]"));
                fieldsVersion1_.Add(new DataRecord.Field("b)Alteration in:| [s20_ba]"));
                fieldsVersion1_.Add(new DataRecord.Field("b)Related to:| [s20_br]"));
                fieldsVersion1_.Add(new DataRecord.Field("c)Alteration in:| [s20_ca]"));
                fieldsVersion1_.Add(new DataRecord.Field("c)Related to:| [s20_cr]"));
                fieldsVersion1_.Add(new DataRecord.Field("14.Approach, Medical monitoring"));
                // Each of these three entries pairs two b20_ tokens with their labels, six tokens
                // in all.
                fieldsVersion1_.Add(new DataRecord.Field("[b20_bp] | BP | | [b20_hr] | HR"));
                fieldsVersion1_.Add(new DataRecord.Field("[b20_rr] | RR | | [b20_bs] | BS"));
                fieldsVersion1_.Add(new DataRecord.Field("[b20_psox] | PsOx | | [b20_w] | Weight"));
                // Each functional status entry pairs a label with one s18_ token. The suffixes run
                // 1 to 19 plus 20, and s18_20 (Hygiene) appears between 8 and 9 rather than at the
                // end.
                fieldsVersion1_.Add(new DataRecord.Field(1, "19. Functional status/limitations:"));
                fieldsVersion1_.Add(new DataRecord.Field("Hearing:|     | [s18_1]"));
                fieldsVersion1_.Add(new DataRecord.Field("Vision:|      | [s18_2]"));
                fieldsVersion1_.Add(new DataRecord.Field("Speech:|      | [s18_3]"));
                fieldsVersion1_.Add(new DataRecord.Field("Mobility:|      | [s18_4]"));
                fieldsVersion1_.Add(new DataRecord.Field("Eating, chewing and swallowing:|      | [s18_5]"));
                fieldsVersion1_.Add(new DataRecord.Field("Breathing/Oxygen:|      | [s18_6]"));
                fieldsVersion1_.Add(new DataRecord.Field("Cognitive abilities:|      | [s18_7]"));
                fieldsVersion1_.Add(new DataRecord.Field("Grooming:|      | [s18_8]"));
                fieldsVersion1_.Add(new DataRecord.Field("Hygiene:|      | [s18_20]"));
                fieldsVersion1_.Add(new DataRecord.Field("Ability to dress upper body:|      | [s18_9]"));
                fieldsVersion1_.Add(new DataRecord.Field("Ability to dress lower body:|      | [s18_10]"));
                fieldsVersion1_.Add(new DataRecord.Field("Bathing:|      | [s18_11]"));
                fieldsVersion1_.Add(new DataRecord.Field("Toileting:|      | [s18_12]"));
                fieldsVersion1_.Add(new DataRecord.Field("Planning and preparing light meals:|      | [s18_13]"));
                fieldsVersion1_.Add(new DataRecord.Field("Transportation:|      | [s18_14]"));
                fieldsVersion1_.Add(new DataRecord.Field("Laundry:|      | [s18_15]"));
                fieldsVersion1_.Add(new DataRecord.Field("Housekeeping:|      | [s18_16]"));
                fieldsVersion1_.Add(new DataRecord.Field("Shopping:|      | [s18_17]"));
                fieldsVersion1_.Add(new DataRecord.Field("Ability to use telephone:|      | [s18_18]"));
                fieldsVersion1_.Add(new DataRecord.Field("Management of oral medications:|      | [s18_19]"));
                fieldsVersion1_.Add(new DataRecord.Field(2, "20.  Tasks are to be performed:"));
                // Literal legend with no token; it is repeated at the start of the second task
                // block.
                fieldsVersion1_.Add(new DataRecord.Field("'*' - EVERY VISIT, 1 - AS NEEDED, 2 - PER CLIENT/CAREGIVER REQUEST"));
                fieldsVersion1_.Add(new DataRecord.Field("1. VITAL SIGNS MONITORING:"));
                // Task entries start with an fb19_ token followed by the label. The suffix reads
                // category_item, so fb19_1_3 is item 3 of category 1, vital signs in this version.
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_1_1] | Blood pressure( <90/50, >180/100)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_1_2] | Temperature ( >38.0C or >100F)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_1_3] | Pulse rate (<50, >100)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_1_4] | Respiratory rate (>30) "));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_1_5] | Accu-check(<50, >300)"));
                fieldsVersion1_.Add(new DataRecord.Field("2. ELIMINATION:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_2_1] | Changing diaper (report redness/imitation/diaper rash)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_2_2] | Assisting with bedpan / urinal (empty, clean, desinfect)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_2_3] | Assisting with bed side commode (empty, clean, desinfect)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_2_4] | Recording date of last Bowel Movement (B.M.)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_2_5] | Reporting to RN if no BM in 3 days"));
                fieldsVersion1_.Add(new DataRecord.Field("3. AMBULATION AND TRANSFERS:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_3_1] | Implementing safe techniques"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_3_2] | Assisting client with transfer / walking"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_3_3] | Transporting client in W/C"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_3_4] | Turn and reposition client (every 2 hours)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_3_5] | Encouraging physical activity"));
                fieldsVersion1_.Add(new DataRecord.Field("4. PERSONAL CARE TASKS:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_1] | Bathing: tub bath"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_2] | Bathing: shower"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_3] | Bathing: bed bath"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_4] | Grooming / shampooing hair"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_5] | Oral hygiene: mouth / denture care"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_6] | Skin care (report any changes in color or condition)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_7] | Foot care (report any changes in color or condition)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_8] | Nail care (never cut nails)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_9] | Perineal care"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_10] | Assist with dressing"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_11] | Assist with toileting"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_4_12] | Assist with shaving"));
                fieldsVersion1_.Add(new DataRecord.Field("5. PROPER NUTRITION:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_5_1] | Preparing / serving meals"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_5_2] | Cleaning up / dish washing"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_5_3] | Assisting with eating / feeding"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_5_4] | Encouraging fluids / proper nutrition"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_5_5] | Observing / reporting meal  accumulation & food storage"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_5_6] | Observing / reporting cooking equipment failure"));
                // Literal line with neither token nor integer, placed just before the integer
                // entry 3 that opens the second task block.
                fieldsVersion1_.Add(new DataRecord.Field("19.6-9  Tasks are to be performed: (Check all that apply)"));
                // Opens the second task block with integer 3; the legend and categories 6 to 9
                // follow.
                fieldsVersion1_.Add(new DataRecord.Field(3, "19.6-9  Tasks are to be performed:"));
                fieldsVersion1_.Add(new DataRecord.Field("'*' - EVERY VISIT, 1 - AS NEEDED, 2 - PER CLIENT/CAREGIVER REQUEST"));
                fieldsVersion1_.Add(new DataRecord.Field("6. MEDICALLY RELATED TASKS:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_1] | Utilizing universal precautions"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_2] | Observing / reporting changes in client’s condition"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_3] | Providing watchful supervision and oversight"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_4] | Reminding client to take medications"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_5] | Assisting client with oral medications"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_6] | Assisting with simple exercises"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_7] | Scheduling medical appointments /  arrange medical trips"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_8] | Accompany client on medical appointments"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_9] | Picking up prescription / medications"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_6_10] | Recording client’s weight"));
                fieldsVersion1_.Add(new DataRecord.Field("7. HOUSEKEEPING TASKS:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_1] | Vacuuming"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_2] | Sweep (hard surface floors only)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_3] | Mop (hard surface floors only)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_4] | Dusting"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_5] | Cleaning bathroom"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_6] | Cleaning kitchen (clean range, defrost refrigerator if needed)"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_7] | Emptying trash and garbage"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_8] | Doing laundry"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_9] | Changing linens"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_7_10] | Ironing"));
                fieldsVersion1_.Add(new DataRecord.Field("8. HOME MANAGEMENT:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_8_1] | Assisting with grocery shopping"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_8_2] | Assisting with bill paying"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_8_3] | Assisting with food stamps or other applications"));
                fieldsVersion1_.Add(new DataRecord.Field("9. OTHER TASKS:"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_9_1] | Providing caregiver relief"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_9_2] | Providing companion sitter services"));
                fieldsVersion1_.Add(new DataRecord.Field("[fb19_9_3] | Assisting with reading / writing / interpreting"));
                // Passes 3 again, the same value used for the second task block above.
                fieldsVersion1_.Add(new DataRecord.Field(3, "21. Client’s medications: | [l13]"));
                fieldsVersion1_.Add(new DataRecord.Field("22. Special needs: | [s_needs]"));
                fieldsVersion1_.Add(new DataRecord.Field("23. DME needs: | [s15]"));
                fieldsVersion1_.Add(new DataRecord.Field("24. Diet: | [s16]"));
                fieldsVersion1_.Add(new DataRecord.Field("25. Nutritional needs: | [s17]"));
                // Literal text only; "See Report" carries no token.
                fieldsVersion1_.Add(new DataRecord.Field("26. Specific instructions: | See Report"));
                fieldsVersion1_.Add(new DataRecord.Field("28.1 D/C Plan from CM's order: | [s28_1]"));
                fieldsVersion1_.Add(new DataRecord.Field("28.2 D/C Plan from Client's/Family member info | [s28_2]"));
                // Repeats the diagnosis, problem and b20_ entries from the General section with
                // the same tokens ([lst12], s20_*, b20_*), so both places name the same values.
                fieldsVersion1_.Add(new DataRecord.Field(4, "20. Problem"));
                fieldsVersion1_.Add(new DataRecord.Field("Client’s Medical diagnosis: | [lst12]"));
                fieldsVersion1_.Add(new DataRecord.Field("a)Alteration in:| [s20_aa]"));
                fieldsVersion1_.Add(new DataRecord.Field("a)Related to:| [s20_ar]"));
                fieldsVersion1_.Add(new DataRecord.Field("b)Alteration in:| [s20_ba]"));
                fieldsVersion1_.Add(new DataRecord.Field("b)Related to:| [s20_br]"));
                fieldsVersion1_.Add(new DataRecord.Field("c)Alteration in:| [s20_ca]"));
                fieldsVersion1_.Add(new DataRecord.Field("c)Related to:| [s20_cr]"));
                fieldsVersion1_.Add(new DataRecord.Field("[b20_bp] | BP | | [b20_hr] | HR"));
                fieldsVersion1_.Add(new DataRecord.Field("[b20_rr] | RR | | [b20_bs] | BS"));
                fieldsVersion1_.Add(new DataRecord.Field("[b20_psox] | PsOx | | [b20_w] | Weight"));
            }
            // Once built, this list is returned on every call and is never rebuilt for this
            // instance.
            return fieldsVersion1_;
        }
    }

    /// <summary>
    /// Cache for FieldsVersion2; it is null until its getter builds it.
    /// </summary>
    private List<DataRecord.Field> fieldsVersion2_ = null;

    /// <summary>
    /// Builds the version 2 layout once per instance, in the same way as FieldsVersion1. The
    /// General, functional status, medications and repeated problem entries match version 1 token
    /// for token. The task section differs: it has no vital signs category, fewer entries, combined
    /// labels and five new tokens, fb19_3_6, fb19_4_13, fb19_6_11, fb19_6_12 and fb19_7_0.
    /// </summary>
    public List<DataRecord.Field> FieldsVersion2
    {
        get
        {
            if (fieldsVersion2_ == null)
            {
                fieldsVersion2_ = new List<DataRecord.Field>();

                // The General section repeats version 1's entries unchanged, including
                // Company.Name captured when the list is built.
                fieldsVersion2_.Add(new DataRecord.Field(0, "General"));
                fieldsVersion2_.Add(new DataRecord.Field("1. Client’s name: | [l1] |  2. Medicaid #: | [l2] "));
                fieldsVersion2_.Add(new DataRecord.Field("3. Service Provider: “" + Company.Name + "”"));
                fieldsVersion2_.Add(new DataRecord.Field("4. Services provided: PERSONAL SUPPORT SERVICES"));
                fieldsVersion2_.Add(new DataRecord.Field("5. Times of services: |[l5]"));
                fieldsVersion2_.Add(new DataRecord.Field("6. Frequency of services: |[l6]"));
                fieldsVersion2_.Add(new DataRecord.Field("7. Duration of services: |[l7]"));
                fieldsVersion2_.Add(new DataRecord.Field("8. Total service hours per week: |[l8]"));
                fieldsVersion2_.Add(new DataRecord.Field("9. Effective date of Service Plan:   |[l9_1] | to  | [l9_2]"));
                fieldsVersion2_.Add(new DataRecord.Field("10. Date initial plan is created:    | [l10] "));
                fieldsVersion2_.Add(new DataRecord.Field("11. Client’s PCP’s name:  | [s_pcp]"));
                fieldsVersion2_.Add(new DataRecord.Field("12. Client’s Medical diagnosis: | [lst12]"));
                fieldsVersion2_.Add(new DataRecord.Field("13. Problem"));
                fieldsVersion2_.Add(new DataRecord.Field("a)Alteration in:| [s20_aa]"));
                fieldsVersion2_.Add(new DataRecord.Field("a)Related to:| [s20_ar]"));
                fieldsVersion2_.Add(new DataRecord.Field("b)Alteration in:| [s20_ba]"));
                fieldsVersion2_.Add(new DataRecord.Field("b)Related to:| [s20_br]"));
                fieldsVersion2_.Add(new DataRecord.Field("c)Alteration in:| [s20_ca]"));
                fieldsVersion2_.Add(new DataRecord.Field("c)Related to:| [s20_cr]"));
                fieldsVersion2_.Add(new DataRecord.Field("14.Approach, Medical monitoring"));
                fieldsVersion2_.Add(new DataRecord.Field("[b20_bp] | BP | | [b20_hr] | HR"));
                fieldsVersion2_.Add(new DataRecord.Field("[b20_rr] | RR | | [b20_bs] | BS"));
                fieldsVersion2_.Add(new DataRecord.Field("[b20_psox] | PsOx | | [b20_w] | Weight"));
                fieldsVersion2_.Add(new DataRecord.Field(1, "19. Functional status/limitations:"));
                fieldsVersion2_.Add(new DataRecord.Field("Hearing:|     | [s18_1]"));
                fieldsVersion2_.Add(new DataRecord.Field("Vision:|      | [s18_2]"));
                fieldsVersion2_.Add(new DataRecord.Field("Speech:|      | [s18_3]"));
                fieldsVersion2_.Add(new DataRecord.Field("Mobility:|      | [s18_4]"));
                fieldsVersion2_.Add(new DataRecord.Field("Eating, chewing and swallowing:|      | [s18_5]"));
                fieldsVersion2_.Add(new DataRecord.Field("Breathing/Oxygen:|      | [s18_6]"));
                fieldsVersion2_.Add(new DataRecord.Field("Cognitive abilities:|      | [s18_7]"));
                fieldsVersion2_.Add(new DataRecord.Field("Grooming:|      | [s18_8]"));
                fieldsVersion2_.Add(new DataRecord.Field("Hygiene:|      | [s18_20]"));
                fieldsVersion2_.Add(new DataRecord.Field("Ability to dress upper body:|      | [s18_9]"));
                fieldsVersion2_.Add(new DataRecord.Field("Ability to dress lower body:|      | [s18_10]"));
                fieldsVersion2_.Add(new DataRecord.Field("Bathing:|      | [s18_11]"));
                fieldsVersion2_.Add(new DataRecord.Field("Toileting:|      | [s18_12]"));
                fieldsVersion2_.Add(new DataRecord.Field("Planning and preparing light meals:|      | [s18_13]"));
                fieldsVersion2_.Add(new DataRecord.Field("Transportation:|      | [s18_14]"));
                fieldsVersion2_.Add(new DataRecord.Field("Laundry:|      | [s18_15]"));
                fieldsVersion2_.Add(new DataRecord.Field("Housekeeping:|      | [s18_16]"));
                fieldsVersion2_.Add(new DataRecord.Field("Shopping:|      | [s18_17]"));
                fieldsVersion2_.Add(new DataRecord.Field("Ability to use telephone:|      | [s18_18]"));
                fieldsVersion2_.Add(new DataRecord.Field("Management of oral medications:|      | [s18_19]"));
                fieldsVersion2_.Add(new DataRecord.Field(2, "20.  Tasks are to be performed:"));
                fieldsVersion2_.Add(new DataRecord.Field("'*' - EVERY VISIT, 1 - AS NEEDED, 2 - PER CLIENT/CAREGIVER REQUEST"));
                // Categories are renumbered from 1, but the tokens keep version 1's category
                // digit: "1. ELIMINATION" uses fb19_2_ tokens and "2. AMBULATION" uses fb19_3_. A
                // token found in both layouts therefore keeps one name under both, even where its
                // label differs.
                fieldsVersion2_.Add(new DataRecord.Field("1. ELIMINATION:"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_2_1] | Changing diaper (report redness/irritation/diaper rash)"));
                // fb19_2_2 keeps its token, but its label now also covers the bed side commode,
                // whose separate token fb19_2_3 is not in this list.
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_2_2] | Assisting with bedpan / urinal /bed side commode (use/clean)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_2_4] | Recording date of last BM (report to RN if no BM > 3 days)"));
                // fb19_2_5 keeps its token but is labelled "Other:" here, while version 1 uses it
                // for reporting no BM in 3 days.
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_2_5] |Other:"));
                fieldsVersion2_.Add(new DataRecord.Field("2. AMBULATION AND TRANSFERS:"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_3_1] | Implementing safety precaution / fall prevention"));
                // fb19_3_6 is new in version 2 and is listed before fb19_3_2, so token order no
                // longer follows display order.
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_3_6] | Assist with transfer (out of bed, chair, w/c)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_3_2] | Assist with walking (use of cane, walker, w/c)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_3_4] | Assisting with simple exercise"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_3_5] | Encouraging physical activity (as tolerated)"));
                fieldsVersion2_.Add(new DataRecord.Field("3. PERSONAL CARE TASKS:"));
                // fb19_4_1 now covers tub, shower and bed bath together; version 1's separate
                // fb19_4_2 and fb19_4_3 are not listed.
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_1] | Bathing: (tub, shower, bed bath)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_4] | Grooming / shampooing hair / shaving"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_5] | Maintain oral hygiene / general mouth care (denture care)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_6] | Maintain skin integrity / hygiene (body, face, perineal)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_7] | Foot and nail care (never cut nails)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_10] | Assist with dressing"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_11] | Assist with toileting"));
                // fb19_4_13 is new in version 2.
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_4_13] | Giving client back rub"));
                fieldsVersion2_.Add(new DataRecord.Field("4. PROPER NUTRITION:"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_5_1] | Preparing meals and washing dishes"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_5_3] | Assist with eating / feeding"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_5_4] | Encouraging fluids / proper nutrition"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_5_5] | Observing / reporting meal  accumulation & food storage"));
                fieldsVersion2_.Add(new DataRecord.Field("5. MEDICALLY RELATED TASKS:"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_1] | Utilizing universal precautions"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_2] | Observing / reporting changes in client’s condition"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_3] | Providing watchful supervision and oversight"));
                // fb19_6_4 now includes assisting with self-administration, and version 1's
                // fb19_6_5 is not listed.
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_4] | Reminding / Assisting with self-admin of medications"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_6] | Assisting with simple exercises (if ordered by PT)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_7] | Assisting with scheduling / arranging medical trips"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_8] | Accompany client on medical appointments"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_9] | Picking up prescription / medications"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_10] | Recording client’s weight (if applicable)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_11] | Applying first aid in case of accident / injury"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_6_12] | Documenting client's liquid intake / output (per MD order)"));
                fieldsVersion2_.Add(new DataRecord.Field("6. HOUSEKEEPING TASKS:"));
                // fb19_7_0 is a single combined entry in place of version 1's four cleaning tokens
                // fb19_7_1 to fb19_7_4.
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_7_0] | Cleaning client's room (vacuum, sweep, mop, dust)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_7_5] | Cleaning client's bathroom"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_7_6] | Cleaning client's kitchen (clean range, defrost refrigerator if needed)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_7_7] | Empty trash and garbage"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_7_8] | Doing client's laundry (iron if needed)"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_7_9] | Changing linens"));
                // Home management and other tasks share one heading but keep their fb19_8_ and
                // fb19_9_ tokens; fb19_9_2 is not listed.
                fieldsVersion2_.Add(new DataRecord.Field("7. HOME MANAGEMENT and OTHER TASKS:"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_8_1] | Assisting with grocery shopping"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_8_2] | Assisting with bill paying"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_8_3] | Assisting with food stamps or other applications"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_9_1] | Providing caregiver relief / companionship"));
                fieldsVersion2_.Add(new DataRecord.Field("[fb19_9_3] | Assisting with reading / writing / interpreting"));
                // From here on the entries match version 1 exactly. There is no second task block,
                // so integer 3 is passed only once in this list.
                fieldsVersion2_.Add(new DataRecord.Field(3, "21. Client’s medications: | [l13]"));
                fieldsVersion2_.Add(new DataRecord.Field("22. Special needs: | [s_needs]"));
                fieldsVersion2_.Add(new DataRecord.Field("23. DME needs: | [s15]"));
                fieldsVersion2_.Add(new DataRecord.Field("24. Diet: | [s16]"));
                fieldsVersion2_.Add(new DataRecord.Field("25. Nutritional needs: | [s17]"));
                fieldsVersion2_.Add(new DataRecord.Field("26. Specific instructions: | See Report"));
                fieldsVersion2_.Add(new DataRecord.Field("28.1 D/C Plan from CM's order: | [s28_1]"));
                fieldsVersion2_.Add(new DataRecord.Field("28.2 D/C Plan from Client's/Family member info | [s28_2]"));
                // Same repeated problem block as version 1, with the same tokens.
                fieldsVersion2_.Add(new DataRecord.Field(4, "20. Problem"));
                fieldsVersion2_.Add(new DataRecord.Field("Client’s Medical diagnosis: | [lst12]"));
                fieldsVersion2_.Add(new DataRecord.Field("a)Alteration in:| [s20_aa]"));
                fieldsVersion2_.Add(new DataRecord.Field("a)Related to:| [s20_ar]"));
                fieldsVersion2_.Add(new DataRecord.Field("b)Alteration in:| [s20_ba]"));
                fieldsVersion2_.Add(new DataRecord.Field("b)Related to:| [s20_br]"));
                fieldsVersion2_.Add(new DataRecord.Field("c)Alteration in:| [s20_ca]"));
                fieldsVersion2_.Add(new DataRecord.Field("c)Related to:| [s20_cr]"));
                fieldsVersion2_.Add(new DataRecord.Field("[b20_bp] | BP | | [b20_hr] | HR"));
                fieldsVersion2_.Add(new DataRecord.Field("[b20_rr] | RR | | [b20_bs] | BS"));
                fieldsVersion2_.Add(new DataRecord.Field("[b20_psox] | PsOx | | [b20_w] | Weight"));
            }
            // Returned as the same cached object on every call for this instance.
            return fieldsVersion2_;
        }
    }

}
