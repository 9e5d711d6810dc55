/*
 * Checks persistence classes directly against the test database. The tests cover lookup lists
 * loaded from small tables, weekly notes, member versions, per-user client filters, eligibility
 * and claim records read from XML, and the helpers that turn values into SQL literals and parse
 * dates. Each test first deletes the rows it relies on by key, so reruns and other tests do not
 * change its results. Loaders take an open connection, and some also take a transaction, passed as
 * null when none is used.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using Xunit;

public class PersistenceTests
{
    [Fact]
    public void CancelReasonIsFoundByIdAndByCode()
    {
        Db.Exec("delete from cancel_reasons");
        // The table is emptied first, so only these two reasons exist.
        Db.Exec("insert into cancel_reasons(id,code,name,mcode) values(71,'HOSP','Hospital',3),(72,'VAC','Vacation',4)");
        Assert.NotEmpty(CancelReason.Items);
        // FullName joins code and name with " - ". An unknown id such as 99 gives null.
        Assert.Equal("VAC - Vacation", CancelReason.Find(72).FullName);
        Assert.Equal(3, CancelReason.Find("HOSP").MCode);
        Assert.Null(CancelReason.Find(99));
    }

    [Fact]
    public void WeekNoteGivesTheSharedAndThePersonalNoteOfTheWeek()
    {
        DateTime week = new DateTime(2024, 3, 3);
        Db.Exec("delete from employee_notes where weekdate = @p0", week);
        // The row with a null employee is the shared note. Employee 5's row is the personal one,
        // and employee 6's must be ignored.
        Db.Exec("insert into employee_notes(weekdate,employee,text) values(@p0,null,'all'),(@p0,5,'mine'),(@p0,6,'other')", week);
        string note = null, personal = null;
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(WeekNote.Load(5, week, conn, ref note, ref personal));
        Assert.Equal("all", note);
        Assert.Equal("mine", personal);
    }

    [Fact]
    public void MemberVersionCacheDerivesACarePlanFromAnF5588Row()
    {
        Db.Exec("delete from member_versions where client = 801");
        // Client 801 has an MV in January and two F5588 rows, on February 1 and March 1.
        Db.Exec("insert into member_versions(client,code,date,year,text) values(801,'MV','2024-01-05',2024,'mv text'),(801,'F5588','2024-02-01',2024,'f'),(801,'F5588','2024-03-01',2024,'later')");
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(MemberVersion.Load(conn));
        // The F5588 lookup returns the February row, not the later March one.
        Assert.Equal("f", MemberVersion.Get(801, 2024, "F5588").Text);
        MemberVersion cp = MemberVersion.Get(801, 2024, "CP");
        // CP takes the MV row's text but the date of the first F5588 row, 2024-02-01.
        Assert.Equal("mv text", cp.Text);
        Assert.Equal(new DateTime(2024, 2, 1), cp.Date.Date);
        // There are no 2023 rows for this client, so the lookup is null.
        Assert.Null(MemberVersion.Get(801, 2023, "MV"));
    }

    [Fact]
    public void ClientFilterLoadsTheUsersLetterAndPrograms()
    {
        Db.Exec("delete from client_filters where userId = 41");
        // The program list has spaces around its commas. The parsed list is still 3, 5, 7.
        Db.Exec("insert into client_filters(userId,name,program) values(41,'K','3, 5 ,7')");
        ClientFilter f = new ClientFilter();
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            Assert.True(f.LoadForUser(conn, null, 41));
            // User 42 has no filter row, so loading reports false.
            Assert.False(new ClientFilter().LoadForUser(conn, null, 42));
        }
        Assert.Equal("K", f.NameLetter);
        Assert.Equal(new uint[] { 3, 5, 7 }, f.Programs.ToArray());
    }

    [Fact]
    public void CultureAndCommentListsComeFromTheirTables()
    {
        Db.Exec("delete from cultures");
        Db.Exec("insert into cultures(id,name) values(1,'Polish'),(2,'Russian')");
        Db.Exec("delete from comments where type in (2,3)");
        // The two type-2 comments are inserted in the order 'second', 'first', with gr values 2
        // and 1.
        Db.Exec("insert into comments(type,text,gr) values(2,'second',2),(2,'first',1),(3,'apr',1)");
        var comments = new Sql.BaseObject<DataModel.DictItem>.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            Assert.True(SELRABEX.Culture.LoadList(conn, null));
            Assert.True(DataModel.Comment.LoadList(DataModel.Comment.Type.ProgressNotes, conn, null, comments));
        }
        Assert.Equal("Russian", SELRABEX.Culture.CultureName(2));
        // An unknown culture id gives an empty name rather than null.
        Assert.Equal("", SELRABEX.Culture.CultureName(9));
        // The list comes back ordered by gr, not in insert order, and the 'apr' row of type 3 is
        // absent.
        Assert.Equal(new[] { "first", "second" }, comments.ConvertAll(c => c.Name).ToArray());
    }

    static XmlTextReader Element(string xml)
    {
        XmlTextReader r = new XmlTextReader(new StringReader(xml));
        // Moves to the root element, so ReadXml starts on it with its attributes readable.
        r.MoveToContent();
        return r;
    }

    [Fact]
    public void EligibilityReadFromXmlIsSavedOncePerMember()
    {
        Db.Exec("delete from eligibility where member like 'EL%'");
        // The address holds the %%AMP%% placeholder, which is read back as "&". The apostrophe in
        // O'Neil passes through the save. dob is written MM/dd/yyyy, and {0} takes the eligible
        // value.
        string xml = "<E memberID=\"EL123\" dob=\"02/03/1950\" lastname=\"O'Neil\" firstname=\"Ann\" middle=\"\" address1=\"1 A %%AMP%% B\" address2=\"\" city=\"Town\" state=\"NY\" zip=\"10001\" eligible=\"{0}\" provider_name=\"Plan\"/>";
        // The same member is saved twice, first as not eligible and then as eligible. One row
        // remains, holding the second state.
        foreach (string yes in new[] { "no", "yes" })
        {
            GHP.Eligibility e = new GHP.Eligibility();
            Assert.True(e.ReadXml(Element(string.Format(xml, yes))));
            using (IDbConnection conn = DBUtils.OpenConnection)
                Assert.True(e.Save(conn, null));
        }
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from eligibility where member = 'EL123'")));
        GHP.Eligibility found = GHP.Eligibility.Find("EL123");
        Assert.True(found.IsEligible);
        Assert.Equal("1 A & B", found.getString("address1"));
        Assert.Equal(new DateTime(1950, 2, 3), found.getDate("dob").Date);
    }

    [Fact]
    public void ClaimReadsAccountingAmountsAndLoadsADateRange()
    {
        ICN.GHP.Claim c = new ICN.GHP.Claim();
        // The amount is in accounting form: parentheses mean negative, so "($12.50)" reads as
        // -12.5.
        XmlTextReader r = Element("<CLAIMS><CLAIM tcn=\"123456789031000\" startDate=\"01/02/2024\" throughDate=\"01/31/2024\" status=\"Paid\" amount=\"($12.50)\"><X/></CLAIM><NEXT/></CLAIMS>");
        // Steps from CLAIMS onto the first CLAIM element.
        r.Read();
        Assert.True(c.ReadXml(r));
        Assert.Equal(-12.5f, c.Amount);
        Assert.True(c.IsPaid);
        Assert.Equal(123456788931000UL, c.UniqueTCN);
        // ReadXml consumed the nested X and the claim's closing tag, so one Read lands on NEXT.
        r.Read();
        Assert.Equal("NEXT", r.Name);
        // a self-closing claim without a status: the next claim is the reader's next node
        r = Element("<CLAIMS><CLAIM tcn=\"123456789011000\" amount=\"$1\"/><CLAIM tcn=\"2\"></CLAIM></CLAIMS>");
        r.Read();
        Assert.True((c = new ICN.GHP.Claim()).ReadXml(r));
        Assert.False(c.IsDenied);
        // Text is tab-separated. Its start shows the amount 1 and the claim's tcn.
        Assert.StartsWith("\t1\t\t\t123456789011000", c.Text);
        r.Read();
        Assert.Equal("2", r.GetAttribute("tcn"));

        Db.Exec("delete from vicnclaims where member = 'CL1'");
        // The January 31 claim at 10:00 falls inside a range ending on January 31, so the end day
        // counts in full. The February claim is outside.
        Db.Exec("insert into vicnclaims(icn,provider,tcn,member,startDate,status,amount) values(2,'P',100000000002000,'CL1','2024-01-31 10:00','PAID',5),(1,'P',100000000001000,'CL1','2024-01-01','DENIED',1),(3,'P',100000000003000,'CL1','2024-02-01','PAID',1)");
        var list = new Sql.BaseObject<ICN.GHP.Claim>.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(ICN.GHP.Claim.LoadList(conn, null, new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), list));
        // The two January claims come back ordered by start date, the denied January 1 claim
        // first.
        Assert.Equal(new ulong[] { 100000000001000, 100000000002000 }, list.ConvertAll(x => x.TCN).ToArray());
        Assert.True(list[0].IsDenied);
        using (IDbConnection conn = DBUtils.OpenConnection)
        using (IDbTransaction tran = conn.BeginTransaction())
            Assert.True(ICN.GHP.Claim.LoadList(conn, tran, new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), list));
    }

    [Fact]
    public void LiteralsAndDatesKeepTheirValues()
    {
        // Backslashes and single quotes are doubled inside the quotes.
        Assert.Equal(@"'a\\b''c'", SqlMacros.SqlValue(@"a\b'c"));
        Assert.Equal("null", SqlMacros.SqlValue((DTime)null));
        Assert.Equal("'2024-02-29 00:00:00'", SqlMacros.SqlValue(new DTime(new DateTime(2024, 2, 29))));
        // February 30 is not a date, so parsing gives null, as it does for an empty string.
        Assert.Null(DTime.fromMMddyyyy("02/30/2024", "/"));
        Assert.Null(DTime.fromMMddyyyy("", "/"));
        // Single-digit month and day are padded when written back, e.g. 2/9/2024 becomes
        // 02-09-2024.
        Assert.Equal("02-09-2024", DTime.fromMMddyyyy("2/9/2024", "/").ToMMddyyyy("-"));
        Assert.Equal("", DTime.ToMMddyyyy((DTime)null, "/"));
    }
}
