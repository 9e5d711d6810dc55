using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using KDC.DomainModel;
using KDC.DomainModel.Common;
using KDC.Persistence.Facade.Cloud.Common;

public partial class Client
{
    /// <summary>
    /// The ICD record in force on the date (the last one made on or before it); without one,
    /// the latest record if returnCurrentIfNull, else null.
    /// </summary>
    public ClientICD ICDOnDate(DateTime date, bool returnCurrentIfNull)
    {
        DBObject.List_t rows = Rows("client_icd_codes", "date");
        Record r = rows.LastOrDefault(x => x.getDate("date").Date <= date.Date) ?? (returnCurrentIfNull ? rows.LastOrDefault() : null);
        return r == null ? null : new ClientICD(Id, r.getDate("date").Date);
    }

    /// <summary>
    /// Code -> description of the ICD record on the date (see ICDOnDate).
    /// </summary>
    public Dictionary<string, string> ICDCodes(DateTime date, bool returnCurrentIfNull)
    {
        Dictionary<string, string> codes = new Dictionary<string, string>();
        ClientICD icd = ICDOnDate(date, returnCurrentIfNull);
        if (icd != null)
            foreach (ClientICD10 c in ClientICDFacade.Codes10(icd, removeEmpty: true))
                codes[c.Code] = c.getString("description");
        return codes;
    }

    /// <summary>
    /// The client's medication lists, oldest first.
    /// </summary>
    public List<ClientMedication> Medications
    {
        get
        {
            ClientMedicationLine.List_t lines = new ClientMedicationLine.List_t();
            using (IDbConnection conn = DBUtils.OpenConnection)
                ClientMedicationLine.LoadList(DomainQuery.Command("select * from client_medications where client = @p0 order by date, id", conn, Id), lines);
            return lines.GroupBy(l => l.getDate("date").Date).Select(g => new ClientMedication(g.Key, g.ToList())).ToList();
        }
    }
}
