/*
 * Saves and reloads letters with their content records, links cancelled visits to letters, and
 * checks print records and the check lookup of a MIF. The seeding helpers delete each client's
 * letters, content rows, history and visits before inserting, so ids can be reused across runs.
 * Letter and visit methods take an open connection and report failure by returning false with a
 * message in err, while Db opens its own connections to inspect the tables afterwards.
 */
using System;
using System.Data;
using System.Linq;
using SELRABEX;
using Xunit;

public class LettersTests
{
    // a client with a case manager, without letters, letter history or cancelled visits
    static void SeedClient(uint id, string last, string first)
    {
        // Content rows are deleted by letter id before the letters, since the subqueries need the
        // letters still present.
        Db.Exec("delete from clients where id = @p0; delete from case_managers where id = @p0;" +
            "delete from mif where letter in (select id from letters where client = @p0); delete from ccnf where letter in (select id from letters where client = @p0);" +
            "delete from letters where client = @p0; delete from history where type = 7 and refValue = @p0; delete from selrabex_visits where client = @p0;" +
            "insert into case_managers (id, name) values (@p0, 'Carla Manager');" +
            "insert into clients (id, LastName, FirstName, Medicaid, CaseManager) values (@p0, @p1, @p2, 'MC12345', @p0)", id, last, first);
    }

    [Fact]
    public void MifAndCcnfLettersSavedAndLoadedWithTheirContent()
    {
        SeedClient(9601, "Letter", "Lucy");
        string err = "";
        Sql.BaseObject<Letter>.List_t list = new Sql.BaseObject<Letter>.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            Letter mif = new Letter(new DateTime(2024, 4, 2), Letter.Types.MIF, 9601);
            mif.MIF.set("c_date", new DTime(new DateTime(2024, 4, 1)));
            mif.MIF.set("c_text", "units raised");
            // err is passed to each assertion so a failure shows the save's message.
            Assert.True(mif.Save(conn, ref err), err);
            Letter ccnf = new Letter(new DateTime(2024, 4, 5), Letter.Types.CCNF, 9601, true);
            ccnf.CCNF.set("comment", "moved away");
            Assert.True(ccnf.Save(conn, ref err), err);
            Assert.True(Letter.Load(conn, 9601u, list));
        }

        // Both letters load for the client; here the later-dated CCNF comes first.
        Assert.Equal("CCNF MIF", string.Join(" ", list.Select(l => l.Type)));
        Letter c = list[0], m = list[1];
        // Each letter loads only the content of its own kind.
        Assert.Null(c.MIF);
        Assert.Equal(3, c.CCNF.Version);
        Assert.Equal((uint)CCNF.Types.Termination, c.CCNF.getUInt("type"));
        Letter.Info ci = c.GetInfo;
        // GetInfo maps content to generic slots: for a CCNF, t1 is the comment, t3 empty, dd3 the
        // letter date.
        Assert.Equal(("CCNF", "moved away", "", new DateTime(2024, 4, 5)), (ci.Name, ci.t1, ci.t3, ci.dd3.Date));

