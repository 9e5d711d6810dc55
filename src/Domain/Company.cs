/*
 * Reads the agency's details from the application's appSettings each time a property is used. A
 * key that is missing gives an empty string rather than null, so reports and letters can print or
 * join the values without null checks.
 */
using System.Configuration;

/// <summary>
/// The agency printed on reports and letters, from the settings file.
/// </summary>
public static class Company
{
    private static string Setting(string key)
    {
        return ConfigurationManager.AppSettings[key] ?? "";
    }

    public static string Name { get { return Setting("CompanyName"); } }
    public static string Address { get { return Setting("CompanyAddress"); } }
    public static string City { get { return Setting("CompanyCity"); } }
    public static string State { get { return Setting("CompanyState"); } }
    public static string Zip { get { return Setting("CompanyZip"); } }
    public static string Phone { get { return Setting("CompanyPhone"); } }
    public static string Fax { get { return Setting("CompanyFax"); } }
    public static string SELRABEXName { get { return Setting("SELRABEXName"); } }
}
