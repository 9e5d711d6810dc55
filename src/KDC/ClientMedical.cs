using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using KDC.DomainModel.Common;

namespace KDC.DomainModel.Common
{
    /// <summary>
    /// The ICD record of a client made on a day: the client_icd_codes rows of that client and date.
    /// </summary>
    public class ClientICD
    {
        public ClientICD(uint client, DateTime date)
        {
            Client = client;
            Date = date;
        }

        internal uint Client { get; }
        internal DateTime Date { get; }
    }

    /// <summary>
    /// A row of client_icd_codes: one ICD-10 code with its description.
    /// </summary>
    public class ClientICD10 : Sql.BaseObject<ClientICD10>
    {
        public string Code { get { return getString("code").Trim(); } }
    }
}

namespace KDC.DomainModel
{
    /// <summary>
    /// The medication list of a client made on a day.
    /// </summary>
    public class ClientMedication
    {
        public ClientMedication(DateTime date, List<ClientMedicationLine> lines)
        {
            Date = date;
            Lines = lines;
        }

        public DateTime Date { get; }
        public List<ClientMedicationLine> Lines { get; }
    }

    /// <summary>
    /// A row of client_medications: one medication of a dated list.
    /// </summary>
    public class ClientMedicationLine : Sql.BaseObject<ClientMedicationLine>
    {
        public string Name { get { return getString("name"); } }
        public string Dose { get { return getString("dose"); } }
    }
}

namespace KDC.Persistence.Facade.Cloud.Common
{
    public static class ClientICDFacade
    {
        /// <summary>
        /// The codes of the record in the order written; removeEmpty leaves out the blank ones.
        /// </summary>
        public static List<ClientICD10> Codes10(ClientICD icd, bool removeEmpty)
        {
            ClientICD10.List_t codes = new ClientICD10.List_t();
            using (IDbConnection conn = DBUtils.OpenConnection)
                ClientICD10.LoadList(DomainQuery.Command("select * from client_icd_codes where client = @p0 and date = @p1 order by id",
                    conn, icd.Client, icd.Date), codes);
            return codes.Where(c => !removeEmpty || c.Code != "").ToList();
        }
    }
}