        Assert.Null(m.CCNF);
        Assert.Equal(MIF.Types.Initial, m.MIF.Type);
        // On save, the MIF takes the member name (last, first), the case manager and other fields
        // from the client's rows.
        Assert.Equal(("Letter, Lucy", "MC12345", "Carla Manager", "Home Care Agency PCS"),
            (m.MIF.getString("member"), m.MIF.getString("medicaid"), m.MIF.getString("cmname"), m.MIF.getString("provider")));
        Letter.Info mi = m.GetInfo;
        // For a MIF, dd1 is c_date, t1 is c_text, dd3 the letter date, and dd2 stays null.
        Assert.Equal(("MIF", new DateTime(2024, 4, 1), "units raised", new DateTime(2024, 4, 2)), (mi.Name, mi.dd1.Date, mi.t1, mi.dd3.Date));
        Assert.Null(mi.dd2);
        // One history row is written per saved letter, so two saves give two.
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from history where type = 7 and refValue = 9601")));
    }

    // cancelled PCS visits of the client, by id and date
    static Sql.BaseObject<SELRABEXVisit>.List_t SeedCancelledVisits(uint client, params uint[] ids)
    {
        foreach (uint id in ids)
            Db.Exec("delete from selrabex_visits where id = @p0; insert into selrabex_visits (id, client, date, status) values (@p0, @p1, @p2, 4)",
                id, client, new DateTime(2024, 3, (int)(id % 10) + 1));
        Sql.BaseObject<SELRABEXVisit>.List_t visits = new Sql.BaseObject<SELRABEXVisit>.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(SELRABEXVisit.CancelledWithoutLetter(conn, client, visits));
        return visits;
    }

    [Fact]
    public void CancelledVisitsLinkedToALetterAndOneRemoved()
    {
        SeedClient(9631, "Cancel", "Carl");
        Sql.BaseObject<SELRABEXVisit>.List_t visits = SeedCancelledVisits(9631, 9631, 9632);
        Letter l = new Letter(new DateTime(2024, 4, 2), Letter.Types.MIF, 9631, true);
        foreach (SELRABEXVisit v in visits)
            l.AddContext(new Letter.Context(v));
        string err = "";
        Letter read = null, reread = null, other = new Letter(new DateTime(2024, 4, 9), Letter.Types.MIF, 9631, true);
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            Assert.True(l.Save(conn, ref err), err);
            Assert.True(Letter.Load(conn, l.Id, ref read));
            // Sorted so the check does not depend on load order.
            Assert.Equal(new[] { "PCS Visit Canceled 03/02/2024", "PCS Visit Canceled 03/03/2024" }, read.ContextList.Select(c => c.Text).OrderBy(t => t));
            // A context's UID is a fixed prefix followed by the visit id.
            read.RemoveContext(read.ContextList.Single(c => c.UID == "selrabex9632"));
            Assert.True(read.Save(conn, ref err), err);
            Assert.True(Letter.Load(conn, l.Id, ref reread));
            // Removing the context and saving sets the visit's letter column back to NULL.
            Assert.IsType<DBNull>(Db.Scalar("select letter from selrabex_visits where id = 9632"));
            // the removed visit, then covered by another letter, stays with it when the first is saved again
            other.AddContext(new Letter.Context(visits.Single(v => v.Id == 9632)));
            // With && the second save is skipped if the first fails, and err holds whichever
            // message failed.
            Assert.True(other.Save(conn, ref err) && read.Save(conn, ref err), err);
        }

        Assert.Equal(MIF.Types.FYI, reread.MIF.Type);
        Assert.Equal(new[] { "selrabex9631" }, reread.ContextList.Select(c => c.UID));
        Assert.Equal((long)l.Id, Convert.ToInt64(Db.Scalar("select letter from selrabex_visits where id = 9631")));
        Assert.Equal((long)other.Id, Convert.ToInt64(Db.Scalar("select letter from selrabex_visits where id = 9632")));
    }

    [Fact]
    public void AFailingContentSaveRollsTheLetterBack()
    {
        SeedClient(9611, "Rollback", "Rita");
        Sql.BaseObject<SELRABEXVisit>.List_t visits = SeedCancelledVisits(9611, 9611);
        Letter l = new Letter(new DateTime(2024, 4, 2), Letter.Types.MIF, 9611);
        l.AddContext(new Letter.Context(visits[0]));
        // A field with no table column makes the content save fail; the checks below expect no
        // letter, visit link or history to remain.
        l.MIF.set("no_such_column", 1);
        string err = "";
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.False(l.Save(conn, ref err));

        Assert.Contains("no_such_column", err);
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from letters where client = 9611")));
        Assert.IsType<DBNull>(Db.Scalar("select letter from selrabex_visits where id = 9611"));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from history where type = 7 and refValue = 9611")));

        // a letter whose content row is gone: its save throws, and rolls back, so the connection goes on
        SeedClient(9612, "Gone", "Gina");
        Letter gone = new Letter(new DateTime(2024, 4, 2), Letter.Types.MIF, 9612), read = null;
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            Assert.True(gone.Save(conn, ref err), err);
            // Deleting the content row behind the loaded letter makes its next save throw instead
            // of returning false.
            Db.Exec("delete from mif where letter = @p0", gone.Id);
            Assert.True(Letter.Load(conn, gone.Id, ref read));
            Assert.ThrowsAny<Exception>(() => read.Save(conn, ref err));
            // Loading again on the same connection shows the failed save left it usable.
            Assert.True(Letter.Load(conn, gone.Id, ref read));
        }
    }

    [Fact]
    public void PrintRecordsCreatedAndTheLastOneFound()
    {
        Db.Exec("delete from print_records where type = 'letters-test'");
        string err = "";
        PrintRecord last = null;
        Sql.BaseObject<PrintRecord>.List_t list = new Sql.BaseObject<PrintRecord>.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            PrintRecord a = new PrintRecord("letters-test", 9621, "A1");
            Assert.True(a.Create(conn, null, ref err), err);
            // Creating the same record object a second time returns false.
            Assert.False(a.Create(conn, null, ref err));
            Assert.True(new PrintRecord("letters-test", 9621, "B2").Create(conn, null, ref err), err);
            // A record with id 0 is stored with a NULL printId, counted below.
            Assert.True(new PrintRecord("letters-test", 0, "Z0").Create(conn, null, ref err), err);

            Assert.True(PrintRecord.LoadLastRecord(conn, "letters-test", 9621, ref last));
            // No record for that id returns false and leaves last holding the earlier result.
            Assert.False(PrintRecord.LoadLastRecord(conn, "letters-test", 9622, ref last));
            Assert.True(PrintRecord.LoadRecords(conn, "letters-test", 9621, list));
        }

        // The last record is the most recently created one and carries the current user's name.
        Assert.Equal(("B2", 9621u, "admin"), (last.PrintCode, last.PrintId, last.UserName));
        // The date text is two digits, two digits and four digits separated by slashes, then the
        // time with seconds.
        Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d$", last.PrintDate);
        Assert.Equal(new[] { "A1", "B2" }, list.Select(r => r.PrintCode).OrderBy(s => s));
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from print_records where type = 'letters-test' and printId is null")));
    }

    [Fact]
    public void MifChecksByIndexAndByKey()
    {
        MIF m = new MIF();
        // With c_checks unset, every check reads false.
        Assert.False(m.CCheck('A'));
        m.set("c_checks", "AH");
        // By index, 0 to 7 stand for A to H and 8 for J, skipping I: "AH" sets 0 and 7, and "J"
        // sets 8 only; negative or larger indexes are false.
        Assert.True(m.CCheck(0));
        Assert.True(m.CCheck('H'));
        Assert.True(m.CCheck(7));
        Assert.False(m.CCheck(8));
        m.set("c_checks", "J");
        Assert.True(m.CCheck(8));
        Assert.False(m.CCheck('I'));
        Assert.False(m.CCheck(9));
        Assert.False(m.CCheck(-1));
    }
}
