/*
 * Tests the referral and screening-form lookups keyed by SSN, and ScreeningForm.Open. Before each
 * test, Seed resets referrals 9101 and 9102 and wipes screenings whose SSN starts with 900. Open
 * shows a modal AskItem dialog, which OpenChoosing answers from Application.Idle so the tests run
 * without a user.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using KDC.Persistence.Facade.Common;
using Xunit;

public class ScreeningTests
{
    [Fact]
    public void ReferralsAndScreeningsAreFoundBySsn()
    {
        Seed();
        // Screening 900-00-0001 has referral 9102 and 900-00-0002 has none, giving the two GetRef
        // cases below.
        Db.Exec("insert into billing__screeningforms(lastname,firstname,ssn,refferal,username) values('Lee','Ann','900-00-0001',9102,'u'),('Kim','Bo','900-00-0002',null,'u')");
        Assert.True(Ref.Refferal.Load());
        Assert.Equal("Day center", Ref.Refferal.Refs[9102].Name);
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            Assert.True(Ref.ScreeningForm.Load(conn));
            Assert.Equal("Lee", Ref.ScreeningForm.Get("900-00-0001", conn).getString("lastname"));
            Assert.Equal(9102u, Ref.ScreeningForm.GetRef("900-00-0001", conn));
            // A null referral and an unknown SSN both give 0, while Get returns null only for the
            // unknown SSN.
            Assert.Equal(0u, Ref.ScreeningForm.GetRef("900-00-0002", conn));
            Assert.Null(Ref.ScreeningForm.Get("900-00-0009", conn));
            Assert.Equal(0u, Ref.ScreeningForm.GetRef("900-00-0009", conn));
            // a load that fails (here on a closed connection) is done again on the next lookup
            IDbConnection closed = DBUtils.OpenConnection;
            closed.Close();
            Assert.False(Ref.ScreeningForm.Load(closed));
            Assert.Equal(9102u, Ref.ScreeningForm.GetRef("900-00-0001", conn));
        }
    }

    [Fact]
    public void OpenIsRefusedWithoutTheRoleAndForAMalformedSsn()
    {
        Seed();
        string roles = CommonUserService.Current.getString("roles");
        // With roles set to billing alone, Open is refused. The finally block restores the user's
        // roles so later tests keep them.
        CommonUserService.Current.set("roles", "billing");
        try
        {
            Assert.False(Ref.ScreeningForm.Open(CMN.Adapt.Open, "Ann", "Lee", "900-00-0001"));
        }
        finally
        {
            CommonUserService.Current.set("roles", roles);
        }
        // An SSN without dashes is refused too, and neither refusal writes a row.
        Assert.False(Ref.ScreeningForm.Open(CMN.Adapt.Open, "Ann", "Lee", "900000001"));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from billing__screeningforms where ssn like '900%'")));
    }

    [Fact]
    public void AScreeningSavedTwiceKeepsOneRowWithTheLastReferral()
    {
        Seed();
        Assert.True(OpenChoosing(0));
        // Choosing the blank item stores the referral as NULL.
        Assert.Equal(DBNull.Value, Db.Scalar("select refferal from billing__screeningforms where ssn = '900-00-0001'"));
        Assert.True(OpenChoosing(9102));
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from billing__screeningforms where ssn = '900-00-0001'")));
        // The second save keeps the one row, now with 9102, under the current user's name.
        Assert.Equal(9102L, Convert.ToInt64(Db.Scalar("select refferal from billing__screeningforms where ssn = '900-00-0001' and username = @p0", CommonUserService.Current.Name)));
        // its referral since removed, the screening still opens
        Db.Exec("update billing__screeningforms set refferal = 9109 where ssn = '900-00-0001'");
        using (IDbConnection conn = DBUtils.OpenConnection)
            Ref.ScreeningForm.Load(conn);
        Assert.True(OpenChoosing(9101));
        Assert.Equal(9101L, Convert.ToInt64(Db.Scalar("select refferal from billing__screeningforms where ssn = '900-00-0001'")));
    }

    static void Seed()
    {
        // Referrals and 900-prefixed screenings are reset and the cache is reloaded, so each test
        // starts from the same rows whatever ran before.
        Db.Exec("delete from billing__refferals where id in (9101,9102)");
        Db.Exec("insert into billing__refferals(id,name) values(9101,'Hospital'),(9102,'Day center')");
        Db.Exec("delete from billing__screeningforms where ssn like '900%'");
        using (IDbConnection conn = DBUtils.OpenConnection)
            Ref.ScreeningForm.Load(conn);
    }

    // Open for 900-00-0001, answering its dialog with the referral (0: the blank item)
    static bool OpenChoosing(uint refferal)
    {
        // pick starts as null so the lambda can detach itself. Idle fires while the modal dialog's
        // loop waits, and the handler does nothing until an AskItem form is open. Setting
        // DialogResult on the modal form closes it and lets Open go on.
        EventHandler pick = null;
        pick = (s, e) =>
        {
            Dialog.AskItem ask = Application.OpenForms.OfType<Dialog.AskItem>().FirstOrDefault();
            if (ask == null)
                return;
            Application.Idle -= pick;
            ask.Value = refferal == 0 ? new Ref.Refferal() : Ref.Refferal.Refs[refferal];
            ask.DialogResult = DialogResult.OK;
        };
        Application.Idle += pick;
        return Ref.ScreeningForm.Open(CMN.Adapt.Open, "Ann", "Lee", "900-00-0001");
    }
}
