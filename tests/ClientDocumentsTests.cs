using System;
using KDC.Persistence.Facade.Common.Services;
using Xunit;

public class ClientDocumentsTests
{
    static Client SeedClient(uint id, string last, string first)
    {
        Db.Exec("delete from clients where id = @p0; delete from client_enrollments where client = @p0; delete from client_programs where client = @p0;" +
            "insert into clients (id, LastName, FirstName) values (@p0, @p1, @p2)", id, last, first);
        return Client.Get(id, true);
    }

    [Fact]
    public void SupervisingNursesRemoteNursesAndAllergies()
    {
        Client c = SeedClient(9901, "Nurse", "Nora");
        Db.Exec("delete from nurses where id in (9901, 9902); delete from client_nurses where client = 9901; delete from client_allergies where client = 9901;" +
            "insert into nurses (id, name) values (9901, 'Rita RN'), (9902, 'Sam RN');" +
            "insert into client_nurses (client, number, nurse) values (9901, 2, 9902);" +
            "insert into client_allergies (client, allergy) values (9901, 'Penicillin'), (9901, 'Latex')");
        Assert.Equal("", NurseService.GetName(c, 1));
        Assert.Equal("Sam RN", TELBELIA.Persistence.Facade.Common.Services.NurseService.GetName(c, 2));
        Assert.Equal("Rita RN", NurseService.RemoteName(9901));
        Assert.Equal("", NurseService.RemoteName(null));
        Assert.Equal("", NurseService.RemoteName(9903));
        Assert.Equal("Penicillin, Latex", AllergyService.Get(c));
    }
}
