// Seeds clients as DomainTests does: the clients row, an enrolment and a legal address.
static class Seed
{
    // a client enrolled since 2020-01-01 (discharged on the day when one is given) living in the city and county
    public static void Client(uint id, string last, string first, string city = null, string county = null,
        uint? doctor = null, string phone = null, string medicaid = null, string discharged = null)
    {
        Db.Exec("delete from clients where id = @p0; delete from client_enrollments where client = @p0; delete from client_programs where client = @p0;" +
            "delete from client_addresses where client = @p0;" +
            "insert into clients (id, LastName, FirstName, Doctor, phone1, Medicaid) values (@p0, @p1, @p2, @p5, @p6, @p7);" +
            "insert into client_enrollments (client, enrolled, discharged) values (@p0, '2020-01-01', @p8);" +
            "insert into client_addresses (client, kind, address, city, state, county) values (@p0, 'legal', '1 Main St', @p3, 'NJ', @p4)",
            id, last, first, city, county, doctor, phone, medicaid, discharged);
    }
}
